// Stand-in for Navisworks: the application object, its GUI and the main window (a plain form listing the model's
// items; selecting rows there sets the document's current selection, as picking objects in Navisworks does).
using System;
using System.Linq;
using System.Windows.Forms;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// Navisworks アプリケーション
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// アクティブなドキュメント（この代替では常に1つ）
        /// </summary>
        public static Document ActiveDocument { get; } = new Document();

        /// <summary>
        /// GUI
        /// </summary>
        public static ApplicationParts.ApplicationGui Gui { get; } = new ApplicationParts.ApplicationGui();
    }
}

namespace Autodesk.Navisworks.Api.ApplicationParts
{
    /// <summary>
    /// アプリケーションのGUI
    /// </summary>
    public class ApplicationGui
    {
        /// <summary>
        /// Navisworks already has its main window when plug-ins run, but this stub builds the form
        /// only when MainWindow is first read.
        /// </summary>
        private Controls.MainWindowForm _mainWindow;

        internal ApplicationGui() { }

        /// <summary>
        /// メインウィンドウ（最初に使われたスレッドで作成される）
        /// </summary>
        public IWin32Window MainWindow => _mainWindow ?? (_mainWindow = new Controls.MainWindowForm(Application.ActiveDocument));
    }
}

namespace Autodesk.Navisworks.Api.Controls
{
    /// <summary>
    /// メインウィンドウ：モデルのアイテム一覧。行の選択がドキュメントの現在の選択になる。
    /// </summary>
    public class MainWindowForm : Form
    {
        private readonly Document _doc;
        private readonly ListBox _lst = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
        private bool _bIsSyncing;

        internal MainWindowForm(Document doc)
        {
            _doc = doc;
            Width = 480;
            Height = 600;
            Controls.Add(_lst);
            _lst.SelectedIndexChanged += (s, e) =>
            {
                if (_bIsSyncing) return;
                _doc.CurrentSelection.CopyFrom(_lst.SelectedItems.Cast<Row>().Select(r => r.Item));
            };
            _doc.FileNameChanged += (s, e) => Fill();
            _doc.CurrentSelection.Changed += (s, e) => SyncSelection();
            _doc.ActiveView.Focused += (s, e) => { if (_lst.SelectedIndex >= 0) _lst.TopIndex = _lst.SelectedIndex; };
            Fill();
        }

        /// <summary>
        /// モデルのアイテムを階層順に並べる
        /// </summary>
        private void Fill()
        {
            Text = "Navisworks (stand-in) - " + (string.IsNullOrEmpty(_doc.FileName) ? "無題" : System.IO.Path.GetFileName(_doc.FileName));
            _bIsSyncing = true;
            _lst.Items.Clear();
            foreach (ModelItem item in _doc.Models.RootItemDescendantsAndSelf)
                _lst.Items.Add(new Row(item));
            _bIsSyncing = false;
        }

        private void SyncSelection()
        {
            _bIsSyncing = true;
            var selected = new System.Collections.Generic.HashSet<ModelItem>(_doc.CurrentSelection.SelectedItems.DescendantsAndSelf);
            for (int i = 0; i < _lst.Items.Count; i++)
                _lst.SetSelected(i, selected.Contains(((Row)_lst.Items[i]).Item));
            _bIsSyncing = false;
        }

        private class Row
        {
            public readonly ModelItem Item;
            public Row(ModelItem item) { Item = item; }

            public override string ToString()
            {
                int level = 0;
                for (ModelItem p = Item.Parent; p != null; p = p.Parent) level++;
                string handle = Item.PropertyCategories.FindPropertyByName("LcOaEntityHandle", "LcOaNat64AttributeValue")?.Value.ToDisplayString();
                return new string(' ', level * 4) + Item.DisplayName + (handle == null ? "" : " [" + handle + "]");
            }
        }
    }
}
