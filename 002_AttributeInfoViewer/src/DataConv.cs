/*
 * Turns the 2-D cell arrays of several tables into typed lists, or checks that an array has an
 * expected table layout. The tables are the control file, the property set definition file's list
 * and template sheets, the check file, the color index sheet, the alias list and the link
 * condition file. Each table reader first scans for a fixed pattern of heading texts taken from
 * XmlData, keeps its position as a (row, column) tuple, and then reads data at fixed offsets from
 * that anchor. The arrays are read as 1-based, from index 1 up to GetLength inclusive. In the
 * control, list and template converters, a bad row or column is recorded as a Log entry so later
 * ones are still read, while a structural problem ends the call with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AttributeInfoViewer
{
    /// <summary>
    /// 各種データ形式の変換クラス
    /// </summary>
    internal class DataConv
    {
        /// <summary>
        /// Holds the separator that ConvToLstProNames puts between a list property name and its
        /// repeat number, so a name with repeat count 2 becomes name-1 and name-2.
        /// </summary>
        private static class Define
        {
            /// <summary>
            /// 区切り文字の定義
            /// キーリストプロパティ名の重複番号を繋げるのに使用
            /// </summary>
            public const string strDelimiter_BranchNum = "-";
        }

        /// <summary>
        /// (表形式の)コントロールデータを
        /// コントロールデータクラスのリストに変換する
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="strCurDir"></param>
        /// <param name="objDatas"></param>
        /// <param name="ctrlDatas"></param>
        /// <param name="bIsReasgData"></param>
        /// <param name="strErrMsg_False"></param>
        /// <param name="logs"></param>
        /// <returns></returns>
        public static bool ConvToCtrlDatas(
            AttributeInfoViewer.Data.XmlData xmlData,
            string strCurDir,
            object[,] objDatas,
            out List<AttributeInfoViewer.Data.CtrlData> ctrlDatas,
            out bool bIsReasgData,
            out string strErrMsg_False,
            out List<Log> logs)
        {
            // Every out value is set before any return, so callers get empty lists and an empty
            // message even when the call fails early.
            ctrlDatas = new List<AttributeInfoViewer.Data.CtrlData>();
            bIsReasgData = false;
            strErrMsg_False = "";
            logs = new List<Log>();
            Log log = null;

            // (0, 0) means no heading was found. It works as a sentinel because a found anchor
            // always has a row of at least 2: i starts at 1 and the anchor row is i + 1.
            var tFirst = (0, 0);
            // The heading block spans five rows, so the search stops once i + 4 would pass the
            // last row. Row i holds the drawing file heading, row i + 2 the assignment condition
            // heading, and row i + 4 the three column headings at j, j + 1 and j + 2.
            for (int i = 1; (i + 4) <= objDatas.GetLength(0); i++)
            {
                // j + 2 must fit so that all three column headings on row i + 4 can be read.
                for (int j = 1; (j + 2) <= objDatas.GetLength(1); j++)
                {
                    object objSrcInfoPath = objDatas[i, j];
                    object objAssignCondPath = objDatas[(i + 2), j];
                    object objFirstItem = objDatas[(i + 4), j];
                    object objSecondItem = objDatas[(i + 4), (j + 1)];
                    object objThirdItem = objDatas[(i + 4), (j + 2)];

                    // All five cells must be non-empty and equal their XmlData names exactly. The
                    // first match in row-major order wins.
                    if (
                        (objSrcInfoPath != null) && !Common.IsNullOrEmpty(objSrcInfoPath) &&
                        (objAssignCondPath != null) && !Common.IsNullOrEmpty(objAssignCondPath) &&
                        (objFirstItem != null) && !Common.IsNullOrEmpty(objFirstItem) &&
                        (objSecondItem != null) && !Common.IsNullOrEmpty(objSecondItem) &&
                        (objThirdItem != null) && !Common.IsNullOrEmpty(objThirdItem) &&
                        (objSrcInfoPath.ToString() == xmlData.CtrlItemName.TargetDwgFileItemName) &&
                        (objAssignCondPath.ToString() == xmlData.CtrlItemName.AssignCondFileItemName) &&
                        (objFirstItem.ToString() == xmlData.CtrlItemName.FirstItemName) &&
                        (objSecondItem.ToString() == xmlData.CtrlItemName.SecondItemName) &&
                        (objThirdItem.ToString() == xmlData.CtrlItemName.ThirdItemName)
                    )
                    {
                        // The anchor is one row below the drawing file heading, and data rows
                        // start at anchor row + 4, the row after the column headings. For example,
                        // a match with i = 1 puts the column headings on row 5 and the first data
                        // row on row 6.
                        tFirst = (i + 1, j);
                        break;
                    }
                }
                // Leaves the outer row loop as well once an anchor has been set.
                if (!tFirst.Equals((0, 0)))
                {
                    break;
                }
            }
            // A missing heading block means the array is not a control table. This is reported
            // through strErrMsg_False, not as a log entry.
            if (tFirst.Equals((0, 0)))
            {
                strErrMsg_False = "対象ファイルはコントロールファイルの表形式ではありません。";
                return false;
            }
            if (objDatas.GetLength(0) < tFirst.Item1)
            {
                strErrMsg_False = "コントロールファイルの見出し行以降にデータ(属性情報ファイルに関する情報)がありません。";
                return false;
            }

            // Every row from the first data row to the end is read, including blank ones. Each
            // check runs in a fixed order, and the first one that fails logs one entry and skips
            // the row. Only the two cases further down that return false stop the whole
            // conversion.
            for (int i = tFirst.Item1 + 4; i <= objDatas.GetLength(0); i++)
            {
                object objInfoPath = objDatas[i, tFirst.Item2];
                object objGroupName = objDatas[i, tFirst.Item2 + 1];
                object objDefPath = objDatas[i, tFirst.Item2 + 2];

                // Column anchor + 0 holds the attribute information file name, + 1 the group name
                // and + 2 the definition file path. The info file name is only tested for presence
                // here and is later passed to Check_CtrlFileIsEnabled; it is not stored in
                // CtrlData.
                if ((objInfoPath == null) || Common.IsNullOrEmpty(objInfoPath))
                {
                    // Every log in this method uses the control-file form and type, and RowNum is
                    // the array row index.
                    log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                        FileType = Log.FILE_TYPE.Ctrl,
                        RowNum = i,
                        ErrMsg = "属性情報ファイル名が空欄です。",
                    };
                    logs.Add(log);
                }
                else if ((objGroupName == null) || Common.IsNullOrEmpty(objGroupName))
                {
                    log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                        FileType = Log.FILE_TYPE.Ctrl,
                        RowNum = i,
                        ErrMsg = "グループ名が空欄です。",
                    };
                    logs.Add(log);
                }
                else if ((objDefPath == null) || Common.IsNullOrEmpty(objDefPath))
                {
                    log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                        FileType = Log.FILE_TYPE.Ctrl,
                        RowNum = i,
                        ErrMsg = "プロパティセット定義ファイル名が空欄です。",
                    };
                    logs.Add(log);
                }
                else
                {
                    // DefPath starts as the cell's path as written and is replaced by the absolute
                    // path only after every check has passed.
                    var ctrlData = new AttributeInfoViewer.Data.CtrlData()
                    {
                        GrpName = objGroupName.ToString(),
                        DefPath = objDefPath.ToString(),
                    };

                    // 既読見込みのグループ: エラー
                    if (ctrlDatas.FirstOrDefault(c => c.GrpName == ctrlData.GrpName) != null)
                    {
                        // The duplicate test sees only rows already accepted. An earlier row that
                        // was rejected does not block a later row with the same group name.
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                            FileType = Log.FILE_TYPE.Ctrl,
                            RowNum = i,
                            ErrMsg = "グループ名が重複しています。",
                        };
                        logs.Add(log);
                    }
                    else
                    {
                        string strErrMsg;

                        // グループ名のファイル名チェック
                        if (!Common.CheckFileNameChar(ctrlData.GrpName, out strErrMsg, false, false))
                        {
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                FileType = Log.FILE_TYPE.Ctrl,
                                RowNum = i,
                                ErrMsg = "グループ名" + strErrMsg,
                            };
                            logs.Add(log);
                        }
                        // グループ名のExcelシート名として使用可能較正
                        else if (Common.CheckSheetName(ctrlData.GrpName, out strErrMsg) < 0)
                        {
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                FileType = Log.FILE_TYPE.Ctrl,
                                RowNum = i,
                                ErrMsg = "グループ名" + strErrMsg,
                            };
                            logs.Add(log);
                        }
                        // プロパティセット定義ファイルの相対パスのパス文字種類チェック
                        else if (!Common.CheckPathChar(ctrlData.DefPath, out strErrMsg, false, false))
                        {
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                FileType = Log.FILE_TYPE.Ctrl,
                                RowNum = i,
                                ErrMsg = strErrMsg,
                            };
                            logs.Add(log);
                        }
                        else
                        {
                            // プロパティセット定義ファイルの相対パスを絶対パスに変換
                            string strProSetDefPath = "";
                            // Resolves the definition path against strCurDir. On failure the group
                            // name is appended to Common.GetFullPath's message.
                            if (!Common.GetFullPath(strCurDir, ctrlData.DefPath, out strProSetDefPath, out strErrMsg))
                            {
                                log = new Log()
                                {
                                    CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                    FileType = Log.FILE_TYPE.Ctrl,
                                    RowNum = i,
                                    ErrMsg = strErrMsg + "グループ[" + objGroupName.ToString() + "]のプロパティセット定義ファイルパスの取得に失敗しました。",
                                };
                                logs.Add(log);
                            }
                            else
                            {
                                // プロパティセット定義ファイルの処理に対応している様式に変換されているか確認
                                if (!Check_CtrlFileIsEnabled(ctrlData.DefPath, objInfoPath.ToString(), out strErrMsg_False))
                                {
                                    // Unlike the row errors, this ends the whole conversion.
                                    // strErrMsg_False has already been filled by the check, and
                                    // ctrlDatas keeps the rows accepted so far.
                                    return false;
                                }

                                // 既読見込みのプロパティセット定義ファイル: エラー
                                if (ctrlDatas.Any(c => c.DefPath == strProSetDefPath))
                                {
                                    // Accepted rows hold absolute paths, so this test compares
                                    // absolute paths. It also ends the call instead of logging the
                                    // row.
                                    strErrMsg_False = "コントロールファイル、プロパティセット定義ファイルに不整合があります。" + "コントロールファイルの作成・修正機能で確認・修正してください。";
                                    return false;
                                }

                                // ExcelのAPIでプロパティセット定義ファイルを開く最大Path数を超えていないかチェック
                                if (!Common.CheckExcelPathLength(strProSetDefPath, out strErrMsg))
                                {
                                    log = new Log()
                                    {
                                        CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                        FileType = Log.FILE_TYPE.Ctrl,
                                        RowNum = i,
                                        ErrMsg = strErrMsg,
                                    };
                                    logs.Add(log);
                                }
                                else
                                {
                                    // Only at this point is DefPath overwritten with the absolute
                                    // path, which is the value later rows are compared against at
                                    // the duplicate test above.
                                    ctrlData.DefPath = strProSetDefPath;
                                    ctrlDatas.Add(ctrlData);
                                }
                            }
                        }
                    }
                }
            }
            // Fails when there were no data rows or every row was rejected. The logs still carry
            // the reason for each row.
            if (ctrlDatas.Count < 1)
            {
                strErrMsg_False = "コントロールファイルの、属性情報ファイルに関する情報が全行読み込めませんでした。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 指定したコントロールファイルから取得した
        /// プロパティセット定義ファイルの処理に対応しているか否かを確認
        /// </summary>
        /// <param name="_strProDefRelPath"></param>
        /// <param name="_strInfoFileName"></param>
        /// <param name="_strErrMsg"></param>
        /// <returns></returns>
        private static bool Check_CtrlFileIsEnabled(
            string _strProDefRelPath,
            string _strInfoFileName,
            out string _strErrMsg)
        {
            _strErrMsg = "";

            // アルゴリズムを使いまわしているため、絶対パスになっているか相対パスになっているかは気にしない
            if (!string.IsNullOrEmpty(_strProDefRelPath))
            {
                // The expected name is the info file's name without its extension, followed by the
                // fixed suffix and .xlsx. For example, info file A.xlsx expects a definition file
                // named A with this suffix appended.
                string strProDefFile = System.IO.Path.GetFileNameWithoutExtension(_strInfoFileName) + "_プロパティセット定義.xlsx";
                // GetFileName drops any directory part, so a relative path and an absolute path
                // are judged alike. The comparison is exact and case-sensitive.
                if (System.IO.Path.GetFileName(_strProDefRelPath) != strProDefFile)
                {
                    _strErrMsg = "対象コントロールファイルは、現バージョンより前のバージョンで作成されたコントロールファイルのため、使用できません。"
                        + "\r\n" + "コントロールファイルの作成・修正機能で作成しなおしてください。";
                    return false;
                }
            }
            // An empty path passes without any check.
            return true;
        }

        /// <summary>
        /// (表形式の)キーリストプロパティ名を, キーリストプロパティ名のリストに変換する
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="dictSheetAndDatas"></param>
        /// <param name="strLstProNames"></param>
        /// <param name="logs"></param>
        /// <returns></returns>
        public static bool ConvToLstProNames(
            AttributeInfoViewer.Data.XmlData xmlData,
            Dictionary<string, object[,]> dictSheetAndDatas,
            out List<string> strLstProNames,
            out List<Log> logs)
        {
            // Every failure in this method is reported only through logs; there is no error string
            // out parameter.
            strLstProNames = new List<string>();
            logs = new List<Log>();
            Log log = null;

            // The list sheet is looked up by the sheet name from XmlData. A missing key ends the
            // call before any array is indexed.
            if (!dictSheetAndDatas.ContainsKey(xmlData.ProSetDefItemName.LstSheetName))
            {
                log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    ErrMsg = "プロパティセット定義ファイルにリストシートがありません。",
                };
                logs.Add(log);
                return false;
            }
            object[,] objDatas = dictSheetAndDatas[xmlData.ProSetDefItemName.LstSheetName];

            var tFirst = (0, 0);
            // The headings are two adjacent cells in one row: the property name heading at j and
            // the repeat count heading at j + 1. The first match in row-major order wins, and data
            // starts on the next row.
            for (int i = 1; i <= objDatas.GetLength(0); i++)
            {
                for (int j = 1; (j + 1) <= objDatas.GetLength(1); j++)
                {
                    object header = objDatas[i, j];
                    object dpi = objDatas[i, j + 1];
                    if (
                        (header != null) && !Common.IsNullOrEmpty(header) &&
                        (dpi != null) && !Common.IsNullOrEmpty(dpi) &&
                        (header.ToString() == xmlData.ProSetDefItemName.LstSheetItemName.FirstItemName) &&
                        (dpi.ToString() == xmlData.ProSetDefItemName.LstSheetItemName.SecondItemName)
                    )
                    {
                        tFirst = (i + 1, j);
                        break;
                    }
                }
                if (!tFirst.Equals((0, 0)))
                {
                    break;
                }
            }
            // From here on, failure logs also carry the list sheet name.
            if (tFirst.Equals((0, 0)))
            {
                log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    SheetName = xmlData.ProSetDefItemName.LstSheetName,
                    ErrMsg = "プロパティセット定義ファイルのリストシートが対象の表形式ではありません。",
                };
                logs.Add(log);
                return false;
            }
            // The anchor row is the heading row plus 1, so this fails only when the headings sit
            // on the last row.
            if (objDatas.GetLength(0) < tFirst.Item1)
            {
                log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    SheetName = xmlData.ProSetDefItemName.LstSheetName,
                    ErrMsg = "プロパティセット定義ファイルのリストシートの見出し行以降のデータがありません。",
                };
                logs.Add(log);
                return false;
            }

            // Every row from the anchor to the end is read. Blank rows are not skipped; they are
            // logged as incomplete input.
            for (int i = tFirst.Item1; i <= objDatas.GetLength(0); i++)
            {
                // プロパティ名、重複表示回数どちらかnull or 改行 or 空白
                if (
                    (objDatas[i, tFirst.Item2] != null) && !Common.IsNullOrEmpty(objDatas[i, tFirst.Item2]) &&
                    (objDatas[i, tFirst.Item2 + 1] != null) && !Common.IsNullOrEmpty(objDatas[i, tFirst.Item2 + 1]) &&
                    int.TryParse(objDatas[i, tFirst.Item2 + 1].ToString(), out int nWord))
                {
                    // strBefWord is the base name. For example, base Size with count 3 adds
                    // Size-1, Size-2 and Size-3, while count 0 adds plain Size. A negative count
                    // also takes the no-suffix path, because only nWord < 1 is tested.
                    string strBefWord = objDatas[i, tFirst.Item2].ToString();
                    // 重複表示回数が0である場合、回数サフィックスを表示しない
                    if (nWord < 1)
                    {
                        if (!AddLstProNameToList(
                            xmlData,
                            strBefWord,
                            strLstProNames,
                            i,
                            out log))
                        {
                            // A duplicate name is logged and not added, and reading continues with
                            // the next row.
                            logs.Add(log);
                        }
                    }
                    // 重複表示回数が1以上である場合、重複表示回数分キーリストプロパティをListに追加する
                    else
                    {
                        // Each numbered name is checked on its own. A clash logs one entry for
                        // that name only, and the remaining numbers are still added.
                        for (int j = 1; j <= nWord; j++)
                        {
                            if (!AddLstProNameToList(
                                xmlData,
                                strBefWord + Define.strDelimiter_BranchNum + j.ToString(),
                                strLstProNames,
                                i,
                                out log))
                            {
                                logs.Add(log);
                            }
                        }
                    }
                }
                else
                {
                    // A count that int.TryParse cannot read as an integer also ends up here.
                    log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                        FileType = Log.FILE_TYPE.ProSetDef,
                        SheetName = xmlData.ProSetDefItemName.LstSheetName,
                        RowNum = i,
                        ErrMsg = "入力に不備があります。",
                    };
                    logs.Add(log);
                }
            }
            if (strLstProNames.Count < 1)
            {
                log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    SheetName = xmlData.ProSetDefItemName.LstSheetName,
                    ErrMsg = "プロパティセット定義ファイルのリストシートからキーリストプロパティ名を作成できませんでした。",
                };
                logs.Add(log);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 編集した各キーリストプロパティ名をリストに追加する
        /// </summary>
        /// <param name="_strLstProName">対象キーリストプロパティ名</param>
        /// <param name="_strLstProNames"></param>
        /// <returns></returns>
        private static bool AddLstProNameToList(
            AttributeInfoViewer.Data.XmlData xmlData,
            string _strLstProName,
            List<string> _strLstProNames,
            int _nRowNum,
            out Log o_log)
        {
            // The duplicate test is an exact, case-sensitive List.Contains over every name
            // collected so far from all rows. For example, a row Size with count 1 adds Size-1, so
            // a later row named Size-1 with count 0 clashes with it.
            o_log = null;
            if (_strLstProNames.Contains(_strLstProName))
            {
                o_log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    SheetName = xmlData.ProSetDefItemName.LstSheetName,
                    RowNum = _nRowNum,
                    ErrMsg = "同じキーリストプロパティセット内で、同名のプロパティ[" + _strLstProName + "]が定義されています。",
                };
                return false;
            }
            _strLstProNames.Add(_strLstProName);
            return true;
        }

        /// <summary>
        /// (表形式の)テンプレートデータを
        /// テンプレートデータクラスのリストに変換する
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="objDatas"></param>
        /// <param name="bIsReasgData"></param>
        /// <param name="tplDatas"></param>
        /// <param name="logs"></param>
        /// <returns></returns>
        public static bool ConvToTplDatas(
            AttributeInfoViewer.Data.XmlData xmlData,
            object[,] objDatas,
            bool bIsReasgData,
            out List<AttributeInfoViewer.Data.TplData> tplDatas,
            out List<Log> logs)
        {
            tplDatas = new List<AttributeInfoViewer.Data.TplData>();
            logs = new List<Log>();
            Log log = null;

            // The scan is column-major. For each column j it looks down for three headings stacked
            // at rows i, i + 1 and i + 2, and the leftmost column with a match wins.
            var tFirst = (0, 0);
            for (int j = 1; j <= objDatas.GetLength(1); j++)
            {
                for (int i = 1; (i + 2) <= objDatas.GetLength(0); i++)
                {
                    object header = objDatas[i, j];
                    object header2 = objDatas[i + 1, j];
                    object header3 = objDatas[i + 2, j];
                    if (
                        (header != null) && !Common.IsNullOrEmpty(header) &&
                        (header2 != null) && !Common.IsNullOrEmpty(header2) &&
                        (header3 != null) && !Common.IsNullOrEmpty(header3) &&
                        (header.ToString() == xmlData.ProSetDefItemName.TplSheetItemName.FirstItemName) &&
                        (header2.ToString() == xmlData.ProSetDefItemName.TplSheetItemName.SecondItemName) &&
                        (header3.ToString() == xmlData.ProSetDefItemName.TplSheetItemName.ThirdItemName)
                    )
                    {
                        // The anchor keeps the first heading's row and moves one column right, so
                        // property columns start just right of the heading column.
                        tFirst = (i, j + 1);
                        break;
                    }
                }
                if (!tFirst.Equals((0, 0)))
                {
                    break;
                }
            }
            // Failure logs in this method carry no sheet name.
            if (tFirst.Equals((0, 0)))
            {
                log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    ErrMsg = "対象シートはプロパティセット定義ファイルのテンプレートシートの表形式ではありません。",
                };
                logs.Add(log);
                return false;
            }
            // The anchor column is at most one past the last column, so this fails only when the
            // headings sit in the last column.
            if (objDatas.GetLength(1) < tFirst.Item2)
            {
                log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    ErrMsg = "見出し列以降のデータがありません。",
                };
                logs.Add(log);
                return false;
            }
            // The sheet must reach row anchor + 3, the last row read below.
            if (objDatas.GetLength(0) < tFirst.Item1 + 3)
            {
                log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    ErrMsg = "テンプレートシートに必要なデータの行がありません。",
                };
                logs.Add(log);
                return false;
            }

            // Shifts the anchor down one row, so each column is read from rows i + 1, i + 2 and i
            // + 3. For example, headings on rows 2 to 4 of column 1 mean column 2 is read from
            // rows 3, 4 and 5 as definition type, name and data type.
            tFirst = (tFirst.Item1 + 1, tFirst.Item2);

            // Each column is one property. A bad or duplicate column is logged with its ColNum and
            // skipped.
            for (int j = tFirst.Item2; j <= objDatas.GetLength(1); j++)
            {
                var tplData = new AttributeInfoViewer.Data.TplData();

                object objPropDefType = objDatas[tFirst.Item1, j];
                object objPropName = objDatas[tFirst.Item1 + 1, j];
                object objPropDataType = objDatas[tFirst.Item1 + 2, j];

                // TplData.SettingData runs last, and only when all three cells are non-empty. A
                // false result from it is treated as incomplete input.
                if (
                    (objPropDefType != null) && !Common.IsNullOrEmpty(objPropDefType) &&
                    (objPropName != null) && !Common.IsNullOrEmpty(objPropName) &&
                    (objPropDataType != null) && !Common.IsNullOrEmpty(objPropDataType) &&
                    tplData.SettingData(objPropDefType.ToString(), objPropName.ToString(), objPropDataType.ToString())
                )
                {
                    // For reassignment data, a property whose definition type is not Manual is
                    // kept but forced to the Text data type, and a warning is logged. The column
                    // then goes on to the duplicate test.
                    if (bIsReasgData && (tplData.DefType != AttributeInfoViewer.Data.TplData.DEF_TYPE.Manual))
                    {
                        tplData.DataType = AttributeInfoViewer.Data.TplData.DATA_TYPE.Text;
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            ColNum = j,
                            ErrMsg = "再付与データのプロパティのデータタイプは" +
                            "手動プロパティ定義(" + string.Join("/", AttributeInfoViewer.Data.TplData.DataTypes_Manual.Select(t => AttributeInfoViewer.Data.TplData.GetStrDataType(t))) + ")のみが対象となります。" +
                            "対象プロパティ[" + tplData.ProName + "]のデータタイプが手動プロパティ定義でないため、データタイプを[" + AttributeInfoViewer.Data.TplData.GetStrDataType(AttributeInfoViewer.Data.TplData.DATA_TYPE.Text) + "]に変更して、読み込みしました。",
                        };
                        logs.Add(log);
                    }

                    // 既読見込みの属性名称: エラー
                    if (tplDatas.FirstOrDefault(t => t.ProName == tplData.ProName) == null)
                    {
                        tplDatas.Add(tplData);
                    }
                    else
                    {
                        // The later column with a repeated property name is the one dropped; the
                        // first stays in tplDatas.
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            ColNum = j,
                            ErrMsg = "属性名称が重複しています。",
                        };
                        logs.Add(log);
                        continue;
                    }
                }
                else
                {
                    log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                        FileType = Log.FILE_TYPE.ProSetDef,
                        ColNum = j,
                        ErrMsg = "入力に不備があります。",
                    };
                    logs.Add(log);
                }
            }
            // Fails when no column was accepted.
            if (tplDatas.Count < 1)
            {
                log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    ErrMsg = "すべての列の読み込みに失敗しました。",
                };
                logs.Add(log);
                return false;
            }

            // キープロパティ: プロパティセット名 + データタイプの有無
            string strErrMsg_KeyFlagCount;
            // Common.CheckKeyFlagCount judges the accepted list as a whole. Its failure returns
            // false even though tplDatas stays filled.
            if (!Common.CheckKeyFlagCount(tplDatas, out strErrMsg_KeyFlagCount))
            {
                log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    ErrMsg = strErrMsg_KeyFlagCount,
                };
                logs.Add(log);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 指定した確認ファイル表形式の指定した項目 + 入力値を満たしているか確認
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="objData"></param>
        /// <param name="tFirst"></param>
        /// <param name="strErrMsg"></param>
        /// <returns></returns>
        public static bool CheckCheckFileFormat(
            AttributeInfoViewer.Data.XmlData xmlData,
            object[,] objData,
            out (int intRowIndexFirst, int intColIndexFirst) tFirst,
            out string strErrMsg)
        {
            tFirst = (0, 0);
            strErrMsg = "";

            // Looks for any non-empty cell directly above a cell equal to the first check item
            // name. i + 3 must fit, so the heading row has at least two rows below it.
            for (int i = 1; (i + 3) <= objData.GetLength(0); i++)
            {
                for (int j = 1; j <= objData.GetLength(1); j++)
                {
                    if ((objData[i, j] != null) && !Common.IsNullOrEmpty(objData[i, j]) &&
                    (objData[(i + 1), j] != null) && !Common.IsNullOrEmpty(objData[(i + 1), j]) &&
                    (objData[(i + 1), j].ToString() == xmlData.CheckItemName.FirstItemName))
                    {
                        // The anchor is the heading's row, one below the title cell.
                        tFirst = (i + 1, j);
                        break;
                    }
                }
                if (!tFirst.Equals((0, 0)))
                {
                    break;
                }
            }
            if (tFirst.Equals((0, 0)))
            {
                strErrMsg = "対象シートは確認ファイルの表形式ではありません。";
                return false;
            }
            if (objData.GetLength(0) < tFirst.Item1 + 2)
            {
                strErrMsg = "確認ファイルシートに必要なデータの行がありません。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 指定した確認ファイル表形式の指定した項目 + 入力値を満たしているか確認
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="objData"></param>
        /// <param name="tFirst"></param>
        /// <param name="strErrMsg"></param>
        /// <param name="strDocPath"></param>
        /// <returns></returns>
        public static bool CheckCheckFile(
            AttributeInfoViewer.Data.XmlData xmlData,
            object[,] objData,
            out (int, int) tFirst,
            out string strErrMsg,
            string strDocPath)
        {
            tFirst = (0, 0);
            strErrMsg = "";

            string strProSetDef;
            // This is the document's base name without its extension. The title cell must contain
            // it as a substring, so a path ending in Plan.xlsx matches a title such as PlanCheck.
            strProSetDef = System.IO.Path.GetFileNameWithoutExtension(strDocPath);

            // Uses the same anchor rule as CheckCheckFileFormat, plus three more tests. The title
            // cell must hold the document name, and the two cells below the heading must contain
            // the given literals.
            for (int i = 1; (i + 3) <= objData.GetLength(0); i++)
            {
                for (int j = 1; j <= objData.GetLength(1); j++)
                {
                    // The cells at i+2 and i+3 are checked for null only; the first two must also
                    // be non-empty.
                    if ((objData[i, j] != null) && !Common.IsNullOrEmpty(objData[i, j]) &&
                    (objData[i + 1, j] != null) && !Common.IsNullOrEmpty(objData[i + 1, j]) &&
                    (objData[i, j].ToString().Contains(strProSetDef)) &&
                    (objData[i + 1, j].ToString() == xmlData.CheckItemName.FirstItemName) &&
                    (objData[i + 2, j] != null) && (objData[i + 2, j].ToString().Contains("文字")) &&
                    (objData[i + 3, j] != null) && (objData[i + 3, j].ToString().Contains("0")))
                    {
                        // The anchor is the heading row, one below the title row; the first
                        // row-major match wins.
                        tFirst = (i + 1, j);
                        break;
                    }
                }
                if (!tFirst.Equals((0, 0)))
                {
                    break;
                }
            }

            if (tFirst.Equals((0, 0)))
            {
                strErrMsg = "対象シートは確認ファイルの表形式ではありません。";
                return false;
            }

            if (objData.GetLength(0) < tFirst.Item1 + 2)
            {
                strErrMsg = "確認ファイルシートに必要なデータの行がありません。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// 指定したカラーインデックスが条件を満たしているか確認
        ///  項目展開チェック(CheckFileDev.xlsx)
        ///  設定情報エラーチェック(CheckFilePrd.xlsx)
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="objClrIdx"></param>
        /// <param name="strErrMsg"></param>
        /// <returns></returns>
        public static bool CheckClrIdxInputValFormat(
            AttributeInfoViewer.Data.XmlData xmlData,
            object[,] objClrIdx,
            out (int x, int y) tFirst,
            out string strErrMsg)
        {
            strErrMsg = "";
            tFirst = (0, 0);

            // The three headings are stacked in one column at rows i, i + 1 and i + 2. The search
            // is row-major, so the topmost matching row wins.
            for (int i = 1; (i + 3) <= objClrIdx.GetLength(0); i++)
            {
                for (int j = 1; j <= objClrIdx.GetLength(1); j++)
                {
                    object header = objClrIdx[i, j];
                    object no = objClrIdx[i + 1, j];
                    object range = objClrIdx[i + 2, j];
                    if (
                        (header != null) && !Common.IsNullOrEmpty(header) &&
                        (no != null) && !Common.IsNullOrEmpty(no) &&
                        (range != null) && !Common.IsNullOrEmpty(range) &&
                        (header.ToString() == xmlData.ClrIdxItemName.FirstItemName) &&
                        (no.ToString() == xmlData.ClrIdxItemName.SecondItemName) &&
                        (range.ToString() == xmlData.ClrIdxItemName.ThirdItemName)
                    )
                    {
                        // The anchor keeps the first heading's row and points one column to its
                        // right.
                        tFirst = (i, j + 1);
                        break;
                    }
                }
                if (!tFirst.Equals((0, 0)))
                {
                    break;
                }
            }
            // Counting from the anchor inclusive, at least 9 rows and 9 columns must remain. For
            // example, 12 rows with the anchor on row 4 leaves 12 - 4 + 1 = 9, which passes, but
            // the anchor on row 5 leaves 8 and fails.
            if (
                tFirst.Equals((0, 0)) ||
                (objClrIdx.GetLength(0) - tFirst.Item1 + 1 < 9) ||
                (objClrIdx.GetLength(1) - tFirst.Item2 + 1 < 9)
            )
            {
                strErrMsg = "対象シートはカラーインデックスの表形式ではありません。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// エイリアスリスト上の属性名称、エイリアスシート名を変換する
        /// </summary>
        /// <param name="objAlias"></param>
        /// <param name="strGrpName"></param>
        /// <param name="strLstProName"></param>
        /// <param name="strClrIdxSheetName"></param>
        /// <param name="strErrMsg"></param>
        /// <returns></returns>
        public static bool ConvAttrNameToSheetName(
            object[,] objAlias,
            string strGrpName,
            string strLstProName,
            ref string strClrIdxSheetName,
            out string strErrMsg)
        {
            strErrMsg = "";

            // エイリアスリスト: グループ, 属性名称が一致する行を捜索
            for (int i = 2; i <= objAlias.GetLength(0); i++)
            {
                // In the alias list, column 1 holds the group, column 2 the list item name, column
                // 3 the name to match and column 4 the alias sheet name. Row 1 is skipped.
                object objGrpName = objAlias[i, 1];
                object objLstItemName = objAlias[i, 2];
                object objSheetName = objAlias[i, 3];
                // Column 2 is a prefix match, so a numbered list property name such as Size-2
                // matches a row whose column 2 holds Size.
                if (
                    (objGrpName != null) && !Common.IsNullOrEmpty(objGrpName) &&
                    (objLstItemName != null) && !Common.IsNullOrEmpty(objLstItemName) &&
                    (objSheetName != null) && !Common.IsNullOrEmpty(objSheetName) &&
                    (objGrpName.ToString() == strGrpName) &&
                    strLstProName.StartsWith(objLstItemName.ToString()) &&
                    (objSheetName.ToString() == strClrIdxSheetName)
                )
                {
                    // A matched row with an empty alias fails at once, with the group, item name
                    // and name in the message.
                    if ((objAlias[i, 4] == null) || Common.IsNullOrEmpty(objAlias[i, 4]))
                    {
                        strErrMsg = "エイリアスリストファイルのグループ[" + strGrpName + "]・"
                            + "属性種別[" + objLstItemName.ToString() + "]の対象属性名称[" + strClrIdxSheetName + "]のエイリアスシート名が空欄です。";
                        return false;
                    }

                    // The ref value is replaced by the alias, and the first matching row wins.
                    // With no match the value stays as passed in.
                    strClrIdxSheetName = objAlias[i, 4].ToString();
                    break;
                }
            }

            // Whatever name results, replaced or not, must get a result of at least 1 from
            // Common.CheckSheetName. Its message is passed through on failure.
            if (Common.CheckSheetName(strClrIdxSheetName, out strErrMsg) < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// エイリアスリスト上の属性名称、エイリアスシート名を変換する
        /// </summary>
        /// <param name="objAlias"></param>
        /// <param name="strGrpName"></param>
        /// <param name="strLstProName"></param>
        /// <param name="strClrIdxSheetName"></param>
        /// <param name="strAttrName"></param>
        /// <param name="strErrMsg"></param>
        /// <returns></returns>
        public static bool ConvSheetNameToAttrName(
            object[,] objAlias,
            string strGrpName,
            string strLstProName,
            string strClrIdxSheetName,
            out string strAttrName,
            out string strErrMsg)
        {
            strAttrName = "";
            strErrMsg = "";

            // Defaults to the input, so when no row matches, the sheet name is returned unchanged
            // and the call still succeeds.
            strAttrName = strClrIdxSheetName;
            // エイリアスリスト: グループ, 属性名称が一致する行を捜索
            for (int i = 2; i <= objAlias.GetLength(0); i++)
            {
                // Works in reverse of ConvAttrNameToSheetName. It matches the alias in column 4
                // and returns column 3, with the same prefix rule on column 2.
                object objGrpName = objAlias[i, 1];
                object objType = objAlias[i, 2];
                object objAliasName = objAlias[i, 4];
                if (
                    (objGrpName != null) && !Common.IsNullOrEmpty(objGrpName) &&
                    (objType != null) && !Common.IsNullOrEmpty(objType) &&
                    (objAliasName != null) && !Common.IsNullOrEmpty(objAliasName) &&
                    (objGrpName.ToString() == strGrpName) &&
                    strLstProName.StartsWith(objType.ToString()) &&
                    (objAliasName.ToString() == strClrIdxSheetName)
                )
                {
                    if ((objAlias[i, 3] == null) || Common.IsNullOrEmpty(objAlias[i, 3]))
                    {
                        strErrMsg = "エイリアスリストファイルのグループ[" + strGrpName + "]・"
                            + "属性種別[" + objType.ToString() + "]のエイリアスシート名[" + strClrIdxSheetName + "]の対象属性名称が空欄です。";
                        return false;
                    }

                    // The first matching row wins. Unlike the forward conversion, no sheet-name
                    // check follows.
                    strAttrName = objAlias[i, 3].ToString();
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// (表形式の)リンク条件設定ファイルを
        /// リンク条件情報クラスのリストに変換する
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="strLnkInfoPath"></param>
        /// <param name="objLnkInfo"></param>
        /// <param name="lnkInfoDatas"></param>
        /// <param name="strErrMsg"></param>
        /// <returns></returns>
        public static bool ConvToLnkInfoDatas(
            AttributeInfoViewer.Data.XmlData xmlData,
            string strLnkInfoPath,
            object[,] objLnkInfo,
            out List<AttributeInfoViewer.Data.LnkInfoData> lnkInfoDatas,
            out string strErrMsg)
        {
            lnkInfoDatas = new List<AttributeInfoViewer.Data.LnkInfoData>();
            strErrMsg = "";

            var tFirst = (0, 0);
            // The three headings sit side by side in one row. The first row-major match puts the
            // anchor on the first heading cell itself.
            for (int i = 1; i <= objLnkInfo.GetLength(0); i++)
            {
                for (int j = 1; (j + 2) <= objLnkInfo.GetLength(1); j++)
                {
                    object header = objLnkInfo[i, j];
                    object header2 = objLnkInfo[i, j + 1];
                    object header3 = objLnkInfo[i, j + 2];
                    if (
                        (header != null) && !Common.IsNullOrEmpty(header) &&
                        (header2 != null) && !Common.IsNullOrEmpty(header2) &&
                        (header3 != null) && !Common.IsNullOrEmpty(header3) &&
                        (header.ToString() == xmlData.LnkInfoItemName.FirstItemName) &&
                        (header2.ToString() == xmlData.LnkInfoItemName.SecondItemName) &&
                        (header3.ToString() == xmlData.LnkInfoItemName.ThirdItemName)
                    )
                    {
                        tFirst = (i, j);
                        break;
                    }
                }
                if (!tFirst.Equals((0, 0)))
                {
                    break;
                }
            }
            // Nine columns are read per row, so at least 9 columns must exist from the anchor on.
            // For example, anchor column 3 needs GetLength(1) of 11 or more.
            if (
                tFirst.Equals((0, 0)) ||
                (objLnkInfo.GetLength(1) - tFirst.Item2 + 1 < 9)
            )
            {
                strErrMsg = "対象ファイル[" + strLnkInfoPath + "]はリンク条件設定ファイルの表形式ではありません。";
                return false;
            }
            // A heading row with nothing below it gives GetLength(0) - anchor row + 1 = 1.
            if (objLnkInfo.GetLength(0) - tFirst.Item1 + 1 < 2)
            {
                // EmptyはTrueを返却
                return true;
            }

            // Data starts on the row after the headings. A row lacking a file name or a unique
            // name is skipped without any message.
            for (int i = tFirst.Item1 + 1; i <= objLnkInfo.GetLength(0); i++)
            {
                object objFileName = objLnkInfo[i, tFirst.Item2];
                object objUniqueName = objLnkInfo[i, tFirst.Item2 + 1];
                object objOtherName = objLnkInfo[i, tFirst.Item2 + 2];
                object objChkOtherName = objLnkInfo[i, tFirst.Item2 + 3];
                object objChkPath = objLnkInfo[i, tFirst.Item2 + 4];
                object objChkLnk = objLnkInfo[i, tFirst.Item2 + 5];
                object objChkExtension = objLnkInfo[i, tFirst.Item2 + 6];
                object objDefault = objLnkInfo[i, tFirst.Item2 + 7];
                object objCategory = objLnkInfo[i, tFirst.Item2 + 8];

                // Unlike the other readers, this one converts the cells to strings before the
                // emptiness test.
                if (
                    (objFileName != null) && !Common.IsNullOrEmpty(objFileName.ToString()) &&
                    (objUniqueName != null) && !Common.IsNullOrEmpty(objUniqueName.ToString())
                )
                {
                    var lnkData = new AttributeInfoViewer.Data.LnkInfoData()
                    {
                        FileName = objFileName.ToString(),
                        UniqueName = objUniqueName.ToString(),
                    };

                    // A blank other name falls back to the unique name.
                    if ((objOtherName == null) || Common.IsNullOrEmpty(objOtherName.ToString()))
                    {
                        lnkData.OtherName = lnkData.UniqueName;
                    }
                    else
                    {
                        lnkData.OtherName = objOtherName.ToString();
                    }

                    // A null cell leaves the property as the new LnkInfoData holds it. Any other
                    // value, including an empty string, is handed to the LnkInfoData converter.
                    if (objChkOtherName != null)
                    {
                        lnkData.Chk_OtherName = AttributeInfoViewer.Data.LnkInfoData.ConvToChkVal(objChkOtherName.ToString());
                    }
                    if (objChkPath != null)
                    {
                        lnkData.Chk_Path = AttributeInfoViewer.Data.LnkInfoData.ConvToChkVal(objChkPath.ToString());
                    }
                    if (objChkLnk != null)
                    {
                        lnkData.Chk_Lnk = AttributeInfoViewer.Data.LnkInfoData.ConvToChkVal(objChkLnk.ToString());
                    }
                    if (objChkExtension != null)
                    {
                        lnkData.Chk_Extension = AttributeInfoViewer.Data.LnkInfoData.ConvToChkVal(objChkExtension.ToString());
                    }
                    if (objDefault != null)
                    {
                        lnkData.Default = AttributeInfoViewer.Data.LnkInfoData.ConvToDefault(objDefault.ToString());
                    }
                    if (objCategory != null)
                    {
                        lnkData.Category = AttributeInfoViewer.Data.LnkInfoData.ConvToCategory(objCategory.ToString());
                    }

                    // If no check flag ended up set, the other-name check is switched on, so each
                    // entry has at least one check.
                    if (!lnkData.Chk_OtherName && !lnkData.Chk_Path && !lnkData.Chk_Lnk && !lnkData.Chk_Extension)
                    {
                        lnkData.Chk_OtherName = true;
                    }
                    // Every row with both names set is added; there is no duplicate test on file
                    // name or unique name.
                    lnkInfoDatas.Add(lnkData);
                }
            }
            return true;
        }
    }
}
