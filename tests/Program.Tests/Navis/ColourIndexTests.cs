/*
 * Drives the colour-index workflow of the attribute list through its UI and checks the results.
 * Each test opens the list on a column or builds FormCreateClrIdx directly, clicks a button, and
 * lets a handler from Handler answer every modal dialog that opens: it fills the form, picks
 * swatches in the colour dialog, and answers messages. Results are read back from three places:
 * the workbook (through ClosedXML in Sheet), console output captured by Printed, and the permanent
 * colours of model items read by ItemColour. The "NavisDocument" collection makes xUnit run these
 * tests one after another against the single active document. One test also calls
 * DataConv.CheckClrIdxInputValFormat by reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using AttributeInfoViewer;
using AttributeInfoViewer.Data;
using ClosedXML.Excel;
using Xunit;
using Application = Autodesk.Navisworks.Api.Application;
using NwColor = Autodesk.Navisworks.Api.Color;

namespace Program.Tests.Navis
{
    /// <summary>カラーインデックス（FormCreateClrIdx）の作成・確認、分析および表示・表示復帰と、帯の規則</summary>
    [Collection("NavisDocument")]
    public class ColourIndexTests
    {
        /// <summary>
        /// Index workbook used by the list-driven tests: a folder beside the model, then the
        /// fixture group, then a fixed file name. The RunForm tests write to fresh temp paths
        /// instead.
        /// </summary>
        static string IdxPath => Path.Combine(Path.GetDirectoryName(ListFixture.Model), "sampleカラーインデックス", ListFixture.Grp, "道路_基本情報_カラーインデックス.xlsx");
        /// <summary>
        /// The offset i + 1 skips the root itself, which RootItemDescendantsAndSelf yields first,
        /// so i = 0 is the first item below it. The tests expect null here after a reset, and for
        /// the fourth item throughout.
        /// </summary>
        static NwColor ItemColour(int i) => Application.ActiveDocument.Models.RootItemDescendantsAndSelf.ElementAt(i + 1).Geometry.PermanentColor;
        /// <summary>
        /// Converts by RGB only and drops alpha, so the result compares equal to a PermanentColor
        /// that was set from the same swatch.
        /// </summary>
        static NwColor Nw(Color c) => NwColor.FromByteRGB(c.R, c.G, c.B);
        /// <summary>
        /// Depth-first walk of every descendant control, each control before its children. Pick
        /// uses it to reach swatches nested inside the colour dialog's panels.
        /// </summary>
        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));
        static T Ctl<T>(Form f, string name) where T : Control => Dialogs.Find<T>(f, name);

        static XmlData Xml()
        {
            // Deserialised afresh on every call from the host directory. The form and the format
            // checker both take the result as an argument.
            using (var r = File.OpenRead(Path.Combine(NavisSession.HostDir, "属性管理情報.xml"))) return (XmlData)new XmlSerializer(typeof(XmlData)).Deserialize(r);
        }

        /// <summary>The rows of an index sheet from <paramref name="first"/> on (columns A-C) and the fill of column <paramref name="clrCol"/>.</summary>
        static (string[] Rows, Color[] Fills) Sheet(string path, string sheet, int first, int clrCol)
        {
            using (var wb = new XLWorkbook(path))
            {
                // Reads from row first through the last used row, inclusive. For example, (11, 4)
                // on 延長 yields the header row 11 and then one row per band.
                var rows = wb.Worksheet(sheet).Rows(first, wb.Worksheet(sheet).LastRowUsed().RowNumber()).ToList();
                // Each row becomes columns 1 to 3 joined by commas, so empty cells leave trailing
                // commas, as in "アスファルト,,". Fills are taken from the same rows, so Fills[i]
                // belongs to Rows[i].
                return (rows.Select(r => string.Join(",", r.Cells(1, 3).Select(c => c.GetString()))).ToArray(),
                        rows.Select(r => r.Cell(clrCol).Style.Fill.BackgroundColor.Color).ToArray());
            }
        }

        /// <summary>Picks a base colour in Mono's colour dialog and clicks OK.</summary>
        static void Pick(Form dialog, Color clr)
        {
            // A swatch is matched by reading its private "internalcolor" field and comparing ARGB.
            // First throws when no swatch matches, so every pick must be one of the dialog's base
            // colours.
            Control swatch = All(dialog).First(c => c.GetType().Name == "SmallColorControl" &&
                ((Color)c.GetType().GetField("internalcolor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c)).ToArgb() == clr.ToArgb());
            // Raising the protected OnClick selects the swatch as a mouse click would; OK then
            // closes the dialog with that colour.
            Dialogs.Raise(swatch, "OnClick", EventArgs.Empty);
            Dialogs.Click(dialog, "OK");
        }

        /// <summary>
        /// Handles the dialogs of a colour-index job: FormCreateClrIdx is filled by <paramref name="fill"/> and OK'd (cancelled if it
        /// stays open); the colour dialog gets the next of <paramref name="picks"/>; a question is answered Yes, a message OK.
        /// </summary>
        static Action<Form> Handler(Action<Form> fill, params Color[] picks)
        {
            // The queue is shared by every call of the returned handler, so successive colour
            // dialogs in one job take the picks in order. A dialog opening after the picks run out
            // makes Dequeue throw.
            var queue = new Queue<Color>(picks);
            return f =>
            {
                // BeginInvoke queues the fill on the form's message loop, so it runs once the
                // modal form is actually showing rather than inside the handler call.
                if (f is FormCreateClrIdx) f.BeginInvoke((Action)(() =>
                {
                    fill(f);
                    Dialogs.Click(f, "OK");
                    // A validation message keeps the form open without setting DialogResult.OK.
                    // Cancelling then ends ShowDialog so the test can continue instead of hanging.
                    if (f.DialogResult != DialogResult.OK) Dialogs.Click(f, "キャンセル");
                }));
                else if (f.GetType().FullName.Contains("CommonDialog")) Pick(f, queue.Dequeue());
                else if (Dialogs.MessageText(f) != null) Dialogs.Click(f, Dialogs.MessageText(f).Contains("確認しますか") ? "Yes" : "OK");
            };
        }

        /// <summary>Runs <paramref name="action"/> and returns what it printed (the Excel stand-in's "would show" lines).</summary>
        static string Printed(Action action)
        {
            TextWriter old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            // Console.Out is restored in finally, so an assertion failing inside action does not
            // leave later output going into sw.
            try { action(); }
            finally { Console.SetOut(old); }
            return sw.ToString();
        }

        static FormExtendedDataLst ListOnColumn(int col)
        {
            FormExtendedDataLst list = ListFixture.OpenLoadedList();
            Dialogs.Find<TabControl>(list, "tbc_Main").SelectedIndex = 1;
            // Row index -1 marks the column header, so this acts as a left click on the header of
            // column col on the second tab's grid.
            Dialogs.Raise(ListFixture.Grid(list), "OnColumnHeaderMouseClick",
                new DataGridViewCellMouseEventArgs(col, -1, 1, 1, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)));
            return list;
        }

        /// <summary>A FormCreateClrIdx of its own (no list) for <paramref name="values"/>, filled and OK'd; returns the message boxes' texts.</summary>
        static List<string> RunForm(string path, string[] values, Action<Form> fill)
        {
            bool bHasClrIdx = false;
            var form = new FormCreateClrIdx(Xml(), path, "延長", "延長", values.ToList(), ref bHasClrIdx);
            // Handler(fill) is given no picks, so any colour dialog that opened here would fail on
            // Dequeue.
            return Dialogs.Run(() => form.ShowDialog(), Handler(fill));
        }

        /// <summary>
        /// A new GUID folder on each call gives every case its own workbook, so File.Exists and
        /// Sheet never see output left by another case.
        /// </summary>
        static string NewPath() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "idx.xlsx");

        [Fact]
        public void NumericColumn_EvenDivision_ColoursByBand_ResetClears_AndReopeningShowsTheSettings()
        {
            FormExtendedDataLst list = ListOnColumn(2); // 延長: 100, 100, 10
            string shown = "Excel表示: " + IdxPath + " [延長]";

            string printed = Printed(() => Assert.Equal(new[] { "インデックスファイルを作成しました。\r\n確認しますか？" },
                ListFixture.Click(list, "btn_CreateClrIdx", Handler(f =>
                {
                    // Each select button opens the colour dialog, which takes Blue and then Maroon
                    // from the handler's queue in click order.
                    Ctl<Button>(f, "btn_SelectClrNumLower").PerformClick();
                    Ctl<Button>(f, "btn_SelectClrNumUpper").PerformClick();
                    Ctl<RadioButton>(f, "rdo_EvenDivision").Checked = true;
                    // Values 10 to 100 in 2 parts: width (100 - 10) / 2 = 45, giving boundaries
                    // 10, 55 and 100, as asserted below.
                    Ctl<TextBox>(f, "txt_DivisionCount").Text = "2";
                }, Color.Blue, Color.Maroon))));
            Assert.Contains(shown, printed);
            // Row 11 holds the header; the colour column is 4. fills.Skip(1) drops the header
            // row's fill.
            var (rows, fills) = Sheet(IdxPath, "延長", 11, 4);
            Assert.Equal(new[] { "$$数値データインデックス,範囲1(≧),範囲2(＞)", "最小値,10,55", "最大値,55,100" }, rows);
            Assert.Equal(new[] { Color.Blue.ToArgb(), Color.Maroon.ToArgb() }, fills.Skip(1).Select(c => c.ToArgb()));
            // Opening an existing index raises no message box and only prints the same line that
            // creation printed.
            Assert.Contains(shown, Printed(() => Assert.Empty(ListFixture.Click(list, "btn_OpenClrIdx", Handler(null)))));

            Assert.Empty(ListFixture.Click(list, "btn_AnalysisAndShow", Handler(null)));
            // The two items with 100 fall in the upper band [55, 100] and get Maroon; the item
            // with 10 falls in [10, 55) and gets Blue.
            Assert.Equal(new[] { Nw(Color.Maroon), Nw(Color.Maroon), Nw(Color.Blue), null }, Enumerable.Range(0, 4).Select(ItemColour));
            ListFixture.Click(list, "btn_ResetClr", Handler(null));
            Assert.All(Enumerable.Range(0, 4), i => Assert.Null(ItemColour(i)));

            string reopened = null;
            // This handler only reads the reopened form and cancels it, so nothing is rewritten;
            // it checks that the settings were reloaded from the index.
            ListFixture.Click(list, "btn_CreateClrIdx", f =>
            {
                if (!(f is FormCreateClrIdx)) return;
                reopened = string.Join(",", Ctl<RadioButton>(f, "rdo_EvenDivision").Checked, Ctl<TextBox>(f, "txt_DivisionCount").Text,
                    Ctl<TextBox>(f, "txt_ClrNumLower").BackColor.ToArgb() == Color.Blue.ToArgb(), Ctl<TextBox>(f, "txt_ClrNumUpper").BackColor.ToArgb() == Color.Maroon.ToArgb());
                Dialogs.Click(f, "キャンセル");
            });
            Assert.Equal("True,2,True,True", reopened);
            ListFixture.Close(list);
        }

        [Fact]
        public void TextColumn_OneColourPerText_FromLowerToUpper()
        {
            FormExtendedDataLst list = ListOnColumn(3); // 材質
            // Analysis before any index exists is refused with a message instead of colouring.
            Assert.Equal(new[] { "カラーインデックスが未作成です。" }, ListFixture.Click(list, "btn_AnalysisAndShow", Handler(null)));

            bool bNumIndexing = true;
            // The fill only records whether numeric indexing starts checked for this text column
            // before the handler clicks OK.
            ListFixture.Click(list, "btn_CreateClrIdx", Handler(f => bNumIndexing = Ctl<CheckBox>(f, "chk_NumIndexing").Checked));
            Assert.False(bNumIndexing);
            // Text indexes use colour column 2. There is one row per distinct text, sorted, below
            // the header.
            var (rows, fills) = Sheet(IdxPath, "材質", 11, 2);
            Assert.Equal(new[] { "$$文字データインデックス,,", "アスファルト,,", "コンクリート,,", "鉄筋コンクリート,," }, rows);
            Color mid = Color.FromArgb(232, 190, 127); // PeachPuff から DarkGoldenrod へ 1/3
            Assert.Equal(new[] { Color.PeachPuff, mid, Color.DarkGoldenrod }.Select(c => c.ToArgb()), fills.Skip(1).Select(c => c.ToArgb()));

            ListFixture.Click(list, "btn_AnalysisAndShow", Handler(null));
            Assert.Equal(new[] { Nw(Color.PeachPuff), Nw(mid), Nw(Color.DarkGoldenrod), null }, Enumerable.Range(0, 4).Select(ItemColour));
            ListFixture.Close(list);
        }

        [Fact]
        public void NumericMethods_OuterRangesInPercentOrValue_Limits_AndASingleValue_WriteTheirBands()
        {
            // The minimum 0 and maximum 100 make percentages and values line up. For example, 10%
            // gives a lower band 0–10, and an upper 20% starts at 100 - 20 = 80.
            string[] values = { "30", "0", "100" };
            var cases = new (Action<Form> Fill, string[] Bands)[]
            {
                (f => { Ctl<ComboBox>(f, "cmb_PerOrVal").SelectedIndex = 0; Ctl<TextBox>(f, "txt_RangeMin").Text = "10"; Ctl<TextBox>(f, "txt_RangeMax").Text = "20"; },
                    new[] { "最小値-最小側範囲,0,10", "最小側範囲-最大側範囲,10,80", "最大側範囲-最大値,80,100" }),
                (f => { Ctl<ComboBox>(f, "cmb_PerOrVal").SelectedIndex = 1; Ctl<TextBox>(f, "txt_RangeMin").Text = "5"; Ctl<TextBox>(f, "txt_RangeMax").Text = "15"; },
                    new[] { "最小値-最小側範囲,0,5", "最小側範囲-最大側範囲,5,85", "最大側範囲-最大値,85,100" }),
                (f => { Ctl<RadioButton>(f, "rdo_LimitUpperOrLower").Checked = true; Ctl<TextBox>(f, "txt_LimitLower").Text = "25"; Ctl<TextBox>(f, "txt_LimitUpper").Text = "75"; },
                    new[] { "最小値-下限値,0,25", "下限値-上限値,25,75", "上限値-最大値,75,100" }),
            };
            foreach (var (fill, bands) in cases)
            {
                string path = NewPath();
                Assert.Empty(RunForm(path, values, fill));
                // Row 12 is read so that the header row 11 is skipped and only the three bands are
                // compared.
                Assert.Equal(bands, Sheet(path, "延長", 12, 4).Rows);
            }

            // 数値のインデックス化を外すと方法の欄が使えなくなり、最大値と最小値が同じ時は付け直しても使えないまま
            var enabled = new List<bool>();
            Action<Form> toggle = f =>
            {
                Ctl<CheckBox>(f, "chk_NumIndexing").Checked = false;
                enabled.Add(Ctl<TextBox>(f, "txt_LimitUpper").Enabled);
                Ctl<CheckBox>(f, "chk_NumIndexing").Checked = true;
                enabled.Add(Ctl<TextBox>(f, "txt_LimitUpper").Enabled);
            };
            // Both indexing boxes are unchecked at the end, so OK is refused, the handler cancels,
            // and only the Enabled values recorded by toggle matter.
            RunForm(NewPath(), values, f => { toggle(f); Ctl<CheckBox>(f, "chk_NumIndexing").Checked = false; Ctl<CheckBox>(f, "chk_StrIndexing").Checked = false; });
            string single = NewPath();
            // When the minimum equals the maximum, rechecking numeric indexing leaves the method
            // fields disabled, and a single band row "最小値,7," is written.
            RunForm(single, new[] { "7", "7" }, toggle);
            Assert.Equal(new[] { false, true, false, false }, enabled);
            Assert.Equal(new[] { "最小値,7," }, Sheet(single, "延長", 12, 4).Rows);
        }

        [Fact]
        public void InputMistakes_AreRefusedWithTheCodesMessage_AndNothingIsWritten()
        {
            string path = NewPath();
            var cases = new (Action<Form> Fill, string Msg)[]
            {
                (f => { Ctl<RadioButton>(f, "rdo_EvenDivision").Checked = true; Ctl<TextBox>(f, "txt_DivisionCount").Text = ""; }, "分割数が空欄です。"),
                (f => Ctl<TextBox>(f, "txt_DivisionCount").Text = "1", "分割数は2以上にしてください。"),
                (f => { Ctl<RadioButton>(f, "rdo_RangeMaxMin").Checked = true; Ctl<ComboBox>(f, "cmb_PerOrVal").SelectedIndex = 0; Ctl<TextBox>(f, "txt_RangeMax").Text = ""; }, "最大側範囲が空欄です。"),
                (f => { Ctl<TextBox>(f, "txt_RangeMax").Text = "50"; Ctl<TextBox>(f, "txt_RangeMin").Text = "50"; }, "最大側範囲と最小側範囲の合計は100未満に設定してください。"),
                (f => Ctl<TextBox>(f, "txt_RangeMin").Text = "abc", Record.Exception(() => double.Parse("abc")).Message),
                (f => { Ctl<ComboBox>(f, "cmb_PerOrVal").SelectedIndex = 1; Ctl<TextBox>(f, "txt_RangeMin").Text = "60"; }, "最小側範囲が最大側範囲未満になるように設定してください。"),
                (f => { Ctl<RadioButton>(f, "rdo_LimitUpperOrLower").Checked = true; Ctl<TextBox>(f, "txt_LimitLower").Text = "80"; Ctl<TextBox>(f, "txt_LimitUpper").Text = "40"; }, "下限値は上限値未満にしてください。"),
                (f => { Ctl<CheckBox>(f, "chk_NumIndexing").Checked = false; Ctl<CheckBox>(f, "chk_StrIndexing").Checked = false; }, "インデックス化方法を1つ以上チェックしてください。"),
            };
            // All cases run on one form in order, so each builds on the state the previous ones
            // left. For example, the 50/50 case relies on range mode and percent being set the
            // case before. The last case is only filled, so the handler's own OK click raises its
            // message.
            List<string> msgs = RunForm(path, new[] { "0", "30", "100", "土" }, f =>
            {
                foreach (var (fill, _) in cases.Take(cases.Length - 1))
                {
                    fill(f);
                    Dialogs.Click(f, "OK");
                }
                cases.Last().Fill(f);
            });
            // The "abc" case expects whatever text double.Parse throws, so it follows the
            // runtime's culture. The messages must arrive in case order.
            Assert.Equal(cases.Select(c => c.Msg), msgs);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void AnIndexMarksTheColumnOfItsOwnSet_NotOfAnotherBranchOfTheSameTemplate()
        {
            ListFixture.CopyModel();
            string dir = Path.GetDirectoryName(ListFixture.Model);
            // Setting B2 of the definition book to 2 gives two branches of the same template:
            // 基本情報-1 and 基本情報-2.
            ListFixture.SetCell(Path.Combine(dir, "道路_プロパティセット定義.xlsx"), "リスト", "B2", "2"); // 基本情報-1, 基本情報-2
            Directory.CreateDirectory(Path.GetDirectoryName(IdxPath));
            // The index workbook is made only for branch -1, with a single empty cell on sheet 延長.
            ListFixture.Book(IdxPath.Replace("道路_基本情報_", "道路_基本情報-1_"), ("延長", new[] { new[] { "" } }));
            FormExtendedDataLst list = ListFixture.OpenList(ListFixture.Model);
            ListFixture.Load(list);
            // Returns the header background of column 2 in the grid of the tab with the given
            // title.
            Color Header(string tab) => Dialogs.Find<TabControl>(list, "tbc_Main").TabPages.Cast<TabPage>().First(p => p.Text == tab)
                .Controls.OfType<DataGridView>().First().Columns[2].HeaderCell.Style.BackColor;
            Assert.NotEqual(Header("道路_基本情報-1"), Header("道路_基本情報-2"));
            // Branch -2 has no index of its own, so its header must look like that of 道路_工程, an
            // unrelated tab without an index.
            Assert.Equal(Header("道路_工程"), Header("道路_基本情報-2"));
            ListFixture.Close(list);
        }

        [Fact]
        public void SettingsBlock_IsFoundWhereverItStands_AndMustHoldNineRowsAndColumns()
        {
            XmlData xml = Xml();
            MethodInfo check = typeof(Command).Assembly.GetType("AttributeInfoViewer.DataConv").GetMethod("CheckClrIdxInputValFormat");
            (bool, (int, int), string) Check(int rows, int cols, int r, int c, params string[] heads)
            {
                // Builds a 1-based array, the shape of an Excel range value, holding the headings
                // written downward from (r, c).
                var data = (object[,])Array.CreateInstance(typeof(object), new[] { rows, cols }, new[] { 1, 1 });
                for (int i = 0; i < heads.Length; i++) data[r + i, c] = heads[i];
                var args = new object[] { xml, data, null, null };
                // The last two parameters are out parameters; Invoke writes them back into args,
                // where they are read after the call.
                return ((bool)check.Invoke(null, args), ((int, int))args[2], (string)args[3]);
            }
            var n = xml.ClrIdxItemName;
            string[] heads = { n.FirstItemName, n.SecondItemName, n.ThirdItemName };
            const string strNotIdx = "対象シートはカラーインデックスの表形式ではありません。";

            // With the block at row 3, 11 rows and 11 columns leave the nine needed; one fewer in
            // either direction fails even though the position is still reported. Headings out of
            // order are not found and give (0, 0).
            Assert.Equal((true, (3, 3), ""), Check(11, 11, 3, 2, heads));
            Assert.Equal((false, (3, 3), strNotIdx), Check(10, 11, 3, 2, heads));
            Assert.Equal((false, (3, 3), strNotIdx), Check(11, 10, 3, 2, heads));
            Assert.Equal((false, (0, 0), strNotIdx), Check(11, 11, 3, 2, heads[0], heads[2], heads[1]));
        }
    }
}
