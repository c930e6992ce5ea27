using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using AttributeInfoViewer;
using ClosedXML.Excel;

namespace Program.Tests.Navis
{
    /// <summary>
    /// A model whose items carry the property sets of a control file's group (道路: key list + 基本情報 + 工程), the control
    /// file and the group's property-set definition workbook beside it (the layout the AutoCAD plug-in writes), and the
    /// extended-data list (FormExtendedDataLst) opened through the ribbon and loaded from that model.
    /// </summary>
    public static class ListFixture
    {
        public const string Grp = "道路";
        public const string CtrlName = "ctrl.xlsx";

        /// <summary>The model of the last <see cref="CopyModel"/>.</summary>
        public static string Model { get; private set; }

        /// <summary>The model's items: handle, type, 道路_基本情報 (名称, 延長, 材質, 参照) and 道路_工程 (タスク名, タスクタイプ, 計画開始日, 計画終了日).</summary>
        public static readonly (string Handle, string Type, string[] Basic, string[] Work)[] Items =
        {
            ("1A0", "LINE", new[] { "車道中心線", "100", "アスファルト", "参照.txt" }, new[] { "舗装工", "構築", "2025/04/01", "2025/06/30" }),
            ("1A1", "LWPOLYLINE", new[] { "路肩", "100", "コンクリート", "" }, null),
            ("1A2", "3DSOLID", new[] { "擁壁", "10", "鉄筋コンクリート", "" }, new[] { "擁壁工", "構築", "2025/03/01", "2025/03/31" }),
            ("1A3", "POINT", null, null),
        };

