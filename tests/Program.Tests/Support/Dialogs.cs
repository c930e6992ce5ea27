using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The plug-ins and their hosts keep static state (the open drawing or model, the registry): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Drives the dialogs that a command opens, in-process, as a user would.</summary>
    public static class Dialogs
    {
        /// <summary>The text of a message box (Mono's MessageBoxForm); null for any other form.</summary>
        public static string MessageText(Form form) =>
            form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string;

        /// <summary>The control of that name anywhere in the form.</summary>
        public static T Find<T>(Control root, string name) where T : Control =>
            root.Controls.Find(name, true).OfType<T>().First();

        /// <summary>Clicks the button whose text is <paramref name="text"/> (a message box's "OK", "Yes", "No", "Cancel").</summary>
        public static void Click(Control root, string text)
        {
            Button button = All(root).OfType<Button>().First(b => b.Text == text);
            button.PerformClick();
        }

        /// <summary>Answers an open file dialog (Mono's FileDialog form) with <paramref name="paths"/> and presses its open button.</summary>
        public static void ChooseFiles(Form form, params string[] paths)
        {
            object dlg = form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            T Field<T>(string name) => (T)typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
            Field<ComboBox>("fileNameComboBox").Text = paths.Length == 1 ? paths[0] : string.Join(" ", paths.Select(p => "\"" + System.IO.Path.GetFileName(p) + "\""));
            Field<Button>("openSaveButton").PerformClick();
        }

        /// <summary>Calls a protected event raiser (OnKeyDown, OnCellMouseClick ...) of a control, as the window system does.</summary>
        public static void Raise(Control c, string method, EventArgs e) =>
            c.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });

        /// <summary>Every control inside <paramref name="root"/>, at any depth.</summary>
        public static IEnumerable<Control> All(Control root) =>
            root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>
        /// Runs <paramref name="action"/>; each form that opens meanwhile is handed once to <paramref name="handle"/>.
        /// Returns the texts of the message boxes seen, in order. A dialog left open past the deadline is closed, and the test fails.
        /// </summary>
        public static List<string> Run(Action action, Action<Form> handle, int deadlineSeconds = 120)
        {
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var messages = new List<string>();
            var watch = Stopwatch.StartNew();
            bool bTimedOut = false;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (watch.Elapsed.TotalSeconds > deadlineSeconds && form.Modal)
                    {
                        bTimedOut = true;
                        form.Close();
                        continue;
                    }
                    if (!form.Visible || !seen.Add(form)) continue;
                    string msg = MessageText(form);
                    if (msg != null) messages.Add(msg);
                    handle(form);
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            Assert.False(bTimedOut, "a dialog stayed open: " + string.Join(" / ", messages));
            return messages;
        }
    }

    /// <summary>
    /// Writes a workbook through a plug-in's own Excel writer (the ExportExcelFile of <see cref="Acad"/> or <see cref="Navis"/>),
    /// protected with that plug-in's password when <paramref name="bProtected"/>, so that the other plug-in must open it as it is.
    /// A sheet's type is a name of the writer's SHEET_TYPE; cells are written as text, null and "" left empty.
    /// </summary>
    public static class PluginWorkbook
    {
        public const string Acad = "AttributeInfoManagement.ExcelIO, AttributeInfoManagement", Navis = "AttributeInfoViewer.FileIO, AttributeInfoViewer";

        public static void Write(string writer, string path, bool bProtected, params (string Sheet, string SheetType, object[][] Rows)[] sheets)
        {
            MethodInfo export = Type.GetType(writer, true).GetMethod("ExportExcelFile", BindingFlags.Public | BindingFlags.Static);
            ParameterInfo[] ps = export.GetParameters();
            Type dictType = ps.Single(p => p.ParameterType.IsGenericType).ParameterType, tupleType = dictType.GetGenericArguments()[1];
            var dict = (System.Collections.IDictionary)Activator.CreateInstance(dictType);
            foreach (var (sheet, type, rows) in sheets)
            {
                var cells = new string[rows.Length, rows.Max(r => r.Length)];
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        cells[r, c] = rows[r][c] as string == "" ? null : Convert.ToString(rows[r][c], System.Globalization.CultureInfo.InvariantCulture);
                dict.Add(sheet, Activator.CreateInstance(tupleType, cells, Enum.Parse(tupleType.GetGenericArguments()[1], type)));
            }
            // The progress form (the AutoCAD plug-in's writer needs one) is made with default arguments and never shown.
            object Progress(Type t) => t.GetConstructors()[0].Invoke(t.GetConstructors()[0].GetParameters().Select(x => x.ParameterType.IsValueType ? Activator.CreateInstance(x.ParameterType) : null).ToArray());
            object[] args = ps.Select(p => p.ParameterType == typeof(string) ? path : p.ParameterType == dictType ? dict : p.ParameterType == typeof(bool) ? (object)bProtected
                : p.IsOut ? null : Progress(p.ParameterType)).ToArray();
            int result = (int)export.Invoke(null, args);
            Assert.True(result == 1, path + ": " + args[Array.FindIndex(ps, p => p.IsOut)]);
        }
    }
}
