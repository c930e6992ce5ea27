using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AttributeInfoViewer;
using Autodesk.Navisworks.Api;
using Microsoft.Win32;
using NavisHost;

namespace Program.Tests.Navis
{
    /// <summary>
    /// Starts the Navisworks plug-in in the stand-in host, as NavisHost.exe does: open a model, load the plug-in once
    /// (OnLoaded runs), run ribbon commands and drive their dialogs.
    /// </summary>
    public static class NavisSession
    {
        static PluginHost host;

        /// <summary>The host's folder (the sample model lies there).</summary>
        public static string HostDir => Path.GetDirectoryName(new Uri(typeof(PluginHost).Assembly.CodeBase).LocalPath);

        /// <summary>A copy of the sample model in a folder of its own.</summary>
        public static string CopySample()
        {
            string dir = Path.Combine(Path.GetTempPath(), "navis-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "sample.dwg");
            File.Copy(Path.Combine(HostDir, "sample.dwg"), path);
            return path;
        }

        /// <summary>Stores the automatic check-in and edit settings, so that no first-start question blocks a test.</summary>
        public static void SeedSettings(bool bAutoCheckIn, bool bEdit)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\alnovel\aic\20" + Common.PubDefine.NWVer))
            {
                key.SetValue("aci", BitConverter.GetBytes(bAutoCheckIn ? 1 : 0), RegistryValueKind.Binary);
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\alnovel\aec\20" + Common.PubDefine.NWVer))
            {
                key.SetValue("aec", BitConverter.GetBytes(bEdit ? 1 : 0), RegistryValueKind.Binary);
            }
        }

        /// <summary>Opens the model (null: none) and loads the plug-in the first time.</summary>
        public static PluginHost Open(string model)
        {
            if (host == null)
            {
                SeedSettings(false, true);
                host = new PluginHost();
                host.LoadPlugin(typeof(Command).Assembly);
                Dialogs.Run(host.OnLoaded, form => Dialogs.Click(form, "OK"));
            }
            if (model != null) host.OpenModel(model);
            return host;
        }

        /// <summary>
        /// Sets the licence state that a successful check-in leaves (true) or that a failed one leaves (false).
        /// Only tests do this: no start, setting or class of the program passes the check.
        /// </summary>
        public static void SetLicensed(bool bLicensed) =>
            typeof(Command).GetProperty("InvalidLic", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, !bLicensed);

        /// <summary>Runs a ribbon command; each dialog it opens goes to <paramref name="handle"/>. Returns the message boxes' texts.</summary>
        public static List<string> Run(string commandId, Action<Form> handle) =>
            Dialogs.Run(() => host.ExecuteCommand(commandId), handle);
    }
}