        /// <summary>
        /// A model (sample.dwg, the stand-in's drawing format, the sets of the sample model plus the group's key list) in a
        /// folder of its own, with 参照.txt, the control file and the group's definition workbook beside it.
        /// </summary>
        public static string CopyModel()
        {
            string dir = Path.Combine(Path.GetTempPath(), "navis-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Model = Path.Combine(dir, "sample.dwg");
            string[] basic = { "名称", "延長", "材質", "参照" }, work = { "タスク名", "タスクタイプ", "計画開始日", "計画終了日" };
            XElement Set(string name, string[] pros, string[] vals) => vals == null ? null : new XElement("PropertySet",
                new XAttribute("Definition", Grp + "_" + name), pros.Select((p, i) => new XElement("Value", new XAttribute("Property", p), vals[i])));
            new XElement("Drawing", new XElement("Entities", Items.Select(e => new XElement("Entity",
                new XAttribute("Handle", e.Handle), new XAttribute("Type", e.Type), new XAttribute("Layer", "道路"),
                Set("キーリスト", new[] { "基本情報", "工程" }, e.Basic == null ? null : new[] { "K" + e.Handle, e.Work == null ? "" : "K" + e.Handle }),
                Set("基本情報", basic, e.Basic), Set("工程", work, e.Work))))).Save(Model);
            File.WriteAllText(Path.Combine(dir, "参照.txt"), "参照");
            WriteGroupFiles(dir, Grp);
            return Model;
        }

        /// <summary>
        /// The control file (ctrl.xlsx) naming the group and its definition workbook (道路_プロパティセット定義.xlsx), written and
        /// protected by the AutoCAD plug-in's own writer as its CreateControlFile does.
        /// </summary>
        public static void WriteGroupFiles(string dir, string grp)
        {
            PluginWorkbook.Write(PluginWorkbook.Acad, Path.Combine(dir, CtrlName), true, ("ctrl", "Ctrl", new[]
            {
                new[] { "対象DWGファイル" }, new[] { "sample.dwg" }, new[] { "属性付与条件ファイル" }, new[] { "" },
                new[] { "属性情報ファイル名", "グループ名", "プロパティセット定義ファイル" },
                new[] { grp + ".xlsx", grp, grp + "_プロパティセット定義.xlsx" },
            }));
            string[] head = { "属性情報ヘッダー", "属性名称", "データ型", "キーフラグ" };
            PluginWorkbook.Write(PluginWorkbook.Acad, Path.Combine(dir, grp + "_プロパティセット定義.xlsx"), true,
                ("リスト", "Lst", new[] { new[] { "属性種別", "枝番" }, new[] { "基本情報", "0" }, new[] { "工程", "0" } }),
                ("基本情報", "Tpl", Columns(head, new[] { "", "名称", "文字", "1" }, new[] { "", "延長", "数値", "0" },
                    new[] { "", "材質", "文字", "0" }, new[] { "", "参照", "外部参照", "0" })),
                ("工程", "Tpl", Columns(head, new[] { "", "タスク名", "文字", "1" }, new[] { "", "タスクタイプ", "文字", "0" },
                    new[] { "", "計画開始日", "文字", "0" }, new[] { "", "計画終了日", "文字", "0" })));
        }

        static string[][] Columns(params string[][] cols) =>
            Enumerable.Range(0, cols[0].Length).Select(r => cols.Select(c => c[r]).ToArray()).ToArray();

        /// <summary>Writes a workbook, one sheet per (name, rows).</summary>
        public static void Book(string path, params (string Sheet, string[][] Rows)[] sheets)
        {
            using (var wb = new XLWorkbook())
            {
                foreach (var (name, rows) in sheets)
                {
                    IXLWorksheet ws = wb.AddWorksheet(name);
                    for (int r = 0; r < rows.Length; r++)
                        for (int c = 0; c < rows[r].Length; c++)
                            if (rows[r][c] != "") ws.Cell(r + 1, c + 1).Value = rows[r][c];
                }
                wb.SaveAs(path);
            }
        }

        /// <summary>Sets one cell of a workbook (to add a faulty row or entry to a written file).</summary>
        public static void SetCell(string path, string sheet, string cell, string value)
        {
            using (var wb = new XLWorkbook(path))
            {
                wb.Worksheet(sheet).Cell(cell).Value = value;
                wb.Save();
            }
        }

        /// <summary>Opens the list through the ribbon (licensed, on <paramref name="model"/>) and returns it.</summary>
        public static FormExtendedDataLst OpenList(string model)
        {
            foreach (Form left in Application.OpenForms.OfType<FormExtendedDataLst>().ToList()) Close(left);
            NavisSession.Open(model);
            NavisSession.SetLicensed(true);
            NavisSession.Run("ID_Button_ShowExtendedDataLst", f => { });
            return Application.OpenForms.OfType<FormExtendedDataLst>().Last();
        }

        /// <summary>
        /// The list after 読込 from a fresh model copy: control file picked, group 道路 chosen, one tab per property set.
        /// </summary>
        public static FormExtendedDataLst OpenLoadedList()
        {
            FormExtendedDataLst list = OpenList(CopyModel());
            Load(list);
            return list;
        }

        /// <summary>Picks the control file (btn_SelectCtrl; default: the model's), keeps the first group and clicks 読込. Returns the message boxes' texts.</summary>
        public static List<string> Load(Form list, string ctrlPath = null)
        {
            List<string> msgs = Click(list, "btn_SelectCtrl", f => Answer(f, ctrlPath ?? Path.Combine(Path.GetDirectoryName(Model), CtrlName)));
            msgs.AddRange(Click(list, "btn_ShowList", f => Answer(f, null)));
            return msgs;
        }

        /// <summary>
        /// Answers a dialog: a file dialog with <paramref name="path"/>; a question with No (no log shown, nothing saved), but
        /// Yes to loading from the model a group that has a check file; a message with OK.
        /// </summary>
        public static void Answer(Form f, string path)
        {
            string msg = Dialogs.MessageText(f);
            if (f.GetType().FullName.Contains("CommonDialog")) Dialogs.ChooseFiles(f, path);
            else if (msg != null) Dialogs.Click(f, msg.Contains("実行しますか") ? "Yes" : Dialogs.All(f).OfType<Button>().Any(b => b.Text == "No") ? "No" : "OK");
        }

        /// <summary>
        /// Clicks a button of the list as a user would and waits until what it started (a load's awaited steps) is done;
        /// each dialog goes to <paramref name="handle"/>. Returns the message boxes' texts.
        /// </summary>
        public static List<string> Click(Form list, string button, Action<Form> handle) => Dialogs.Run(() =>
        {
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Dialogs.Find<Button>(list, button).PerformClick();
            Pump();
        }, handle);

        /// <summary>Runs the message loop until no progress window is open.</summary>
        public static void Pump()
        {
            var watch = Stopwatch.StartNew();
            do Application.DoEvents();
            while (Application.OpenForms.OfType<FormProgress>().Any() && watch.Elapsed.TotalSeconds < 60);
        }

        /// <summary>The rows of a tab's grid, each as its cells' values joined by ",".</summary>
        public static string[] Rows(Form list, string tab) => Dialogs.Find<TabControl>(list, "tbc_Main").TabPages.Cast<TabPage>().First(p => p.Text == tab)
            .Controls.OfType<DataGridView>().First().Rows.Cast<DataGridViewRow>().Select(r => string.Join(",", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray();

        /// <summary>The grid of the selected tab.</summary>
        public static DataGridView Grid(Form list) => Dialogs.Find<TabControl>(list, "tbc_Main").SelectedTab.Controls.OfType<DataGridView>().First();

        /// <summary>Edits a cell of the selected tab as a user does: right-click (edit mode when editing is on), type, commit. Returns the message boxes' texts.</summary>
        public static List<string> Edit(Form list, int col, int row, string text) => Dialogs.Run(() =>
        {
            DataGridView g = Grid(list);
            Dialogs.Raise(g, "OnCellMouseClick", new DataGridViewCellMouseEventArgs(col, row, 1, 1, new MouseEventArgs(MouseButtons.Right, 1, 1, 1, 0)));
            if (g.EditingControl == null) return;
            g.EditingControl.Text = text;
            g.NotifyCurrentCellDirty(true);
            g.EndEdit();
        }, f => Answer(f, null));

        /// <summary>Presses keys on the list (its KeyPreview handler gets them). Returns the message boxes' texts.</summary>
        public static List<string> Key(Form list, Keys keys) => Dialogs.Run(() => Dialogs.Raise(list, "OnKeyDown", new KeyEventArgs(keys)), f => Answer(f, null));

        /// <summary>Closes the list, declining to save changed values. Returns the message boxes' texts.</summary>
        public static List<string> Close(Form list) => Dialogs.Run(list.Close, f => Answer(f, null));
    }
}
