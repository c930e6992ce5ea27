/*
 * Tests the buttons that act on the Navisworks document once the list is loaded: creating and
 * deleting links, and creating and deleting TimeLiner tasks, plus the link-setting conversions.
 * Load copies the model and adds a folder property 保存先 to the basic-info set in both the model XML
 * and the definition workbook. It then applies a test-specific edit, selects the control file and
 * shows the list. Links are seeded and read through the COM bridge so tests can compare each
 * link's name, URL and category internal name. Dialog handlers tell the form's own dialogs apart
 * from message boxes by type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AttributeInfoViewer;
using AttributeInfoViewer.Data;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop.ComApi;
using Autodesk.Navisworks.Api.Timeliner;
using ClosedXML.Excel;
using Xunit;

namespace Program.Tests.Navis
{
    /// <summary>リンクの生成・削除、TimeLinerデータの生成・削除（属性情報一覧を読み込んだ後のボタン）</summary>
    [Collection("NavisDocument")]
    public class LinkAndTimelinerTests
    {
        static Document Doc => Autodesk.Navisworks.Api.Application.ActiveDocument;

        /// <summary>
        /// First item whose display name equals the given entity type; First throws if there is
        /// none.
        /// </summary>
        static ModelItem Item(string type) => Doc.Models.RootItemDescendantsAndSelf.First(i => i.DisplayName == type);

        /// <summary>
        /// Reads the item's override URLs through its COM path as (name, URL, category internal
        /// name), in the order the COM collection returns them.
        /// </summary>
        static List<(string, string, string)> Links(ModelItem item) => ComApiBridge.State.GetOverrideURL(ComApiBridge.ToInwOaPath(item), null)
            .URLs().Cast<InwURL2>().Select(u => (u.name, u.URL, u.CategoryInternalName)).ToList();

        /// <summary>A message box is answered No where it asks (a log to show), else OK.</summary>
        static void Answer(Form f)
        {
            // Answering No where offered keeps the log from being opened, so tests continue
            // without launching anything.
            if (Dialogs.MessageText(f) != null) Dialogs.Click(f, f.Controls.OfType<Button>().Any(b => b.Text == "No") ? "No" : "OK");
        }

        /// <summary>
        /// The fixture's model and group files, 道路_基本情報 given a folder column 保存先 (folder 資料 beside the model) and then
        /// changed by <paramref name="edit"/> (model, definition workbook), loaded into the list. Returns the list and the model's folder.
        /// </summary>
        static (FormExtendedDataLst, string) Load(Action<XDocument, IXLWorkbook> edit)
        {
            string model = ListFixture.CopyModel(), dir = Path.GetDirectoryName(model);
            XDocument x = XDocument.Load(model);
            // Every 道路_基本情報 set in the model XML gets a 保存先 value pointing at the 資料 folder beside
            // the model.
            foreach (XElement set in x.Descendants("PropertySet").Where(s => (string)s.Attribute("Definition") == "道路_基本情報"))
                set.Add(new XElement("Value", new XAttribute("Property", "保存先"), Path.Combine(dir, "資料")));
            using (var wb = new XLWorkbook(Path.Combine(dir, "道路_プロパティセット定義.xlsx")))
            {
                IXLWorksheet ws = wb.Worksheet("基本情報");
                // Column 6 of 基本情報 gets the name in row 2, data type フォルダー in row 3 and "0" in row
                // 4.
                ws.Cell(2, 6).Value = "保存先"; ws.Cell(3, 6).Value = "フォルダー"; ws.Cell(4, 6).Value = "0";
                // The edit runs before both saves, so its changes are on disk before the form
                // reads either file.
                edit(x, wb);
                wb.Save();
            }
            x.Save(model);
            FormExtendedDataLst list = ListFixture.OpenList(model);
            ListFixture.Click(list, "btn_SelectCtrl", f => Dialogs.ChooseFiles(f, Path.Combine(dir, ListFixture.CtrlName)));
            // The empty handler answers no dialog while the list is shown.
            ListFixture.Click(list, "btn_ShowList", f => { });
            return (list, dir);
        }

        /// <summary>Replaces the item's links through the COM bridge, as links made elsewhere are.</summary>
        static void SetLinks(ModelItem item, params string[] names)
        {
            InwOpState10 state = ComApiBridge.State;
            // The override is built through ObjectFactory, and SetOverrideURL then replaces the
            // item's existing links with it.
            var urls = (InwURLOverride)state.ObjectFactory(nwEObjectType.eObjectType_nwOaURLOverride, null, null);
            foreach (string name in names)
            {
                var url = (InwURL2)state.ObjectFactory(nwEObjectType.eObjectType_nwOaURL, null, null);
                // A category is set as a user-name and internal-name pair.
                url.name = name; url.URL = "https://example.com/" + name; url.SetCategory("ハイパーリンク", "LcOaURLCategoryHyperlink");
                urls.URLs().Add(url);
            }
            state.SetOverrideURL(ComApiBridge.ToInwOpSelection(new ModelItemCollection { item }), urls);
        }

        /// <summary>Checks <paramref name="names"/> in FormClearLink and deletes; other dialogs are answered.</summary>
        static Action<Form> Choose(params string[] names) => f =>
        {
            // Dialogs other than FormClearLink are answered with Answer, so one handler serves the
            // whole click.
            if (!(f is FormClearLink)) { Answer(f); return; }
            CheckedListBox box = Dialogs.Find<CheckedListBox>(f, "clb_LinkName");
            // Each name must be listed; otherwise IndexOf returns -1 and SetItemChecked throws.
            foreach (string name in names) box.SetItemChecked(box.Items.IndexOf(name), true);
            Dialogs.Click(f, "削除");
        };

        /// <summary>
        /// 1A1's 参照 becomes "a&lt;b.txt", a path the code is expected to skip and log. LINE already
        /// has one link, which must survive the new ones.
        /// </summary>
        [Fact]
        public void AddLink_GivesEachObjectTheNamesChosen_ForExternalReferenceAndFolder_KeepsOtherLinks_LogsBadPaths()
        {
            (FormExtendedDataLst list, string dir) = Load((x, wb) => x.Descendants("Entity").First(e => (string)e.Attribute("Handle") == "1A1")
                .Descendants("Value").First(v => (string)v.Attribute("Property") == "参照").Value = "a<b.txt");
            string folder = Path.Combine(dir, "資料");
            ModelItem line = Item("LINE");
            SetLinks(line, "現場写真");

            List<string> msgs = ListFixture.Click(list, "btn_AddLink", f =>
            {
                if (!(f is FormSetLinkInfo)) { Answer(f); return; }
                DataGridViewRowCollection rows = Dialogs.Find<DataGridView>(f, "dgv_LnkInfo").Rows;
                // The dialog lists only the properties whose type is external reference or folder.
                Assert.Equal(new[] { "道路_基本情報/参照", "道路_基本情報/保存先" }, rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                // Row 0 gets display text 図面 with the link check on; row 1 gets 資料 with category
                // ラベル.
                rows[0].Cells["col_OtherName"].Value = "図面";
                rows[0].Cells["col_ChkLnk"].Value = true;
                rows[1].Cells["col_OtherName"].Value = "資料";
                rows[1].Cells["col_Category"].Value = "ラベル";
                Dialogs.Click(f, "リンク生成");
            });
            // The skipped path yields one diagnostic.
            Assert.Equal(new[] { "1個の診断があります。\r\n詳細を表示しますか？" }, msgs);
            Assert.Contains("オブジェクト[sample.dwg:1A1]への、グループ/属性種別/属性名称[道路_基本情報/参照]のリンク生成がスキップされました。",
                File.ReadAllText(Directory.GetFiles(dir, "自動リンク生成ログ.txt", SearchOption.AllDirectories).Single()));
            // LINE keeps its earlier link and gains the reference link and the folder link; ラベル
            // maps to the Tag internal category.
            Assert.Equal(new[] { ("現場写真", "https://example.com/現場写真", "LcOaURLCategoryHyperlink"),
                ("図面参照", "参照.txt", "LcOaURLCategoryHyperlink"), ("資料", folder, "LcOaURLCategoryTag") }, Links(line));
            // LWPOLYLINE gets only the folder link because its reference was skipped.
            Assert.Equal(new[] { ("資料", folder, "LcOaURLCategoryTag") }, Links(Item("LWPOLYLINE")));
            using (var wb = new XLWorkbook(Path.Combine(dir, "リンク設定情報.xlsx")))
                Assert.Equal("sample.dwg|道路_基本情報/保存先|資料|〇|||||ラベル", string.Join("|", wb.Worksheet(1).Row(3).Cells(1, 9).Select(c => c.GetString())));
            ListFixture.Close(list);
        }

        [Fact]
        public void ClearLink_ListsEveryLinkName_AndRemovesExactlyTheTwoChosen()
        {
            FormExtendedDataLst list = Load((x, wb) => { }).Item1;
            ModelItem line = Item("LINE"), solid = Item("3DSOLID");
            SetLinks(line, "図面", "現場写真", "資料");
            SetLinks(solid, "資料");
            string[] listed = null;

            List<string> msgs = ListFixture.Click(list, "btn_ClearLink", f =>
            {
                // The names offered are captured before Choose ticks two of them.
                if (f is FormClearLink) listed = Dialogs.Find<CheckedListBox>(f, "clb_LinkName").Items.Cast<string>().ToArray();
                Choose("図面", "資料")(f);
            });
            Assert.Equal(new[] { "リンクの削除が完了しました。" }, msgs);
            // Sorted ordinally because the dialog's order is not under test.
            Assert.Equal(new[] { "図面", "現場写真", "資料" }, listed.OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(new[] { "現場写真" }, Links(line).Select(l => l.Item1));
            // 3DSOLID's only link was chosen, so it ends with none.
            Assert.Empty(Links(solid));
            ListFixture.Close(list);
        }

        [Fact]
        public void CreateTL_OneTaskPerObjectWithItsValues_RowsWithABadDateLoggedAndSkipped()
        {
            (FormExtendedDataLst list, string dir) = Load((x, wb) =>
            {
                // Adds 道路_工程 sets to 1A1 with an impossible start date and to 1A3 with an empty
                // end date.
                foreach ((string handle, string start, string end) in new[] { ("1A1", "2025/02/30", "2025/03/31"), ("1A3", "2025/05/01", "") })
                    x.Descendants("Entity").First(e => (string)e.Attribute("Handle") == handle).Add(new XElement("PropertySet",
                        new XAttribute("Definition", "道路_工程"), new[] { ("タスク名", "誤り"), ("タスクタイプ", "構築"), ("計画開始日", start), ("計画終了日", end) }
                        .Select(v => new XElement("Value", new XAttribute("Property", v.Item1), v.Item2))));
            });
            DocumentTimeliner tl = Doc.GetTimeliner();

            // Each bad row is one diagnostic.
            Assert.Equal(new[] { "2個の診断があります。\r\n詳細を表示しますか？" }, ListFixture.Click(list, "btn_CreateTL", Answer));
            // Only the two valid rows become tasks, each attached explicitly to its one object.
            Assert.Equal(new[] { ("舗装工", "構築", "2025-04-01", "2025-06-30", "LINE"), ("擁壁工", "構築", "2025-03-01", "2025-03-31", "3DSOLID") },
                tl.Tasks.Select(t => (t.DisplayName, t.SimulationTaskTypeName, t.PlannedStartDate?.ToString("yyyy-MM-dd"),
                    t.PlannedEndDate?.ToString("yyyy-MM-dd"), t.Selection.ExplicitSelection.Single().DisplayName)));
            // Task type 構築 ends with appearance mode NotAttached.
            Assert.Equal(SimulationAppearanceMode.NotAttached, tl.SimulationTaskTypes.Single(t => t.DisplayName == "構築").EndStatus.AppearanceMode);
            string log = File.ReadAllText(Directory.GetFiles(dir, "TimeLinerデータ生成ログ.txt", SearchOption.AllDirectories).Single());
            Assert.Contains("計画開始日[2025/02/30]が日付ではありません。オブジェクト[sample.dwg:1A1]", log);
            Assert.Contains("計画終了日が空欄です。オブジェクト[sample.dwg:1A3]", log);
            ListFixture.Close(list);
        }

        [Fact]
        public void ClearTL_RemovesTheChosenTask()
        {
            FormExtendedDataLst list = Load((x, wb) => { }).Item1;
            DocumentTimeliner tl = Doc.GetTimeliner();
            // Tasks are added directly, and deletion goes through the same FormClearLink dialog
            // that Choose ticks.
            tl.TaskAddCopy(new TimelinerTask { DisplayName = "舗装工" });
            tl.TaskAddCopy(new TimelinerTask { DisplayName = "擁壁工" });

            Assert.Equal(new[] { "TimeLinerデータの削除が完了しました。" }, ListFixture.Click(list, "btn_ClearTL", Choose("舗装工")));
            Assert.Equal(new[] { "擁壁工" }, tl.Tasks.Select(t => t.DisplayName));
            ListFixture.Close(list);
        }

        [Fact]
        public void Mistakes_AreRefusedWithTheCodesMessage_AndNothingIsWritten()
        {
            // リンク設定情報ファイルが表形式ではない
            (FormExtendedDataLst list, string dir) = Load((x, wb) => { });
            string lnkInfo = Path.Combine(dir, "リンク設定情報.xlsx");
            // Overwrites the settings workbook with a single cell that is not a settings table.
            ListFixture.Book(lnkInfo, ("lnkInfo", new[] { new[] { "別の表" } }));
            Assert.Equal(new[] { "対象ファイル[" + lnkInfo + "]はリンク条件設定ファイルの表形式ではありません。" },
                ListFixture.Click(list, "btn_AddLink", f => { if (f is FormSetLinkInfo) Dialogs.Click(f, "リンク生成"); else Answer(f); }));
            Assert.All(Doc.Models.RootItemDescendantsAndSelf, i => Assert.Empty(Links(i)));
            // The refused workbook is left as it was.
            using (var wb = new XLWorkbook(lnkInfo)) Assert.Equal("別の表", wb.Worksheet(1).Cell(1, 1).GetString());
            ListFixture.Close(list);

            // リンク作成対象の列、TimeLinerデータ生成対象のプロパティセット、削除するリンク・タスクがない
            (list, dir) = Load((x, wb) =>
            {
                // Both 基本情報 columns become plain text, so no reference or folder column remains.
                wb.Worksheet("基本情報").Cell(3, 5).Value = "文字";
                wb.Worksheet("基本情報").Cell(3, 6).Value = "文字";
                // Renaming a 工程 heading removes one of the four fields a TimeLiner set needs.
                wb.Worksheet("工程").Cell(2, 5).Value = "備考";
            });
            Assert.Equal(new[] { "リンク作成対象(データタイプが外部参照、またはフォルダー)のプロパティがありません。" }, ListFixture.Click(list, "btn_AddLink", Answer));
            Assert.Equal(new[] { "TimeLinerデータ生成対象(タスク名・タスクタイプ・開始日・終了日を持つ)のプロパティセットがありません。" },
                ListFixture.Click(list, "btn_CreateTL", Answer));
            Assert.Equal(new[] { "リンクを持つオブジェクトがありません。" }, ListFixture.Click(list, "btn_ClearLink", Answer));
            Assert.Equal(new[] { "TimeLinerデータがありません。" }, ListFixture.Click(list, "btn_ClearTL", Answer));
            Assert.Empty(Doc.GetTimeliner().Tasks);
            Assert.All(Doc.Models.RootItemDescendantsAndSelf, i => Assert.Empty(Links(i)));
            // Apart from the known inputs only sample.dwg is present, so none of the four refusals
            // wrote a log or settings file.
            Assert.Equal(new[] { "sample.dwg" }, Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(Path.GetFileName)
                .Except(new[] { "参照.txt", ListFixture.CtrlName, "道路_プロパティセット定義.xlsx" }));
            ListFixture.Close(list);
        }

        [Fact]
        public void LinkSettings_ConvertBothWays_UnknownCategoryIsLink()
        {
            // true maps to 〇 and false to "" in both directions.
            Assert.Equal(("〇", "", "〇", ""), (LnkInfoData.ConvToChkVal(true), LnkInfoData.ConvToChkVal(false), LnkInfoData.ConvToDefault(true), LnkInfoData.ConvToDefault(false)));
            // Only 〇 counts as checked; the similar-looking ○ does not.
            Assert.Equal(new[] { true, false, false }, new[] { "〇", "", "○" }.Select(LnkInfoData.ConvToChkVal));
            Assert.Equal(new[] { true, false }, new[] { "〇", null }.Select(LnkInfoData.ConvToDefault));
            // An empty or unknown category name falls back to Lnk.
            Assert.Equal(new[] { LnkInfoData.CATEGORY.Lnk, LnkInfoData.CATEGORY.Lbl, LnkInfoData.CATEGORY.Lnk },
                new[] { "ハイパーリンク", "ラベル", "" }.Select(LnkInfoData.ConvToCategory).ToArray());
            Assert.Equal("ラベル", LnkInfoData.ConvToCategory(LnkInfoData.CATEGORY.Lbl));
            // A null internal name also falls back to Lnk.
            Assert.Equal(new[] { LnkInfoData.CATEGORY.Lnk, LnkInfoData.CATEGORY.Lbl, LnkInfoData.CATEGORY.Lnk },
                new[] { "LcOaURLCategoryHyperlink", "LcOaURLCategoryTag", null }.Select(n => LnkInfoData.ConvToCategoryInternalName(n)).ToArray());
            LnkInfoData.ConvToCategoryInternalName(LnkInfoData.CATEGORY.Lbl, out string user, out string internalName);
            Assert.Equal(("ラベル", "LcOaURLCategoryTag"), (user, internalName));
        }

        /// <summary>DataConv.ConvToLnkInfoDatas (internal) on a 1-based sheet.</summary>
        static bool ConvToLnkInfoDatas(string[,] rows, out List<LnkInfoData> datas, out string err)
        {
            // Copies the rows into a 1-based array, the shape of range values read from Excel.
            var sheet = (object[,])Array.CreateInstance(typeof(object), new[] { rows.GetLength(0), rows.GetLength(1) }, new[] { 1, 1 });
            for (int r = 0; r < rows.GetLength(0); r++) for (int c = 0; c < rows.GetLength(1); c++) sheet[r + 1, c + 1] = rows[r, c];
            // XmlData supplies the three heading names the header row is searched for; args[3] and
            // args[4] are out parameters.
            var args = new object[] { new XmlData { LnkInfoItemName = new LnkInfoItemName { FirstItemName = "リンク判別名", SecondItemName = "リンク先", ThirdItemName = "表示文言" } },
                "lnk.xlsx", sheet, null, null };
            bool ok = (bool)typeof(LnkInfoData).Assembly.GetType("AttributeInfoViewer.DataConv").GetMethod("ConvToLnkInfoDatas").Invoke(null, args);
            datas = (List<LnkInfoData>)args[3];
            err = (string)args[4];
            return ok;
        }

        [Fact]
        public void LinkSettingsSheet_FoundBelowItsHeadings_RowsWithoutNamesSkipped_BlanksFilled()
        {
            // The header sits at row 2, column 2. The row with no file name is skipped, a blank
            // display text takes the unique name, and null flags and category become false and
            // Lnk.
            Assert.True(ConvToLnkInfoDatas(new[,]
            {
                { null, null, null, null, null, null, null, null, null, null },
                { null, "リンク判別名", "リンク先", "表示文言", "別名チェック", "パスチェック", "リンク先チェック", "拡張子チェック", "既定フラグ", "ハイパーリンク/ラベル" },
                { null, "a.dwg", "道路_基本情報/参照", "図面", "", "〇", "〇", "", "〇", "ラベル" },
                { null, "a.dwg", "道路_基本情報/保存先", null, null, null, null, null, null, null },
                { null, null, "道路_基本情報/名称", "名称", "〇", null, null, null, null, null },
            }, out List<LnkInfoData> datas, out _));
            Assert.Equal(new[] { "a.dwg|道路_基本情報/参照|図面|False|True|True|False|True|Lbl", "a.dwg|道路_基本情報/保存先|道路_基本情報/保存先|True|False|False|False|False|Lnk" },
                datas.Select(d => string.Join("|", d.FileName, d.UniqueName, d.OtherName, d.Chk_OtherName, d.Chk_Path, d.Chk_Lnk, d.Chk_Extension, d.Default, d.Category)));

            // A header without the ninth, category column is rejected with the format message.
            Assert.False(ConvToLnkInfoDatas(new[,] { { "リンク判別名", "リンク先", "表示文言", "別名チェック", "パスチェック", "リンク先チェック", "拡張子チェック", "既定フラグ" } }, out _, out string err));
            Assert.Equal("対象ファイル[lnk.xlsx]はリンク条件設定ファイルの表形式ではありません。", err);
            // Nine columns with blank headings pass, and with no data rows the list is empty.
            Assert.True(ConvToLnkInfoDatas(new[,] { { "リンク判別名", "リンク先", "表示文言", "", "", "", "", "", "" } }, out datas, out _));
            Assert.Empty(datas);
        }

        [Fact]
        public void IsURL_OnlyHttpAndHttps()
        {
            // Only http and https count as URLs; other schemes and plain paths do not.
            Assert.Equal(new[] { true, true, false, false, false },
                new[] { "http://example.com/a", "https://example.com/a.pdf", "ftp://example.com/a", "/資料/a.pdf", "参照.txt" }.Select(Common.IsURL));
        }
    }
}
