// Stand-in for Navisworks loading a plug-in: NavisHost.exe PLUGIN.dll MODEL opens the model, loads the plug-in's
// [Plugin] classes, shows the main window, calls each EventWatcherPlugin.OnLoaded, and reads command ids (the plug-in's
// [Command] ids, ID_Button_...) from stdin at a prompt; each is run by CommandHandlerPlugin.ExecuteCommand on this STA
// thread, which keeps processing messages between commands. QUIT (or the end of the input) calls OnUnloading and ends.
// Each form that opens prints its title, text and buttons; while a modal one is open, a line of stdin clicks its button
// (or check box) of that text (at the end of input it is closed).
// PluginHost does the same in-process for tests: OpenModel, LoadPlugin, OnLoaded, ExecuteCommand, OnUnloading.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;

namespace NavisHost
{
    /// <summary>
    /// プラグインを読み込んで実行するホスト
    /// </summary>
    public class PluginHost
    {
        private readonly Dictionary<string, CommandHandlerPlugin> _dictIdAndHandler = new Dictionary<string, CommandHandlerPlugin>();
        private readonly List<EventWatcherPlugin> _watchers = new List<EventWatcherPlugin>();

        /// <summary>
        /// 開いているドキュメント
        /// </summary>
        public Document Document => Autodesk.Navisworks.Api.Application.ActiveDocument;

        /// <summary>
        /// 読み込んだプラグインのコマンドID
        /// </summary>
        public IReadOnlyList<string> CommandIds => _dictIdAndHandler.Keys.ToList();

        /// <summary>
        /// モデル（図面ファイルまたは保存したドキュメント）を開く
        /// </summary>
        public bool OpenModel(string path) => Document.TryOpenFile(path);

        public void LoadPlugin(string dllPath) => LoadPlugin(Assembly.LoadFrom(Path.GetFullPath(dllPath)));

        /// <summary>
        /// [Plugin] の付いたクラスを作成し、コマンドIDと起動・終了時の呼び出し先を登録する
        /// </summary>
        public void LoadPlugin(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }

            foreach (Type type in types.Where(t => !t.IsAbstract && t.GetCustomAttribute<PluginAttribute>() != null))
            {
                if (typeof(CommandHandlerPlugin).IsAssignableFrom(type))
                {
                    var handler = (CommandHandlerPlugin)Activator.CreateInstance(type);
                    foreach (CommandAttribute cmd in type.GetCustomAttributes<CommandAttribute>())
                        _dictIdAndHandler[cmd.Id] = handler;
                }
                else if (typeof(EventWatcherPlugin).IsAssignableFrom(type))
                {
                    _watchers.Add((EventWatcherPlugin)Activator.CreateInstance(type));
                }
            }
        }

        public void OnLoaded() => _watchers.ForEach(w => w.OnLoaded());

        /// <summary>
        /// コマンドIDのボタンを押したように実行する
        /// </summary>
        public int ExecuteCommand(string commandId)
        {
            if (!_dictIdAndHandler.TryGetValue(commandId, out CommandHandlerPlugin handler))
                throw new KeyNotFoundException("コマンドが見つかりません: " + commandId);
            return handler.ExecuteCommand(commandId);
        }

        public void OnUnloading() => _watchers.ForEach(w => w.OnUnloading());

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("使い方: NavisHost.exe PLUGIN.dll MODEL");
                return 2;
            }
            // 日本語を、ロケールによらず UTF-8 で出す
            Console.OutputEncoding = new UTF8Encoding(false);
            var host = new PluginHost();
            if (!host.OpenModel(args[1]))
            {
                Console.Error.WriteLine("モデルを開けません: " + args[1]);
                return 1;
            }
            host.LoadPlugin(args[0]);

            // 標準入力は別スレッドで読み、待つ間もメッセージを処理する
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            AnswerDialogs(lines);

            ((Form)Autodesk.Navisworks.Api.Application.Gui.MainWindow).Show();
            host.OnLoaded();
            Console.WriteLine("コマンド一覧: " + string.Join(", ", host.CommandIds) + ", QUIT");
            while (true)
            {
                Console.Write("コマンドID: ");
                string input;
                while (!lines.TryTake(out input, 20))
                {
                    if (lines.IsCompleted) break;
                    System.Windows.Forms.Application.DoEvents();
                }
                input = input?.Trim() ?? "QUIT";
                if (Console.IsInputRedirected) Console.WriteLine(input);
                if (input.Equals("QUIT", StringComparison.OrdinalIgnoreCase)) break;
                if (input.Length == 0) continue;
                try { host.ExecuteCommand(input); }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
            }
            host.OnUnloading();
            return 0;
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
                List<Form> forms = System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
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
