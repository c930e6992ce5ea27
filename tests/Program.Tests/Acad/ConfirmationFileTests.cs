using System;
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
    /// <summary>Navisworksでの修正反映(ConfirmationFileAcquisition)：ホストからライセンス認証後に、Navisworks版の確認ファイルを取り込む</summary>
    public class ConfirmationFileTests
    {
        /// <summary>
        /// Key is the header of each sheet's key column; Lst is the key-list definition, which gets
        /// no key flag and no key-list value column of its own.
        /// </summary>
        const string Key = "ファイル名 - オブジェクトハンドル", Lst = "道路_キーリスト";

        /// <summary>QSAVE した図面の値：「ハンドル 定義名 プロパティ」→ 値</summary>
        static Dictionary<string, string> Values(string dwg)
        {
            // Saving first makes the file on disk hold the current values, which are then read as
            // "handle definition property" → value, e.g. "2A0 道路_線形 路線名".
            AcadSession.Run("QSAVE", f => { });
            return XDocument.Load(dwg).Root.Element("Entities").Elements().SelectMany(e => e.Elements().SelectMany(s => s.Elements().Select(v =>
                ((string)e.Attribute("Handle") + " " + (string)s.Attribute("Definition") + " " + (string)v.Attribute("Property"), v.Value))))
                .ToDictionary(p => p.Item1, p => p.Value);
        }

        /// <summary>
        /// 図面の値から、Navisworks版の確認ファイル出力(FileIO.ExportCheckExcel)と同じ形の一冊を書く：定義ごとのシート、1行目
        /// 「&lt;図面名&gt;_&lt;グループ&gt;：シート名」、2行目 キー・属性種別・プロパティ、3行目 データ型、4行目 キーフラグ、5行目から
        /// 「ファイル名:ハンドル」・キーリストの値・プロパティ値。changes：「ハンドル 定義名 プロパティ」→ 修正した値
        /// </summary>
        static string WriteCheck(string dwg, string title, Dictionary<string, string> changes, string path = null)
        {
            // The current values are taken with the edits laid over them; V gives "" for any key
            // without a value, so such cells stay blank.
            var vals = Values(dwg);
            foreach (var c in changes) vals[c.Key] = c.Value;
            string V(string k) => vals.TryGetValue(k, out string v) ? v : "";
            // Each definition's row 3 data types are taken from the third row of that type's sheet
            // in the minimal workbook, skipping its first cell.
            var types = PropertySetWorkbooks.Minimal(dwg)[PropertySetWorkbooks.Def];
            // By default the workbook is written as sample_道路.xlsx in a sample確認ファイル folder beside
            // the drawing.
            path = path ?? Path.Combine(Path.GetDirectoryName(dwg), "sample確認ファイル", "sample_道路.xlsx");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var wb = new XLWorkbook())
            {
                foreach (XElement def in XDocument.Load(dwg).Root.Element("PropertySetDefinitions").Elements())
                {
                    // The type drops the first three characters of the definition name: 道路_線形
                    // gives 線形.
                    string name = (string)def.Attribute("Name"), type = name.Substring(3);
                    string[] props = def.Elements().Select(p => (string)p.Attribute("Name")).ToArray();
                    IXLWorksheet ws = wb.AddWorksheet(name);
                    void Row(int row, IEnumerable<string> cells) { int col = 1; foreach (string s in cells) ws.Cell(row, col++).Value = s; }
                    ws.Cell(1, 1).Value = title + "：" + name;
                    Row(2, new[] { Key, "属性種別" }.Concat(props));
                    // Every column of the key-list sheet is typed as text; other sheets take the
                    // types looked up above.
                    Row(3, new[] { "文字", "文字" }.Concat(name == Lst ? props.Select(p => "文字") : types[type][2].Skip(1).Cast<string>()));
                    // Only the first property of a non-key-list sheet is flagged as the key.
                    Row(4, new[] { "0", "0" }.Concat(props.Select((p, i) => i == 0 && name != Lst ? "1" : "0")));
                    int r = 5;
                    // One row is written for each handle that has a value under this definition.
                    // The second column holds that object's key-list value for the type, and it is
                    // left blank on the key-list sheet itself.
                    foreach (string h in vals.Keys.Where(k => k.Contains(" " + name + " ")).Select(k => k.Split(' ')[0]).Distinct())
                        Row(r++, new[] { "sample.dwg:" + h, name == Lst ? "" : V(h + " " + Lst + " " + type) }.Concat(props.Select(p => V(h + " " + name + " " + p))));
                }
                wb.SaveAs(path);
            }
            return path;
        }

        /// <summary>
        /// 開いている図面で ConfirmationFileAcquisition を実行する：FormNavisFile の「追加」でファイルを選び OK(bCancel：キャンセル)。
        /// 取り込みで断られて選択画面に戻ったときはキャンセルする。メッセージボックスは OK / No(ログを開かない)で閉じる
        /// </summary>
        static (List<string> Messages, string Output) Run(string check, bool bCancel = false) =>
            AcadSession.Run("ConfirmationFileAcquisition", form =>
            {
                // A message box is closed with No when it offers one, so the log is not opened,
                // and with OK otherwise. The file chooser gets the check workbook.
                if (Dialogs.MessageText(form) != null) Dialogs.Click(form, form.Controls.OfType<Button>().Any(b => b.Text == "No") ? "No" : "OK");
                else if (form.GetType().Name == "DialogForm") Dialogs.ChooseFiles(form, check);
                else if (form is FormNavisFile) form.BeginInvoke(new Action(() =>
                {
                    // Handlers are queued with BeginInvoke so they run once the form is shown. If
                    // the import is refused and the selection form comes back, it is cancelled, so
                    // the command ends.
                    form.VisibleChanged += (s, e) => { if (form.Visible) form.BeginInvoke(new Action(() => Dialogs.Click(form, "キャンセル"))); };
                    if (bCancel) Dialogs.Click(form, "キャンセル");
                    else
                    {
                        // 追加 opens the file chooser, which the DialogForm branch above answers,
                        // and OK then starts the import.
                        Dialogs.Find<Button>(form, "btn_Add").PerformClick();
                        Dialogs.Find<Button>(form, "btn_OK").PerformClick();
                    }
                }));
            });

        /// <summary>図面フォルダーのログファイル(なければ空)</summary>
        static string Log(string dwg)
        {
            string dir = Path.Combine(Path.GetDirectoryName(dwg), "ログファイル");
            // At most one command log is expected; with no log folder or no file the result is "".
            // CRLF is turned into LF before the text is searched.
            string path = Directory.Exists(dir) ? Directory.GetFiles(dir, "*での修正反映コマンドログ.txt").SingleOrDefault() : null;
            return path != null ? File.ReadAllText(path).Replace("\r\n", "\n") : "";
        }

        /// <summary>定義と値の付いたサンプル図面の写し(ライセンス認証後の状態で開いている)</summary>
        static string Drawing()
        {
            string dwg = AcadSession.CopySample();
            // Creating the definitions must report nothing but the success message, or the drawing
            // is not usable for these tests.
            Assert.Equal(new[] { "正常終了しました。" }, PropertySetWorkbooks.Create(dwg, true).Messages);
            return dwg;
        }

        [Fact]
        public void CheckFile_WithTwoEditedValues_BringsThemIntoTheirObjects_TheOthersKeepTheirs_AndTheLogSaysWhatChanged()
        {
            string dwg = Drawing();
            var before = Values(dwg);
            var changes = new Dictionary<string, string> { ["2A0 道路_線形 路線名"] = "国道9号", ["2A3 道路_構造物 名称"] = "新擁壁" };
            string check = WriteCheck(dwg, "sample_道路", changes);

            var (messages, _) = Run(check);
            var after = Values(dwg);
            // Laying the two edits over the values taken before must give exactly the values after
            // the run, so no other object's value changed.
            foreach (var c in changes) before[c.Key] = c.Value;
            Assert.Equal(before, before.ToDictionary(p => p.Key, p => after[p.Key]));
            Assert.EndsWith("での修正反映コマンドを実行しました。\r\n1個の診断があります。\r\n詳細を表示しますか？", Assert.Single(messages));
            // The diagnostic arises because WriteCheck puts a 属性種別 header on the key-list sheet
            // too, and the key-list definition has no such property.
            Assert.Contains("[診断内容]＝対象キーリスト定義[道路_キーリスト]に列名[属性種別]のプロパティ定義はありません。", Log(dwg));
        }

        [Theory]
        [InlineData("別の図面", "選択されたファイルの中に確認ファイルではないものがあります。")]
        [InlineData("確認ファイルでない", "選択されたファイルの中に確認ファイルではないものがあります。")]
        [InlineData("キャンセル", null)]
        public void WrongBooks_AreRefusedWithTheCodesMessage_AndCancelToo_LeaveTheDrawingAsItWas(string mistake, string expected)
        {
            string dwg = Drawing();
            var before = Values(dwg);
            // 別の図面 gives the workbook another drawing's title. 確認ファイルでない then overwrites it with a
            // plain key-list sheet that has no title rows. キャンセル leaves the file as it is and
            // cancels the form.
            string check = WriteCheck(dwg, mistake == "別の図面" ? "other_道路" : "sample_道路", new Dictionary<string, string> { ["2A0 道路_線形 路線名"] = "国道9号" });
            if (mistake == "確認ファイルでない") PropertySetWorkbooks.Save(dwg, new Dictionary<string, Dictionary<string, List<object[]>>> {
                [check] = new Dictionary<string, List<object[]>> { ["道路_キーリスト"] = new List<object[]> { new object[] { "番号", "名称" } } } });

            var (messages, _) = Run(check, mistake == "キャンセル");
            // The two refusals show one message; cancelling shows none. In every case the values
            // are unchanged and no log is written.
            Assert.Equal(expected == null ? new string[0] : new[] { expected }, messages);
            Assert.Equal(before, Values(dwg));
            Assert.Equal("", Log(dwg));
        }

        [Fact]
        public void CheckSheetName_GivesTheGroup_AndTheRowKey_GivesFileNameAndHandle()
        {
            var args = new object[2];
            // ReadXml is called by reflection; its first out argument comes back in args[0] as the
            // XmlData.
            typeof(Common).Assembly.GetType("AttributeInfoManagement.XmlIO").GetMethod("ReadXml").Invoke(null, args);
            var xml = (XmlData)args[0];
            string Grp(string sheet) => Common.GetTargetGrpFromCheckSheet(xml, sheet, out string grp, out string err) ? grp : err;
            // The group is the sheet name without its last _part: 道路_本線_キーリスト gives 道路_本線. Names
            // with nothing before the underscore, or with no underscore at all, give an error
            // instead.
            Assert.Equal(new[] { "道路", "道路_本線", "道路", "シート名[キーリスト]からグループ名を取得できません。", "シート名[_線形]からグループ名を取得できません。" },
                new[] { "道路_キーリスト", "道路_本線_キーリスト", "道路_線形", "キーリスト", "_線形" }.Select(Grp));

            var split = typeof(Common).Assembly.GetType("AttributeInfoManagement.MngDefs").GetMethod("GetFileNameAndHandle");
            // Returns "file|handle" on success, or the error text. The split is at the first
            // colon, so a:b:c gives a and b:c. A key with no colon, or with nothing on either side
            // of it, is refused.
            string Key(string key)
            {
                var a = new object[] { xml, key, null, null, null };
                return (bool)split.Invoke(null, a) ? a[2] + "|" + a[3] : (string)a[4];
            }
            Assert.Equal(new[] { "sample.dwg|2A0", "a|b:c", "ファイル名 - オブジェクトハンドル[sample.dwg]に区切り文字[:]が含まれていません。",
                "ファイル名 - オブジェクトハンドル[sample.dwg:]の区切り文字[:]の前後に文字がありません。", "ファイル名 - オブジェクトハンドル[:2A0]の区切り文字[:]の前後に文字がありません。" },
                new[] { "sample.dwg:2A0", "a:b:c", "sample.dwg", "sample.dwg:", ":2A0" }.Select(Key));
        }
    }
}
