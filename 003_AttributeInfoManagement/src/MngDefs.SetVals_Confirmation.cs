using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using AttributeInfoManagement.Data;
using System.Collections.Generic;
using System.Linq;
using static AttributeInfoManagement.Common;
using static AttributeInfoManagement.Data.AssignCondData;
using static AttributeInfoManagement.Data.TplSheetData;

namespace AttributeInfoManagement
{
    internal partial class MngDefs
    {
        /// <summary>
        /// キーリストプロパティセットへの値設定
        /// </summary>
        /// <param name="Sheet_attris">キーリストのデータ</param>
        /// <param name="vs">図面上キーリストのデータ</param>
        public static bool SetData_LstProSet_confirmation(
          FormProgress_CreateDefs formPrg,
          Editor ed,
          Transaction tr,
          XmlData xmlData,
          DictionaryPropertySetDefinitions dictProSetDef,
          List<string> strTargetGrps,
          Dictionary<string, Dictionary<(string defName, AssignCondData.OBJ_TYPE objType), List<ObjectId>>> dictGrpAndLstProSets,
          out List<Log> logs,
          Dictionary<string, List<(string, TplSheetData.DATA_TYPE)>> Sheet_attris,
          Dictionary<string, Dictionary<ObjectId, List<string>>> vs)
        {
            logs = new List<Log>();
            Log log = null;
            bool bIsCanceled_KeySubject = false;

            // Progress counts groups here, and a separate completed-object counter is shown only
            // while the property sets of one group are being processed.
            formPrg.InitPrgValue(strTargetGrps.Count);
            formPrg.NowAction(FormProgress_CreateDefs.ACTION.SetLstProVals);
            foreach (string strGrpName in strTargetGrps)
            {
                try
                {
                    // 図面上キーリストのデータ
                    vs.TryGetValue(strGrpName, out Dictionary<ObjectId, List<string>> dictDataObjlist);
                    dictDataObjlist ??= new Dictionary<ObjectId, List<string>>();

                    formPrg.NowGrp(strGrpName);
                    string strLstProSetDefName = GetLstProSetDefName(xmlData, strGrpName);
                    if (!dictProSetDef.Has(strLstProSetDefName, tr))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.Ctrl,
                            ErrMsg = $"キーリスト定義[{strLstProSetDefName}]が作成されていません。" +
                                     $"キーリストプロパティセット[{strLstProSetDefName}]への値設定は" +
                                     $"スキップされました。"
                        };
                        logs.Add(log);
                        continue;
                    }
                    ObjectId proSetDefId = dictProSetDef.GetAt(strLstProSetDefName);
                    Dictionary<int, string> dictNumAndName = new Dictionary<int, string>();
                    PropertySetDefinition proSetDef = tr.GetObject(proSetDefId, OpenMode.ForRead) as PropertySetDefinition;
                    PropertyDefinitionCollection proDefs = proSetDef.Definitions;

                    // キーリストシート名とキーリスト図形IDと
                    // キーリストシート名とキーリストデータ
                    Sheet_attris.TryGetValue(strGrpName, out List < (string name, TplSheetData.DATA_TYPE type)> attrs);
                    // Each index i is the column's position in the sheet's header list, and it is
                    // later used directly as the index into each object's row data, so the header
                    // order and the row value order must match.
                    for (int i = 0; i < attrs.Count(); i++) // 左から右へ向かうため
                    {
                        var (keyName, dataType) = attrs[i];
                        if (keyName is null || keyName.IsNullOrEmpty())
                        {
                            log = new Log
                            {
                                FileType = Log.FILE_TYPE.KeyLst,
                                ErrMsg = "列名が空欄です。この列のキーリストプロパティへの値設定はスキップされました。"
                            };
                            logs.Add(log);
                            continue;
                        }
                        var ProName = keyName;
                        if (proDefs.IndexOf(ProName) < 0)
                        {
                            log = new Log
                            {
                                FileType = Log.FILE_TYPE.KeyLst,
                                SheetName = strGrpName,
                                ErrMsg = $"対象キーリスト定義[{strLstProSetDefName}]に" +
                                         $"列名[{ProName}]のプロパティ定義はありません。" +
                                         $"この列のキーリストプロパティへの値設定はスキップされました。"
                            };
                            logs.Add(log);
                            continue;
                        }
                        // Only columns whose header is non-empty and names an existing property
                        // definition get an entry, so a header that has no property is skipped for
                        // all objects rather than shifting the later columns.
                        dictNumAndName.Add(i, ProName);
                    }

                    // This is the reverse check: properties defined in the key-list definition but
                    // missing from the sheet are only logged, and they keep whatever value they
                    // already had.
                    foreach (PropertyDefinition proDef in proDefs)
                    {
                        if (dictNumAndName.ContainsValue(proDef.Name))
                            continue;
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.KeyLst,
                            ErrMsg = $"キーリストファイルシート[{strGrpName}]に" +
                                     $"対象キーリストプロパティ[{proDef.Name}]の列が存在しません。" +
                                     $"このキーリストプロパティへの値設定はスキップされました。"
                        };
                        logs.Add(log);
                    }

