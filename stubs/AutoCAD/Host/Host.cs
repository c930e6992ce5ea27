// Stand-in for AutoCAD itself loading a plug-in: opens a drawing, loads the plug-in assembly, calls its
// IExtensionApplication.Initialize, and runs its [CommandMethod] commands by name (QSAVE saves the drawing,
// QUIT calls Terminate). Tests drive it in-process through this class; Program.cs reads the commands from stdin.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Acap = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Application = System.Windows.Forms.Application;

namespace AcadHost
{
    /// <summary>
    /// AutoCAD のスタンドイン：図面を開き、プラグインを読み込み、コマンドを実行する
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// コマンド名(大文字小文字を区別しない)とそのメソッド
        /// </summary>
        private static readonly Dictionary<string, MethodInfo> Commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// インスタンス メソッドのコマンドを持つクラスのインスタンス(クラスごとに一つ)
        /// </summary>
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        private static IExtensionApplication ExtApp;

        static Host()
        {
            // async void のメソッドの例外はメッセージ処理の中で出るので、AutoCAD のようにコマンド ラインに出して続ける
            Application.ThreadException += (s, e) => Console.WriteLine("\nエラーが発生しました: " + e.Exception);
        }

        /// <summary>
        /// 図面ファイルを開いてアクティブにする(null なら名前のない空の図面)。開いていた図面は閉じる
        /// </summary>
        public static Document Open(string drawing)
        {
            Context();
            _ = Acap.MainWindow.Handle;
            Document doc = Document.Open(drawing);
            Acap.DocumentManager.Activate(doc);
            return doc;
        }

        /// <summary>
        /// プラグインのコマンドを登録し、IExtensionApplication.Initialize を呼んで終わるまで待つ
        /// </summary>
        public static void Load(Assembly plugin)
        {
            // CommandClass 属性があればそのクラスだけ、なければすべての公開クラスからコマンドを探す
            Type[] classes = plugin.GetCustomAttributes<CommandClassAttribute>().Select(a => a.Type).ToArray();
            foreach (Type type in classes.Length > 0 ? classes : plugin.GetExportedTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
                {
                    foreach (CommandMethodAttribute attr in method.GetCustomAttributes<CommandMethodAttribute>()) Commands[attr.GlobalName] = method;
                }
            }

            Type appType = plugin.GetCustomAttribute<ExtensionApplicationAttribute>()?.Type
                ?? plugin.GetTypes().FirstOrDefault(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
            if (appType == null) return;
            ExtApp = (IExtensionApplication)Activator.CreateInstance(appType);
            Pump(ExtApp.Initialize);
        }

        /// <summary>
        /// コマンド行を実行する(空白と改行で区切った一つずつがコマンド)。続けて、コマンドが送った
        /// 文字列(SendStringToExecute)を実行する。QUIT で終わったら false
        /// </summary>
        public static bool Run(string input)
        {
            foreach (string name in (input ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Execute(name)) return false;
            }
            Document doc = Acap.DocumentManager.MdiActiveDocument;
            while (doc != null && doc.PendingInput.Count > 0)
            {
                if (!Run(doc.PendingInput.Dequeue())) return false;
            }
            return true;
        }

        /// <summary>
        /// 図面を閉じて、プラグインの Terminate を呼ぶ
        /// </summary>
        public static void Quit()
        {
            Acap.DocumentManager.Activate(null);
            ExtApp?.Terminate();
            ExtApp = null;
        }

        private static bool Execute(string input)
        {
            Document doc = Acap.DocumentManager.MdiActiveDocument;
            // 先頭の _ (英語名)と . (組み込みコマンド)は名前に含まない
            string name = input.TrimStart('_', '.', '-').ToUpperInvariant();
            switch (name)
            {
                case "QUIT":
                    // Quits without asking about unsaved changes, unlike AutoCAD, which prompts to
                    // save a modified drawing.
                    Quit();
                    return false;
                case "QSAVE":
                    // An unnamed drawing only gets a message here, where AutoCAD would open the
                    // Save As dialog.
                    if (doc.IsNamedDrawing) doc.Save();
                    else doc.Editor.WriteMessage("名前のない図面は上書き保存できません。\n");
                    break;
                case "REGEN":
                    // スタンドインは図面を描かないため、再作図するものはない
                    break;
                case "CTAB":
                    // スタンドインの図面はモデル空間だけなので、レイアウトの切り替えを知らせるだけ
                    doc.OnLayoutSwitched();
                    break;
                default:
                    if (!Commands.TryGetValue(name, out MethodInfo method))
                    {
                        doc.Editor.WriteMessage($"不明なコマンド \"{name}\" です。\n");
                        return true;
                    }
                    object target = null;
                    if (!method.IsStatic && !Instances.TryGetValue(method.DeclaringType, out target))
                    {
                        // One instance per class serves every drawing, unlike AutoCAD, which
                        // creates a separate instance for each open document.
                        Instances[method.DeclaringType] = target = Activator.CreateInstance(method.DeclaringType);
                    }
                    try
                    {
                        Pump(() => method.Invoke(target, null));
                    }
                    catch (TargetInvocationException ex)
                    {
                        doc.Editor.WriteMessage($"\nコマンド {name} でエラーが発生しました: {ex.InnerException}\n");
                    }
                    break;
            }
            Acap.DocumentManager.MdiActiveDocument?.OnCommandEnded(name);
            return true;
        }

        /// <summary>
        /// 処理を実行し、その中で始まった async void のメソッドが終わるまでメッセージを処理する
        /// </summary>
        private static void Pump(Action action)
        {
            PumpContext ctx = Context();
            action();
            while (ctx.Pending > 0)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Application.DoEvents();
        }

        /// <summary>
        /// このスレッドの同期コンテキスト(なければ入れる)
        /// </summary>
        private static PumpContext Context()
        {
            if (SynchronizationContext.Current is PumpContext ctx) return ctx;
            ctx = new PumpContext();
            SynchronizationContext.SetSynchronizationContext(ctx);
            return ctx;
        }

        /// <summary>
        /// WinForms の同期コンテキスト(継続をメッセージ処理で実行する)に、実行中の async void のメソッドを数える働きを加えたもの
        /// </summary>
        private sealed class PumpContext : SynchronizationContext
        {
            private readonly WindowsFormsSynchronizationContext WinForms = new WindowsFormsSynchronizationContext();
            private int nPending;

            internal int Pending => Volatile.Read(ref nPending);

            public override void OperationStarted() => Interlocked.Increment(ref nPending);

            public override void OperationCompleted() => Interlocked.Decrement(ref nPending);

            public override void Post(SendOrPostCallback d, object state) => WinForms.Post(d, state);

            public override void Send(SendOrPostCallback d, object state) => WinForms.Send(d, state);

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
