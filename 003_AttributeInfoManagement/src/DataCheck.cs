/*
 * Validates control data before attributes are assigned. It checks each template sheet's attribute
 * names and min/max key flags, then checks each attribute type's assignment conditions. Layer
 * wildcards are turned into regular expressions and matched against the known layer names. It also
 * tests whether a template row's allowed object types overlap the assignment targets. Each check
 * returns true only when it found no problem, and passes every problem out (as Log entries or
 * unmatched wildcard strings) so the caller can show them all at once. CheckAssignCondSheetData
 * calls CheckWildcards, which calls CheckWildcard, and CheckWildcards removes failing entries from
 * whatever list it is handed.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using System.Linq;

namespace AttributeInfoManagement
{
    /// <summary>
    /// Holds only static methods and no fields, so the checks share no state and can be called in
    /// any order.
    /// </summary>
    internal class DataCheck
    {
        /// <summary>
        /// プロパティセット定義指定データ 正誤判定
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="ctrlData"></param>
        /// <param name="logs"></param>
        /// <returns></returns>
        public static bool CheckProSetDefFileData(
            XmlData xmlData,
            Data.CtrlData_CreateCtrl ctrlData,
            out List<Log> logs)
        {
            // The log list is created before any check, so callers always get a list, which is
            // empty when the dictionary has no sheets.
            logs = new List<Log>();
            Log log = null;
            // ■プロパティセット定義指定データ正誤判定
            foreach (var pair in ctrlData.DictTplSheetAndData)
            {
                string strTplSheetName = pair.Key;
                List<Data.TplSheetData> tplSheetDatas = pair.Value.Item1;
                // Names are collected per sheet, so the same attribute name on two different
                // sheets is not reported as a duplicate.
                List<string> strAttrNames = new List<string>();

                // ・属性名称重複チェック
                foreach (var tplSheetData in tplSheetDatas)
                {
                    // 属性名称未設定の場合
                    if (string.IsNullOrEmpty(tplSheetData.AttrName))
                    {
                        // A blank name is logged and never added to strAttrNames, so several blank
                        // rows each give this message and never trigger the duplicate message.
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileName = ctrlData.DefFileName,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            SheetName = strTplSheetName,
                            InfoHeader = tplSheetData.InfoHeader,
                            ErrMsg = "属性種別情報の管理・詳細設定が完了していません。"
                        };
                        logs.Add(log);
                    }
                    // 属性名称が設定済みの場合
                    else
                    {
                        // 属性名称重複の場合
                        if (strAttrNames.Contains(tplSheetData.AttrName))
                        {
                            // Only the second and later occurrences are logged, because the first
                            // one was stored by the else branch; for rows named A, B, A, only the
                            // third row is reported.
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                FileName = ctrlData.DefFileName,
                                FileType = Log.FILE_TYPE.ProSetDef,
                                SheetName = strTplSheetName,
                                InfoHeader = tplSheetData.InfoHeader,
                                AttrName = tplSheetData.AttrName,
                                ErrMsg = "属性名称が重複しています。"
                            };
                            logs.Add(log);
                        }
                        else
                        {
                            strAttrNames.Add(tplSheetData.AttrName);
                        }
                    }

                }

                // Filled by Common.CheckKeyFlagCount and copied into the log unchanged. This log
                // carries no InfoHeader or AttrName, so it refers to the sheet as a whole.
                string strCheckFlagErr = "";

                // ・最小値・最大値チェック用フラグ 正誤判定
                if (!Common.CheckKeyFlagCount(pair.Value.Item1, out strCheckFlagErr))
                {
                    log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                        FileName = ctrlData.DefFileName,
                        FileType = Log.FILE_TYPE.ProSetDef,
                        SheetName = strTplSheetName,
                        ErrMsg = strCheckFlagErr
                    };
                    logs.Add(log);
                }
            }

            // Every sheet is checked before this point, so the result is false whenever any sheet
            // produced a log, and all errors are returned together.
            if (logs.Count > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ワイルドカード正誤判定
        /// </summary>
        /// <param name="assignCondDatas"></param>
        /// <param name="strLyrNames"></param>
        /// <param name="strWildcards_NotLyr"></param>
        /// <returns></returns>
        public static bool CheckWildcards(
            List<Data.AssignCondData> assignCondDatas,
            List<string> strLyrNames,
            out List<string> strWildcards_NotLyr)
        {
            // The index walks the same list that RemoveAt shrinks, and i-- stays on the element
            // that has just moved down. For [w1, w2] where w1 fails, i goes 0 to -1 and back to 0,
            // so w2 is still checked.
            strWildcards_NotLyr = new List<string>();
            for (int i = 0; i < assignCondDatas.Count ; i++)
            {
                var assignCondData = assignCondDatas[i];
                // Entries that are not wildcards are never matched against layers here and always
                // stay in the list.
                if (!assignCondData.IsWildcard)
                    continue;

                List<string> strMatchedLyrNames;
                // Only whether a match exists matters here; the matched layer names are thrown
                // away.
                var hasLyr = CheckWildcard(strLyrNames, assignCondData.Lyr, out strMatchedLyrNames);
                if (!hasLyr)
                {
                    strWildcards_NotLyr.Add(assignCondData.Lyr);
                    // Removal changes the list the caller passed in, so the caller decides whether
                    // it gets its own list or a copy.
                    assignCondDatas.RemoveAt(i);
                    i--;
                }
            }
            // False means at least one wildcard matched no layer; those wildcard strings are in
            // strWildcards_NotLyr and their entries are gone from assignCondDatas.
            if (strWildcards_NotLyr.Count > 0)
                return false;

            return true;
        }
        /// <summary>
        /// Converts a wildcard to an anchored, case-sensitive regex where '?' is one character, '*'
        /// is any run, and every other character is escaped literally; for example "A*-?" becomes
        /// "^A.*-.$", which matches "A1-B" but not "A1-BC".
        /// </summary>
        public static bool CheckWildcard(
            List<string> strLyrNames,
            string strWildcard,
            out List<string> strMatchedLyrNames)
        {
            var pattern = "";
            for (int i = 0; i < strWildcard.Length; i++)
            {
                var ch = strWildcard[i];

                 // A '~' immediately before '?' or '*' keeps that symbol literal. Only the one
                 // preceding character is looked at.
                 if (ch =='?' && ((i - 1 < 0 || strWildcard[i - 1] != '~')))
                {
                    pattern += ".";
                }
                else if (ch == '*' && ((i - 1 < 0 || strWildcard[i - 1] != '~')))
                {
                    pattern += ".*";
                }
                else
                {
                    // Escaping each character separately keeps regex metacharacters such as '.' or
                    // '(' in layer names literal.
                    pattern += System.Text.RegularExpressions.Regex.Escape(ch.ToString());
                }
            }
            // The ^ and $ anchors force the whole layer name to match, so "A*" does not match
            // "XA1".
            var regex = new System.Text.RegularExpressions.Regex(
                    "^" + pattern + "$");

            strMatchedLyrNames = strLyrNames.FindAll(l => regex.IsMatch(l));
            // An empty layer list always ends here with false.
            if (strMatchedLyrNames.Count < 1)
                return false;
            return true;

        }



        /// <summary>
        /// 属性付与条件指定データ 正誤判定
        /// </summary>
        /// <param name="ctrlData"></param>
        /// <param name="strLyrNames"></param>
        /// <param name="bRemoveWild_NotLyr">trueにすると、存在しないレイヤ名のワイルドカードを除いた属性付与条件を有効とみなす ⇒ レイヤあり+なしワイルドカードの属性付与条件判定時に使用</param>
        /// <param name="bExportLog_HasConds">trueにすると属性付与条件が未設定の場合にLogBox出力</param>
        /// <param name="bIsReasgData"></param>
        /// <param name="bHasAssignCond"></param>
        /// <param name="logs"></param>
        /// <returns></returns>
        public static bool CheckAssignCondSheetData(
            Data.CtrlData_CreateCtrl ctrlData,
            List<string> strLyrNames,
            bool bRemoveWild_NotLyr,
            bool bExportLog_HasConds,
            bool bIsReasgData,          //比較データ追加対応
            out bool bHasAssignCond,
            out List<Log> logs)
        {
            // The outputs are set first so that each early return leaves them defined.
            bHasAssignCond = false;
            logs = new List<Log>();
            // ■属性付与条件指定データ正誤チェック
            // ・属性付与条件判定
            // ※属性種別のみ正誤判定対象（type1,2以外はnullになる）
            if (ctrlData.DictAttrTypeAndCondDatas == null)
            {
                // When the flag is off, the method returns false with an empty log list, so
                // callers cannot tell failure from the log count alone.
                if (bExportLog_HasConds)
                {
                    Log log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                        FileType = Log.FILE_TYPE.AssignCond,
                        SheetName = ctrlData.GrpName,
                        ErrMsg = "対象グループ[" + ctrlData.GrpName + "]の属性付与条件が未設定です。"
                    };
                    logs.Add(log);
                }
                return false;
            }
            else if (ctrlData.AssignCondType == Data.CtrlData.ASSIGN_COND_TYPE.ProSetDef &&
                     ctrlData.AssignCondDefInfo.Equals(("", "")))
            {
                Log log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                    FileType = Log.FILE_TYPE.AssignCond,
                    SheetName = ctrlData.GrpName,
                    ErrMsg = "プロパティセット定義指定である、対象グループ[" + ctrlData.GrpName + "]"
                            + "の属性付与条件のプロパティセット定義・プロパティ定義が未指定です。"
                };
                logs.Add(log);
                return false;
            }
            else
            {
                // ・属性付与条件数判定
                if (ctrlData.LstSheetDatas != null)
                {
                    foreach (var data in ctrlData.LstSheetDatas)
                    {
                        var strAttrType = data.AttrType;

                        // Each attribute type needs a non-empty condition list. If it is missing,
                        // the type is logged and skipped, and the next type is still checked.
                        if (!ctrlData.DictAttrTypeAndCondDatas.ContainsKey(strAttrType) ||
                            ctrlData.DictAttrTypeAndCondDatas[strAttrType].Count < 1)
                        {
                            Log log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                FileType = Log.FILE_TYPE.AssignCond,
                                SheetName = ctrlData.GrpName,
                                AttrType = strAttrType,
                                ErrMsg = "対象属性種別[" + strAttrType + "]の属性付与条件が未設定です。"
                            };
                            logs.Add(log);
                            continue;
                        }

                        // ・ワイルドカード正誤判定
                        List<Data.AssignCondData> listData = null;
                        switch (ctrlData.AssignCondType)
                        {
                            case Data.CtrlData.ASSIGN_COND_TYPE.Lyr:
                                if (bIsReasgData)    //比較データ対応．(前回出力の)ReassigAndCompareデータ付与条件指定データの確認に利用
                                {
                                    // In the comparison-data path, wildcards are not checked
                                    // against layers. Only the presence of target object types is
                                    // checked, through Common.GetTargetObjTypes.
                                    listData = ctrlData.DictAttrTypeAndCondDatas[strAttrType];
                                    if (listData == null || listData.Count < 1)
                                    {
                                        Log log = new Log()
                                        {
                                            CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                            FileType = Log.FILE_TYPE.AssignCond,
                                            SheetName = ctrlData.GrpName,
                                            AttrType = strAttrType,
                                            ErrMsg = "対象属性種別[" + strAttrType + "]の属性付与条件数が0です。"
                                        };
                                        logs.Add(log);
                                    }

                                    // Its false result is logged; a true result is enough to mark
                                    // bHasAssignCond for this group.
                                    if (!Common.GetTargetObjTypes(listData, out var objTypes))
                                    {
                                        Log log = new Log()
                                        {
                                            CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                            FileType = Log.FILE_TYPE.AssignCond,
                                            SheetName = ctrlData.GrpName,
                                            AttrType = strAttrType,
                                            ErrMsg = "対象属性種別[" + strAttrType + "]の属性付与対象オブジェクト型が設定されていません。"
                                        };
                                        logs.Add(log);
                                    }
                                    else
                                    {
                                        bHasAssignCond = true;
                                    }
                                }
                                else    //通常時
                                {
                                    // With bRemoveWild_NotLyr true, the dictionary's own list is
                                    // passed, so unmatched wildcards are removed from ctrlData for
                                    // later steps. Otherwise a shallow copy is passed and ctrlData
                                    // keeps them.
                                    if (bRemoveWild_NotLyr)
                                        listData = ctrlData.DictAttrTypeAndCondDatas[strAttrType];
                                    else
                                        listData = new List<Data.AssignCondData>(ctrlData.DictAttrTypeAndCondDatas[strAttrType]);

                                    List<string> strWildcards_NotLyr;
                                    // Each wildcard that matched no layer gets its own log. The
                                    // remaining conditions are still checked afterwards.
                                    if (!CheckWildcards(listData, strLyrNames, out strWildcards_NotLyr))
                                    {
                                        foreach (var strWildcard in strWildcards_NotLyr)
                                        {
                                            Log log = new Log()
                                            {
                                                CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                                FileType = Log.FILE_TYPE.AssignCond,
                                                SheetName = ctrlData.GrpName,
                                                AttrType = strAttrType,
                                                ErrMsg = "ワイルドカード[" + strWildcard + "]に該当するレイヤがありません。"
                                            };
                                            logs.Add(log);
                                        }
                                    }
                                    // These are the conditions left after wildcard removal. One
                                    // condition with targets is enough to set bHasAssignCond, even
                                    // when others are logged.
                                    if (listData.Count > 0)
                                    {
                                        foreach (var condData in listData)
                                        {
                                            if (condData.TargetObjs.Count > 0)
                                            {
                                                bHasAssignCond = true;
                                            }
                                            else
                                            {
                                                string strErrMsg = "";
                                                // The message names the entry as a wildcard or a
                                                // plain layer name so the user can find the row.
                                                if (condData.IsWildcard)
                                                    strErrMsg = "ワイルドカード[" + condData.Lyr + "]に対する対象オブジェクト型が設定されていません。";
                                                else
                                                    strErrMsg = "レイヤ名[" + condData.Lyr + "]に対する対象オブジェクト型が設定されていません。";

                                                Log log = new Log()
                                                {
                                                    CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                                    FileType = Log.FILE_TYPE.AssignCond,
                                                    SheetName = ctrlData.GrpName,
                                                    AttrType = strAttrType,
                                                    ErrMsg = strErrMsg
                                                };
                                                logs.Add(log);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached when every condition for this type was an
                                        // unmatched wildcard and was removed.
                                        Log log = new Log()
                                        {
                                            CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                            FileType = Log.FILE_TYPE.AssignCond,
                                            SheetName = ctrlData.GrpName,
                                            AttrType = strAttrType,
                                            ErrMsg = "レイヤの存在しないワイルドカードを除いた属性付与条件数が0です。"
                                        };
                                        logs.Add(log);
                                    }
                                }
                                break;
                            case Data.CtrlData.ASSIGN_COND_TYPE.ProSetDef:
                                // In comparison data that uses property-set definitions, the type
                                // is skipped entirely, so it neither logs nor sets bHasAssignCond.
                                if (bIsReasgData)   //比較データ対応．(前回出力の)ReassigAndCompareデータ付与条件指定データの確認に利用
                                    break;

                                // The list is known to be non-empty here because of the earlier
                                // count check for this type.
                                listData = ctrlData.DictAttrTypeAndCondDatas[strAttrType];
                                foreach (var condData in listData)
                                {
                                    if (condData.TargetObjs.Count > 0)
                                    {
                                        bHasAssignCond = true;
                                    }
                                    else
                                    {
                                        Log log = new Log()
                                        {
                                            CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                            FileType = Log.FILE_TYPE.AssignCond,
                                            SheetName = ctrlData.GrpName,
                                            AttrType = strAttrType,
                                            ErrMsg = "対象属性種別[" + strAttrType + "]に対する対象オブジェクト型が設定されていません。"
                                        };
                                        logs.Add(log);
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
            }

            // The return value and bHasAssignCond are separate: the method can return false while
            // bHasAssignCond is true, for example when one condition has targets and another has
            // none.
            if (logs.Count > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// オブジェクト属性 入力可能データ型/設定単位・属性付与条件 正誤判定
        /// </summary>
        /// <param name="tplSheetData"></param>
        /// <param name="targetObjTypes"></param>
        /// <returns></returns>
        public static bool IsCorrect_TargetObjTypes_DataType(
            Data.TplSheetData tplSheetData,
            List<Data.AssignCondData.OBJ_TYPE> targetObjTypes)
        {
            // 設定単位 入力可能データ型： none ⇒ 付与時false（付与しない）
            if (tplSheetData.DefType == Data.TplSheetData.DEF_TYPE.Custom &&
                !tplSheetData.TargetObjTypes_DataType.Contains(Data.AssignCondData.OBJ_TYPE.None))
            {
                // Only Custom rows whose allowed types do not include None are tested. The test
                // asks whether they share at least one object type with the assignment targets.
                // For allowed {X, Y}, targets {Y} gives true and targets {Z} gives false.
                bool isCorrect = false;
                foreach (var objType in tplSheetData.TargetObjTypes_DataType)
                {
                    if (targetObjTypes.Contains(objType))
                    {
                        isCorrect = true;
                        // One shared type is enough, so the loop stops at the first match.
                        break;
                    }
                }

                // A Custom row with an empty allowed-type list never matches and always fails
                // here.
                if (!isCorrect)
                {
                    return false;
                }
            }

            // Non-Custom rows and rows whose allowed types include None pass whatever the targets
            // are.
            return true;
        }

    }
}
