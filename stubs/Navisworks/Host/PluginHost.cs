// Stand-in for Navisworks loading a plug-in: NavisHost.exe PLUGIN.dll MODEL opens the model, loads the plug-in's
// [Plugin] classes, calls each EventWatcherPlugin.OnLoaded, runs the WinForms message loop with the main window, and
// reads command ids (the plug-in's [Command] ids, ID_Button_...) from stdin at a prompt; each is run by
// CommandHandlerPlugin.ExecuteCommand on the UI thread. QUIT (or the end of the input) calls OnUnloading and ends.
// PluginHost does the same in-process for tests: OpenModel, LoadPlugin, OnLoaded, ExecuteCommand, OnUnloading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
            var host = new PluginHost();
            if (!host.OpenModel(args[1]))
            {
                Console.Error.WriteLine("モデルを開けません: " + args[1]);
                return 1;
            }
            host.LoadPlugin(args[0]);

            var mainWindow = (Form)Autodesk.Navisworks.Api.Application.Gui.MainWindow;
            bool bIsUnloaded = false;
            mainWindow.Shown += (s, e) =>
            {
                host.OnLoaded();
                new Thread(() =>
                {
                    host.ReadCommands(Console.In, Console.Out, mainWindow);
                    mainWindow.Invoke(new Action(() => { host.OnUnloading(); bIsUnloaded = true; mainWindow.Close(); }));
                }) { IsBackground = true }.Start();
            };
            System.Windows.Forms.Application.Run(mainWindow);
            if (!bIsUnloaded) host.OnUnloading();
            return 0;
        }

        /// <summary>
        /// プロンプトでコマンドIDを読み、UIスレッドで実行する（QUIT か入力の終わりまで）
        /// </summary>
        private void ReadCommands(TextReader input, TextWriter output, Control ui)
        {
            output.WriteLine("コマンド一覧: " + string.Join(", ", CommandIds) + ", QUIT");
            while (true)
            {
                output.Write("コマンドID: ");
                output.Flush();
                string strLine = input.ReadLine()?.Trim();
                if (strLine == null || strLine.Equals("QUIT", StringComparison.OrdinalIgnoreCase)) return;
                if (strLine.Length == 0) continue;
                ui.Invoke(new Action(() =>
                {
                    try { ExecuteCommand(strLine); }
                    catch (Exception ex) { output.WriteLine(ex.Message); }
                }));
            }
        }
    }
}
