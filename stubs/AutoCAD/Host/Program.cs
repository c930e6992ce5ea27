// Stand-in for AutoCAD itself: AcadHost.exe PLUGIN.dll [DRAWING] opens the drawing (an empty unnamed one
// without DRAWING), loads the plug-in, then prints "Command: " and runs the command names read from stdin
// until QUIT or the end of input. WinForms runs on this STA thread; between commands it keeps processing
// messages so that modeless forms (palettes, progress) stay live. Each form that opens prints its title, text
// and buttons; while a modal one is open, a line of stdin clicks its button (or check box) of that text
// (at the end of input it is closed).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AcadHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("使い方: AcadHost.exe PLUGIN.dll [DRAWING]");
                return 1;
            }
            // コマンド ラインの日本語を、ロケールによらず UTF-8 で出す
            Console.OutputEncoding = new UTF8Encoding(false);
            // 標準入力は別スレッドで読み、待つ間もメッセージを処理する
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            AnswerDialogs(lines);

            Host.Open(args.Length > 1 ? args[1] : null);
            Host.Load(Assembly.LoadFrom(Path.GetFullPath(args[0])));

            while (true)
            {
                Console.Write("Command: ");
                string input;
                while (!lines.TryTake(out input, 20))
                {
                    if (lines.IsCompleted) break;
                    Application.DoEvents();
                    Host.Run("");
                }
                if (input == null) input = "QUIT";
                if (Console.IsInputRedirected) Console.WriteLine(input);
                if (!Host.Run(input)) return 0;
            }
        }

        /// <summary>
        /// 開いたフォームのタイトル・文字・ボタンを出し、開いているモーダル ダイアログでは標準入力の一行と同じ文字のボタンを押す
        /// </summary>
        private static void AnswerDialogs(BlockingCollection<string> lines)
        {
            HashSet<Form> seen = new HashSet<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                List<Form> forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                foreach (Form form in forms.Where(seen.Add))
                {
                    // メッセージ ボックス(Mono の MessageBoxForm)は本文、他のフォームはラベルの文字
                    string text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string
                        ?? string.Join(" ", All(form).OfType<Label>().Select(l => l.Text));
                    Console.WriteLine($"\n[{form.Text}] {text} ({string.Join(" / ", All(form).OfType<ButtonBase>().Select(b => b is CheckBox c ? (c.Checked ? "[x] " : "[ ] ") + b.Text : b.Text))})");
                }
                Form dialog = forms.LastOrDefault(f => f.Modal);
                if (dialog == null) return;
                if (!lines.TryTake(out string input))
                {
                    // 入力が終わっていれば、答えのないダイアログは閉じる
                    if (lines.IsCompleted) dialog.Close();
                    return;
                }
                Console.WriteLine("> " + input);
                ButtonBase button = All(dialog).OfType<ButtonBase>().FirstOrDefault(b => b.Text == input.Trim());
                if (button is CheckBox box) box.Checked = !box.Checked;
                else if (button is Button btn) btn.PerformClick();
                else Console.WriteLine($"ボタン \"{input.Trim()}\" はありません。");
            };
            timer.Start();
        }

        private static IEnumerable<Control> All(Control root) =>
            root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }
}
