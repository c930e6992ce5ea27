/*
 * Tests FormSelectObjInfoLst, the window opened from the attribute list for the grid rows the user
 * selected. Open selects rows on the second tab and clicks the button; the newest window is then
 * taken from Application.OpenForms. The helpers read its object list (Keys) and property tree
 * (Tree), show an object, and edit a value the way a user does. Edits and Ctrl+U are checked by
 * reading the 道路_基本情報 rows back from the list. Done closes every open info window, expecting no
 * messages, and then the list, so later tests in the collection start without leftover windows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AttributeInfoViewer;
using Xunit;

namespace Program.Tests.Navis
{
    /// <summary>選択オブジェクトの属性確認（FormSelectObjInfoLst）：選択した行のオブジェクトのセットと値、編集、元に戻す、別ウィンドウ</summary>
    [Collection("NavisDocument")]
    public class SelectObjInfoTests
    {
        const string Basic = "道路_基本情報";

        /// <summary>The list with rows <paramref name="rows"/> of 道路_基本情報 selected, after 選択オブジェクトの属性確認; returns the messages.</summary>
        static List<string> Open(FormExtendedDataLst list, params int[] rows)
        {
            Dialogs.Find<TabControl>(list, "tbc_Main").SelectedIndex = 1;
            DataGridView g = ListFixture.Grid(list);
            g.ClearSelection();
            // Only column 1 of each requested row is selected. Passing no rows leaves nothing
            // selected, which the list refuses with a message.
            foreach (int r in rows) g[1, r].Selected = true;
            return ListFixture.Click(list, "btn_SelectObjInfo", f => ListFixture.Answer(f, null));
        }

        static DataGridView Objs(Form f) => Dialogs.Find<DataGridView>(f, "dgv_SelectObjs");
        static DataGridView Info(Form f) => Dialogs.Find<DataGridView>(f, "tgv_InfoList");
        static string[] Keys(Form f) => Objs(f).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();
        /// <summary>
        /// Each tree row becomes its cells joined by "|", read as name|value|type in the asserts;
        /// group rows give "name||".
        /// </summary>
        static string[] Tree(Form f) => Info(f).Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray();

        /// <summary>Shows the object of row <paramref name="row"/> of the window's object list, as a click does.</summary>
        static void Show(Form f, int row) => Objs(f).CurrentCell = Objs(f)[0, row];

        /// <summary>Edits a property's value in the tree as a user does: click the value, right-click it (edit mode), type, commit.</summary>
        static List<string> Edit(Form f, string pro, string text) => Dialogs.Run(() =>
        {
            DataGridView tgv = Info(f);
            // First throws when the property is not in the tree, which fails the test directly.
            int row = tgv.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == pro).Index;
            tgv.CurrentCell = tgv[1, row];
            // The right click is what puts the value cell into edit mode.
            Dialogs.Raise(tgv, "OnCellMouseClick", new DataGridViewCellMouseEventArgs(1, row, 1, 1, new MouseEventArgs(MouseButtons.Right, 1, 1, 1, 0)));
            // No editing control means editing is disabled, so nothing is typed and the value
            // stays as it was.
            if (tgv.EditingControl == null) return;
            tgv.EditingControl.Text = text;
            // The cell is marked dirty before EndEdit so that the commit runs validation and
            // writes the value back to the list.
            tgv.NotifyCurrentCellDirty(true);
            tgv.EndEdit();
        }, x => ListFixture.Answer(x, null));

        static void Done(FormExtendedDataLst list)
        {
            // ToList takes a snapshot first, because closing a form removes it from OpenForms
            // during the loop.
            Assert.All(Application.OpenForms.OfType<FormSelectObjInfoLst>().ToList(), f => Assert.Empty(Dialogs.Run(f.Close, x => ListFixture.Answer(x, null))));
            ListFixture.Close(list);
        }

        [Fact]
        public void TwoRows_ShowBothObjectsSets_AnEditGoesToTheList_CtrlUUndoes_AndRightClickOpensAnotherWindow()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            Assert.Empty(Open(list, 0, 2));
            FormSelectObjInfoLst info = Application.OpenForms.OfType<FormSelectObjInfoLst>().Last();
            Assert.Equal("選択オブジェクトの属性確認 : 道路", info.Text);
            // Selecting rows 0 and 2 lists 1A2 first and 1A0 second.
            Assert.Equal(new[] { "sample.dwg:1A2", "sample.dwg:1A0" }, Keys(info));

            Show(info, 1);
            Assert.Equal(new[]
            {
                "道路_キーリスト||", "基本情報|K1A0|文字", "工程|K1A0|文字",
                "道路_基本情報||", "名称|車道中心線|文字", "延長|100|数値", "材質|アスファルト|文字", "参照|参照.txt|外部参照",
                "道路_工程||", "タスク名|舗装工|文字", "タスクタイプ|構築|文字", "計画開始日|2025/04/01|文字", "計画終了日|2025/06/30|文字",
            }, Tree(info));

            Assert.Empty(Edit(info, "材質", "新材"));
            Assert.Equal("sample.dwg:1A0,車道中心線,100,新材,参照.txt", ListFixture.Rows(list, Basic)[0]);
            // The handler ignores every dialog; only the list rows and the tree are checked
            // afterwards.
            Dialogs.Run(() => Dialogs.Raise(info, "OnKeyDown", new KeyEventArgs(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U)), f => { });
            Assert.Equal("sample.dwg:1A0,車道中心線,100,アスファルト,参照.txt", ListFixture.Rows(list, Basic)[0]);
            Assert.Contains("材質|アスファルト|文字", Tree(info));

            // 先頭でないオブジェクトを右クリック：新しいウィンドウはそのオブジェクトを表示する
            Dialogs.Raise(Objs(info), "OnCellMouseClick", new DataGridViewCellMouseEventArgs(0, 1, 1, 1, new MouseEventArgs(MouseButtons.Right, 1, 1, 1, 0)));
            FormSelectObjInfoLst other = Application.OpenForms.OfType<FormSelectObjInfoLst>().Last();
            Assert.NotSame(info, other);
            Assert.Contains("名称|車道中心線|文字", Tree(other));
            Done(list);
        }

        [Fact]
        public void CtrlU_AfterShowingAnotherObject_UndoesTheEditedObjectsRow_AndKeepsTheShownObject()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            Open(list, 0, 2);
            FormSelectObjInfoLst info = Application.OpenForms.OfType<FormSelectObjInfoLst>().Last();
            Show(info, 1);
            Edit(info, "材質", "新材");
            // After this, the window shows 1A2 while the edit was made on 1A0.
            Show(info, 0);
            Dialogs.Run(() => Dialogs.Raise(info, "OnKeyDown", new KeyEventArgs(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U)), f => { });
            // Row 1 is left out of the comparison; row 0 must be back to アスファルト and row 2
            // unchanged.
            Assert.Equal(new[] { "sample.dwg:1A0,車道中心線,100,アスファルト,参照.txt", "sample.dwg:1A2,擁壁,10,鉄筋コンクリート," },
                ListFixture.Rows(list, Basic).Where((r, i) => i != 1));
            Assert.Contains("名称|擁壁|文字", Tree(info));
            Done(list);
        }

        [Fact]
        public void EditNeedsTheEditSetting_NumberRowsTakeNumbers_AndSomeCellMustBeSelected()
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            Assert.Equal(new[] { "セルが選択されていません。" }, Open(list));
            Open(list, 2);
            FormSelectObjInfoLst info = Application.OpenForms.OfType<FormSelectObjInfoLst>().Last();
            Show(info, 0);

            // With edit off, the edit below is ignored; the assert further down shows the name
            // still reads 擁壁.
            NavisSession.SeedSettings(false, false);
            Edit(info, "名称", "壁");
            NavisSession.SeedSettings(false, true);
            Assert.Equal(new[] { "属性情報値[abc]は数値ではありません。" }, Edit(info, "延長", "abc"));
            // A valid number is stored in its parsed form, so "12.50" appears as 12.5 in the list.
            Edit(info, "延長", "12.50");
            Assert.Equal("sample.dwg:1A2,擁壁,12.5,鉄筋コンクリート,", ListFixture.Rows(list, Basic)[2]);
            Done(list);
        }
    }
}
