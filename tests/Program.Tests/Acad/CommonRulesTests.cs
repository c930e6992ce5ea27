/*
 * Checks Common's AutoCAD-side rules by calling its static methods with fixed strings and
 * asserting their return codes, out values and error texts. The areas covered are relative and
 * full paths, length limits, Windows and OneDrive naming, where control files may sit, Excel
 * sheet-name codes and aliases, and column letters. The paths are only built as strings under a
 * temporary 図面 folder. The expected values are built with Path.Combine and the platform separator,
 * so the same assertions hold whichever separator the runtime uses.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AttributeInfoManagement;
using Xunit;

namespace Program.Tests.Acad
{
    /// <summary>AutoCAD版の共通規則：パス・ファイル名・シート名のチェックと変換、Excelの列名</summary>
    public class CommonRulesTests
    {
        /// <summary>
        /// Expected relative paths are joined with this, so they match what GetRelPath returns on
        /// the running platform.
        /// </summary>
        static readonly string Sep = Path.DirectorySeparatorChar.ToString();
        static readonly string DocDir = Path.Combine(Path.GetTempPath(), "図面");

        [Fact]
        public void RelativePaths_AreWrittenFromTheControlFileFolder_AndResolveBackWithEitherSeparator()
        {
            // The info workbook lies one folder below ctrl.xlsx, and the drawing lies one folder
            // above DocDir.
            string ctrl = Path.Combine(DocDir, "ctrl.xlsx");
            string info = Path.Combine(DocDir, "関連ファイル", "A.xlsx");
            string dwg = Path.Combine(Path.GetTempPath(), "敷地.dwg");

            // The base is the folder of the first argument: DocDir\ctrl.xlsx against
            // DocDir\関連ファイル\A.xlsx leaves 関連ファイル\A.xlsx.
            Assert.Equal("関連ファイル" + Sep + "A.xlsx", Common.GetRelPath(ctrl, info));
            // A first argument ending in the separator is itself the folder, so the drawing one
            // level up gives ..\敷地.dwg.
            Assert.Equal(".." + Sep + "敷地.dwg", Common.GetRelPath(DocDir + Sep, dwg));
            // A leading .\ with backslashes and, below, ../ with forward slashes both resolve to
            // the same full paths that were written.
            Assert.True(Common.GetFullPath(DocDir, ".\\関連ファイル\\A.xlsx", out string full, out _));
            Assert.Equal(info, full);
            Assert.True(Common.GetFullPath(DocDir, "../敷地.dwg", out full, out _));
            Assert.Equal(dwg, full);

            // TryCombine gives 1 with the combined path, -1 when the second argument is already a
            // full path such as dwg, and 0 when the result is too long.
            Assert.Equal(1, Common.TryCombine(DocDir, "A.xlsx", out string path, false));
            Assert.Equal(Path.Combine(DocDir, "A.xlsx"), path);
            Assert.Equal(-1, Common.TryCombine(DocDir, dwg, out _, false));
            Assert.Equal(0, Common.TryCombine(DocDir, new string('a', 260), out path));
            // The same 260-character name is refused by GetFullPath, whose message names the limit
            // (制限値).
            Assert.False(Common.GetFullPath(DocDir, new string('a', 260), out _, out string err));
            Assert.Contains("制限値", err);
        }

        [Fact]
        public void Lengths_FollowMaxPathForFolders_AndExcelsLimitForWorkbooks()
        {
            // Workbook paths are accepted up to 218 characters and refused at 219, and the message
            // quotes 218, which is Excel's limit on a workbook's full path.
            Assert.True(Common.CheckExcelPathLength(new string('a', 218), out _));
            Assert.False(Common.CheckExcelPathLength(new string('a', 219), out string err));
            Assert.Contains("218", err);
            // Folders pass at 247 and fail at 248 characters, which is MAX_PATH 260 less the 12
            // that Windows keeps free for an 8.3 file name in a folder path.
            Assert.True(Common.CheckDirLength(new string('a', 247), out _));
            Assert.False(Common.CheckDirLength(new string('a', 248), out _));
        }

        [Fact]
        public void PathAndFileNameChars_FollowWindowsRules()
        {
            // A drive-letter path and a relative path ending in a backslash pass with these two
            // flags, while the same flags still refuse a trailing dot.
            Assert.True(Common.CheckPathChar("C:\\図面\\a.xlsx", out _, false, true));
            Assert.True(Common.CheckPathChar("..\\関連ファイル\\", out _, false, true));
            // The colon inside a name, '?', and the reserved device name CON used as a folder are
            // each refused, as Windows refuses them.
            Assert.False(Common.CheckPathChar("図面\\a:b.xlsx", out _));
            Assert.False(Common.CheckPathChar("図面\\a?.xlsx", out _));
            Assert.False(Common.CheckPathChar("図面\\con\\a.xlsx", out _));
            Assert.False(Common.CheckPathChar("図面\\a.xlsx.", out _, false, true));
            // An empty path is refused with the fixed text パスが空欄です。
            Assert.False(Common.CheckPathChar("", out string err));
            Assert.Equal("パスが空欄です。", err);

            // A backslash inside a file name is refused, and the message starts with the name in
            // brackets; the reserved name PRN is refused even with an extension.
            Assert.True(Common.CheckFileNameChar("属性情報.xlsx", out _));
            Assert.False(Common.CheckFileNameChar("a\\b.xlsx", out err));
            Assert.StartsWith("[a\\b.xlsx]に", err);
            Assert.False(Common.CheckFileNameChar("PRN.xlsx", out _));
            // The empty-name message starts with が and carries no item name of its own.
            Assert.False(Common.CheckFileNameChar("", out err));
            Assert.Equal("が空欄です。", err);

            // OneDrive names: an Office lock file starting with ~$ and desktop.ini are refused,
            // and an ordinary name passes.
            Assert.True(Common.IsValidFileNameOnOneDrive(Path.Combine(DocDir, "ctrl.xlsx"), out _));
            Assert.False(Common.IsValidFileNameOnOneDrive(Path.Combine(DocDir, "~$ctrl.xlsx"), out _));
            Assert.False(Common.IsValidFileNameOnOneDrive(Path.Combine(DocDir, "desktop.ini"), out _));
            // IsExcel ignores case: .XLSX counts, .csv does not.
            Assert.True(Common.IsExcel("A.XLSX"));
            Assert.False(Common.IsExcel("A.csv"));
        }

        [Fact]
        public void ControlFiles_MustSitBesideTheDrawing_OrInTheReassignmentDataSet()
        {
            // The folders match despite different case and a backslash separator; a file in a
            // subfolder is not in the same folder.
            Assert.True(Common.IsSameDir(DocDir + Sep + "a.xlsx", DocDir.ToUpperInvariant() + "\\b.xlsx", false, false));
            Assert.False(Common.IsSameDir(Path.Combine(DocDir, "関連ファイル", "a.xlsx"), Path.Combine(DocDir, "b.xlsx"), false, false));

            // This control file sits two levels down, in 再付与用データセット\1 under the drawing folder.
            string reasgCtrl = Path.Combine(DocDir, "再付与用データセット", "1", "ctrl.xlsx");
            // A control file is accepted beside the drawing or in the reassignment data set, and
            // refused in 関連ファイル.
            Assert.True(Common.CheckSelCtrlDirIsSameAsDocDir(DocDir, Path.Combine(DocDir, "ctrl.xlsx"), out _));
            Assert.True(Common.CheckSelCtrlDirIsSameAsDocDir(DocDir, reasgCtrl, out _));
            Assert.False(Common.CheckSelCtrlDirIsSameAsDocDir(DocDir, Path.Combine(DocDir, "関連ファイル", "ctrl.xlsx"), out _));
            // Only the control file inside 再付与用データセット counts as lying in the reassignment data
            // folder.
            Assert.True(Common.CheckSelCtrlDirIsInReasgDataFolder(DocDir, reasgCtrl, out _));
            Assert.False(Common.CheckSelCtrlDirIsInReasgDataFolder(DocDir, Path.Combine(DocDir, "ctrl.xlsx"), out _));
        }

        [Fact]
        public void SheetNames_AreCoded_AndUnusableOnesGetUniqueValidAliases()
        {
            // CheckSheetName returns 1 for a usable name, 0 for History (a name Excel reserves,
            // matched in any case), -1 above 31 characters (32 here), and -2 for [ ] or a leading
            // apostrophe.
            Assert.Equal(1, Common.CheckSheetName("壁_キーリスト", out _));
            Assert.Equal(0, Common.CheckSheetName("history", out _));
            Assert.Equal(-1, Common.CheckSheetName(new string('あ', 32), out _));
            Assert.Equal(-2, Common.CheckSheetName("a[1]", out _));
            Assert.Equal(-2, Common.CheckSheetName("'a", out _));

            // Three names need aliases. 高さ/奥行 has a slash, whose replacement 高さ_奥行 is already
            // taken. The 40-character name, cut to 31, clashes with its own prefix in the list.
            // ABC clashes with Abc when case is ignored.
            string strLong = new string('長', 40);
            var names = new List<string> { "幅", "高さ/奥行", "高さ_奥行", strLong, strLong.Substring(0, 31), "Abc", "ABC" };
            Common.ConvertToAliasSheetName(names, out Dictionary<string, string> alias);

            // Only names that were unusable or clashing get an entry; 幅, 高さ_奥行, the 31-character
            // prefix and Abc keep their own names.
            Assert.Equal(new[] { "高さ/奥行", strLong, "ABC" }, alias.Keys);
            Assert.Equal("高さ_奥行(2)", alias["高さ/奥行"]);
            // The clashing long name is cut to 28 characters so that 28 + "(2)" stays within 31.
            Assert.Equal(strLong.Substring(0, 28) + "(2)", alias[strLong]);
            Assert.Equal("ABC(2)", alias["ABC"]);
            // Each name is replaced by its alias where it has one; the result must be all usable
            // names and distinct when case is ignored.
            var sheets = names.Select(n => alias.TryGetValue(n, out string a) ? a : n).ToList();
            Assert.All(sheets, s => Assert.Equal(1, Common.CheckSheetName(s, out _)));
            Assert.Equal(sheets.Count, sheets.Distinct(System.StringComparer.OrdinalIgnoreCase).Count());
        }

        [Fact]
        public void ColumnNames_ConvertBothWays_WithinExcelsColumns()
        {
            // Column letters count in bijective base 26: 27 → AA, 52 → AZ, 702 = 26·26 + 26 → ZZ,
            // and 16384 = 24·676 + 6·26 + 4 → XFD, Excel's last column. 0 gives an empty string.
            Assert.Equal(new[] { "A", "Z", "AA", "AZ", "ZZ", "XFD" }, new[] { 1, 26, 27, 52, 702, 16384 }.Select(Common.ConvertToColName));
            Assert.Equal("", Common.ConvertToColName(0));
            Assert.True(Common.ConvertToColNum("AA", out int n));
            Assert.Equal(27, n);
            // ConvertToColNum ignores case, and it refuses XFE (16385, past the last column),
            // letters mixed with digits, and the empty string.
            Assert.True(Common.ConvertToColNum("xfd", out n));
            Assert.Equal(16384, n);
            Assert.False(Common.ConvertToColNum("XFE", out _));
            Assert.False(Common.ConvertToColNum("A1", out _));
            Assert.False(Common.ConvertToColNum("", out _));
        }
    }
}