                    if (dictGrpAndLstProSets is null ||
                        !dictGrpAndLstProSets.ContainsKey(strGrpName))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.Ctrl,
                            ErrMsg = $"キーリストプロパティセット[{strLstProSetDefName}]が図面上に存在しません。" +
                                     $"キーリストプロパティセット[{strLstProSetDefName}]への値設定は" +
                                     $"スキップされました。"
                        };
                        logs.Add(log);
                        continue;
                    }
                    Dictionary<(string defName, AssignCondData.OBJ_TYPE objType), List<ObjectId>> dictLstProSet =
                        dictGrpAndLstProSets[strGrpName];

                    formPrg.IsVisible_CompletedNum = true;
                    ObjectId proSetId = dictProSetDef.GetAt(strLstProSetDefName);
                    // The second argument is false, and the loop goes over every property set in
                    // the drawing that uses the key-list definition, not only the ones for this
                    // group's objects.
                    ObjectIdCollection proSetDefIds2 =
                        PropertyDataServices.GetAllPropertySetsUsingDefinition(proSetId, false);
                    foreach (ObjectId proSetDefId2 in proSetDefIds2)
                    {
                        try
                        {
                            PropertySet proSet =
                                tr.GetObject(proSetDefId2, OpenMode.ForWrite) as PropertySet;
                            DBObject owner = tr.GetObject(proSet.ObjectAttachedTo, OpenMode.ForRead);
                            ObjectIdCollection proDefIds = PropertyDataServices.GetPropertySetDefinitionsUsed(owner);
                            // A property set is written only when its owner still lists the
                            // key-list definition among the definitions it uses; otherwise it is
                            // left untouched.
                            if (!proDefIds.Contains(proSetDefId))
                            {
                                continue;
                            }

                            // The owner's own row is looked up first. When it has no row and its
                            // DXF class is one of the listed types, the fallback below takes the
                            // first row found on another object of the same type on the same
                            // layer.
                            dictDataObjlist.TryGetValue(owner.ObjectId, out List<string> listData);
                            foreach (var keyValue in dictNumAndName)
                            {
                                var excelColNum = keyValue.Key;

                                if (listData is null &&
                                    Define.DxfNames_SetObjInNw.Contains(owner.ObjectId.ObjectClass.DxfName))
                                {
                                    // 同じ画層・同じ種別の図形からキーリストのデータを探す
                                    AssignCondData.OBJ_TYPE objType = ConvToObjType_FromObjId(owner.ObjectId);
                                    // When the object type cannot be determined there is no
                                    // selection filter to build, so this column is skipped.
                                    // Because listData stays null, the next column repeats the
                                    // same attempt.
                                    if (objType == AssignCondData.OBJ_TYPE.None)
                                        continue;
                                    Autodesk.AutoCAD.DatabaseServices.Entity ent =
                                        owner as Autodesk.AutoCAD.DatabaseServices.Entity;
                                    TypedValue[] typedVals =
                                        GetTypedVals(new List<AssignCondData.OBJ_TYPE> { objType }, ent.Layer);
                                    // The fallback runs only when the selection returns more than
                                    // one object, because a single result would be the owner
                                    // itself, which already has no row.
                                    if (GetObjIds(ed, typedVals, out ObjectId[] objIds) && objIds.Count() > 1)
                                    {
                                        foreach (ObjectId objId in objIds)
                                        {
                                            dictDataObjlist.TryGetValue(objId, out listData);
                                            if (listData is not null)
                                                break;
                                        }
                                    }
                                }
                                if (listData is null)
                                    continue;

                                int intPropId = proSet.PropertyNameToId(keyValue.Value);
                                PropertySetData proSetData = proSet.GetPropertySetDataAt(intPropId);

                                // excelColNum comes from the header position, so a row with fewer
                                // values than there are headers has no value for this column,
                                // and the column is skipped for this object.
                                if (excelColNum >= listData.Count)
                                    continue;
                                var strData = listData[excelColNum];
                                // A blank cell does not clear the existing value; it leaves the
                                // property as it was.
                                if (strData is null || strData.IsNullOrWhiteSpace())
                                    continue;

                                // Only Text properties are written. Values for properties of other
                                // data types are skipped without being logged.
                                if (proSetData.DataType == DataType.Text)
                                    proSet.SetAt(intPropId, strData);
                            }
                        }
                        finally
                        {
                            // Progress is counted in a finally block, so an object that fails or
                            // is skipped still advances the count. Cancellation is checked only
                            // after the count has been updated.
                            if (!formPrg.UpdateCompletedNum())
                            {
                                bIsCanceled_KeySubject = true;
                            }
                        }

                        // A cancel makes the method return false right away. Changes already made
                        // through the transaction are kept or discarded by the caller, not here.
                        if (bIsCanceled_KeySubject)
                            return false;
                    }

                    formPrg.IsVisible_CompletedNum = false;
                }
                finally
                {
                    if (!formPrg.UpdatePrgValue())
                    {
                        bIsCanceled_KeySubject = true;
                    }
                }

                if (bIsCanceled_KeySubject)
                    return false;
            }
            return true;
        }

        public static bool SetInfoProSetVals(
          FormProgress_CreateDefs formPrg,
          Transaction tr,
          XmlData xmlData,
          string strCurDir,
          DictionaryPropertySetDefinitions dictProSetDef,
          List<CtrlData_CreateDef> ctrlDatas,
          List<string> strTargetGrps,
          out List<Log> logs)
        {
            logs = new List<Log>();
            Log log = null;
            bool bIsCanceled_forFormPrg = false;

            foreach (var ctrlData in ctrlDatas)
            {
                // Control rows are filtered by group. If two rows name the same group, each of
                // them is processed.
                if (!strTargetGrps.Contains(ctrlData.GrpName))
                    continue;
                string strGrpName = ctrlData.GrpName;
                formPrg.NowGrp(strGrpName);
                formPrg.InitPrgValue();
                formPrg.NowAction("グループ[" + strGrpName + "]のプロパティセットへの値設定に必要なデータを確認しています。");

                /// データを取得・整理
                string strLstProSetDefName = GetLstProSetDefName(xmlData, strGrpName);
                if (ctrlData.DictInfoSheetAndDatas == null)
                {
                    log = new Log
                    {
                        FileType = Log.FILE_TYPE.Ctrl,
                        RowNum = ctrlData.RowNum,
                        ErrMsg = $"属性情報ファイルのデータが取得できません。" +
                                 $"グループ[{strGrpName}]のプロパティセットへの値設定はスキップされました。" +
                                 $"コントロールファイルを確認してください。"
                    };
                    logs.Add(log);
                    continue;
                }
                if (!dictProSetDef.Has(strLstProSetDefName, tr))
                {
                    log = new Log
                    {
                        FileType = Log.FILE_TYPE.Ctrl,
                        RowNum = ctrlData.RowNum,
                        ErrMsg = $"キーリスト定義[{strLstProSetDefName}]が作成されていません。" +
                                 $"グループ[{strGrpName}]のプロパティセットへの" +
                                 $"値設定はスキップされました。"
                    };
                    logs.Add(log);
                    continue;
                }
                var lstProSetDefId = dictProSetDef.GetAt(strLstProSetDefName);
                var lstProSetIds = PropertyDataServices.GetAllPropertySetsUsingDefinition(lstProSetDefId, false);
                // When no property set in the drawing uses the key-list definition, there is
                // nothing to look up by, so the whole group is skipped.
                if (lstProSetIds.Count < 1)
                {
                    log = new Log
                    {
                        FileType = Log.FILE_TYPE.Ctrl,
                        RowNum = ctrlData.RowNum,
                        ErrMsg = $"図面上のキーリストプロパティセット[{strLstProSetDefName}]の数が0です。" +
                                 $"グループ[{strGrpName}]のプロパティセットへの" +
                                 $"値設定はスキップされました。"
                    };
                    logs.Add(log);
                    continue;
                }

                // 属性種別：キー列の列番号
                var dictLstProProNameAndAttrTypes =
                  new Dictionary<string, int>();
                foreach (var kvpLstProDefAndLstData in ctrlData.DictLstProDefAndLstData)
                {
                    string lstProSetDefName = kvpLstProDefAndLstData.Value.AttrType;
                    string strInfoProSetDefName = GetInfoProSetDefName(
                      xmlData, strGrpName, kvpLstProDefAndLstData.Key);
                    if (!dictProSetDef.Has(strInfoProSetDefName, tr))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.Ctrl,
                            RowNum = ctrlData.RowNum,
                            ErrMsg = $"プロパティセット定義[{strInfoProSetDefName}]が作成されていません。" +
                                     $"プロパティセット[{strInfoProSetDefName}]への値設定は" +
                                     $"スキップされました。"
                        };
                        logs.Add(log);
                        continue;
                    }
                    // Several key-list properties can share one attribute type. The template
                    // header mapping and the key column are resolved only once for each type.
                    if (dictLstProProNameAndAttrTypes.ContainsKey(lstProSetDefName))
                        continue;
                    if (!ctrlData.DictTplSheetAndData.ContainsKey(lstProSetDefName))
                    {
                        log = new Log
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileName = ctrlData.DefFileName,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            ErrMsg = $"属性種別[{lstProSetDefName}]のテンプレートシートデータが" +
                                     $"取得できません。" +
                                     $"属性種別[{lstProSetDefName}]のプロパティセットへの" +
                                     $"値設定はスキップされました。"
                        };
                        logs.Add(log);
                        continue;
                    }

                    /// 　情報シートにおけるキーリストプロパティ名と
                    ///  　情報プロパティ定義名との対照表に使用するリストを、情報シート別で管理するリストを作成
                    /// (情報プロパティ/定義名取得)
                    (int, int) tInfoFirst = ctrlData.DictTplSheetAndData[lstProSetDefName].Item2;
                    List<TplSheetData> lstTemplate =
                      ctrlData.DictTplSheetAndData[lstProSetDefName].Item1;
                    object[,] objInfo = ctrlData.DictInfoSheetAndDatas[lstProSetDefName];
                    
                    // The header row index is tInfoFirst.Item1 - 1, which means the header sits on
                    // the row just above the first data row. Column indices run up to GetLength(1)
                    // inclusive, so the array is expected to be 1-based, as Excel ranges are.
                    for (int nCountCol = tInfoFirst.Item2; nCountCol <= objInfo.GetLength(1); nCountCol++)
                    {
                        if (objInfo[tInfoFirst.Item1 - 1, nCountCol] == null ||
                            objInfo[tInfoFirst.Item1 - 1, nCountCol].IsNullOrEmpty())
                            continue;
                        var tSetInfo =
                            lstTemplate.FirstOrDefault(t =>
                                 t.InfoHeader == objInfo[tInfoFirst.Item1 - 1, nCountCol].ToString());

                        /// 情報シートに存在したらテンプレートシートの定義列に反映
                        if (tSetInfo is not null)
                            tSetInfo.InfoColNum = nCountCol;
                    }
                    TplSheetData tKey = lstTemplate.FirstOrDefault(t => t.KeyFlag);
                    if (tKey is null)
                    {
                        log = new Log
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileName = ctrlData.DefFileName,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            ErrMsg = $"属性種別[{lstProSetDefName}]のテンプレートシートデータに" +
                                     $"キー列がありません。" +
                                     $"属性種別[{lstProSetDefName}]のプロパティセットへの" +
                                     $"値設定はスキップされました。"
                        };
                        logs.Add(log);
                        continue;
                    }
                    dictLstProProNameAndAttrTypes.Add(lstProSetDefName,
                        tKey.InfoColNum);
                }

                if (!formPrg.UpdatePrgValue())
                    return false;

                formPrg.InitPrgValue(lstProSetIds.Count);
                formPrg.NowAction(FormProgress_CreateDefs.ACTION.SetInfoProVals);
                foreach (ObjectId lstProSetId in lstProSetIds)
                {
                    try
                    {
                        PropertySet lstProSet =
                            tr.GetObject(lstProSetId, OpenMode.ForRead) as PropertySet;
                        DBObject owner = tr.GetObject(lstProSet.ObjectAttachedTo, OpenMode.ForRead);

                        ObjectIdCollection proDefIds = PropertyDataServices.GetPropertySetDefinitionsUsed(owner);
                        foreach (PropertySetData proSetData in lstProSet.PropertySetData)
                        {
                            // The property name is used both to find the info definition name
                            // and as the key into DictLstProDefAndLstData.
                            string strLstProPropName = lstProSet.PropertyIdToName(proSetData.Id);

                            // プロパティセット定義からのプロパティ名により情報のプロパティセット定義として取得
                            string strInfoProSetDefName = GetInfoProSetDefName(xmlData, strGrpName, strLstProPropName);

                            // プロパティセット定義の存在確認
                            if (!dictProSetDef.Has(strInfoProSetDefName, tr))
                                continue;

                            // 情報プロパティセットがオブジェクトに付加できるプロセットかどうか
                            if (!proDefIds.Contains(dictProSetDef.GetAt(strInfoProSetDefName)))
                                continue;

                            string strAttrType =
                              ctrlData.DictLstProDefAndLstData[strLstProPropName].AttrType;
                            if (!dictLstProProNameAndAttrTypes.ContainsKey(strAttrType))
                                continue;
                            var lstTemplate = ctrlData.DictTplSheetAndData[strAttrType].Item1;
                            object[,] objInfo = ctrlData.DictInfoSheetAndDatas[strAttrType];
                            var nCountCol = dictLstProProNameAndAttrTypes[strAttrType];

                            // A value of 0 means no row matched. The row search starts at the
                            // first data row, and a data row is always at least 1 in a 1-based
                            // sheet, so 0 can never be a real match.
                            int nInfoRow = 0;
                            List<Log> logsTemp = new List<Log>();

                            if (lstTemplate.Any(t => t.DefType == TplSheetData.DEF_TYPE.Manual))
                            {
                                /// 手動プロパティ
                                /// 該当データをキーリスト情報でみる
                                if (!proSetData.GetData().IsNullOrEmpty())
                                {
                                    string strDataChk = proSetData.GetData().ToString();
                                    /// 情報を行数目線でみる
                                    for (int i = ctrlData.DictTplSheetAndData[strAttrType].Item2.Item1; i <= objInfo.GetLength(0); i++)
                                    {
                                        if (objInfo[i, nCountCol] != null &&
                                            !objInfo[i, nCountCol].IsNullOrEmpty() &&
                                            objInfo[i, nCountCol].ToString() == strDataChk)
                                        {
                                            nInfoRow = i;
                                            break;
                                        }
                                    }
                                    if (nInfoRow < 1)
                                    {
                                        log = new Log
                                        {
                                            FileName = ctrlData.InfoFileName,
                                            FileType = Log.FILE_TYPE.AttrInfo,
                                            SheetName = strAttrType,
                                            ColNum = nCountCol,
                                            ErrMsg = $"キーリストで指定された対象キー[{strDataChk}]にマッチするデータが" +
                                                     $"属性情報ファイルにありません。" +
                                                     $"このプロパティセットの手動プロパティへの値設定はスキップされました。"
                                        };
                                        logs.Add(log);
                                        // If the key is not found and no Custom definitions exist,
                                        // there is nothing left to set, so this property is
                                        // skipped. When Custom definitions are present,
                                        // SetData_InfoProSet still runs with nInfoRow = 0.
                                        if (lstTemplate.All(t => t.DefType != TplSheetData.DEF_TYPE.Custom))
                                            continue;
                                    }
                                }
                            }

                            /// 値セット
                            if (!SetData_InfoProSet(
                              tr, strCurDir, dictProSetDef, owner,
                              ctrlData, strAttrType, strInfoProSetDefName,
                              objInfo, nInfoRow, out logsTemp))
                            {
                                logs.AddRange(logsTemp);
                            }
                        }
                    }
                    finally
                    {
                        // Progress here counts key-list property sets, not groups. The bar is
                        // re-initialised for each group after the preparation step.
                        if (!formPrg.UpdatePrgValue())
                        {
                            bIsCanceled_forFormPrg = true;
                        }
                    }

                    if (bIsCanceled_forFormPrg)
                        return false;
                }
            }

            return true;
        }
    }
}
