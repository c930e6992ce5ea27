/*
 * Drives the extended data list form end to end against the active Navisworks document, which
 * every test in the "NavisDocument" collection shares. ListFixture copies the model and group
 * files, opens the form, clicks its buttons and answers each dialog a click raises. Results are
 * checked in four ways: grid rows as comma-joined strings, the message texts a click returns, log
 * files, and check workbooks read back with ClosedXML. The helpers build paths beside the model,
 * pick model items by their flattened order, and capture the path the form hands to xdg-open. Two
 * methods of the internal DataConv type are reached by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AttributeInfoViewer;
using Autodesk.Navisworks.Api;
using ClosedXML.Excel;
using Xunit;
using Application = Autodesk.Navisworks.Api.Application;

namespace Program.Tests.Navis
{
    /// <summary>拡張データの確認・エクスポート（FormExtendedDataLst）：読込、確認ファイル、編集、確認、検索と、その規則</summary>
    [Collection("NavisDocument")]
    public class ExtendedDataListTests
    {
        /// <summary>
        /// Tab names in the order the form shows them after loading; tests use Tabs[1] for the
        /// basic-info set.
        /// </summary>
        static readonly string[] Tabs = { "道路_キーリスト", "道路_基本情報", "道路_工程" };
        /// <summary>
        /// Every path below is built under the model's folder, so the fixture's model path decides
        /// where logs and check files land.
        /// </summary>
        static string Dir => Path.GetDirectoryName(ListFixture.Model);
        /// <summary>
        /// Where btn_ExportCheck writes the check workbook and where the tests load it back from.
        /// </summary>
        static string CheckPath => Path.Combine(Dir, "sample確認ファイル", "sample_道路.xlsx");
        /// <summary>
        /// Path of a named log file in the log folder beside the model.
        /// </summary>
        static string Log(string name) => Path.Combine(Dir, "ログファイル", name);
        /// <summary>
        /// ElementAt(i + 1) skips the first element of the flattened tree, so Item(0) is the first
        /// item below it.
        /// </summary>
        static ModelItem Item(int i) => Application.ActiveDocument.Models.RootItemDescendantsAndSelf.ElementAt(i + 1);
        /// <summary>
        /// Each selected cell becomes "column/row" and the list is sorted, so assertions do not
        /// depend on selection order; selecting cells (0,1) and (0,0) gives { "0/0", "0/1" }.
        /// </summary>
        static string[] Selected(DataGridView g) => g.SelectedCells.Cast<DataGridViewCell>().Select(c => c.ColumnIndex + "/" + c.RowIndex).OrderBy(c => c).ToArray();
        static string[] Row(string path, string sheet, int row)
        {
            // Reads columns 1 to 6 of a 1-based row as strings; empty cells come back as "".
            using (var wb = new XLWorkbook(path)) return wb.Worksheet(sheet).Row(row).Cells(1, 6).Select(c => c.GetString()).ToArray();
        }

        /// <summary>Runs <paramref name="act"/> with an xdg-open stand-in first in PATH; returns what it was asked to open.</summary>
        static string Opened(Action act)
        {
            // PATH is kept so it can be restored; "opened" is the file the script writes.
            string bin = Path.Combine(Dir, "bin"), opened = Path.Combine(bin, "opened"), path = Environment.GetEnvironmentVariable("PATH");
            Directory.CreateDirectory(bin);
            // The script records its first argument, the path it was asked to open, in the
            // "opened" file.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > '" + opened + "'\n");
            // WaitForExit ensures the script is executable before the action can launch it.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            // The ':' separator is the Unix PATH form; prepending makes a lookup of xdg-open find
            // this script first.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            // The finally block restores PATH even when the action throws, so later tests see the
            // original PATH.
            try { act(); }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
            // The launch may finish after act returns, so this polls up to 50 times at 100 ms,
            // about 5 s; if the file never appears, ReadAllText throws and the test fails.
            for (int i = 0; i < 50 && !File.Exists(opened); i++) System.Threading.Thread.Sleep(100);
            // Trim drops the newline that echo appends.
            return File.ReadAllText(opened).Trim();
        }

        /// <summary>
        /// Plants two faults before loading: a control-file row with a file name but no group name,
        /// and an attribute type in the definition list that has no template sheet. Each fault must
        /// reach its own log, and both loads must still succeed.
        /// </summary>
        [Fact]
        public void Load_FromModel_OneTabPerSetAndRowPerObject_WithTheLogs()
        {
            ListFixture.CopyModel();
            string def = Path.Combine(Dir, "道路_プロパティセット定義.xlsx");
            ListFixture.SetCell(Path.Combine(Dir, ListFixture.CtrlName), "Sheet1", "A7", "橋.xlsx"); // 行にグループ名がない
            ListFixture.SetCell(def, "リスト", "A4", "付帯"); // テンプレートシートのない属性種別
            ListFixture.SetCell(def, "リスト", "B4", "0");
            FormExtendedDataLst list = ListFixture.OpenList(ListFixture.Model);

            // Click returns the message texts shown during the click; Single asserts there was
            // exactly one.
            Assert.StartsWith("1個の診断があります。", ListFixture.Click(list, "btn_SelectCtrl", f => ListFixture.Answer(f, Path.Combine(Dir, ListFixture.CtrlName))).Single());
            // The handler answers Yes only to message boxes, so the form goes on to show the log;
            // Opened returns the path it launched.
            Assert.Equal(Log("図面プロパティ読み込みログ.txt"), Opened(() => ListFixture.Click(list, "btn_ShowList", f => { if (Dialogs.MessageText(f) != null) Dialogs.Click(f, "Yes"); }))); // 詳細を表示する

            Assert.Equal(Tabs, Dialogs.Find<TabControl>(list, "tbc_Main").TabPages.Cast<TabPage>().Select(t => t.Text));
            // Each row begins with the "file:handle" key; 1A1 has no value in the last column, so
            // its string ends in an empty field.
            Assert.Equal(new[] { "sample.dwg:1A0,K1A0,K1A0,", "sample.dwg:1A1,K1A1,,", "sample.dwg:1A2,K1A2,K1A2," }, ListFixture.Rows(list, Tabs[0]));
            Assert.Equal(new[] { "sample.dwg:1A0,車道中心線,100,アスファルト,参照.txt", "sample.dwg:1A1,路肩,100,コンクリート,", "sample.dwg:1A2,擁壁,10,鉄筋コンクリート," },
                ListFixture.Rows(list, Tabs[1]));
            // Only objects that carry the process set get a row here, so 1A1 is absent.
            Assert.Equal(new[] { "sample.dwg:1A0,舗装工,構築,2025/04/01,2025/06/30", "sample.dwg:1A2,擁壁工,構築,2025/03/01,2025/03/31" }, ListFixture.Rows(list, Tabs[2]));
            Assert.Contains("グループ名が空欄です。", File.ReadAllText(Log("コントロールファイル読み込みログ.txt")));
            Assert.Contains("[道路_付帯]の対象テンプレートシートがない", File.ReadAllText(Log("図面プロパティ読み込みログ.txt")));

            // 次のコントロールファイル：前のグループは残らず、名前が別のグループ名で始まるグループも選べる
            string ctrl = Path.Combine(Dir, ListFixture.CtrlName);
            // 道路工事 is a group whose name starts with the other group's name 道路.
            ListFixture.WriteGroupFiles(Dir, "道路工事");
            // Row 7 now names the 道路 files, so the control file lists both groups.
            foreach (var (cell, value) in new[] { ("A7", "道路.xlsx"), ("B7", "道路"), ("C7", "道路_プロパティセット定義.xlsx") })
                ListFixture.SetCell(ctrl, "Sheet1", cell, value);
            ListFixture.Click(list, "btn_SelectCtrl", f => ListFixture.Answer(f, ctrl));
            // The combo holds exactly the new file's groups in file order. This shows the earlier
            // load's groups were cleared and that the prefix did not merge 道路 into 道路工事.
            Assert.Equal(new[] { "道路工事", "道路" }, Dialogs.Find<ComboBox>(list, "cmb_Grp").Items.Cast<string>());
            ListFixture.Close(list);
        }

        [Fact]
        public void ExportCheck_WritesAProtectedSheetPerTab_AndLoadingItBackShowsTheSameRows()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            // Rows are captured before export so the reload from the check file can be compared
            // with them.
            var rows = Tabs.Select(t => ListFixture.Rows(list, t)).ToList();

            Assert.Equal(new[] { "確認ファイルの出力が完了しました。" }, ListFixture.Click(list, "btn_ExportCheck", f => ListFixture.Answer(f, null)));
            using (var wb = new XLWorkbook(CheckPath))
            {
                Assert.Equal(Tabs, wb.Worksheets.Select(w => w.Name));
                // Every sheet the export writes is protected.
                Assert.All(wb.Worksheets, w => Assert.True(w.IsProtected));
            }
            // Row 1 holds the title "model_group：tab" in column 1 only; rows 2 and 3 hold the
            // column names and data types.
            Assert.Equal(new[] { "sample_道路：道路_基本情報", "", "", "", "", "" }, Row(CheckPath, Tabs[1], 1));
            Assert.Equal(new[] { "ファイル名 - オブジェクトハンドル", "属性種別", "名称", "延長", "材質", "参照" }, Row(CheckPath, Tabs[1], 2));
            Assert.Equal(new[] { "文字", "文字", "文字", "数値", "文字", "外部参照" }, Row(CheckPath, Tabs[1], 3));
            // Row 5 is the first object, which places the data rows below the header rows.
            Assert.Equal(new[] { "sample.dwg:1A0", "K1A0", "車道中心線", "100", "アスファルト", "参照.txt" }, Row(CheckPath, Tabs[1], 5));

            // Switches the data source from the model to the check file before selecting it.
            Dialogs.Find<RadioButton>(list, "rdo_CheckFile").Checked = true;
            ListFixture.Click(list, "btn_SelectCheck", f => ListFixture.Answer(f, CheckPath));
            // A clean reload raises no messages.
            Assert.Empty(ListFixture.Click(list, "btn_ShowList", f => ListFixture.Answer(f, null)));
            Assert.Equal(rows, Tabs.Select(t => ListFixture.Rows(list, t)));
            ListFixture.Close(list);
        }

        [Fact]
        public void EditCell_OnlyWithTheEditSetting_CtrlUUndoes_AndClosingOffersToSave()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            Dialogs.Find<TabControl>(list, "tbc_Main").SelectedIndex = 1;
            // With the second setting false the edit below is refused; the setting is switched on
            // before the row is read, so the unchanged row shows the refusal.
            NavisSession.SeedSettings(false, false);
            ListFixture.Edit(list, 3, 0, "新材");
            NavisSession.SeedSettings(false, true);
            Assert.Equal("sample.dwg:1A0,車道中心線,100,アスファルト,参照.txt", ListFixture.Rows(list, Tabs[1])[0]);

            ListFixture.Edit(list, 3, 0, "新材");
            Assert.Equal("sample.dwg:1A0,車道中心線,100,新材,参照.txt", ListFixture.Rows(list, Tabs[1])[0]);
            // Ctrl+U undoes the last edit and restores the earlier value.
            ListFixture.Key(list, Keys.Control | Keys.U);
            Assert.Equal("sample.dwg:1A0,車道中心線,100,アスファルト,参照.txt", ListFixture.Rows(list, Tabs[1])[0]);

            // An edit left unsaved makes closing ask whether to export.
            ListFixture.Edit(list, 1, 1, "路肩2");
            // Cancel aborts the close and the form stays open.
            Dialogs.Run(list.Close, f => Dialogs.Click(f, "Cancel"));
            Assert.False(list.IsDisposed);
            // Yes exports to the check file and then closes the form.
            Assert.Contains("確認ファイルへ出力しますか？", Dialogs.Run(list.Close, f => Dialogs.Click(f, "Yes")).Single());
            Assert.True(list.IsDisposed);
            // Row 6 is the second object, 1A1, and now holds the edited name.
            Assert.Equal(new[] { "sample.dwg:1A1", "K1A1", "路肩2", "100", "コンクリート", "" }, Row(CheckPath, Tabs[1], 6));
        }

        [Fact]
        public void NumberCell_NormalisesTheNumber_AndRefusesText()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            Dialogs.Find<TabControl>(list, "tbc_Main").SelectedIndex = 1;
            // Grid column 2 is the numeric 延長 column; "1.50" is stored as "1.5".
            ListFixture.Edit(list, 2, 0, "1.50");
            // A 21-digit number is expected to come back as 1.2346E+20, in exponent form with five
            // significant digits.
            ListFixture.Edit(list, 2, 1, "123456789012345678901");
            // Text in a number cell is refused with a message, and row 2 keeps its 10.
            Assert.Equal(new[] { "属性情報値[abc]は数値ではありません。" }, ListFixture.Edit(list, 2, 2, "abc"));
            Assert.Equal(new[] { "1.5", "1.2346E+20", "10" }, ListFixture.Rows(list, Tabs[1]).Select(r => r.Split(',')[2]));
            ListFixture.Close(list);
        }

        [Fact]
        public void UndoStack_KeepsTheLastFiftyEdits()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            Dialogs.Find<TabControl>(list, "tbc_Main").SelectedIndex = 1;
            // Makes 55 edits to the same cell, v1 through v55.
            for (int i = 1; i <= 55; i++) ListFixture.Edit(list, 3, 0, "v" + i);
            // The stack keeps only the last 50 edits, v6 through v55. Undoing all 50 restores v5,
            // the value before v6, and the 10 extra presses change nothing.
            for (int i = 0; i < 60; i++) ListFixture.Key(list, Keys.Control | Keys.U);
            Assert.Equal("v5", ListFixture.Rows(list, Tabs[1])[0].Split(',')[3]);
            ListFixture.Close(list);
        }

        [Fact]
        public void FocusObj_TintsTheOthers_FocusList_SelectsTheRows_AndTheLockPastesIntoLockedRows()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            Document doc = Application.ActiveDocument;
            DataGridView g = ListFixture.Grid(list);
            // Only the key cell of row 0 is selected, so focus targets a single object.
            g.ClearSelection();
            g[0, 0].Selected = true;
            Assert.Empty(ListFixture.Click(list, "btn_FocusObj", f => ListFixture.Answer(f, null)));
            // The selected row's object becomes the document selection.
            Assert.Equal(new[] { "LINE" }, doc.CurrentSelection.SelectedItems.Select(i => i.DisplayName));
            // After focusing, Item(0) keeps no permanent colour, Item(1) is tinted red and Item(3)
            // is made 0.9 transparent.
            Assert.Null(Item(0).Geometry.PermanentColor);
            Assert.Equal(Color.FromByteRGB(255, 0, 0), Item(1).Geometry.PermanentColor);
            Assert.Equal(0.9, Item(3).Geometry.PermanentTransparency);

            // Selecting Item(2) in the document and clicking btn_FocusList selects the row-2 key
            // cell.
            doc.CurrentSelection.CopyFrom(new ModelItemCollection { Item(2) });
            Assert.Empty(ListFixture.Click(list, "btn_FocusList", f => ListFixture.Answer(f, null)));
            Assert.Equal(new[] { "0/2" }, Selected(g));

            // With the lock on, changing the document selection alone moves the grid selection,
            // with no button click.
            Dialogs.Find<CheckBox>(list, "chk_lock").Checked = true;
            doc.CurrentSelection.CopyFrom(new ModelItemCollection { Item(0), Item(1) });
            Assert.Equal(new[] { "0/0", "0/1" }, Selected(g));
            Clipboard.SetText("石積");
            g.CurrentCell = g[1, 0];
            // Ctrl+Shift+P pastes the clipboard. The current cell is in column 1, so column 1 of
            // both locked rows receives the text and row 2 keeps K1A2.
            ListFixture.Key(list, Keys.Control | Keys.Shift | Keys.P);
            Assert.Equal(new[] { "石積", "石積", "K1A2" }, ListFixture.Rows(list, Tabs[0]).Select(r => r.Split(',')[1]));
            // ロックされた行のセルと、ロックされていない行のセル
            Clipboard.SetText("擁壁");
            g.ClearSelection();
            // Cell (2,2) lies in an unlocked row and cell (1,0) in a locked row.
            g[2, 2].Selected = true;
            g[1, 0].Selected = true;
            ListFixture.Key(list, Keys.Control | Keys.Shift | Keys.P);
            // The locked-row cell fills column 1 of rows 0 and 1, while the unlocked cell is
            // pasted only where it is, so row 0 keeps K1A0 in column 2.
            Assert.Equal(new[] { "sample.dwg:1A0,擁壁,K1A0", "sample.dwg:1A1,擁壁,", "sample.dwg:1A2,K1A2,擁壁" }, ListFixture.Rows(list, Tabs[0]));
            ListFixture.Close(list);
        }

        [Fact]
        public void Search_NextAndPreviousGoRoundTheHits_WithTheCount()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            Dialogs.Find<TabControl>(list, "tbc_Main").SelectedIndex = 1;
            Dialogs.Find<ComboBox>(list, "cmb_ColName").SelectedItem = "材質";
            // Partial match on 材質 finds rows 1 and 2, コンクリート and 鉄筋コンクリート.
            Dialogs.Find<TextBox>(list, "txt_Filter").Text = "コンクリート";
            // Select is lazy, so the clicks run when Assert.Equal enumerates seen; each step
            // records the "hit/total" label and the single selected cell.
            var seen = new[] { "btn_Search", "btn_Next", "btn_Next", "btn_Previous" }.Select(b =>
            {
                ListFixture.Click(list, b, f => ListFixture.Answer(f, null));
                return Dialogs.Find<Label>(list, "lbl_SearchCount").Text + " " + Selected(ListFixture.Grid(list)).Single();
            });
            // Next from the last hit wraps to the first (2/2 to 1/2), and Previous from the first
            // wraps to the last.
            Assert.Equal(new[] { "1/2 0/1", "2/2 0/2", "1/2 0/1", "2/2 0/2" }, seen);
            ListFixture.Close(list);
        }

        [Fact]
        public void SearchOptions_MatchWholeOrPart_CaseAndWidth()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            // Sets the text, match mode, case and width options, then returns any message joined
            // with the count label, so a miss reads as the message followed by "0/0".
            string Search(string text, bool bPerfect, bool bCase, bool bWidth)
            {
                Dialogs.Find<TextBox>(list, "txt_Filter").Text = text;
                Dialogs.Find<RadioButton>(list, bPerfect ? "rdo_PerfectMatch" : "rdo_PartialMatch").Checked = true;
                Dialogs.Find<CheckBox>(list, "chk_CaseSensitive").Checked = bCase;
                Dialogs.Find<CheckBox>(list, "chk_DistinguishFullAndHalf").Checked = bWidth;
                return string.Concat(ListFixture.Click(list, "btn_Search", f => ListFixture.Answer(f, null))) + Dialogs.Find<Label>(list, "lbl_SearchCount").Text;
            }
            // Case-insensitive partial search finds 1A2 in the key column.
            Assert.Equal("1/1", Search("1a2", false, false, true));
            // With case sensitivity on, lowercase "1a2" misses, and the message names the key
            // column and the match mode.
            Assert.Equal("ファイル名 - オブジェクトハンドルの列に[1a2]と部分一致するデータがありません。0/0", Search("1a2", false, true, true));
            // Full-width １Ａ２ matches once width is not distinguished.
            Assert.Equal("1/1", Search("１Ａ２", false, true, false));
            Assert.EndsWith("0/0", Search("１Ａ２", false, true, true));
            // A whole match needs the full key, file name included; the bare handle misses on the
            // next line.
            Assert.Equal("1/1", Search("sample.dwg:1A2", true, true, true));
            Assert.Equal("ファイル名 - オブジェクトハンドルの列に[1A2]と完全一致するデータがありません。0/0", Search("1A2", true, true, true));
            ListFixture.Close(list);
        }

        [Fact]
        public void AutoResizeCols_WidensANarrowColumnToItsText()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            DataGridView g = ListFixture.Grid(list);
            // A 5-pixel column is far narrower than its text.
            g.Columns[0].Width = 5;
            ListFixture.Click(list, "btn_AutoResizeCols", f => ListFixture.Answer(f, null));
            Assert.True(g.Columns[0].Width > 50);
            ListFixture.Close(list);
        }

        [Fact]
        public void DoubleClickOnAnExternalReference_OpensIt_OrSaysItIsMissing()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            Dialogs.Find<TabControl>(list, "tbc_Main").SelectedIndex = 1;
            DataGridView g = ListFixture.Grid(list);
            // Column 4 holds 参照; its relative value 参照.txt resolves against the model's folder
            // before it is opened.
            Assert.Equal(Path.Combine(Dir, "参照.txt"), Opened(() =>
                Assert.Empty(Dialogs.Run(() => Dialogs.Raise(g, "OnCellDoubleClick", new DataGridViewCellEventArgs(4, 0)), f => ListFixture.Answer(f, null)))));
            // A missing file reports its full resolved path in brackets instead.
            g[4, 1].Value = "無い.txt";
            Assert.Equal(new[] { "[" + Path.Combine(Dir, "無い.txt") + "]が存在しません。" },
                Dialogs.Run(() => Dialogs.Raise(g, "OnCellDoubleClick", new DataGridViewCellEventArgs(4, 1)), f => ListFixture.Answer(f, null)));
            ListFixture.Close(list);
        }

        [Fact]
        public void Mistakes_AreRefusedWithTheCodesOwnMessage_AndNothingIsWritten()
        {
            // A second copy of the group files in sub gives a control file that lies outside the
            // model's folder.
            string model = ListFixture.CopyModel(), sub = Path.Combine(Dir, "sub");
            Directory.CreateDirectory(sub);
            ListFixture.WriteGroupFiles(sub, ListFixture.Grp);
            FormExtendedDataLst list = ListFixture.OpenList(model);
            // A control file from any folder other than the model's is refused.
            Assert.Equal(new[] { "図面ファイルと同じ階層[" + Dir + "]のコントロールファイルを選択してください。" },
                ListFixture.Click(list, "btn_SelectCtrl", f => ListFixture.Answer(f, Path.Combine(sub, ListFixture.CtrlName))));
            // The refusal leaves the path box empty and writes no control-file log.
            Assert.Equal("", Dialogs.Find<TextBox>(list, "txt_CtrlPath").Text);
            Assert.False(File.Exists(Log("コントロールファイル読み込みログ.txt")));

            File.Delete(Path.Combine(Dir, "道路_プロパティセット定義.xlsx")); // グループの定義ファイルがない
            // The missing definition file becomes one diagnostic, and no tab is built.
            Assert.StartsWith("1個の診断があります。", ListFixture.Load(list).Single());
            Assert.Equal(0, Dialogs.Find<TabControl>(list, "tbc_Main").TabCount);
            Assert.Contains("道路_プロパティセット定義.xlsxが存在しません。", File.ReadAllText(Log("図面プロパティ読み込みログ.txt")));

            // Builds a minimal check sheet: a title row, the key and one column name, data types,
            // a row of "0" and one object row.
            string[][] Sheet(string title) => new[] { new[] { title }, new[] { "ファイル名 - オブジェクトハンドル", "基本情報" }, new[] { "文字", "文字" }, new[] { "0", "0" }, new[] { "sample.dwg:1A0", "K" } };
            string other = Path.Combine(Dir, "other.xlsx"), mixed = Path.Combine(Dir, "mixed.xlsx");
            // other's title names a different drawing, and mixed carries sheets from two groups.
            ListFixture.Book(other, ("道路_キーリスト", Sheet("other_道路：道路_キーリスト"))); // 別の図面の確認ファイル
            ListFixture.Book(mixed, ("道路_キーリスト", Sheet("sample_道路：道路_キーリスト")), ("橋_基本情報", Sheet("sample_道路：橋_基本情報")));
            Dialogs.Find<RadioButton>(list, "rdo_CheckFile").Checked = true;
            foreach (var (path, msg) in new[] { (other, "選択されたファイルは確認ファイルではありません。。"),
                (mixed, "確認ファイル[" + mixed + "]のシート名のグループ名が統一されていないため、対象確認ファイルを読み込めません。") })
            {
                ListFixture.Click(list, "btn_SelectCheck", f => ListFixture.Answer(f, path));
                Assert.Equal(new[] { msg }, ListFixture.Click(list, "btn_ShowList", f => ListFixture.Answer(f, null)));
            }
            // Neither refused file produces a check-file read log.
            Assert.False(File.Exists(Log("確認ファイル読み込みログ.txt")));
            ListFixture.Close(list);
        }

        [Fact]
        public void CheckFileFormat_HeaderIsTheRowNamedLikeTheKeyColumnUnderATitle()
        {
            // DataConv is looked up through the assembly because the type is internal; GetMethod
            // with no binding flags finds public methods only.
            MethodInfo check = typeof(FormExtendedDataLst).Assembly.GetType("AttributeInfoViewer.DataConv").GetMethod("CheckCheckFileFormat");
            var xml = new AttributeInfoViewer.Data.XmlData { CheckItemName = new AttributeInfoViewer.Data.CheckItemName { FirstItemName = "ファイル名 - オブジェクトハンドル" } };
            object[] Check(string title, string name)
            {
                // A 1-based 6×4 array, shaped like range values read from Excel, with only the
                // title and the header name filled.
                var sheet = (object[,])Array.CreateInstance(typeof(object), new[] { 6, 4 }, new[] { 1, 1 });
                sheet[2, 3] = title;
                sheet[3, 3] = name;
                // args[2] and args[3] are out parameters, read back after Invoke.
                object[] args = { xml, sheet, null, null };
                return new[] { check.Invoke(null, args), args[2], args[3] };
            }
            // A title directly above a cell holding the key column name is accepted, giving header
            // position (3,3) and an empty message.
            Assert.Equal(new object[] { true, (3, 3), "" }, Check("sample_道路：道路_工程", "ファイル名 - オブジェクトハンドル"));
            // Without a title, or with a different header name, the result is false, (0,0) and the
            // format message.
            Assert.Equal(new object[] { false, (0, 0), "対象シートは確認ファイルの表形式ではありません。" }, Check(null, "ファイル名 - オブジェクトハンドル"));
            Assert.Equal(new object[] { false, (0, 0), "対象シートは確認ファイルの表形式ではありません。" }, Check("sample_道路：道路_工程", "名称"));
        }
    }
}
