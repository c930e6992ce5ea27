// Stand-in for AutoCAD (Autodesk.AutoCAD.ApplicationServices[.Core]): the application with its main
// window and its one open document, dialogs shown as WinForms dialogs (ShowModalDialog = Form.ShowDialog,
// ShowModelessDialog = Form.Show), and the document events that the host raises.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>
    /// アプリケーション
    /// </summary>
    public static class Application
    {
        private static Window Main;

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>
        /// メイン ウィンドウ(最初に使ったスレッドで作る、表示しないフォーム)
        /// </summary>
        public static Window MainWindow => Main ?? (Main = new Window(new Form { Text = "AutoCAD", ShowInTaskbar = false }));
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>
    /// アプリケーション
    /// </summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        public static Window MainWindow => Core.Application.MainWindow;

        /// <summary>
        /// メイン ウィンドウを親にしてモーダルで表示する
        /// </summary>
        public static DialogResult ShowModalDialog(Form formToShow) => ShowModalDialog(MainWindow.Handle, formToShow, true);

        /// <summary>
        /// モーダルで表示する(persist の位置と大きさの記憶はしない)
        /// </summary>
        public static DialogResult ShowModalDialog(IntPtr owner, Form formToShow, bool persist)
        {
            Control ctrlOwner = Control.FromHandle(owner);
            return ctrlOwner == null ? formToShow.ShowDialog() : formToShow.ShowDialog(ctrlOwner);
        }

        /// <summary>
        /// モードレスで表示する(persist の位置と大きさの記憶はしない)
        /// </summary>
        public static void ShowModelessDialog(IntPtr owner, Form formToShow, bool persist)
        {
            Control ctrlOwner = Control.FromHandle(owner);
            if (ctrlOwner == null) formToShow.Show();
            else formToShow.Show(ctrlOwner);
        }
    }

    /// <summary>
    /// 開いている図面(スタンドインでは一度に一つ)
    /// </summary>
    public class DocumentCollection
    {
        internal DocumentCollection() { }

        /// <summary>
        /// Only the host changes the active document, through Activate; AutoCAD also lets a plug-in
        /// assign MdiActiveDocument to switch drawings, but this stub has no setter for it.
        /// </summary>
        public Document MdiActiveDocument { get; private set; }

        public event DocumentCollectionEventHandler DocumentActivated;

        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        /// <summary>
        /// 今の図面を閉じて、doc をアクティブにする(null なら閉じるだけ)
        /// </summary>
        internal void Activate(Document doc)
        {
            if (MdiActiveDocument != null) DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(MdiActiveDocument));
            MdiActiveDocument = doc;
            if (doc != null) DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(doc));
        }
    }

    /// <summary>
    /// 図面ウィンドウ
    /// </summary>
    public class Document
    {
        private Document(Database db, string name, bool bIsNamed)
        {
            Database = db;
            Name = name;
            IsNamedDrawing = bIsNamed;
            Editor = new Editor(this);
        }

        /// <summary>
        /// 図面ファイルを開く(null なら名前のない空の図面)
        /// </summary>
        internal static Document Open(string path)
        {
            if (path == null) return new Document(DrawingFile.CreateEmpty(), "Drawing1.dwg", false);
            string full = Path.GetFullPath(path);
            return new Document(DrawingFile.Load(full), full, true);
        }

        /// <summary>
        /// 図面ファイルに上書き保存する
        /// </summary>
        internal void Save() => DrawingFile.Save(Database, Database.Filename);

        public Database Database { get; }

        public Editor Editor { get; }

        /// <summary>
        /// 図面の名前(名前のある図面はファイルのフル パス)
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// ファイルに保存された図面か
        /// </summary>
        public bool IsNamedDrawing { get; }

        public TransactionManager TransactionManager => Database.TransactionManager;

        /// <summary>
        /// コマンドの外(パレットなど)から図面を変えるためにロックする。スタンドインでは図面を使うスレッドが一つなので、待つものはない
        /// </summary>
        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>
        /// 実行を待つコマンド入力(ホストが今のコマンドの後に実行する)
        /// </summary>
        internal readonly Queue<string> PendingInput = new Queue<string>();

        /// <summary>
        /// コマンド文字列を、今のコマンドが終わった後に実行するよう送る(空白と改行は Enter)
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // The three flags are ignored, and the text is always queued for the host to run after
            // the current command. AutoCAD instead uses echoCommand to decide whether the command
            // appears on the command line.
            PendingInput.Enqueue(command);
        }

        public event CommandEventHandler CommandEnded;

        public event LayoutSwitchedEventHandler LayoutSwitched;

        internal void OnCommandEnded(string name) => CommandEnded?.Invoke(this, new CommandEventArgs(name));

        internal void OnLayoutSwitched() => LayoutSwitched?.Invoke(this, new LayoutSwitchedEventArgs());
    }

    /// <summary>
    /// 図面のロック(Dispose で解除)
    /// </summary>
    public sealed class DocumentLock : IDisposable
    {
        internal DocumentLock() { }

        public void Dispose() { }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document doc) { Document = doc; }

        public Document Document { get; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string name) { GlobalCommandName = name; }

        public string GlobalCommandName { get; }
    }

    public delegate void LayoutSwitchedEventHandler(object sender, LayoutSwitchedEventArgs e);

    public class LayoutSwitchedEventArgs : EventArgs
    {
        internal LayoutSwitchedEventArgs() { }
    }
}
