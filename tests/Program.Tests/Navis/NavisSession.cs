using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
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

        /// <summary>The host's folder (the sample model lies in its NavisSample folder).</summary>
        public static string HostDir => Path.GetDirectoryName(new Uri(typeof(PluginHost).Assembly.CodeBase).LocalPath);

        /// <summary>A copy of the sample model in a folder of its own.</summary>
        public static string CopySample()
        {
            string dir = Path.Combine(Path.GetTempPath(), "navis-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "sample.dwg");
            File.Copy(Path.Combine(HostDir, "NavisSample", "sample.dwg"), path);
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

        /// <summary>The message boxes' texts of the plug-in's start (OnLoaded, at the first load).</summary>
        public static List<string> StartMessages { get; private set; }

        /// <summary>Opens the model (null: none, as Navisworks starts) and loads the plug-in the first time (its start answered with OK).</summary>
        public static PluginHost Open(string model)
        {
            if (host == null)
            {
                SeedSettings(false, true);
                host = new PluginHost();
                host.LoadPlugin(typeof(Command).Assembly);
                StartMessages = Start(form => Dialogs.Click(form, "OK"));
            }
            if (model != null) host.OpenModel(model);
            else ((System.Collections.IList)typeof(Autodesk.Navisworks.Api.DocumentParts.DocumentModels)
                .GetField("List", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Document.Models)).Clear();
            return host;
        }

        /// <summary>Runs the plug-in's start (OnLoaded) again as the host does, until it ends. Returns the message boxes' texts.</summary>
        public static List<string> Start(Action<Form> handle) => Dialogs.Run(() => Pumped(host.OnLoaded), handle);

        /// <summary>
        /// Sets the licence state that a successful check-in leaves (true) or that a failed one leaves (false).
        /// Only tests do this: no start, setting or class of the program passes the check.
        /// </summary>
        public static void SetLicensed(bool bLicensed) =>
            typeof(Command).GetProperty("InvalidLic", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, !bLicensed);

        /// <summary>Runs a ribbon command until it ends; each dialog it opens goes to <paramref name="handle"/>. Returns the message boxes' texts.</summary>
        public static List<string> Run(string commandId, Action<Form> handle) =>
            Dialogs.Run(() => Pumped(() => host.ExecuteCommand(commandId)), handle);

        /// <summary>Runs <paramref name="action"/> and processes messages until the async void methods it started (OnLoaded, the licence commands) end.</summary>
        static void Pumped(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            var context = new CountingContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                action();
                while (context.Running > 0) { System.Windows.Forms.Application.DoEvents(); Thread.Sleep(5); }
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        /// <summary>Posts to the UI thread and counts the async void methods that run under it (they report their start and end to it).</summary>
        class CountingContext : SynchronizationContext
        {
            readonly SynchronizationContext ui = new WindowsFormsSynchronizationContext();
            public int Running;
            public override void Post(SendOrPostCallback d, object state) => ui.Post(d, state);
            public override void Send(SendOrPostCallback d, object state) => ui.Send(d, state);
            public override void OperationStarted() => Running++;
            public override void OperationCompleted() => Running--;
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
