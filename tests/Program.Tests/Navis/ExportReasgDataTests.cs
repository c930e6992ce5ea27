/*
 * Runs the re-assignment data export against a copied sample model. WriteCheck builds a check
 * workbook for group 道路 beside the model. Export drives the command's form, file dialog and
 * message boxes, and Rows reads any produced workbook back as pipe-joined rows. One test checks
 * the data set under 再付与用データセット and the log entry for the row whose object is absent. Another
 * checks the refusals and that they leave no output folder. The third checks that an existing
 * output folder is replaced only on Yes. Each licensed stretch restores the unlicensed state in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AttributeInfoViewer;
using ClosedXML.Excel;
using Xunit;

namespace Program.Tests.Navis
{
    /// <summary>再付与データ出力：確認ファイルから再付与用データセットとログを書く(ライセンス認証済みの状態で)</summary>
    [Collection("NavisDocument")]
    public class ExportReasgDataTests
    {
        const string Id = "ID_Button_ExportReasgData", Key = "ファイル名 - オブジェクトハンドル";

        /// <summary>
        /// A check workbook of group 道路 for the sample model, laid out as the list's export writes it (FileIO.ExportCheckExcel):
        /// title, property names, data types, key flags, then one row per object; one row names an object the model lacks.
        /// </summary>
        static string WriteCheck(string dir, string basicSheet = "道路_基本情報")
        {
            string path = Path.Combine(dir, "sample_道路.xlsx");
            (string, string[][]) Sheet(string name, params string[][] rows) => (name, rows.Prepend(new[] { "sample_道路：" + name }).ToArray());
            // The basic sheet's middle row names handle FFF, absent from the model. Passing a
            // different basicSheet name breaks the shared group prefix.
            ListFixture.Book(path,
                Sheet("道路_キーリスト", new[] { Key, "基本情報", "工程" }, new[] { "文字", "文字", "文字" }, new[] { "0", "0", "0" },
                    new[] { "sample.dwg:1A0", "K0", "K0" }, new[] { "sample.dwg:1A2", "K2", "K2" }),
                Sheet(basicSheet, new[] { Key, "属性種別", "名称", "延長" }, new[] { "文字", "文字", "文字", "数値" }, new[] { "0", "0", "1", "0" },
                    new[] { "sample.dwg:1A0", "K0", "車道", "120" }, new[] { "sample.dwg:FFF", "K9", "無い", "1" }, new[] { "sample.dwg:1A2", "K2", "擁壁", "12" }),
                Sheet("道路_工程", new[] { Key, "属性種別", "タスク名" }, new[] { "文字", "文字", "文字" }, new[] { "0", "0", "1" },
                    new[] { "sample.dwg:1A0", "K0", "舗装工" }, new[] { "sample.dwg:1A2", "K2", "擁壁工" }));
            return path;
        }

        /// <summary>
        /// Runs the command: in its form adds <paramref name="check"/> through the file dialog and clicks 出力 (キャンセル if the form
        /// refuses); answers the question about an existing folder with <paramref name="answer"/>, the log's question with No.
        /// </summary>
        static List<string> Export(string check, string answer = "No") => NavisSession.Run(Id, f =>
        {
            // The message text is read once per form; forms without one fall through to the type
            // checks.
            string text = Dialogs.MessageText(f);
            // The form's actions are queued with BeginInvoke, so they run after the form is shown,
            // inside its own message loop.
            if (f is FormExportReasgData)
                f.BeginInvoke(new Action(() =>
                {
                    Dialogs.Find<Button>(f, "btn_AddCheck").PerformClick();
                    Dialogs.Click(f, "出力");
                    // If 出力 did not close the form, the input was refused, and キャンセル closes it so
                    // the run can end.
                    if (f.DialogResult == DialogResult.None) Dialogs.Click(f, "キャンセル");
                }));
            else if (f.GetType().Name == "DialogForm") Dialogs.ChooseFiles(f, check);
            else if (text != null) Dialogs.Click(f, text.Contains("削除して出力しますか") ? answer : text.Contains("表示しますか") ? "No" : "OK");
        });

        static string[] Rows(string path, string sheet)
        {
            using (var wb = new XLWorkbook(path))
            {
                // A null sheet name reads the first sheet, which is how the control workbook is
                // read.
                IXLWorksheet ws = sheet == null ? wb.Worksheet(1) : wb.Worksheet(sheet);
                // Only the used range is read, with each row's cells joined by "|". Empty cells
                // inside that range still show as bars, which is why one assertion below trims
                // them.
                return ws.RangeUsed().Rows().Select(r => string.Join("|", r.Cells().Select(c => c.GetString()))).ToArray();
            }
        }

        static string Open(out string dir)
        {
            // Each call copies the sample to its own folder, and the check workbook is later
            // written beside it.
            string model = NavisSession.CopySample();
            dir = Path.GetDirectoryName(model);
            NavisSession.Open(model);
            return model;
        }

        [Fact]
        public void Export_WritesTheCheckRowsAsADataSet_AndLogsTheRowsNotInTheModel()
        {
            Open(out string dir);
            NavisSession.SetLicensed(true);
            try
            {
                // The only message is the diagnostics count for the FFF row. Export answers its
                // question with No, so the log is not opened.
                Assert.Equal(new[] { "1個の診断があります。\r\n詳細を表示しますか？" }, Export(WriteCheck(dir)));
            }
            finally { NavisSession.SetLicensed(false); }

            // The data set goes into a folder named after the model, with its linked workbooks in
            // 関連ファイル below it.
            string set = Path.Combine(dir, "再付与用データセット", "sample"), rel = Path.Combine(set, "関連ファイル");
            // The control workbook names the target drawing as *, then the condition file, then
            // one row for group 道路 linking the information workbook and its definition workbook.
            Assert.Equal(new[] { "対象DWGファイル||", "*||", "属性付与条件ファイル||", "関連ファイル/sample_属性付与条件.xlsx||",
                "属性情報ファイル名|グループ名|プロパティセット定義ファイル", "sample_道路.xlsx|道路|関連ファイル/sample_道路_プロパティセット定義.xlsx" },
                Rows(Path.Combine(set, "sample.xlsx"), null));
            string info = Path.Combine(set, "sample_道路.xlsx");
            // The FFF row is dropped from every sheet. Sheets lose the 道路_ prefix, the title, type
            // and flag rows, and the 属性種別 column where they had one.
            Assert.Equal(new[] { Key + "|基本情報|工程", "sample.dwg:1A0|K0|K0", "sample.dwg:1A2|K2|K2" }, Rows(info, "キーリスト"));
            Assert.Equal(new[] { Key + "|名称|延長", "sample.dwg:1A0|車道|120", "sample.dwg:1A2|擁壁|12" }, Rows(info, "基本情報"));
            Assert.Equal(new[] { Key + "|タスク名", "sample.dwg:1A0|舗装工", "sample.dwg:1A2|擁壁工" }, Rows(info, "工程"));
            string def = Path.Combine(rel, "sample_道路_プロパティセット定義.xlsx");
            // The definition workbook lists each property set with branch number 0. For each set
            // it records names, data types and key flags from the check sheet, where 名称 was the
            // key column.
            Assert.Equal(new[] { "属性種別|枝番", "基本情報|0", "工程|0" }, Rows(def, "リスト"));
            Assert.Equal(new[] { "属性情報ヘッダー|名称|延長", "属性名称|名称|延長", "データ型|文字|数値", "キーフラグ|1|0" }, Rows(def, "基本情報").Take(4));
            // This is the third row of the 道路 condition sheet, with trailing empty cells trimmed
            // off.
            Assert.Equal("工程|*|*|線分|ソリッド3D", Rows(Path.Combine(rel, "sample_属性付与条件.xlsx"), "道路")[2].TrimEnd('|'));
            // The row whose object is absent is logged instead of written.
            Assert.Contains("[sample.dwg:FFF]に対応するオブジェクトが図面から取得できません。",
                File.ReadAllText(Path.Combine(dir, "ログファイル", "再付与データ出力コマンドログ.txt")));
        }

        [Fact]
        public void Mistakes_AreRefusedWithTheCodesMessage_AndNothingIsWritten()
        {
            NavisSession.SetLicensed(false);
            Assert.Equal(new[] { "ライセンスが認証されていません。" }, NavisSession.Run(Id, f => Dialogs.Click(f, "OK")));
            NavisSession.SetLicensed(true);
            try
            {
                NavisSession.Open(null);
                Assert.Equal(new[] { "図面ファイルを読み込んでください。" }, NavisSession.Run(Id, f => Dialogs.Click(f, "OK")));

                Open(out string dir);
                string check = WriteCheck(dir, "橋_基本情報");
                // Mixing the group prefixes 道路 and 橋 in one check workbook is refused before any
                // folder is created.
                Assert.Equal(new[] { "確認ファイル[" + check + "]のシート名のグループ名が統一されていないため、再付与データが出力できません。" }, Export(check));
                Assert.False(Directory.Exists(Path.Combine(dir, "再付与用データセット")));

                // The folder is sized so its full path is 200 characters: the temp folder, the
                // 32-character GUID and a separator, then the rest as d's. Output paths below it
                // then pass Excel's 218-character limit, while the check workbook stays in the
                // earlier folder.
                string deep = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), new string('d', 200 - Path.GetTempPath().Length - 33));
                Directory.CreateDirectory(deep);
                File.Copy(NavisSession.CopySample(), Path.Combine(deep, "sample.dwg"));
                NavisSession.Open(Path.Combine(deep, "sample.dwg"));
                List<string> messages = Export(WriteCheck(Path.GetDirectoryName(check)));
                Assert.Contains("の文字数がExcelで開ける制限値(218文字)を超えています。\r\n再付与データを出力できません。", messages.Single());
                Assert.False(Directory.Exists(Path.Combine(deep, "再付与用データセット")));
            }
            finally { NavisSession.SetLicensed(false); }
        }

        [Fact]
        public void ExistingExportFolder_IsReplacedOnlyWhenTheUserAgrees()
        {
            Open(out string dir);
            // A stale file in the output folder shows whether the folder was replaced.
            string check = WriteCheck(dir), set = Path.Combine(dir, "再付与用データセット", "sample"), old = Path.Combine(set, "古い.txt");
            Directory.CreateDirectory(set);
            File.WriteAllText(old, "");
            NavisSession.SetLicensed(true);
            try
            {
                // No keeps the folder and its file untouched and writes nothing.
                Assert.Equal(new[] { "出力先フォルダー[" + set + "]は既に存在します。\r\nフォルダーを削除して出力しますか？" }, Export(check, "No"));
                Assert.Equal(new[] { old }, Directory.GetFiles(set));
                // Yes deletes the folder and writes the set. Two messages follow: the folder
                // question and the diagnostics count.
                Assert.Equal(2, Export(check, "Yes").Count);
                Assert.False(File.Exists(old));
                Assert.True(File.Exists(Path.Combine(set, "sample.xlsx")));
            }
            finally { NavisSession.SetLicensed(false); }
        }
    }
}
