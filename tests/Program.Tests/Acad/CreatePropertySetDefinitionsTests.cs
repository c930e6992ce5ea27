/*
 * Builds Excel input sets for CreatePropertySetDefinitions as nested dictionaries (workbook path
 * relative to the drawing folder → sheet name → rows), writes them beside a copied sample drawing,
 * and drives the command's forms and message boxes through AcadSession.Run. After the command it
 * runs QSAVE and reads the drawing back as XML to check the definitions, the property sets per
 * handle and the locked layers. A test makes a variant or a mistake by editing a Minimal or Reasg
 * set before it is saved. The later tests call internal static methods of the plugin assembly by
 * reflection through Call, which returns out arguments in the same object array, and check sheet
 * parsing, data type labels, condition grouping and selection filters directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using AttributeInfoManagement;
using AttributeInfoManagement.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using ClosedXML.Excel;
using Xunit;
using Books = System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<object[]>>>;
using DT = AttributeInfoManagement.Data.TplSheetData.DATA_TYPE;
using OT = AttributeInfoManagement.Data.AssignCondData.OBJ_TYPE;

namespace Program.Tests.Acad
{
    /// <summary>
    /// CreatePropertySetDefinitions の入力一式(図面フォルダーからの相対パス → シート名 → 行)：コントロールファイル ctrl.xlsx と、
    /// それが指す属性付与条件・属性情報・プロパティセット定義の各ファイル、キーリストファイル。グループ「道路」、属性種別
    /// 「線形」(レイヤ 道路 の線分・ポリライン・3Dポリライン)と「構造物」(ロックされたレイヤ 構造物 のソリッド3D・ブロック参照)。
    /// 変化形は Books を書き換えてから Save する。
    /// </summary>
    public static class PropertySetWorkbooks
    {
        /// <summary>
        /// Paths are written with '/' and turned into the local separator by Local. Cond and Def
        /// are the paths that CtrlSheet writes into the control file. ReasgCtrl is the control file
        /// of the reassignment set and is passed to Run as its ctrl argument.
        /// </summary>
        public const string Grp = "道路", Ctrl = "ctrl.xlsx", KeyLst = "キーリスト.xlsx", Info = "道路情報.xlsx",
            Cond = "関連ファイル/sample_属性付与条件.xlsx", Def = "関連ファイル/道路情報_プロパティセット定義.xlsx",
            ReasgCtrl = "再付与用データセット/再付与/再付与.xlsx";

        /// <summary>
        /// Packs the arguments into one row array. Save leaves a null cell blank, which is how the
        /// key list puts L-keys and S-keys in different columns.
        /// </summary>
        static object[] R(params object[] cells) => cells;

        /// <summary>この環境の区切り文字の相対パス(コントロールファイルの作成と同じ書き方)</summary>
        static string Local(string rel) => rel.Replace('/', Path.DirectorySeparatorChar);

        /// <summary>プロパティセット定義ファイルのテンプレートシート：見出し＝属性名称、先頭の列がキー</summary>
        static List<object[]> Tpl(string[] headers, string[] types) => new List<object[]>
        {
            R(new[] { "属性情報ヘッダー" }.Concat(headers).ToArray()), R(new[] { "属性名称" }.Concat(headers).ToArray()),
            R(new[] { "データ型" }.Concat(types).ToArray()), R(new[] { "キーフラグ" }.Concat(headers.Select((h, n) => n == 0 ? "1" : "0")).ToArray()),
            R("外部参照・フォルダー相対パス"), R("外部参照拡張子"), R("データ開始行", 2), R("データ開始列", "A"),
        };

        /// <summary>
        /// Gives 13 header cells: three fixed ones and Object1 to Object10. The data rows put the
        /// attribute type, the wildcard cell and the layer in their first three cells and the
        /// object types from the fourth cell on.
        /// </summary>
        static object[] CondHeader => R(new object[] { "レイヤ名", "ワイルドカード", "対象オブジェクト型" }.Concat(Enumerable.Range(1, 10).Select(i => "オブジェクト" + i)).ToArray());

        /// <summary>
        /// Builds the control sheet as label rows, each followed by its value row: the DWG cell (a
        /// file name, or "*" in the reassignment set), the condition file path, then the info file,
        /// the group and the definitions path.
        /// </summary>
        static Dictionary<string, List<object[]>> CtrlSheet(string dwgCell, string cond, string info, string def) => new Dictionary<string, List<object[]>>
        {
            ["ctrl"] = new List<object[]> { R("対象DWGファイル"), R(dwgCell), R("属性付与条件ファイル"), R(Local(cond)),
                R("属性情報ファイル名", "グループ名", "プロパティセット定義ファイル"), R(info, Grp, Local(def)) },
        };

        /// <summary>最小の正しい一式(書くのは Save)</summary>
        public static Books Minimal(string dwg) => new Books
        {
            [Ctrl] = CtrlSheet(Path.GetFileName(dwg), Cond, Info, Def),
            [Cond] = new Dictionary<string, List<object[]>>
            {
                [Grp] = new List<object[]> { CondHeader, R("線形", "", "道路", "線分", "ポリライン", "3Dポリライン"), R("構造物", "", "構造物", "ソリッド3D", "ブロック参照") },
            },
            [Def] = new Dictionary<string, List<object[]>>
            {
                ["リスト"] = new List<object[]> { R("属性種別", "枝番"), R("線形", 0), R("構造物", 0) },
                ["線形"] = Tpl(new[] { "番号", "路線名", "幅員", "延長", "周長", "面積", "画層" }, new[] { "文字", "文字", "数値", "長さ", "長さ(周長)", "面積", "レイヤ" }),
                ["構造物"] = Tpl(new[] { "番号", "名称", "体積", "位置X", "上端" }, new[] { "文字", "文字", "体積", "位置 X", "3Dソリッド_境界ボックス_境界上部_Z" }),
            },
            [Info] = new Dictionary<string, List<object[]>>
            {
                ["線形"] = new List<object[]> { R("番号", "路線名", "幅員", "延長", "周長", "面積", "画層"), R("L1", "国道1号", 6.5), R("L2", "県道2号", 4), R("L3", "市道3号", "3.25") },
                ["構造物"] = new List<object[]> { R("番号", "名称", "体積", "位置X", "上端"), R("S1", "擁壁"), R("S2", "標識") },
            },
            [KeyLst] = new Dictionary<string, List<object[]>>
            {
                [Grp] = new List<object[]> { R("レイヤ名", "オブジェクト型", "線形", "構造物"), R("道路", "線分", "L1"), R("道路", "ポリライン", "L2"),
                    R("道路", "3Dポリライン", "L3"), R("構造物", "ソリッド3D", null, "S1"), R("構造物", "ブロック参照", null, "S2") },
            },
        };

        /// <summary>
        /// Navisworks版の再付与データ出力が書く形の再付与用データセット：再付与用データセット/再付与/ にコントロールファイル
        /// (対象DWGファイル「*」)、属性情報ファイル 確認.xlsx (シート キーリスト と属性種別ごと、1列目が「ファイル名 - オブジェクトハンドル」)、
        /// 関連ファイル/ に属性付与条件(区分・レイヤ「*」)とプロパティセット定義
        /// </summary>
        public static Books Reasg(string dwg)
        {
            // dir is prefixed to every workbook path except the control file's, because the
            // control file refers to the other files relative to its own folder.
            const string dir = "再付与用データセット/再付与/", key = "ファイル名 - オブジェクトハンドル", info = "確認.xlsx", def = "関連ファイル/確認_プロパティセット定義.xlsx";
            // Each object key is "<drawing file name>:" followed by a handle, for example
            // "sample.dwg:2A0". The condition file is named after the drawing without its
            // extension.
            string obj = Path.GetFileName(dwg) + ":", cond = "関連ファイル/" + Path.GetFileNameWithoutExtension(dwg) + "_属性付与条件.xlsx";
            // The condition rows use "*" for both the wildcard cell and the layer, so only the
            // object types narrow the selection. The objects are named by handle in the info
            // file's キーリスト sheet.
            return new Books
            {
                [ReasgCtrl] = CtrlSheet("*", cond, info, def),
                [dir + cond] = new Dictionary<string, List<object[]>>
                {
                    [Grp] = new List<object[]> { CondHeader, R("線形", "*", "*", "線分", "ポリライン"), R("構造物", "*", "*", "ソリッド3D") },
                },
                [dir + def] = new Dictionary<string, List<object[]>>
                {
                    ["リスト"] = new List<object[]> { R("属性種別", "枝番"), R("線形", "0"), R("構造物", "0") },
                    ["線形"] = Tpl(new[] { "番号", "路線名", "幅員" }, new[] { "文字", "文字", "数値" }),
                    ["構造物"] = Tpl(new[] { "番号", "名称" }, new[] { "文字", "文字" }),
                },
                [dir + info] = new Dictionary<string, List<object[]>>
                {
                    ["キーリスト"] = new List<object[]> { R(key, "線形", "構造物"), R(obj + "2A0", "L1"), R(obj + "2A1", "L2"), R(obj + "2A3", null, "S1") },
                    ["線形"] = new List<object[]> { R(key, "番号", "路線名", "幅員"), R(obj + "2A0", "L1", "新道1号", "7"), R(obj + "2A1", "L2", "新道2号", "5.5") },
                    ["構造物"] = new List<object[]> { R(key, "番号", "名称"), R(obj + "2A3", "S1", "新擁壁") },
                },
            };
        }

        /// <summary>
        /// 再付与用データセットを、Navisworks版の再付与データ出力と同じくその書き出し処理で書く：属性情報ファイルはそのまま、
        /// コントロール・属性付与条件・プロパティセット定義の各ファイルはパスワード付き
        /// </summary>
        public static void SaveAsNavisExport(string dwg, Books books)
        {
            // Each workbook is written by the plugin's own writer, so the files carry the sheet
            // kinds and protection that the command expects from a Navisworks export.
            foreach (var book in books)
            {
                // Only 確認.xlsx counts as the info file. !bInfo below makes it the only book
                // written without a password.
                bool bInfo = book.Key.EndsWith("確認.xlsx");
                // The checks run in order: the control book, then every sheet of the info book,
                // then the リスト sheet, then the condition book, and any other sheet counts as a
                // template. The リスト test must come before the condition test because it applies to
                // a sheet, not to a whole book.
                string Type(string sheet) => book.Key == ReasgCtrl ? "Ctrl" : bInfo ? "Info" : sheet == "リスト" ? "Lst" : book.Key.Contains("_属性付与条件") ? "Cond_Reasg" : "Tpl";
                string path = Path.Combine(Path.GetDirectoryName(dwg), Local(book.Key));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Each sheet becomes a tuple of sheet name, sheet kind and its rows as an array.
                PluginWorkbook.Write(PluginWorkbook.Navis, path, !bInfo, book.Value.Select(s => (s.Key, Type(s.Key), s.Value.ToArray())).ToArray());
            }
        }

        /// <summary>一式を図面のフォルダーに書く(既存のファイルは上書き)</summary>
        public static void Save(string dwg, Books books)
        {
            foreach (var book in books)
            {
                // Folders are created for nested paths such as 関連ファイル/ before saving.
                string path = Path.Combine(Path.GetDirectoryName(dwg), Local(book.Key));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // A new workbook is built for every file, so saving replaces every sheet of an
                // earlier file rather than merging with it.
                using (var wb = new XLWorkbook())
                {
                    foreach (var sheet in book.Value)
                    {
                        // Row r and cell c of the list go to 1-based Excel cell (r+1, c+1). A null
                        // cell is skipped, so it stays empty.
                        IXLWorksheet ws = wb.AddWorksheet(sheet.Key);
                        for (int r = 0; r < sheet.Value.Count; r++)
                            for (int c = 0; c < sheet.Value[r].Length; c++)
                                if (sheet.Value[r][c] != null) ws.Cell(r + 1, c + 1).Value = XLCellValue.FromObject(sheet.Value[r][c]);
                    }
                    wb.SaveAs(path);
                }
            }
        }

        /// <summary>
        /// 開いている図面で CreatePropertySetDefinitions を実行する(bValues: 定義と値、false: 定義のみ)。フォームでコントロールファイルと
        /// (値も付けるときは)キーリストファイルを選んで OK。メッセージボックスは OK / No(ログを開かない)で閉じる
        /// </summary>
        public static (List<string> Messages, string Output) Run(string dwg, bool bValues, string ctrl = Ctrl)
        {
            // The queue holds the absolute control file path, then the key list path, and each
            // file dialog takes the next one. In definitions-only mode the key list button is not
            // pressed, so only the control path is taken.
            var files = new Queue<string>(new[] { ctrl, KeyLst }.Select(f => Path.Combine(Path.GetDirectoryName(dwg), Local(f))));
            // The callback runs for every form the command shows, so it tells the forms apart by
            // their kind.
            return AcadSession.Run("CreatePropertySetDefinitions", form =>
            {
                // A message box is answered with No when it offers one, so the log is not opened;
                // otherwise it is answered with OK. DialogForm is the file chooser.
                if (Dialogs.MessageText(form) != null) Dialogs.Click(form, form.Controls.OfType<Button>().Any(b => b.Text == "No") ? "No" : "OK");
                else if (form.GetType().Name == "DialogForm") Dialogs.ChooseFiles(form, files.Dequeue());
                else if (form is FormCreateProSetDefs) form.BeginInvoke(new Action(() =>
                {
                    // The control file is chosen first. The key list button is pressed only if
                    // choosing the control file left it enabled.
                    Dialogs.Find<Button>(form, "btn_SelectCtrlFile").PerformClick();
                    if (!bValues) Dialogs.Find<RadioButton>(form, "rdo_Create").Checked = true;
                    else if (Dialogs.Find<Button>(form, "btn_SelectKeyLstFile").Enabled) Dialogs.Find<Button>(form, "btn_SelectKeyLstFile").PerformClick();
                    Dialogs.Find<Button>(form, "btn_OK").PerformClick();
                    // If OK left the form open because the input was refused, closing it ends the
                    // command so that Run can return.
                    if (form.Visible) form.Close();
                }));
            });
        }

        /// <summary>サンプル図面の写しを開き(ライセンス認証後の状態)、最小の一式を書いて実行する</summary>
        public static (List<string> Messages, string Output) Create(string dwg, bool bValues, Action<Books> edit = null)
        {
            // edit changes the set in memory, so Save writes the variant and Minimal itself is not
            // changed for later calls.
            Books books = Minimal(dwg);
            edit?.Invoke(books);
            Save(dwg, books);
            // The licence flag is set after the drawing is opened and before the command runs,
            // because the command runs only after licence authorization.
            AcadSession.Open(dwg);
            AcadSession.SetLicensed(true);
            return Run(dwg, bValues);
        }
    }

    /// <summary>プロパティセット定義作成・付与(CreatePropertySetDefinitions)：ホストからライセンス認証後に実行し、QSAVE した図面を読む</summary>
    public class CreatePropertySetDefinitionsTests
    {
        /// <summary>
        /// Stored values are always read with '.' as the decimal point, whatever the machine
        /// culture.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>QSAVE した図面：定義名 → 「プロパティ:型(=自動の元)」、図形ハンドル → 定義名 → プロパティ → 値(セットのある図形だけ)、ロックされたレイヤ</summary>
        static (Dictionary<string, string> Defs, Dictionary<string, Dictionary<string, Dictionary<string, string>>> Sets, string[] Locked) Saved(string dwg)
        {
            // QSAVE writes the drawing, which the test host keeps as XML, so XDocument can read it
            // straight after.
            AcadSession.Run("QSAVE", f => { });
            XElement root = XDocument.Load(dwg).Root;
            // Each definition becomes "Name:DataType" for every property, joined by spaces. An
            // automatic property also gets "=Source", as in "画層:Text=レイヤ".
            return (root.Element("PropertySetDefinitions").Elements().ToDictionary(d => (string)d.Attribute("Name"), d => string.Join(" ", d.Elements().Select(p =>
                        (string)p.Attribute("Name") + ":" + (string)p.Attribute("DataType") + ((bool)p.Attribute("Automatic") ? "=" + (string)p.Attribute("Source") : "")))),
                root.Element("Entities").Elements().Where(e => e.Elements().Any()).ToDictionary(e => (string)e.Attribute("Handle"), e => e.Elements().ToDictionary(
                    s => (string)s.Attribute("Definition"), s => s.Elements().ToDictionary(v => (string)v.Attribute("Property"), v => v.Value))),
                root.Element("Layers").Elements().Where(l => (bool)l.Attribute("Locked")).Select(l => (string)l.Attribute("Name")).ToArray());
        }

        /// <summary>図面フォルダーのログファイル(なければ空)</summary>
        static string Log(string dwg)
        {
            string path = Path.Combine(Path.GetDirectoryName(dwg), "ログファイル", "プロパティセット定義作成・付与コマンドログ.txt");
            // CRLF is turned into "\n" so that the log assertions can span two lines with "\n".
            return File.Exists(path) ? File.ReadAllText(path).Replace("\r\n", "\n") : "";
        }

        /// <summary>
        /// Rounds to 3 places, so a computed length such as 21.18000000001 is compared as 21.18.
        /// </summary>
        static double Num(string text) => Math.Round(double.Parse(text, Inv), 3);

        [Fact]
        public void DefinitionsAndValues_GoToExactlyTheObjectsTheConditionsSelect_WithValuesByKey_AndGeometry_AndTheLayerIsLockedAgain()
        {
            string dwg = AcadSession.CopySample();
            var (messages, output) = PropertySetWorkbooks.Create(dwg, true);
            Assert.Equal(new[] { "正常終了しました。" }, messages);
            Assert.DoesNotContain("エラー", output);

            var (_, sets, locked) = Saved(dwg);
            // All five objects chosen by the conditions get sets: three on 道路 and two on the
            // locked 構造物 layer.
            Assert.Equal(new[] { "2A0", "2A1", "2A2", "2A3", "2A4" }, sets.Keys);
            // Every object gets the 道路_キーリスト definition plus the definition of its own attribute
            // type.
            Assert.Equal(new[] { "道路_キーリスト", "道路_線形" }, sets["2A0"].Keys);
            Assert.Equal(new[] { "道路_キーリスト", "道路_構造物" }, sets["2A4"].Keys);
            Assert.Equal("L3", sets["2A2"]["道路_キーリスト"]["線形"]);
            Assert.Equal("S2", sets["2A4"]["道路_キーリスト"]["構造物"]);
            var line = sets["2A0"]["道路_線形"];
            // 延長 "50" comes from the geometry, not from the info sheet. 周長 is "N/A" where that
            // data type does not suit the object.
            Assert.Equal(("L1", "国道1号", "6.5", "50", "N/A", "道路"), (line["番号"], line["路線名"], line["幅員"], line["延長"], line["周長"], line["画層"]));
            var lw = sets["2A1"]["道路_線形"];
            // For the object keyed L2, 延長 is N/A while 周長 and 面積 are computed, at 60 and 200 after
            // rounding by Num.
            Assert.Equal(("県道2号", "N/A", 60, 200), (lw["路線名"], lw["延長"], Num(lw["周長"]), Num(lw["面積"])));
            // The "3.25" that Save kept as text stays "3.25" as the 幅員 value.
            Assert.Equal(("3.25", 21.18), (sets["2A2"]["道路_線形"]["幅員"], Num(sets["2A2"]["道路_線形"]["周長"])));
            var solid = sets["2A3"]["道路_構造物"];
            // The solid gets 体積 24 and 上端 4 from its bounding box; 位置X does not suit it.
            Assert.Equal(("擁壁", 24, "N/A", 4), (solid["名称"], Num(solid["体積"]), solid["位置X"], Num(solid["上端"])));
            var blk = sets["2A4"]["道路_構造物"];
            // The block reference gets its 位置X of 5, and 体積 is N/A.
            Assert.Equal(("標識", "N/A", 5), (blk["名称"], blk["体積"], Num(blk["位置X"])));
            // 構造物 was locked before the run and is expected to be locked again after the sets are
            // written on it.
            Assert.Equal(new[] { "構造物" }, locked);
        }

        [Fact]
        public void DefinitionsOnly_CreatesTheDefinitionsWithTheirDataTypes_AndEachRunReplacesWhatThePreviousLeft()
        {
            string dwg = AcadSession.CopySample();
            Assert.Equal(new[] { "正常終了しました。" }, PropertySetWorkbooks.Create(dwg, false).Messages);
            var (defs, sets, locked) = Saved(dwg);
            // 数値 becomes Real. The computed types (長さ, 面積, 体積, positions and bounds) are stored as
            // Text. レイヤ becomes an automatic property with source レイヤ.
            Assert.Equal(new Dictionary<string, string>
            {
                ["道路_キーリスト"] = "線形:Text 構造物:Text",
                ["道路_線形"] = "番号:Text 路線名:Text 幅員:Real 延長:Text 周長:Text 面積:Text 画層:Text=レイヤ",
                ["道路_構造物"] = "番号:Text 名称:Text 体積:Text 位置X:Text 上端:Text",
            }, defs);
            // The last definition, 道路_構造物, applies to the classes of the object types that the 構造物
            // condition lists.
            Assert.Equal("AcDb3dSolid,AcDbBlockReference", (string)XDocument.Load(dwg).Descendants("PropertySetDefinition").Last().Attribute("AppliesTo"));
            Assert.Empty(sets);
            Assert.Equal(new[] { "構造物" }, locked);

            // Values are first written with the unchanged set, then again after L1's 路線名 is
            // changed, to show that a rerun updates values in place.
            PropertySetWorkbooks.Run(dwg, true);
            Books books = PropertySetWorkbooks.Minimal(dwg);
            books[PropertySetWorkbooks.Info]["線形"][1][1] = "国道9号";
            PropertySetWorkbooks.Save(dwg, books);
            PropertySetWorkbooks.Run(dwg, true);
            sets = Saved(dwg).Sets;
            Assert.Equal("国道9号", sets["2A0"]["道路_線形"]["路線名"]);
            // Still two sets on 2A0 after the second run, so the rerun replaced the sets rather
            // than adding to them.
            Assert.Equal(2, sets["2A0"].Count);

            // 定義のみの再実行：古い定義はそのプロパティセットごと削除されて作り直される
            PropertySetWorkbooks.Run(dwg, false);
            Assert.Empty(Saved(dwg).Sets);
        }

        [Fact]
        public void ReassignmentDataSet_AsTheNavisworksExportWritesIt_SetsTheValuesOnTheObjectsNamedByHandle()
        {
            // The handles named in Reasg (2A0, 2A1, 2A3) exist only after Create has run on this
            // copy.
            string dwg = AcadSession.CopySample();
            PropertySetWorkbooks.Create(dwg, true);
            PropertySetWorkbooks.SaveAsNavisExport(dwg, PropertySetWorkbooks.Reasg(dwg));

            Assert.Equal(new[] { "正常終了しました。" }, PropertySetWorkbooks.Run(dwg, true, PropertySetWorkbooks.ReasgCtrl).Messages);
            var (defs, sets, locked) = Saved(dwg);
            // The run with the reassignment control file replaces 道路_線形 by its own three-property
            // template.
            Assert.Equal("番号:Text 路線名:Text 幅員:Real", defs["道路_線形"]);
            // Only the handles listed in the info file's キーリスト get sets. 2A2 and 2A4 match the "*"
            // conditions but are not listed.
            Assert.Equal(new[] { "2A0", "2A1", "2A3" }, sets.Keys);
            Assert.Equal(("L2", "新道2号", "5.5"), (sets["2A1"]["道路_キーリスト"]["線形"], sets["2A1"]["道路_線形"]["路線名"], sets["2A1"]["道路_線形"]["幅員"]));
            Assert.Equal(("S1", "新擁壁"), (sets["2A3"]["道路_キーリスト"]["構造物"], sets["2A3"]["道路_構造物"]["名称"]));
            Assert.Equal(new[] { "構造物" }, locked);

            // キーリストのシートがない属性情報ファイル：そのグループは記録して読み飛ばす
            var books = PropertySetWorkbooks.Reasg(dwg);
            // Exactly one book, 確認.xlsx, has a キーリスト sheet, so Single finds it.
            books.Values.Single(b => b.ContainsKey("キーリスト")).Remove("キーリスト");
            PropertySetWorkbooks.SaveAsNavisExport(dwg, books);
            // With a diagnostic, the message box shows the summary text instead of the success
            // message.
            Assert.StartsWith("プロパティセット定義の作成・付与コマンドを実行しました。", PropertySetWorkbooks.Run(dwg, true, PropertySetWorkbooks.ReasgCtrl).Messages.Single());
            Assert.Contains("[診断内容]＝属性情報ファイルにシート[キーリスト]がありません。", Log(dwg));
        }

        [Fact]
        public void Log_ListsEachRefusedRowAndPart_WhileTheRestIsWritten()
        {
            string dwg = AcadSession.CopySample();
            var (messages, _) = PropertySetWorkbooks.Create(dwg, true, books =>
            {
                // Row index 1 is L1 and cell 2 is 幅員, whose data type is 数値. The cell cannot be
                // read as a real number, and 幅員 is expected as "0" below.
                books[PropertySetWorkbooks.Info]["線形"][1][2] = "広い";                                   // 数値の列に文字
                // The header and five rows fill sheet rows 1 to 6, so this row is row 7 in the
                // log, and no condition selects its layer and object type.
                books[PropertySetWorkbooks.KeyLst][PropertySetWorkbooks.Grp].Add(new object[] { "0", "点", "L9" }); // 条件にない図形
                // Row index 3 is the キーフラグ row and cell 1 is the first header, so no column keeps
                // the key flag.
                books[PropertySetWorkbooks.Def]["構造物"][3][1] = "0";                                     // キーの列がない
            });

            // Six diagnostics are counted; only three are asserted below.
            Assert.Equal(new[] { "プロパティセット定義の作成・付与コマンドを実行しました。\r\n6個の診断があります。\r\n詳細を表示しますか？" }, messages);
            string log = Log(dwg);
            Assert.Contains("[データ保存ファイル]＝キーリスト.xlsx_道路_7行目\n[診断内容]＝条件に一致するオブジェクトがありません。", log);
            Assert.Contains("[データ保存ファイル]＝道路情報.xlsx_線形_2行目_C列目\n[診断内容]＝プロパティ値が実数化できません。", log);
            Assert.Contains("[データ保存ファイル]＝道路情報_プロパティセット定義.xlsx_構造物\n[診断内容]＝キーフラグが設定されていません。", log);
            var (defs, sets, _) = Saved(dwg);
            // Only the definition whose template was refused is absent. 道路_線形 is still written for
            // every object.
            Assert.False(defs.ContainsKey("道路_構造物"));
            Assert.Equal(("国道1号", "0"), (sets["2A0"]["道路_線形"]["路線名"], sets["2A0"]["道路_線形"]["幅員"]));
            Assert.Equal("県道2号", sets["2A1"]["道路_線形"]["路線名"]);
        }

        [Theory]
        [InlineData("条件シートの見出し", "対象シートは属性付与条件ファイルシートの表形式ではありません。")]
        [InlineData("見出しの重複", "シート[線形]上で属性情報ファイルヘッダー[番号]が重複しています。")]
        [InlineData("定義ファイルがない", "道路情報_プロパティセット定義.xlsx]が存在しません。")]
        [InlineData("属性情報ファイルの変更", "コントロールファイルの作成後、属性情報ファイルが変更された可能性があります。")]
        public void Mistakes_AreRefusedWithTheCodesMessage_AndNothingIsWritten(string mistake, string expected)
        {
            string dwg = AcadSession.CopySample();
            var (messages, _) = PropertySetWorkbooks.Create(dwg, true, books =>
            {
                switch (mistake)
                {
                    // The first header cell of the condition sheet no longer matches, so the sheet
                    // is not accepted as the table.
                    case "条件シートの見出し": books[PropertySetWorkbooks.Cond][PropertySetWorkbooks.Grp][0][0] = "属性"; break;
                    // Renaming header 路線名 to 番号 makes two 番号 columns.
                    case "見出しの重複": books[PropertySetWorkbooks.Info]["線形"][0][1] = "番号"; break;
                    case "定義ファイルがない": books.Remove(PropertySetWorkbooks.Def); break;
                    // Renaming header 画層 (cell 6) makes the info headers differ from the 属性情報ヘッダー
                    // row of the template.
                    default: books[PropertySetWorkbooks.Info]["線形"][0][6] = "レイヤ"; break;
                }
            });

            // The message can reach either the message box or the log, so both are searched.
            Assert.Contains(expected, string.Join("\n", messages) + Log(dwg));
            var (defs, sets, locked) = Saved(dwg);
            // The refused run must leave no definitions or sets behind, and the 構造物 layer still
            // locked.
            Assert.Empty(defs);
            Assert.Empty(sets);
            Assert.Equal(new[] { "構造物" }, locked);
        }

        // ---- 規則：内部クラス(DataConv, DataCheck, MngDefs)は名前で呼ぶ ----

        /// <summary>内部クラスの静的メソッドを呼ぶ。out 引数は args に返る</summary>
        static object Call(string type, string method, params object[] args) =>
            typeof(Common).Assembly.GetType("AttributeInfoManagement." + type).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

        static XmlData Xml()
        {
            // ReadXml fills the first of its two out arguments with the XmlData that the DataConv
            // methods take.
            var args = new object[2];
            Call("XmlIO", "ReadXml", args);
            return (XmlData)args[0];
        }

        /// <summary>Excel の範囲と同じ 1 始まりの二次元配列</summary>
        static object[,] Cells(List<object[]> rows)
        {
            // Lower bounds of 1,1 match the value array of an Excel range. The width is that of
            // the widest row, and shorter rows leave nulls at their ends.
            var cells = (object[,])Array.CreateInstance(typeof(object), new[] { rows.Count, rows.Max(r => r.Length) }, new[] { 1, 1 });
            for (int r = 0; r < rows.Count; r++)
                for (int c = 0; c < rows[r].Length; c++) cells[r + 1, c + 1] = rows[r][c];
            return cells;
        }

        /// <summary>
        /// The messages are joined in order with "|", so assertions also check their order.
        /// </summary>
        static string Msgs(object logs) => string.Join("|", ((List<Log>)logs).Select(l => l.ErrMsg));

        [Fact]
        public void TplDataTypes_ReadBackFromTheirSheetLabels_AndDecideTheKindOfProperty()
        {
            // Every DT value must come back from its own sheet label with bOk true.
            foreach (DT type in Enum.GetValues(typeof(DT)))
            {
                Assert.Equal(type, TplSheetData.GetDataType(TplSheetData.GetStrDataType(type), out bool bOk));
                Assert.True(bOk);
            }
            Assert.Equal("3Dソリッド_境界ボックス_境界上部_Y", TplSheetData.GetStrDataType(DT.S3d_Bounds_Max_Y));
            Assert.Equal("終点 Z", TplSheetData.GetStrDataType(DT.Line_EndPoint_Z));
            // The label with full-width parentheses is not the one Minimal uses (with ASCII
            // parentheses), so it falls back to Text with bKnown false.
            Assert.Equal(DT.Text, TplSheetData.GetDataType("長さ（周長）", out bool bKnown));
            Assert.False(bKnown);

            Assert.Equal("Manual,Automatic,Custom", string.Join(",", new[] { DT.Folder, DT.Clr, DT.Bounds_Min_X }.Select(TplSheetData.GetProDefType)));
            Assert.Equal("Real,Text", string.Join(",", new[] { DT.Num, DT.S3d_Volume }.Select(TplSheetData.GetDataType_ProDef)));
            // A custom type lists the object types it can be computed on, and the layer type lists
            // None.
            Assert.Equal("Polyline,Polyline3D", string.Join(",", TplSheetData.GetTargetObjTypes_CustomProDef(DT.Poly_Length)));
            Assert.Equal("None", string.Join(",", TplSheetData.GetTargetObjTypes_CustomProDef(DT.Lyr)));

            var data = new TplSheetData();
            // Setting returns 1 for a valid row, 0 for an empty name and -1 for a blank name with
            // an unknown type.
            Assert.Equal(1, data.Setting("延長", "数値", "1", "", "", 3));
            Assert.Equal(0, data.Setting("", "長さ", "1", "", "", 3));
            Assert.Equal(-1, data.Setting(" ", "不明", "2", "", "", 3));
            // These are the fields after all three calls: the name from the first call, the type
            // from the second and the key flag true.
            Assert.Equal(("延長", DT.Line_Length, true), (data.AttrName, data.DataType, data.KeyFlag));
        }

        [Fact]
        public void DataCheck_CustomDataTypeNeedsOneOfItsObjectTypesAmongTheTargets()
        {
            bool Correct(DT type, params OT[] targets) =>
                (bool)Call("DataCheck", "IsCorrect_TargetObjTypes_DataType", new TplSheetData { DataType = type }, targets.ToList());

            // A custom type passes when at least one target is among its own object types, as
            // Polyline3D is for Poly_Area.
            Assert.True(Correct(DT.Poly_Area, OT.Line, OT.Polyline3D));
            Assert.False(Correct(DT.Poly_Area, OT.Line, OT.Solid3d));
            Assert.True(Correct(DT.Bounds_Max_Z, OT.Point));
            // A type that is not custom, such as Num, passes even with no targets.
            Assert.True(Correct(DT.Num));
        }

        [Fact]
        public void TemplateSheet_BecomesOneEntryPerInfoHeader_WithOneKey_AndUnmatchedColumnsMarkTheInfoFileChanged()
        {
            Books books = PropertySetWorkbooks.Minimal(Path.Combine(Path.GetTempPath(), "a.dwg"));
            (bool ok, List<TplSheetData> datas, string logs, bool changed) Read(List<object[]> tpl, params string[] headers)
            {
                object[,] cells = Cells(tpl);
                // CheckTplSheetFormat puts its layout result in fmt[2], and GetTplSheetDatas_Def
                // takes that result as its third argument.
                var fmt = new object[] { Xml(), cells, null, null };
                Assert.True((bool)Call("DataConv", "CheckTplSheetFormat", fmt));
                var args = new object[] { cells, headers.ToList(), fmt[2], false, null, null, false };
                bool ok = (bool)Call("DataConv", "GetTplSheetDatas_Def", args);
                // args[4] to args[6] are out arguments: the entries, the log list and the changed
                // flag.
                return (ok, (List<TplSheetData>)args[4], Msgs(args[5]), (bool)args[6]);
            }
            string[] All = books[PropertySetWorkbooks.Info]["線形"][0].Cast<string>().ToArray();
            List<object[]> Tpl() => books[PropertySetWorkbooks.Def]["線形"].Select(r => (object[])r.Clone()).ToList();

            // Only two info headers are given, in the order 幅員 then 番号.
            var read = Read(Tpl(), "幅員", "番号");
            Assert.True(read.ok);
            // Entries follow the given header order, and ColNum is the template column: 番号 in
            // column 2 and 幅員 in column 4, with 路線名 between them.
            Assert.Equal(new[] { ("幅員", DT.Num, false, 4), ("番号", DT.Text, true, 2) }, read.datas.Select(d => (d.AttrName, d.DataType, d.KeyFlag, d.ColNum)));
            // Template columns without a matching info header, such as 路線名, set the changed flag
            // and log a message.
            Assert.True(read.changed);
            Assert.Contains("作成時の属性情報ヘッダー[路線名]に対応する列がありません。", read.logs);

            var noKey = Tpl();
            // Row 3 is キーフラグ and cell 1 is 番号, the only key.
            noKey[3][1] = "0";
            read = Read(noKey, All);
            // Only the first message is compared; 16 characters is the length of that message.
            Assert.Equal((false, "キーフラグが設定されていません。"), (read.ok, read.logs.Substring(0, 16)));
            var twoKeys = Tpl();
            twoKeys[3][2] = "1";
            read = Read(twoKeys, All);
            Assert.Equal((false, "キーフラグが複数設定されています。"), (read.ok, read.logs.Substring(0, 17)));
            var sameName = Tpl();
            // Row 1 is 属性名称, and its second column is renamed to match the first.
            sameName[1][2] = "番号";
            Assert.Equal("属性名称が重複しています。属性種別情報の管理・詳細設定画面で確認してください。", Read(sameName, All).logs);
            var badType = Tpl();
            // Row 2 is データ型, and 幅員's type becomes an unknown label.
            badType[2][3] = "実数";
            read = Read(badType, All);
            // Only the 幅員 entry is dropped; the other six of the seven columns are kept.
            Assert.Equal(6, read.datas.Count);
            Assert.Equal("入力に不備があります。属性種別情報の管理・詳細設定画面で確認してください。", read.logs);
        }

        [Fact]
        public void ListSheet_BranchNumbersGiveOneKeyListPropertyEach_AndRepeatsAreReported()
        {
            var list = new Dictionary<string, object[,]> { ["リスト"] = Cells(new List<object[]> {
                new object[] { "属性種別", "枝番" }, new object[] { "線形", 0 }, new object[] { "橋梁", 2 }, new object[] { "線形", 1 }, new object[] { "擁壁", -1 } }) };
            var args = new object[] { Xml(), list, null, null };
            Assert.True((bool)Call("DataConv", "GetLstSheetDatas", args));
            // Both bad rows are reported and left out, but the call still returns true.
            Assert.Equal("属性種別[線形]が重複しています。|入力に不備があります。", Msgs(args[3]));
            var lst = (List<LstSheetData>)args[2];
            // RowNum is the sheet row: 線形 on row 2 and 橋梁 on row 3.
            Assert.Equal(new[] { (2, "線形"), (3, "橋梁") }, lst.Select(l => (l.RowNum, l.AttrType)));

            var dict = new object[] { lst, null, null };
            Assert.True((bool)Call("DataConv", "GetDictLstProDefAndLstData", dict));
            // Branch number 0 gives the bare type name, and branch number n gives names "-1" to
            // "-n", so 橋梁 with 2 gives 橋梁-1 and 橋梁-2.
            Assert.Equal(new[] { "線形", "橋梁-1", "橋梁-2" }, ((Dictionary<string, LstSheetData>)dict[1]).Keys);
            lst.Add(new LstSheetData { AttrType = "橋梁-1" });
            // An added type named 橋梁-1 collides with the name produced from 橋梁's branch numbers,
            // so the call fails.
            Assert.False((bool)Call("DataConv", "GetDictLstProDefAndLstData", dict));
            Assert.Contains("同名のプロパティ定義[橋梁-1]が定義されています。", Msgs(dict[2]));
        }

        [Fact]
        public void ConditionSheet_GroupsRowsByAttributeTypeAndLayer_OrReadsOnlyTheObjectTypesForReassignment()
        {
            // The header is cloned so that the inserted row below does not change the Minimal set.
            // Rows whose first cell is null continue the attribute type above them.
            var sheet = new List<object[]> { (object[])PropertySetWorkbooks.Minimal("a.dwg")[PropertySetWorkbooks.Cond][PropertySetWorkbooks.Grp][0].Clone(),
                new object[] { "線形", "", "道路", "線分" }, new object[] { null, "W", "道*", "ポリライン", "円" }, new object[] { null, "", "道路", "3Dポリライン", "線分" },
                new object[] { "構造物", "X", "構造物", "ソリッド3D" }, new object[] { "標識", "", null, "点" } };
            (Dictionary<string, List<AssignCondData>> conds, string logs) Read(bool bReasg)
            {
                var args = new object[] { new Dictionary<string, object[,]> { ["道路"] = Cells(sheet) }, Xml(), bReasg, true, null, null };
                Assert.True((bool)Call("DataConv", "GetAssignCondDatas", args));
                // args[4] maps each group to a tuple, and Item1 holds the conditions by attribute
                // type.
                dynamic grp = ((System.Collections.IDictionary)args[4])["道路"];
                return ((Dictionary<string, List<AssignCondData>>)grp.Item1, Msgs(args[5]));
            }

            var (conds, logs) = Read(false);
            Assert.Equal(new[] { "線形", "構造物" }, conds.Keys);
            // The two 道路 rows of 線形 are merged into one condition with Line listed once. The
            // wildcard row keeps only Polyline, and 標識, which has no layer, is not a key.
            Assert.Equal(new[] { "道路:Line,Polyline3D", "W道*:Polyline" }, conds["線形"].Select(c => (c.IsWildcard ? "W" : "") + c.Lyr + ":" + string.Join(",", c.TargetObjs)));
            Assert.Equal("入力に不備があります。|区分欄が正しくありません。|レイヤ名が空欄です。", logs);

            (conds, _) = Read(true);
            // For reassignment only object types are read, so all rows of 線形 merge into one list,
            // and 標識 is kept although its layer is blank.
            Assert.Equal(new[] { "Line,Polyline,Polyline3D" }, conds["線形"].Select(c => string.Join(",", c.TargetObjs)));
            Assert.Equal(new[] { "線形", "構造物", "標識" }, conds.Keys);

            // 種別の最後の行が退けられても、次の行は次の種別のもの
            sheet.Insert(4, new object[] { null, "", null, "線分" });
            (conds, _) = Read(false);
            // The refused row's 線分 is not added to 構造物, which keeps only Solid3d.
            Assert.Equal(new[] { "構造物:Solid3d" }, conds["構造物"].Select(c => c.Lyr + ":" + string.Join(",", c.TargetObjs)));
        }

        [Fact]
        public void InfoSheetHeaders_SkipBlanks_StopAtARepeat_AndForReassignmentStartAfterTheObjectKey()
        {
            (int result, string headers, string logs) Read(bool bReasg, params object[] header)
            {
                // The sheet has the header row and one empty row. args[5] and args[6] receive the
                // headers and the log.
                var args = new object[] { Xml(), Cells(new List<object[]> { header, new object[header.Length] }), "線形", Common.PubDefine.InfoSheetFirst, bReasg, null, null };
                int result = (int)Call("DataConv", "GetInfoHeaders", args);
                return (result, string.Join(",", (List<string>)args[5]), Msgs(args[6]));
            }

            // A blank header is skipped with a message, and the result is 1.
            Assert.Equal((1, "番号,幅員", "ヘッダーが空欄です。"), Read(false, "番号", null, "幅員"));
            // A repeated header gives -1.
            Assert.Equal(-1, Read(false, "番号", "幅員", "番号").result);
            // For reassignment the first column must be the object key, and only the headers after
            // it are returned.
            Assert.Equal((1, "番号", ""), Read(true, "ファイル名 - オブジェクトハンドル", "番号"));
            // Without that key column the reassignment read returns 0.
            Assert.Equal(0, Read(true, "番号", "幅員").result);
        }

        [Fact]
        public void SelectionFilter_FromLayerAndObjectTypes_TellsPlanarFromThreeDPolylines()
        {
            var doc = AcadSession.Open(AcadSession.CopySample());
            string[] Select(string lyr, params OT[] types)
            {
                // GetTypedVals builds the filter values from the object types and the layer
                // pattern.
                var vals = (TypedValue[])Call("MngDefs", "GetTypedVals", types.ToList(), lyr);
                PromptSelectionResult res = doc.Editor.SelectAll(new SelectionFilter(vals));
                if (res.Status != PromptStatus.OK) return new string[0];
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                    return res.Value.GetObjectIds().Select(id => tr.GetObject(id, OpenMode.ForRead).Handle.ToString()).ToArray();
            }

            // Polyline selects only 2A1 and not 2A2, which Polyline3D selects below, so planar and
            // 3D polylines are kept apart.
            Assert.Equal(new[] { "2A1" }, Select("道路", OT.Polyline));
            Assert.Equal(new[] { "2A2" }, Select("道*", OT.Polyline3D));
            Assert.Equal(new[] { "2A0", "2A2" }, Select("道路", OT.Line, OT.Polyline3D));
            // A type with no object on the layer, such as Line on 構造物, adds nothing.
            Assert.Equal(new[] { "2A3", "2A4" }, Select("構造物", OT.Solid3d, OT.BlockRef, OT.Line));
            Assert.Equal(new[] { "2A7" }, Select("*", OT.Surface));
            Assert.Empty(Select("道路", OT.Solid3d));
            // An empty type list gives false.
            Assert.False((bool)Call("MngDefs", "AddTypedVals_ObjTypes", new List<TypedValue>(), new List<OT>()));
        }
    }
}
