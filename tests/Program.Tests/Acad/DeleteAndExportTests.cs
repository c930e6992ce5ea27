/*
 * Tests the DeleteAttributeInfo and ExportAttributeInfo commands on a sample copy that Drawing
 * edits as XML, adding two definitions and their property sets on three handles, so
 * CreatePropertySetDefinitions is not needed. Export and Delete return form callbacks for
 * AcadSession.Run: they tick definitions in ckl_Defs, set the options and press the button through
 * Press, which cancels a form the button left open. Exported workbooks are read with ClosedXML as
 * text cells through Sheet, and the drawing is read back through Saved to compare definitions,
 * sets and locked layers before and after.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AttributeInfoManagement;
using ClosedXML.Excel;
using Xunit;

namespace Program.Tests.Acad
{
    /// <summary>属性情報の確認・削除(DeleteAttributeInfo)とExcel出力(ExportAttributeInfo)：ホストからライセンス認証後に実行</summary>
    public class DeleteAndExportTests
    {
        const string Key = "道路_キーリスト";
        /// <summary>
        /// The name is 3 + 30 = 33 characters, while an Excel sheet name holds at most 31, so the
        /// export test expects its first 31 characters.
        /// </summary>
        static readonly string Info = "道路_" + new string('基', 30); // 31文字を超える定義名：シートは別名になる

        /// <summary>
        /// サンプル図面の写しに、CreatePropertySetDefinitionsが作る形の定義二つ(キーリスト＝管理用と属性情報)と、
        /// 3図形(ロックされたレイヤ「構造物」の図形を含む)のプロパティセットを書き込む。属性情報は1図形の路線名が空、2図形が同じ行
        /// </summary>
        static string Drawing()
        {
            string path = AcadSession.CopySample();
            XDocument doc = XDocument.Load(path);
            // Every definition applies to lines, polylines and 3D solids. Each property carries a
            // default, and 車線数 has default 2, which clear expects later.
            XElement Def(string name, params (string name, string type, string dflt)[] props) =>
                new XElement("PropertySetDefinition", new XAttribute("Name", name), new XAttribute("AppliesTo", "AcDbLine,AcDbPolyline,AcDb3dSolid"),
                    props.Select(p => new XElement("Property", new XAttribute("Name", p.name), new XAttribute("DataType", p.type), new XAttribute("Default", p.dflt))));
            doc.Root.Element("PropertySetDefinitions").Add(
                Def(Key, ("基本情報", "Text", "")),
                Def(Info, ("路線名", "Text", ""), ("延長", "Real", ""), ("車線数", "Integer", "2")));
            XElement Set(string def, params (string prop, string val)[] vals) =>
                new XElement("PropertySet", new XAttribute("Definition", def), vals.Select(v => new XElement("Value", new XAttribute("Property", v.prop), v.val)));
            // 2A1 and 2A3 hold the same info values, so deduplication merges them. 2A0's empty 路線名
            // gives the row with an empty value.
            var rows = new Dictionary<string, (string key, string name, string len, string lanes)>
            {
                ["2A0"] = ("K1", "", "50", "4"), // 空の値
                ["2A1"] = ("K2", "国道1号", "50", "4"),
                ["2A3"] = ("K3", "国道1号", "50", "4"),
            };
            foreach (XElement ent in doc.Root.Element("Entities").Elements())
            {
                // Entities not in rows, such as 2A2, get no property set.
                if (!rows.TryGetValue((string)ent.Attribute("Handle"), out var r)) continue;
                ent.Add(Set(Key, ("基本情報", r.key)), Set(Info, ("路線名", r.name), ("延長", r.len), ("車線数", r.lanes)));
            }
            doc.Save(path);
            return path;
        }

        /// <summary>図面の保存内容：定義名と、図形ごとの「定義名:値,値…」</summary>
        static (string[] defs, Dictionary<string, string[]> sets, string[] locked) Saved(string path)
        {
            XElement root = XDocument.Load(path).Root;
            // Every entity is kept, even one without sets, so 2A2 gives an empty array. Values are
            // joined with commas in stored order.
            return (root.Element("PropertySetDefinitions").Elements().Select(d => (string)d.Attribute("Name")).ToArray(),
                root.Element("Entities").Elements().ToDictionary(e => (string)e.Attribute("Handle"),
                    e => e.Elements("PropertySet").Select(s => (string)s.Attribute("Definition") + ":" + string.Join(",", s.Elements().Select(v => v.Value))).ToArray()),
                root.Element("Layers").Elements().Where(l => (bool)l.Attribute("Locked")).Select(l => (string)l.Attribute("Name")).ToArray());
        }

        /// <summary>
        /// Only the used range is read, and GetString turns each cell into its text, so a blank
        /// cell inside the range becomes "".
        /// </summary>
        static string[][] Sheet(IXLWorksheet ws) =>
            ws.RangeUsed().Rows().Select(r => r.Cells().Select(c => c.GetString()).ToArray()).ToArray();

        /// <summary>出力フォームを埋めて「出力」を押す</summary>
        static System.Action<Form> Export(string file, bool bOrder, bool bDedup, params string[] defs) => form =>
        {
            // The overwrite question is answered Yes, and any other message box OK. The callback
            // returns so that a message box is not treated as the export form.
            if (Dialogs.MessageText(form) != null) { Dialogs.Click(form, form.Controls.OfType<Button>().Any(b => b.Text == "Yes") ? "Yes" : "OK"); return; }
            if (!(form is FormExportAttrInfo)) return;
            CheckedListBox list = Dialogs.Find<CheckedListBox>(form, "ckl_Defs");
            // Each definition is ticked by the index of its name; a name not in the list gives -1.
            foreach (string def in defs) list.SetItemChecked(list.Items.IndexOf(def), true);
            Dialogs.Find<TextBox>(form, "txt_FileName").Text = file;
            Dialogs.Find<CheckBox>(form, "chk_UseDisplayOrder").Checked = bOrder;
            Dialogs.Find<CheckBox>(form, "chk_Deduplication").Checked = bDedup;
            Press(form, "出力");
        };

        /// <summary>
        /// ボタンを押し、フォームが閉じなければキャンセルする。押すのはタイマーの処理を抜けてから
        /// (押して開くメッセージボックスにも応えられるように)
        /// </summary>
        static void Press(Form form, string button) => form.BeginInvoke((System.Action)(() =>
        {
            // DialogResult still None means the form stayed open after a refused input, and
            // cancelling it lets the command end.
            Dialogs.Click(form, button);
            if (form.DialogResult == DialogResult.None) Dialogs.Click(form, "キャンセル");
        }));

        /// <summary>削除フォームで定義と対象のラジオボタンを選んでOKを押す</summary>
        static System.Action<Form> Delete(string target, params string[] defs) => form =>
        {
            // Every message box is answered OK, including the refusal when nothing is ticked.
            if (Dialogs.MessageText(form) != null) { Dialogs.Click(form, "OK"); return; }
            if (!(form is FormMngAttrInfo)) return;
            CheckedListBox list = Dialogs.Find<CheckedListBox>(form, "ckl_Defs");
            foreach (string def in defs) list.SetItemChecked(list.Items.IndexOf(def), true);
            Dialogs.Find<RadioButton>(form, target).Checked = true;
            Press(form, "OK");
        };

        [Fact]
        public void Export_WritesOneSheetPerDefinition_WithAliasName_DisplayOrder_AndDeduplication_OfRowsWithEmptyValues()
        {
            string dwg = Drawing();
            AcadSession.Open(dwg);
            AcadSession.SetLicensed(true);

            var (messages, _) = AcadSession.Run("ExportAttributeInfo", Export("属性", true, true, Key, Info));

            Assert.Equal(new[] { "正常終了しました。" }, messages);
            using (var book = new XLWorkbook(Path.Combine(Path.GetDirectoryName(dwg), "属性.xlsx")))
            {
                Assert.Equal(new[] { Key, Info.Substring(0, 31) }, book.Worksheets.Select(s => s.Name));
                // The key sheet has one row per object with a set, so three rows for three
                // objects.
                Assert.Equal(new[] { new[] { "基本情報" }, new[] { "K1" }, new[] { "K2" }, new[] { "K3" } }, Sheet(book.Worksheet(1)));
                // Columns follow the definition order. With deduplication the identical rows of
                // 2A1 and 2A3 become one, and the row with the empty 路線名 is kept.
                Assert.Equal(new[] { new[] { "路線名", "延長", "車線数" }, new[] { "", "50", "4" }, new[] { "国道1号", "50", "4" } }, Sheet(book.Worksheet(2)));
            }
        }

        [Fact]
        public void Export_WithoutOptions_SortsColumnsByName_KeepsEveryRow_AndOverwritesTheWholeWorkbook()
        {
            string dwg = Drawing();
            string xlsx = Path.Combine(Path.GetDirectoryName(dwg), "属性.xlsx");
            AcadSession.Open(dwg);
            AcadSession.SetLicensed(true);

            AcadSession.Run("ExportAttributeInfo", Export("属性", false, false, Info));
            using (var book = new XLWorkbook(xlsx))
            {
                // Without display order the columns come in the order asserted here, and without
                // deduplication all three rows remain.
                Assert.Equal(new[] { new[] { "延長", "路線名", "車線数" }, new[] { "50", "", "4" }, new[] { "50", "国道1号", "4" }, new[] { "50", "国道1号", "4" } },
                    Sheet(book.Worksheets.Single()));
            }

            // 既存ファイルへの上書き(確認にはい)：前のシートは残らない
            var (messages, _) = AcadSession.Run("ExportAttributeInfo", Export("属性.xlsx", false, false, Key));
            // A name already ending in .xlsx is accepted too. The first message is the overwrite
            // question, and the callback answers it Yes.
            Assert.Equal(new[] { $"[{xlsx}]は既に存在します。上書きしますか？", "正常終了しました。" }, messages);
            using (var book = new XLWorkbook(xlsx))
            {
                // Only the newly chosen definition's sheet remains, so the file was written anew
                // and not merged.
                Assert.Equal(Key, book.Worksheets.Single().Name);
            }
        }

        [Theory]
        [InlineData("rdo_DeleteDef", false, null)]
        [InlineData("rdo_DeleteProSet", true, null)]
        [InlineData("rdo_ClearVal", true, ",0,2")] // 値は既定値(なければ空、0)に戻る
        public void Delete_ClearsWhatTheTargetNames_OnTheChosenDefinitionOnly_AndRelocksLayers(string target, bool bDefKept, string cleared)
        {
            string dwg = Drawing();
            AcadSession.Open(dwg);
            AcadSession.SetLicensed(true);

            // QSAVE runs after the command so that Saved sees the result.
            var (messages, _) = AcadSession.Run("DeleteAttributeInfo QSAVE", Delete(target, Info));

            Assert.Equal(new[] { "正常終了しました。" }, messages);
            AcadSession.Open(dwg);
            var (defs, sets, locked) = Saved(dwg);
            // Only rdo_DeleteDef removes the definition itself.
            Assert.Equal(bDefKept ? new[] { Key, Info } : new[] { Key }, defs);
            Assert.Equal(new[] { "構造物" }, locked);
            // Every object keeps its 道路_キーリスト set. A 道路_基… set is expected only when cleared holds
            // values: "" for 路線名 (no default), 0 for 延長 and 2 for 車線数 (its default).
            string[] Expected(string key) => new[] { Key + ":" + key, cleared == null ? null : Info + ":" + cleared }.Where(x => x != null).ToArray();
            Assert.Equal(Expected("K1"), sets["2A0"]);
            Assert.Equal(Expected("K3"), sets["2A3"]); // ロックされたレイヤの図形
            // 2A2 had no sets before and must still have none.
            Assert.Empty(sets["2A2"]);
        }

        [Fact]
        public void MistakesTheCodeChecks_AreRefusedWithItsMessage_AndNothingIsWritten()
        {
            string dwg = Drawing();
            string dir = Path.GetDirectoryName(dwg);
            var before = Saved(dwg);
            AcadSession.Open(dwg);
            AcadSession.SetLicensed(true);

            // An export with nothing ticked is refused with that message.
            Assert.Equal(new[] { "出力対象のプロパティセット定義を1つ以上選択してください。" }, AcadSession.Run("ExportAttributeInfo", Export("a", false, false)).Messages);
            Assert.Equal(new[] { "削除・クリア対象のプロパティセット定義を1つ以上選択してください。" }, AcadSession.Run("DeleteAttributeInfo QSAVE", Delete("rdo_DeleteDef")).Messages);
            Assert.Contains("使用できない文字", AcadSession.Run("ExportAttributeInfo", Export("a?b", false, false, Key)).Messages.Single());
            // A 260-character name makes the output path too long.
            Assert.StartsWith("出力ファイルパス[", AcadSession.Run("ExportAttributeInfo", Export(new string('a', 260), false, false, Key)).Messages.Single());

            string xlsx = Path.Combine(dir, "開いている.xlsx");
            // FileShare.None keeps the command from opening the file. The overwrite question is
            // still answered, and then the file is refused.
            using (var open = new FileStream(xlsx, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.Equal(new[] { $"[{xlsx}]は既に存在します。上書きしますか？", xlsx + "を閉じてください。" },
                    AcadSession.Run("ExportAttributeInfo", Export("開いている", false, false, Key)).Messages);
            }
            // Length 0 shows that the refused export did not touch the file.
            Assert.Equal(0, new FileInfo(xlsx).Length);
            // Only the drawing and the locked file are in the folder, so none of the refused
            // exports wrote a workbook.
            Assert.Equal(new[] { "sample.dwg", "開いている.xlsx" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
            var after = Saved(dwg);
            Assert.Equal(before.defs, after.defs);
            Assert.Equal(before.sets, after.sets);

            // A fresh copy has no property set definitions, so both commands stop with the
            // zero-count message.
            AcadSession.Open(AcadSession.CopySample());
            Assert.Equal(new[] { "既存のプロパティセット定義数が0です。", "既存のプロパティセット定義数が0です。" },
                AcadSession.Run("ExportAttributeInfo DeleteAttributeInfo", Export("a", false, false)).Messages);
        }
    }
}
