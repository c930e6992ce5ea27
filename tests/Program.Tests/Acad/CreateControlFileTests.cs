/*
 * Tests the CreateControlFile command by driving its forms, then reading back the workbooks it
 * writes. They also call the rules it relies on directly. Run starts the command through
 * AcadSession.Run and routes every form that opens. Message boxes get the reply chosen by
 * Ui.Answer. The control file form runs the test's script, and any other modal form is handed to
 * Ui.Next. A script sets Ui.Next before the click that opens a dialog, and a handler may replace
 * it for a nested dialog. Drawing prepares a sample drawing with two attribute workbooks beside
 * it, and Book turns saved workbooks into pipe-joined rows for comparison. ControlFileRulesTests
 * reaches internal static methods by reflection, reading out parameters back from the argument
 * array.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AttributeInfoManagement;
using AttributeInfoManagement.Data;
using ClosedXML.Excel;
using Xunit;
using OT = AttributeInfoManagement.Data.AssignCondData.OBJ_TYPE;

namespace Program.Tests.Acad
{
    /// <summary>
    /// CreateControlFile：コントロールファイルの新規作成、グループ(属性情報ファイル)の追加、属性種別の設定、付与条件
    /// (画層／プロパティセット定義)、キーリストテンプレート、保存、読み込み。画面は中で操作する。
    /// </summary>
    public class CreateControlFileTests
    {
        /// <summary>コマンドの画面で開いたダイアログの扱い(スクリプトがクリックの前に設定する)とメッセージボックスの答え</summary>
        public sealed class Ui
        {
            /// <summary>
            /// Read when a modal form opens, so it must be assigned before the click that opens it;
            /// an unset value makes Run fail with the form's title.
            /// </summary>
            public Action<Form> Next;
            /// <summary>
            /// A message containing 詳細を表示 is answered No, and one ending with a full-width question
            /// mark is answered Yes. Every other message is answered OK.
            /// </summary>
            public Func<string, string> Answer = msg => msg.Contains("詳細を表示") ? "No" : msg.EndsWith("？") ? "Yes" : "OK";
        }

        /// <summary>
        /// CreateControlFile を実行し、開いたコントロールファイル画面で <paramref name="script"/> を動かす(画面は最後に閉じる)。
        /// ほかのモーダル画面は Ui.Next へ、メッセージボックスは Ui.Answer へ渡す。表示されたメッセージを返す。
        /// </summary>
        public static List<string> Run(Action<Form, Ui> script, Ui ui = null)
        {
            // Callers that need no special handling get the default answers and no dialog handler.
            ui = ui ?? new Ui();
            // Keeps only the first exception thrown by a script or handler; later ones are dropped
            // by the ?? so the original cause is reported.
            Exception failure = null;
            // BeginInvoke queues the action on the form's message loop, so the form-shown callback
            // returns at once and the form is live when the script runs. On an exception the form
            // is closed so the command can finish instead of waiting forever.
            void Safely(Form form, Action action) => form.BeginInvoke(new Action(() =>
            {
                try { action(); }
                catch (Exception e) { failure = failure ?? e; form.Close(); }
            }));
            // The callback is invoked with each form the command shows; the second element of the
            // returned pair is not used here.
            var (messages, _) = AcadSession.Run("CreateControlFile", form =>
            {
                // A non-null text means the form is a message box, which is answered at once and
                // never reaches the script or Ui.Next.
                string msg = Dialogs.MessageText(form);
                // Branches are tried in order: message boxes first, then the control file form,
                // then any other modal form; modeless forms that are not the control file form are
                // ignored.
                if (msg != null) Dialogs.Click(form, ui.Answer(msg));
                else if (form is FormCreateCtrlFile) Safely(form, () => { script(form, ui); if (form.Visible) form.Close(); });
                else if (form.Modal)
                {
                    // Without a handler, an unexpected modal form throws inside Safely, which
                    // records the error and closes that form.
                    Action<Form> next = ui.Next ?? (f => throw new InvalidOperationException("予期しない画面：" + f.Text));
                    Safely(form, () => next(form));
                }
            });
            // The captured exception is rethrown only after the command has returned, so the
            // session is not left with an open form.
            if (failure != null) throw new Exception("画面の操作に失敗しました", failure);
            return messages;
        }

        /// <summary>
        /// Looks up a child control by its name with the type checked; the lookup itself is done by
        /// Dialogs.Find.
        /// </summary>
        static T Get<T>(Control form, string name) where T : Control => Dialogs.Find<T>(form, name);
        /// <summary>
        /// PerformClick runs the button's click handlers as a user click would, including any
        /// dialog it opens.
        /// </summary>
        static void Click(Control form, string button) => Get<Button>(form, button).PerformClick();

        /// <summary>表のセルをマウスでクリック(ダブルクリック)したときと同じく、表にセルのイベントを起こさせる</summary>
        static void ClickCell(DataGridView grid, string column, int row, bool bDouble = false) =>
            Dialogs.Raise(grid, bDouble ? "OnCellDoubleClick" : "OnCellClick", new DataGridViewCellEventArgs(grid.Columns[column].Index, row));

        /// <summary>表のセルをマウスの左ボタンでクリックする(押して離す)</summary>
        static void MouseClick(DataGridView grid, int col, int row)
        {
            // Aims at the centre of the cell's on-screen rectangle so the grid's hit test on mouse
            // down and up lands on that cell.
            System.Drawing.Rectangle r = grid.GetCellDisplayRectangle(col, row, false);
            var e = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
            // Down and up are raised with the same arguments, so the grid sees a press and release
            // at one point, as a click.
            Dialogs.Raise(grid, "OnMouseDown", e);
            Dialogs.Raise(grid, "OnMouseUp", e);
        }

        /// <summary>属性情報ファイル：シートごとに1行目が見出し</summary>
        static void InfoBook(string path, params (string sheet, string[] headers)[] sheets)
        {
            // Writes one sheet per pair with the headers across row 1; for example, the sheet 舗装
            // gets 名称 in A1 and 延長 in B1.
            using (var wb = new XLWorkbook())
            {
                foreach (var (sheet, headers) in sheets)
                {
                    IXLWorksheet ws = wb.AddWorksheet(sheet);
                    for (int i = 0; i < headers.Length; i++) ws.Cell(1, i + 1).Value = headers[i];
                }
                wb.SaveAs(path);
            }
        }

        /// <summary>ブックのシートごとの行(セルを「|」でつなぎ、末尾の空欄は除く)</summary>
        static Dictionary<string, string[]> Book(string path)
        {
            using (var wb = new XLWorkbook(path))
            {
                // Only the used range is read, and trailing empty cells are trimmed. For example,
                // a row with cells 0, 点, empty, empty gives "0|点||", which becomes "0|点", so
                // expected rows need no trailing separators.
                return wb.Worksheets.ToDictionary(ws => ws.Name, ws => ws.RangeUsed().Rows()
                    .Select(r => string.Join("|", r.Cells().Select(c => c.GetString())).TrimEnd('|')).ToArray());
            }
        }

        /// <summary>見本の図面のコピー：プロパティセット定義「管理」(ブロック参照・ソリッド3Dに適用)を持ち、ブロック参照の値は K-1</summary>
        static string Drawing()
        {
            // The sample is edited as text. The first replacement adds the definition 管理 with the
            // text property 管理番号. The second turns the entity ending in Max="6,6,2" into one that
            // carries the value K-1 for that property.
            string dwg = AcadSession.CopySample();
            File.WriteAllText(dwg, File.ReadAllText(dwg)
                .Replace("<PropertySetDefinitions />", "<PropertySetDefinitions><PropertySetDefinition Name=\"管理\" AppliesTo=\"AcDbBlockReference,AcDb3dSolid\">" +
                         "<Property Name=\"管理番号\" DataType=\"Text\" /></PropertySetDefinition></PropertySetDefinitions>")
                .Replace("Max=\"6,6,2\" />", "Max=\"6,6,2\"><PropertySet Definition=\"管理\"><Value Property=\"管理番号\">K-1</Value></PropertySet></Entity>"));
            // Both attribute workbooks are written beside the drawing, in the folder whose path
            // the tests later compare against.
            string dir = Path.GetDirectoryName(dwg);
            InfoBook(Path.Combine(dir, "道路.xlsx"), ("舗装", new[] { "名称", "延長" }), ("区画線", new[] { "種別" }));
            InfoBook(Path.Combine(dir, "標識.xlsx"), ("標識", new[] { "種類", "番号" }));
            AcadSession.Open(dwg);
            // The command refuses to open its form unless licensed, so each test starts licensed.
            AcadSession.SetLicensed(true);
            return dir;
        }

        [Fact]
        public void NewControlFileWithTwoGroups_IsWrittenWithItsWorkbooks_AndReadsBackTheSame()
        {
            // Builds a control file with two groups, then checks the messages shown and every
            // workbook written. It then reopens the file, and finally reopens it against a changed
            // drawing.
            string dir = Drawing();
            List<string> messages = Run((form, ui) =>
            {
                var list = Get<ListBox>(form, "lst_InfoFileName");
                // Handles the name dialog that btn_CreateNew opens, so the control file becomes
                // ctrl.xlsx beside the drawing.
                ui.Next = f => { Get<TextBox>(f, "txt_CtrlFileName").Text = "ctrl"; Click(f, "btn_OK"); };
                Click(form, "btn_CreateNew");
                // Both workbooks are picked in one file dialog; the later steps expect 道路 at list
                // index 0 and 標識 at index 1.
                ui.Next = f => Dialogs.ChooseFiles(f, Path.Combine(dir, "道路.xlsx"), Path.Combine(dir, "標識.xlsx"));
                Click(form, "btn_Add");

                // 道路：属性種別ごとに先頭の項目をキーに、舗装の「延長」を数値に。付与条件は画層(道* ＝ワイルドカード、0)
                list.SelectedIndex = 0;
                Get<TextBox>(form, "txt_GrpName").Text = "道路";
                // Handles the attribute type dialog. The row 0 flag is double-clicked to make it
                // the key, and the data type of row 1 is chosen from a nested dialog. The dialog
                // then switches to the second attribute type and sets its row 0 key too. The
                // assertions later expect 舗装 with types 文字 and 数値 and key flags 1 and 0.
                ui.Next = f =>
                {
                    var grid = Get<DataGridView>(f, "dgv_AttrTypeInfo");
                    ClickCell(grid, "col_Flag", 0, true);
                    // The nested handler replaces Ui.Next before the click that opens the data
                    // type chooser, and it picks row 1 of that chooser's col_Common column.
                    ui.Next = d => ClickCell(Get<DataGridView>(d, "dgv"), "col_Common", 1);
                    ClickCell(grid, "col_SelectDataType", 1);
                    Get<ComboBox>(f, "cmb_AttrType").SelectedIndex = 1;
                    ClickCell(grid, "col_Flag", 0, true);
                    Click(f, "btn_OK");
                };
                Click(form, "btn_MngAttrItemInfo");
                ui.Next = f =>
                {
                    // 条件のないまま OK：どのグループにも条件がない旨の確認から設定画面に戻る
                    ui.Next = m => Click(m, "btn_Back");
                    Click(f, "btn_OK");
                    // 追加用の行をクリックしてワイルドカードを入力し、その行をクリックして対象オブジェクトを選ぶ
                    var wild = Get<DataGridView>(f, "dgv_Wildcard");
                    // Clicking the empty row starts a new wildcard entry. NotifyCurrentCellDirty
                    // marks the typed text as a change, so EndEdit commits 道* to the row.
                    MouseClick(wild, 0, 0);
                    wild.BeginEdit(true);
                    wild.EditingControl.Text = "道*";
                    wild.NotifyCurrentCellDirty(true);
                    wild.EndEdit();
                    // Clicking the same row again selects it, so the object types checked next
                    // apply to the wildcard 道*.
                    MouseClick(wild, 0, 0);
                    var cklWild = Get<CheckedListBox>(f, "ckl_ObjType_Wild");
                    cklWild.SetItemChecked(cklWild.FindStringExact("線分"), true);
                    cklWild.SetItemChecked(cklWild.FindStringExact("ポリライン"), true);
                    var lyrs = Get<DataGridView>(f, "dgv_Lyr");
                    var table = (DataTable)lyrs.DataSource;
                    // Finds the row for layer 0 in the bound table and uses its index as the grid
                    // row. The checkbox is set on the data, and selecting the grid row makes the
                    // object type list apply to that layer.
                    int row = table.Rows.IndexOf(table.Select("col_Lyr = '0'")[0]);
                    table.Rows[row]["col_Chk"] = true;
                    lyrs.Rows[row].Selected = true;
                    var cklLyr = Get<CheckedListBox>(f, "ckl_ObjType_Indiv");
                    // Only 点 is checked for layer 0, which the condition file later shows under 0.
                    cklLyr.SetItemChecked(cklLyr.FindStringExact("点"), true);
                    Click(f, "btn_OK");
                };
                Click(form, "btn_SetConds");

                // 標識：「番号」をキーに、「種類」をフォルダー(選択画面が示す図面のフォルダー)に。付与条件はプロパティセット定義「管理」のブロック参照
                list.SelectedIndex = 1;
                Get<TextBox>(form, "txt_GrpName").Text = "標識";
                // For 標識, row 1 (番号) becomes the key. Row 0 (種類) gets the type taken from row 3 of
                // the chooser and a folder accepted with OK. btn_ConvRelPath turns the folder path
                // into a relative one, which the definition file later shows as .\.
                ui.Next = f =>
                {
                    var grid = Get<DataGridView>(f, "dgv_AttrTypeInfo");
                    ClickCell(grid, "col_Flag", 1, true);
                    ui.Next = d => ClickCell(Get<DataGridView>(d, "dgv"), "col_Common", 3);
                    ClickCell(grid, "col_SelectDataType", 0);
                    ui.Next = d => Dialogs.Click(d, "OK");
                    ClickCell(grid, "col_SelectFolder", 0);
                    Click(f, "btn_ConvRelPath");
                    Click(f, "btn_OK");
                };
                Click(form, "btn_MngAttrItemInfo");
                // Switching to property set definition conditions before opening the condition
                // dialog makes it list object types for a definition rather than layers.
                Get<RadioButton>(form, "rdo_ProSetDefType").Checked = true;
                ui.Next = f =>
                {
                    ((DataTable)Get<DataGridView>(f, "dgv_ObjType").DataSource).Select("col_ObjType = 'ブロック参照'")[0]["col_Chk"] = true;
                    Click(f, "btn_OK");
                };
                Click(form, "btn_SetConds");

                // The key list template is written before saving; the test expects both of its
                // messages in that order.
                Click(form, "btn_CreateKeyLstTpl");
                Click(form, "btn_Save");
            });

            // Each OK in a condition dialog reports a definition file and then a condition file.
            // The template and the control file follow, so six messages in all.
            Assert.Equal(new[] { "プロパティセット定義ファイルの出力が完了しました。", "属性付与条件ファイルの出力が完了しました。",
                "プロパティセット定義ファイルの出力が完了しました。", "属性付与条件ファイルの出力が完了しました。",
                "キーリストテンプレートファイルの出力が完了しました。", "コントロールファイルの出力に成功しました。" }, messages);
            string rel = "関連ファイル" + Path.DirectorySeparatorChar;
            // The control file names the drawing and the condition file. It then has one row per
            // group, with the definition file path relative to the drawing folder.
            Assert.Equal(new[] { "対象DWGファイル", "sample.dwg", "属性付与条件ファイル", rel + "sample_属性付与条件.xlsx",
                "属性情報ファイル名|グループ名|プロパティセット定義ファイル", "道路.xlsx|道路|" + rel + "道路_プロパティセット定義.xlsx",
                "標識.xlsx|標識|" + rel + "標識_プロパティセット定義.xlsx" }, Book(Path.Combine(dir, "ctrl.xlsx"))["Sheet1"]);

            var def = Book(Path.Combine(dir, rel + "道路_プロパティセット定義.xlsx"));
            // A definition workbook holds a リスト sheet plus one sheet for each attribute type sheet
            // of the attribute workbook.
            Assert.Equal(new[] { "リスト", "舗装", "区画線" }, def.Keys);
            Assert.Equal(new[] { "属性種別|枝番", "舗装|0", "区画線|0" }, def["リスト"]);
            Assert.Equal(new[] { "属性情報ヘッダー|名称|延長", "属性名称|名称|延長", "データ型|文字|数値", "キーフラグ|1|0" }, def["舗装"].Take(4));
            def = Book(Path.Combine(dir, rel + "標識_プロパティセット定義.xlsx"));
            Assert.Equal(new[] { "データ型|フォルダー|文字", "キーフラグ|0|1", "外部参照・フォルダー相対パス|.\\" }, def["標識"].Skip(2).Take(3));

            var cond = Book(Path.Combine(dir, rel + "sample_属性付与条件.xlsx"));
            // Skip(1) drops the header row. Each 道路 attribute type gets a wildcard row for 道* with
            // two object types, then a row for layer 0 with 点.
            Assert.Equal(new[] { "舗装|W|道*|ポリライン|線分", "||0|点", "区画線|W|道*|ポリライン|線分", "||0|点" }, cond["道路"].Skip(1));
            Assert.Equal(new[] { "キーリスト種別：ユーザー指定キー", "プロパティセット定義名：管理", "プロパティ定義名：管理番号" }, cond["標識"].Take(3));
            Assert.Equal("標識|ブロック参照", cond["標識"].Last());

            var keyLst = Book(Path.Combine(dir, "キーリストテンプレート.xlsx"));
            // The template lists layer 0 with 点 and the layer 道路 matched by 道* with both of its
            // checked types. Each attribute type of the group gets its own column.
            Assert.Equal(new[] { "レイヤ名|オブジェクト型|舗装|区画線", "0|点", "道路|ポリライン", "道路|線分" }, keyLst["道路"]);
            // The first three rows hold the condition details; the data row carries K-1, the value
            // Drawing gave the block reference.
            Assert.Equal(new[] { "管理番号|オブジェクト型|標識", "K-1|ブロック参照" }, keyLst["標識"].Skip(3));

            // 読み込み直すと、同じグループ・属性種別・付与条件が表示される
            var shown = new List<string>();
            Run((form, ui) =>
            {
                ui.Next = f => Dialogs.ChooseFiles(f, Path.Combine(dir, "ctrl.xlsx"));
                Click(form, "btn_SelectCtrlFile");
                var list = Get<ListBox>(form, "lst_InfoFileName");
                for (int i = 0; i < list.Items.Count; i++)
                {
                    list.SelectedIndex = i;
                    // For each listed group, joins the group name, the six condition fields and
                    // the first cell of every attribute type row into one string.
                    shown.Add(string.Join("|", new[] { "txt_GrpName", "txt_TargetLyr", "txt_TargetObj_Lyr", "txt_ProSetDef", "txt_ProDef", "txt_TargetObj_Def" }
                        .Select(t => Get<TextBox>(form, t).Text)
                        .Concat(Get<DataGridView>(form, "dgv_AttrTypeInfo").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value))));
                }
            });
            // Wildcards and layers come back in one field joined by commas, as do object types;
            // property set fields stay empty for a layer group and layer fields for a definition
            // group.
            Assert.Equal(new[] { "道路|道*,0|ポリライン,点,線分||||舗装|区画線", "標識|||管理|管理番号|ブロック参照|標識" }, shown);

            // 定義「管理」の適用先が一覧にない型だけになった後の条件設定：選べる先頭の定義が選ばれ、OK で出力できる
            string dwg = Path.Combine(dir, "sample.dwg");
            // 管理 now applies only to circles, and a new definition 管理2 applies to block
            // references, so the saved definition no longer fits the block reference condition.
            File.WriteAllText(dwg, File.ReadAllText(dwg).Replace("AcDbBlockReference,AcDb3dSolid\">", "AcDbCircle\">")
                .Replace("</PropertySetDefinitions>", "<PropertySetDefinition Name=\"管理2\" AppliesTo=\"AcDbBlockReference\">" +
                         "<Property Name=\"管理番号\" DataType=\"Text\" /></PropertySetDefinition></PropertySetDefinitions>"));
            AcadSession.Open(dwg);
            string def2 = null;
            messages = Run((form, ui) =>
            {
                ui.Next = f => Dialogs.ChooseFiles(f, Path.Combine(dir, "ctrl.xlsx"));
                Click(form, "btn_SelectCtrlFile");
                Get<ListBox>(form, "lst_InfoFileName").SelectedIndex = 1;
                ui.Next = f =>
                {
                    // Records which definition the dialog preselected before the block reference
                    // type is checked again.
                    def2 = Get<ComboBox>(f, "cmb_ProSetDef").Text;
                    ((DataTable)Get<DataGridView>(f, "dgv_ObjType").DataSource).Select("col_ObjType = 'ブロック参照'")[0]["col_Chk"] = true;
                    Click(f, "btn_OK");
                };
                Click(form, "btn_SetConds");
            });
            // Only the condition file is written this time, and the dialog is expected to have
            // picked 管理2.
            Assert.Equal(new[] { "属性付与条件ファイルの出力が完了しました。" }, messages);
            Assert.Equal("管理2", def2);
        }

        [Fact]
        public void Mistakes_AreRefusedWithTheFormsOwnMessage_AndNothingIsWritten()
        {
            // Every refusal below must leave the folder unchanged, which the last assertion checks
            // against this listing.
            string dir = Drawing();
            Directory.CreateDirectory(Path.Combine(dir, "別フォルダー"));
            // A copy of an attribute workbook named ctrl.xlsx is placed in another folder, so
            // opening it must be refused for its location.
            File.Copy(Path.Combine(dir, "標識.xlsx"), Path.Combine(dir, "別フォルダー", "ctrl.xlsx"));
            string[] before = Directory.GetFileSystemEntries(dir, "*", SearchOption.AllDirectories);

            AcadSession.SetLicensed(false);
            // While unlicensed, the script throws if the form opens, so passing shows that only
            // the licence message appeared.
            Assert.Equal(new[] { "ライセンスが認証されていません。" }, Run((form, ui) => throw new InvalidOperationException("画面が開いた")));
            AcadSession.SetLicensed(true);

            var ui0 = new Ui();
            // Question messages take replies from the queue in order: Cancel for the save
            // question, then No and Yes for the two abort questions. Other messages get OK.
            var answers = new Queue<string>(new[] { "Cancel", "No", "Yes" });
            ui0.Answer = msg => msg.EndsWith("？") ? answers.Dequeue() : "OK";
            List<string> messages = Run((form, ui) =>
            {
                ui.Next = f =>
                {
                    // Each name is refused in turn: an empty name, one with a colon, a reserved
                    // name, and one of 180 characters. The 180-character name pushes the full path
                    // past the 218-character limit.
                    foreach (string name in new[] { "", "a:b", "キーリストテンプレート", new string('長', 180) })
                    {
                        Get<TextBox>(f, "txt_CtrlFileName").Text = name;
                        Click(f, "btn_OK");
                    }
                    Click(f, "btn_Cancel");
                };
                Click(form, "btn_CreateNew");
                ui.Next = f => Dialogs.ChooseFiles(f, Path.Combine(dir, "別フォルダー", "ctrl.xlsx"));
                Click(form, "btn_SelectCtrlFile");

                // Creates ctrl with 標識 added but no group name, so the save is refused with the
                // group name message.
                ui.Next = f => { Get<TextBox>(f, "txt_CtrlFileName").Text = "ctrl"; Click(f, "btn_OK"); };
                Click(form, "btn_CreateNew");
                ui.Next = f => Dialogs.ChooseFiles(f, Path.Combine(dir, "標識.xlsx"));
                Click(form, "btn_Add");
                Click(form, "btn_Save");
                // 編集中のまま別のファイルを開こうとすると保存を尋ねる(キャンセル)、閉じようとすると中断を尋ねる(いいえ、はい)
                Click(form, "btn_SelectCtrlFile");
                // Cancelling the save question keeps the current file open, so the name box still
                // shows ctrl.xlsx.
                Assert.Equal("ctrl.xlsx", Get<TextBox>(form, "txt_CtrlFileName").Text);
                Click(form, "btn_Cancel");
                // Answering No to the abort question leaves the form open; the second cancel is
                // answered Yes and closes it.
                Assert.True(form.Visible);
                Click(form, "btn_Cancel");
            }, ui0);

            // Nine messages: four name errors, the folder error, the group name error, one save
            // question and two abort questions.
            Assert.Equal(9, messages.Count);
            Assert.Equal("コントロールファイル名が空欄です。", messages[0]);
            Assert.Equal("コントロールファイル名[a:b.xlsx]にファイル・フォルダー名に使用できない文字（\\ / : * ? \" < > |）が含まれています。", messages[1]);
            Assert.StartsWith("下記のファイル・フォルダー名は、新規コントロールファイル名として使用できません。", messages[2]);
            Assert.Contains("・キーリストテンプレート.xlsx", messages[2]);
            Assert.Contains("の文字数がExcelで使用できる制限値（218文字）を超えています。\r\nコントロールファイル名を変更してください。", messages[3]);
            Assert.StartsWith($"コントロールファイル[{Path.Combine(dir, "別フォルダー", "ctrl.xlsx")}]が図面と同じフォルダー[{dir}]にありません。", messages[4]);
            Assert.Equal("属性情報ファイル[標識.xlsx]のグループ名が未設定です。", messages[5]);
            Assert.Equal("コントロールファイル[ctrl.xlsx]の編集内容を保存しますか？", messages[6]);
            Assert.Equal("コントロールファイルのデータが変更されています。\r\nコントロールファイルの作成・編集を中断しますか？", messages[7]);
            Assert.Equal(messages[7], messages[8]);
            // Comparing the full listing shows that no refused step created or left a file.
            Assert.Equal(before, Directory.GetFileSystemEntries(dir, "*", SearchOption.AllDirectories));
        }
    }

    /// <summary>コントロールファイルの作成が頼る規則：コントロールファイルの行、ワイルドカード、オブジェクト型の名前、グループ名</summary>
    public class ControlFileRulesTests
    {
        /// <summary>内部クラスの静的メソッドを呼ぶ。out 引数は args に返る</summary>
        static object Call(string type, string method, params object[] args) =>
            typeof(Common).Assembly.GetType("AttributeInfoManagement." + type).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

        /// <summary>
        /// ReadXml reports success and returns the settings through its first out argument, which
        /// the rule methods below take as input.
        /// </summary>
        static XmlData Xml()
        {
            var args = new object[2];
            Assert.True((bool)Call("XmlIO", "ReadXml", args));
            return (XmlData)args[0];
        }

        /// <summary>Excel の範囲と同じ 1 始まりの二次元配列</summary>
        static object[,] Cells(params object[][] rows)
        {
            // Lower bounds of 1 in both dimensions match Excel ranges; columns follow the widest
            // row, and cells of shorter rows stay null.
            var cells = (object[,])Array.CreateInstance(typeof(object), new[] { rows.Length, rows.Max(r => r.Length) }, new[] { 1, 1 });
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++) cells[r + 1, c + 1] = rows[r][c];
            return cells;
        }

        [Fact]
        public void ControlFileRows_BecomeOneEntryPerInfoFile_FoundWhereverTheHeadersStand()
        {
            // The drawing folder is a path under the temp folder; relative paths in the rows are
            // resolved against it.
            string dir = Path.Combine(Path.GetTempPath(), "図面");
            string rel = Path.Combine("関連ファイル", "道路_プロパティセット定義.xlsx");
            (bool ok, object[] args) Read(params object[][] rows)
            {
                // Column 1 and row 1 are empty, so the headings must be found by search. The data
                // rows start at row 7 because six header rows come first.
                var header = new object[][] { new object[] { null, null }, new object[] { null, "対象DWGファイル" }, new object[] { null, "..\\a.dwg" },
                    new object[] { null, "属性付与条件ファイル" }, new object[] { null, "関連ファイル/a_属性付与条件.xlsx" },
                    new object[] { null, "属性情報ファイル名", "グループ名", "プロパティセット定義ファイル" } };
                // Out parameters come back in this array. Index 3 is the drawing path, 4 is the
                // condition file row and path, 5 is the groups, 7 is an error and 8 is the row
                // logs.
                var args = new object[] { Xml(), Cells(header.Concat(rows).ToArray()), dir, null, null, null, null, null, null };
                return ((bool)Call("DataConv", "GetCtrlDatas_Ctrl", args), args);
            }

            // The data rows are 7 to 12: a good row, an empty name, a duplicate, a csv file, a row
            // without a group name, and a group name with a slash.
            var (ok, a) = Read(new object[] { null, "道路.xlsx", "道路", rel }, new object[] { null, "", "x" }, new object[] { null, "道路.xlsx", "重複" },
                new object[] { null, "標識.csv", "標識" }, new object[] { null, "標識.xlsx" }, new object[] { null, "橋梁.xlsm", "橋/梁", "" });
            Assert.True(ok);
            // ..\a.dwg is resolved from temp\図面, which gives a.dwg directly under the temp folder.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "a.dwg"), a[3]);
            Assert.Equal((5, Path.Combine(dir, "関連ファイル", "a_属性付与条件.xlsx")), ((int, string))a[4]);
            var datas = (List<CtrlData_CreateCtrl>)a[5];
            // Rows 8 to 10 are dropped, while rows 11 and 12 are kept despite their errors; the
            // row number of each entry is kept for messages.
            Assert.Equal(new[] { "7 道路.xlsx 道路 " + rel, "11 標識.xlsx  ", "12 橋梁.xlsm 橋/梁 " }, datas.Select(d => $"{d.RowNum} {d.InfoFileName} {d.GrpName} {d.DefRelPath}"));
            // Every definition path is built from the attribute file name under 関連ファイル, even where
            // the row gives no relative path.
            Assert.Equal(new[] { "道路", "標識", "橋梁" }.Select(n => Path.Combine(dir, "関連ファイル", n + "_プロパティセット定義.xlsx")), datas.Select(d => d.DefPath));
            Assert.Equal(Path.Combine(dir, "道路.xlsx"), datas[0].InfoPath);
            Assert.Equal(new[] { "8:属性情報ファイル名が空欄です。", "9:属性情報ファイル名[道路.xlsx]が重複しています。", "10:属性情報ファイル[標識.csv]はExcelファイルではありません。",
                "11:グループ名が空欄です。", "11:属性種別情報の管理・詳細設定が行なわれていません。", "12:グループ名[橋/梁]にExcelシート名に使用できない文字（[ ] : * ? / \\）が含まれているか、先頭・末尾が「'」です。",
                "12:属性種別情報の管理・詳細設定が行なわれていません。" }, ((List<Log>)a[8]).Select(l => l.RowNum + ":" + l.ErrMsg));

            (ok, a) = Read(new object[] { null, "道路.xlsx", "道路", Path.Combine("関連ファイル", "別_プロパティセット定義.xlsx") });
            // A definition file name that does not follow the attribute file name marks the
            // control file as from an older version.
            Assert.False(ok);
            Assert.StartsWith("対象コントロールファイルは、現バージョンより前のバージョンで作成されたコントロールファイルのため、使用できません。", (string)a[7]);
            // Without the group header row, the cells are refused as not being a control file
            // table.
            var args2 = new object[] { Xml(), Cells(new object[] { "対象DWGファイル" }, new object[] { "a.dwg" }), dir, null, null, null, null, null, null };
            Assert.False((bool)Call("DataConv", "GetCtrlDatas_Ctrl", args2));
            Assert.Equal("対象ファイルはコントロールファイルの表形式ではありません。", args2[7]);
        }

        [Fact]
        public void Wildcards_MatchWholeLayerNames_CaseSensitively_AndUnmatchedOnesAreDropped()
        {
            var lyrs = new List<string> { "0", "道路", "道路中心", "歩道", "A.1", "a1", "AX1" };
            string Match(string wildcard)
            {
                var args = new object[] { lyrs, wildcard, null };
                bool ok = (bool)Call("DataCheck", "CheckWildcard", args);
                return ok + ":" + string.Join(",", (List<string>)args[2]);
            }

            // * matches any run of characters and ? matches exactly one; the whole layer name must
            // match, so 路 finds nothing.
            Assert.Equal("True:道路,道路中心", Match("道*"));
            Assert.Equal("True:歩道", Match("?道"));
            Assert.Equal("True:道路", Match("道路"));
            Assert.Equal("True:A.1", Match("A.1"));
            // a? matches only a1: A1 differs in case, and A.1 and AX1 are three characters long.
            Assert.Equal("True:a1", Match("a?"));
            Assert.Equal("False:", Match("路"));

            var conds = new List<AssignCondData>
            {
                new AssignCondData { IsWildcard = true, Lyr = "道*" }, new AssignCondData { IsWildcard = true, Lyr = "橋*" },
                new AssignCondData { Lyr = "橋梁" }, new AssignCondData { IsWildcard = true, Lyr = "?" },
            };
            var args2 = new object[] { conds, lyrs, null };
            // One unmatched wildcard makes the check fail. It is reported and removed from the
            // list, while the plain layer 橋梁 and the wildcard ? (which matches 0) stay.
            Assert.False((bool)Call("DataCheck", "CheckWildcards", args2));
            Assert.Equal(new[] { "橋*" }, (List<string>)args2[2]);
            Assert.Equal(new[] { "道*", "橋梁", "?" }, conds.Select(c => c.Lyr));
        }

        [Fact]
        public void ObjectTypeNames_ComeFromTheSettingsFile_AndTargetTypesAreListedOnceInEnumOrder()
        {
            XmlData xml = Xml();
            foreach (OT type in Enum.GetValues(typeof(OT)).Cast<OT>().Where(t => t != OT.None))
            {
                // Every type except None survives a round trip through its display name from the
                // settings file.
                Assert.Equal(type, AssignCondData.ConvertObjType(xml, AssignCondData.ConvertObjType(xml, type)));
            }
            Assert.Equal(OT.Polyline3D, AssignCondData.ConvertObjType(xml, "3Dポリライン"));
            Assert.Equal(OT.Line, AssignCondData.ConvertObjType(xml, "線分"));
            // An unknown name gives None, and None gives an empty name.
            Assert.Equal(OT.None, AssignCondData.ConvertObjType(xml, "ポリライン3D"));
            Assert.Equal("", AssignCondData.ConvertObjType(xml, OT.None));

            var conds = new List<AssignCondData>
            {
                new AssignCondData { TargetObjs = new List<OT> { OT.Line, OT.Point } }, new AssignCondData { TargetObjs = null },
                new AssignCondData { TargetObjs = new List<OT> { OT.None, OT.Polyline, OT.Line } },
            };
            // Types from all conditions are merged, skipping null lists and None, with Line listed
            // once. The expected order is Polyline, Point, Line rather than the order in the
            // conditions.
            Assert.True(Common.GetTargetObjTypes(conds, out List<OT> types));
            Assert.Equal("Polyline,Point,Line", string.Join(",", types));
            // A list holding only None yields no target types, so the call returns false.
            Assert.False(Common.GetTargetObjTypes(new List<AssignCondData> { new AssignCondData { TargetObjs = new List<OT> { OT.None } } }, out types));
        }

        [Fact]
        public void GroupAndInfoFileNames_MustBeUsableAsSheetAndFileNames_AndUniqueAmongTheGroups()
        {
            var road = new CtrlData_CreateCtrl { GrpName = "道路" };
            Assert.True(road.SetInfoFileName("道路.xlsx", new List<CtrlData>(), out _));
            var sign = new CtrlData_CreateCtrl();
            var others = new List<CtrlData> { road };
            // Returns null when the name is accepted, otherwise the error message, so each line
            // below checks one rule.
            string Refused(string name) => sign.CheckGrpName(name, others, out string err) ? null : err;

            Assert.Null(Refused("標識"));
            Assert.Equal("グループ名が空欄です。", Refused(""));
            Assert.StartsWith("グループ名[標/識]にExcelシート名に使用できない文字", Refused("標/識"));
            // 32 characters exceeds the 31-character limit on Excel sheet names.
            Assert.StartsWith("グループ名[" + new string('標', 32) + "]の文字数がExcelシート名の制限値（31文字）を超えています。", Refused(new string('標', 32)));
            Assert.Equal("グループ名[History]はExcelが予約しているシート名のため使用できません。", Refused("History"));
            Assert.Equal("グループ名[CON]はファイル・フォルダー名に使用できない名前です。", Refused("CON"));
            Assert.Equal("グループ名[標\"識]にファイル・フォルダー名に使用できない文字（\\ / : * ? \" < > |）が含まれています。", Refused("標\"識"));
            Assert.Equal("グループ名[道路]が重複しています。", Refused("道路"));
            // A group is not a duplicate of itself, so road may keep its own name while it is in
            // the list.
            Assert.True(road.CheckGrpName("道路", others, out _));

            Assert.False(sign.SetInfoFileName("道路.xlsx", others, out string msg));
            Assert.Equal("属性情報ファイル名[道路.xlsx]が重複しています。", msg);
            Assert.False(sign.SetInfoFileName("標識.txt", others, out msg));
            Assert.Equal("属性情報ファイル[標識.txt]はExcelファイルではありません。", msg);
            Assert.False(sign.SetInfoFileName("標|識.xlsx", others, out msg));
            Assert.StartsWith("属性情報ファイル名[標|識.xlsx]に", msg);
            // None of the refused names was stored, so the file name stays empty.
            Assert.Equal("", sign.InfoFileName);
        }
    }
}
