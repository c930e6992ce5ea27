// Stand-in for AutoCAD (Autodesk.AutoCAD.Windows): a window wraps a WinForms form (its handle, location
// and size), and a palette set is a plain form holding its controls, one tab each (its close button hides it).
using System;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// ウィンドウ
    /// </summary>
    public class Window
    {
        internal readonly Form Form;

        internal Window(Form form) { Form = form; }

        public IntPtr Handle => Form.Handle;

        public System.Windows.Point DeviceIndependentLocation => new System.Windows.Point(Form.Left, Form.Top);

        public System.Windows.Size DeviceIndependentSize => new System.Windows.Size(Form.Width, Form.Height);
    }

    /// <summary>
    /// パレットセットの表示スタイル
    /// </summary>
    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 0x2,
        ShowAutoHideButton = 0x4,
        ShowCloseButton = 0x8,
        Snappable = 0x20,
        ShowTabForSingle = 0x40,
    }

    /// <summary>
    /// ドッキングする辺
    /// </summary>
    public enum DockSides
    {
        None = 0,
        Right = 0x2000,
    }

    /// <summary>
    /// パレットセット：コントロールをタブに一つずつ持つフォーム
    /// </summary>
    public class PaletteSet : Window
    {
        private readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill };

        public PaletteSet(string name) : base(new Form { Text = name, ShowInTaskbar = false })
        {
            Form.Controls.Add(Tabs);
            // 閉じるボタンはパレットセットを隠すだけ(破棄しない)
            Form.FormClosing += (s, e) => { e.Cancel = true; Form.Hide(); };
        }

        public int Count => Tabs.TabPages.Count;

        public void Remove(int index) => Tabs.TabPages.RemoveAt(index);

        public PaletteSetStyles Style { get; set; }

        public DockSides Dock { get; set; }

        public bool Visible
        {
            get => Form.Visible;
            set => Form.Visible = value;
        }

        /// <summary>
        /// コントロールをタブにして加える
        /// </summary>
        public void Add(string name, Control control)
        {
            TabPage page = new TabPage(name);
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            Tabs.TabPages.Add(page);
        }

        public void Dispose() => Form.Dispose();
    }
}
