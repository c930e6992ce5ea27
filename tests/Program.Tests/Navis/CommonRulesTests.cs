/*
 * Checks the Navisworks side's shared rules in Common. Object keys are a source file name and a
 * handle joined by the ObjKey delimiter, and they split back to find the item. Check-sheet names
 * are built from group and property set with the ProSetDef delimiter. Sheet, path and file-name
 * checks have their codes and messages, and there are path length limits, relative paths between
 * workbooks and Excel column letters. Xml supplies the delimiters for every test. The
 * NavisDocument collection keeps this class from running in parallel with other tests that use the
 * active document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AttributeInfoViewer;
using AttributeInfoViewer.Data;
using Autodesk.Navisworks.Api;
using Xunit;

namespace Program.Tests.Navis
{
    /// <summary>Navisworks版の共通規則：オブジェクトキー、シート名・パスのチェック、Excelの列名</summary>
    [Collection("NavisDocument")]
    public class CommonRulesTests
    {
        /// <summary>
        /// Only the delimiters and the key column title are set: "_" joins group and sheet parts,
        /// and ":" joins file name and handle.
        /// </summary>
        static XmlData Xml() => new XmlData
        {
            Delimiter = new Delimiter { ProSetDef = "_", ObjKey = ":" },
            CheckItemName = new CheckItemName { FirstItemName = "ファイル名 - オブジェクトハンドル" },
        };

        [Fact]
        public void ObjKey_IsSourceFileAndHandle_AndFindsTheObjectBack()
        {
            // A fresh folder holds a two-entity drawing written as XML, which is opened as the
            // active document.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string dwg = Path.Combine(dir, "敷地.dwg");
            File.WriteAllText(dwg, "<Drawing><Layers><Layer Name=\"0\" Locked=\"false\"/></Layers><Entities>" +
                "<Entity Handle=\"1A2\" Type=\"LINE\" Layer=\"0\"/><Entity Handle=\"1A3\" Type=\"CIRCLE\" Layer=\"0\"/></Entities></Drawing>");
            Document doc = Autodesk.Navisworks.Api.Application.ActiveDocument;
            Assert.True(doc.TryOpenFile(dwg));
            XmlData xml = Xml();

            // Only items carrying a handle count; the root item has none, as checked below.
            List<ModelItem> items = doc.Models.RootItemDescendantsAndSelf.Where(Common.HasHandle).ToList();
            // A key joins the file name, not the full path, with the handle, for example
            // 敷地.dwg:1A2.
            Assert.Equal(new[] { "敷地.dwg:1A2", "敷地.dwg:1A3" }, items.Select(i => Common.GetObjKey(xml, i)));
            Assert.False(Common.HasHandle(doc.Models.RootItemDescendantsAndSelf.First()));

            Assert.True(Common.GetFileNameAndHandle(xml, "敷地.dwg:1A3", out string file, out string handle, out _));
            // The split parts find the same model item again. A file name that isn't loaded finds
            // nothing and returns false.
            Assert.True(Common.GetObjs(doc, new HashSet<(string, string)> { (file, handle) }, out ModelItemCollection objs));
            Assert.Same(items[1], objs.Single());
            Assert.False(Common.GetObjs(doc, new HashSet<(string, string)> { ("他.dwg", "1A3") }, out _));
        }

        [Fact]
        public void FileNameAndHandle_SplitAtFirstDelimiter_AndNeedTextOnBothSides()
        {
            XmlData xml = Xml();
            // The split is at the first ":" only, so a handle containing ":" stays whole:
            // a.dwg:1:2 gives a.dwg and 1:2.
            Assert.True(Common.GetFileNameAndHandle(xml, "a.dwg:1:2", out string file, out string handle, out _));
            Assert.Equal(("a.dwg", "1:2"), (file, handle));
            // Missing the delimiter, or having nothing on one side of it, fails with a message
            // naming the cause.
            Assert.False(Common.GetFileNameAndHandle(xml, "a.dwg-1A", out _, out _, out string err));
            Assert.Contains("含まれていません", err);
            Assert.False(Common.GetFileNameAndHandle(xml, ":1A", out _, out _, out err));
            Assert.Contains("前後に文字がありません", err);
            Assert.False(Common.GetFileNameAndHandle(xml, "a.dwg:", out _, out _, out _));
        }

        [Fact]
        public void CheckSheets_NameTheirGroupAndKeyListProperty()
        {
            XmlData xml = Xml();
            // A key-list sheet name is the group, "_" and キーリスト.
            Assert.Equal("壁_キーリスト", Common.GetLstProSetName(xml, "壁"));
            // A sheet name built from 壁 and 仕上_内 must give back the group 壁, even though the
            // property set name itself contains the delimiter.
            Assert.True(Common.GetTargetGrpFromCheckSheet(xml, Common.GetInfoProSetName(xml, "壁", "仕上_内"), out string grp, out _));
            Assert.Equal("壁", grp);
            Assert.Equal("仕上_内", Common.GetLstProName(xml, "壁_仕上_内", "壁"));
            // A name with nothing before the delimiter has no group and is refused.
            Assert.False(Common.GetTargetGrpFromCheckSheet(xml, "_キーリスト", out _, out _));
        }

        [Fact]
        public void SheetName_Codes_AndAliasesForUnusableNames()
        {
            // The codes are 1 for a usable name and 0 for a reserved name such as history. -1
            // means a bad length (empty, or 32 characters as here). -2 means a forbidden character
            // such as brackets, or a leading apostrophe.
            Assert.Equal(1, Common.CheckSheetName("壁_キーリスト", out _));
            Assert.Equal(0, Common.CheckSheetName("history", out _));
            Assert.Equal(-1, Common.CheckSheetName(new string('あ', 32), out _));
            Assert.Equal(-1, Common.CheckSheetName("", out _));
            Assert.Equal(-2, Common.CheckSheetName("a[1]", out _));
            Assert.Equal(-2, Common.CheckSheetName("'a", out _));

            // Only unusable names get aliases, numbered in order. 高さ/奥行 (with its slash) becomes
            // エイリアス1 and the 40-character name becomes エイリアス2; the usable 幅 gets no entry.
            Common.ConvToAliasSheetName(new List<string> { "幅", "高さ/奥行", new string('長', 40) }, out Dictionary<string, string> alias);
            Assert.Equal(new[] { "エイリアス1", "エイリアス2" }, alias.Values);
            Assert.False(alias.ContainsKey("幅"));
        }

        [Fact]
        public void PathAndFileNameChars_FollowWindowsRules()
        {
            // With the trailing arguments false and true, a drive-rooted path passes. A reserved
            // device name such as CON in the file part is refused with a message starting ファイル名.
            Assert.True(Common.CheckPathChar(@"C:\図面\関連ファイル\a.xlsx", out _, false, true));
            // Relative paths with .. and forward slashes pass. A ?, a colon away from a drive, or
            // an empty string fails.
            Assert.True(Common.CheckPathChar("../関連ファイル/a.xlsx", out _));
            Assert.False(Common.CheckPathChar("図面/a?.xlsx", out _));
            Assert.False(Common.CheckPathChar("図面:a", out _));
            Assert.False(Common.CheckPathChar("", out _));
            Assert.False(Common.CheckPathChar("図面/CON.xlsx", out string err, false, true));
            Assert.StartsWith("ファイル名", err);

            Assert.True(Common.CheckFileNameChar("壁", out _));
            // The message quotes the offending name in brackets.
            Assert.False(Common.CheckFileNameChar("壁*", out err));
            Assert.Equal("[壁*]にファイル・フォルダー名に使用できない文字が含まれています。", err);
            // A name ending in a dot is refused, since Windows drops trailing dots from names.
            Assert.False(Common.CheckFileNameChar("壁.", out _));
            Assert.False(Common.CheckFileNameChar("", out _));
        }

        [Fact]
        public void Paths_CombineWithinLimits_AndRelativePathsResolveBack()
        {
            string root = Path.GetFullPath(Path.GetTempPath());
            // TryCombine returns 1 when the result fits and 0 when it doesn't, still handing back
            // the too-long path through its out parameter.
            Assert.Equal(1, Common.TryCombine(root, new string('a', 200), out _));
            Assert.Equal(0, Common.TryCombine(root, new string('a', 300), out string tooLong));
            Assert.EndsWith(new string('a', 300), tooLong);
            // The name is sized so that root plus name is exactly 259 characters. It passes by
            // default but fails when the last argument is true.
            string name = new string('a', 259 - Path.Combine(root, "").Length);
            Assert.Equal(1, Common.TryCombine(root, name, out _));
            Assert.Equal(0, Common.TryCombine(root, name, out _, true));
            // Excel's limit is stricter: a 220-character file name under the temp folder already
            // fails. A folder path well past the directory limit also fails.
            Assert.False(Common.CheckExcelPathLength(Path.Combine(root, new string('b', 220)), out _));
            Assert.False(Common.CheckDirLength(Path.Combine(root, new string('b', 250)), out _));

            string ctrl = Path.Combine(root, "図面", "ctrl.xlsx");
            string def = Path.Combine(root, "図面", "関連ファイル", "a_プロパティセット定義.xlsx");
            string other = Path.Combine(root, "他", "b.xlsx");
            // Relative paths are taken from the control workbook's folder: a sibling folder gives
            // 関連ファイル\…, and another branch goes up with "..". GetFullPath on GetDir turns both
            // back into full paths, including the hand-written backslash form.
            Assert.Equal(Path.Combine("関連ファイル", "a_プロパティセット定義.xlsx"), Common.GetRelPath(ctrl, def));
            Assert.Equal(Path.Combine("..", "他", "b.xlsx"), Common.GetRelPath(ctrl, other));
            Assert.True(Common.GetFullPath(Common.GetDir(ctrl), Common.GetRelPath(ctrl, other), out string full, out _));
            Assert.Equal(other, full);
            Assert.True(Common.GetFullPath(Common.GetDir(ctrl), @"関連ファイル\a_プロパティセット定義.xlsx", out full, out _));
            Assert.Equal(def, full);
        }

        [Fact]
        public void ExcelColumnNames()
        {
            // Column numbers are 1-based, with no zero digit. 26 is Z, 27 is AA, 702 (26×26+26) is
            // ZZ and 703 is AAA, while 0 gives an empty string.
            Assert.Equal(new[] { "", "A", "Z", "AA", "AZ", "ZZ", "AAA" },
                new[] { 0, 1, 26, 27, 52, 702, 703 }.Select(Common.ConvToExcelColName));
        }
    }
}
