using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AcadHost;
using AttributeInfoManagement;
using Autodesk.AutoCAD.ApplicationServices;
using Microsoft.Win32;

namespace Program.Tests.Acad
{
    /// <summary>
    /// Starts the AutoCAD plug-in in the stand-in host, as AcadHost.exe does: open a drawing, load the plug-in once
    /// (its Initialize runs), run commands and drive their dialogs.
    /// </summary>
    public static class AcadSession
    {
        static bool bLoaded;

        /// <summary>What the plug-in's start (its Initialize, at the first load) printed on the command line.</summary>
        public static string StartOutput { get; private set; }

        /// <summary>The host's folder (the sample drawing lies there).</summary>
        public static string HostDir => Path.GetDirectoryName(new Uri(typeof(Host).Assembly.CodeBase).LocalPath);

        /// <summary>A copy of the sample drawing in a folder of its own.</summary>
        public static string CopySample()
        {
            string dir = Path.Combine(Path.GetTempPath(), "acad-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "sample.dwg");
            File.Copy(Path.Combine(HostDir, "sample.dwg"), path);
            return path;
        }

        /// <summary>Stores the automatic check-in setting, so that no first-start question blocks a test.</summary>
        public static void SeedAutoCheckIn(bool bOn)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\alnovel\\aim\\20" + Common.PubDefine.C3DVer))
            {
                key.SetValue("aci", BitConverter.GetBytes(bOn ? 1 : 0), RegistryValueKind.Binary);
            }
        }

        /// <summary>Opens the drawing (null: an unnamed one) and loads the plug-in the first time.</summary>
        public static Document Open(string drawing)
        {
            Document doc = Host.Open(drawing);
            if (!bLoaded)
            {
                SeedAutoCheckIn(false);
                bLoaded = true;
                StartOutput = Capture(() => Dialogs.Run(() => Host.Load(typeof(Command).Assembly), form => Dialogs.Click(form, "OK"))).Output;
            }
            return doc;
        }

        /// <summary>
        /// Sets the licence state that a successful check-in leaves (true) or that a failed one leaves (false).
        /// Only tests do this: no start, setting or class of the program passes the check.
        /// </summary>
        public static void SetLicensed(bool bLicensed) =>
            typeof(Command).GetProperty("InvalidLic", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, !bLicensed);

        /// <summary>Runs a command; each dialog it opens goes to <paramref name="handle"/>. Returns the message boxes' texts and what the command line printed.</summary>
        public static (List<string> Messages, string Output) Run(string command, Action<Form> handle) =>
            Capture(() => Dialogs.Run(() => Host.Run(command), handle));

        static (T Result, string Output) Capture<T>(Func<T> action)
        {
            TextWriter stdout = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                return (action(), output.ToString());
            }
            finally
            {
                Console.SetOut(stdout);
            }
        }
    }
}
