using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Aec.PropertyData;
using Autodesk.Aec.PropertyData.DatabaseServices;
using AttributeInfoManagement.Data;


namespace AttributeInfoManagement
{
    /// <summary>
    /// 図面上の定義に関する処理群
    /// </summary>
    partial class MngDefs
    {
        /// <summary>
        /// キーリストプロパティセットへの値設定
        ///  - キーリストプロパティセットが数量に紐づく場合は別のメソッドを使用する
        /// </summary>
        public static bool SetLstProSetVals(
            FormProgress_CreateDefs formPrg,
            Editor ed,
            Transaction tr,
            XmlData xmlData,
            DictionaryPropertySetDefinitions dictProSetDef,
            List<CtrlData_CreateDef> ctrlDatas,
            List<string> strTargetGrps,
            Dictionary<string, object[,]> dictKeyLstSheetAndDatas,
            out List<Log> logs)
        {
            logs = new List<Log>();
            Log log = null;
            bool bCanceled = false;
            // The progress maximum is the number of target groups, so it advances once per group
            // in the finally block, whether the group is processed, skipped or cancelled.
            formPrg.InitPrgValue(strTargetGrps.Count);
            formPrg.NowAction(FormProgress_CreateDefs.ACTION.SetLstProVals);

            // Control rows whose group is not in strTargetGrps are skipped before the try block,
            // so they never advance the progress bar. This keeps the count consistent with
            // InitPrgValue.
            foreach (CtrlData_CreateDef ctrlData in ctrlDatas)
            {
                if (!strTargetGrps.Contains(ctrlData.GrpName))
                {
                    continue;
                }
                // Every continue inside this try still runs the finally block, so a group skipped
                // for a missing definition, sheet or format still counts as one progress step.
                try
                {
                    formPrg.NowGrp(ctrlData.GrpName);
                    // キーリストプロパティセット定義名
                    string lstProSetDefName = GetLstProSetDefName(xmlData, ctrlData.GrpName);
                    // キーリストプロパティセット定義がない場合
                    // スキップして次の制御ファイルグループをチェック
                    if (!dictProSetDef.Has(lstProSetDefName, tr))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.Ctrl,
                            RowNum = ctrlData.RowNum,
                            ErrMsg = $"キーリスト定義[{lstProSetDefName}]が作成されていません。" +
                                $"キーリストプロパティセット[{lstProSetDefName}]への値設定は" +
                                $"スキップされました。",
                        };
                        logs.Add(log);
                        continue;
                    }
                    // プロパティセット定義取得
                    ObjectId idProSetDef = dictProSetDef.GetAt(lstProSetDefName);

                    if (!dictKeyLstSheetAndDatas.ContainsKey(ctrlData.GrpName))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.KeyLst,
                            ErrMsg = $"キーリストファイルのグループ[{ctrlData.GrpName}]のデータを" +
                                $"取得できませんでした。" +
                                $"キーリストプロパティセット[{lstProSetDefName}]への値設定は" +
                                $"スキップされました。",
                        };
                        logs.Add(log);
                        continue;
                    }
                    // The sheet array is indexed up to GetLength inclusive in the loops below. It
                    // is therefore expected to be 1-based like a worksheet range; a 0-based array
                    // would miss row and column 0 and index past the end.
                    object[,] arrObjDatas = dictKeyLstSheetAndDatas[ctrlData.GrpName];
                    // シートのフォーマットチェック
                    if (!DataConv.CheckKeyLstSheetFormat(
                        arrObjDatas, xmlData, ctrlData,
                        out (int, int) intStCol_HeaderRow, out string strErrMsg))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.KeyLst,
                            SheetName = ctrlData.GrpName,
                            ErrMsg = strErrMsg +
                                $"キーリストプロパティセット[{lstProSetDefName}]への値設定は" +
                                $"スキップされました。",
                        };
                        logs.Add(log);
                        continue;
                    }

                    // key=列番号（1始まり） value=列名
                    Dictionary<int, string> dictColAndColName = new();
                    // プロパティセット定義取得
                    PropertySetDefinition proSetDef = tr.GetObject(idProSetDef,
                        OpenMode.ForRead) as PropertySetDefinition;
                    // プロパティ定義一覧
                    PropertyDefinitionCollection proDefs = proSetDef.Definitions;
                    // 「レイヤ名称」「オブジェクト」の直後から列名チェック
                    for (int j = intStCol_HeaderRow.Item2 + 2;
                        j <= arrObjDatas.GetLength(1); j++)
                    {
                        // 対象の列名チェック
                        if (arrObjDatas[intStCol_HeaderRow.Item1 - 1, j] == null
                            || Common.IsNullOrEmpty(
                                arrObjDatas[intStCol_HeaderRow.Item1 - 1, j]))
                        {
                            log = new Log
                            {
                                FileType = Log.FILE_TYPE.KeyLst,
                                SheetName = ctrlData.GrpName,
                                ColNum = j,
                                ErrMsg = $"列名が空欄です。" +
                                    $"この列のキーリストプロパティへの値設定はスキップされました。",
                            };
                            logs.Add(log);
                            continue;
                        }
                        var OrgStrCol = arrObjDatas[
                            intStCol_HeaderRow.Item1 - 1, j].ToString();
                        // The header text must match the property definition name exactly, because
                        // the same string is later passed to PropertyNameToId when writing.
                        if (proDefs.IndexOf(OrgStrCol) < 0)
                        {
                            log = new Log
                            {
                                FileType = Log.FILE_TYPE.KeyLst,
                                SheetName = ctrlData.GrpName,
                                ColNum = j,
                                ErrMsg = $"対象キーリスト定義[{lstProSetDefName}]に" +
                                    $"列名[{OrgStrCol}]のプロパティ定義はありません。" +
                                    $"この列のキーリストプロパティへの値設定はスキップされました。",
                            };
                            logs.Add(log);
                            continue;
                        }
                        // 値設定の対象列を辞書登録
                        dictColAndColName.Add(j, OrgStrCol);
                    }
                    // 図面上のキーリストプロパティセットの定義の定義上の
                    // プロパティ登録漏れの警告
                    foreach (PropertyDefinition proDef in proDefs)
                    {
                        if (!dictColAndColName.ContainsValue(proDef.Name))
                        {
                            // キーリストファイルのシートに列が存在しない場合はログ出力して次
                            log = new Log
                            {
                                FileType = Log.FILE_TYPE.KeyLst,
                                SheetName = ctrlData.GrpName,
                                ErrMsg = $"キーリストファイルシート[{ctrlData.GrpName}]に" +
                                    $"対象キーリストプロパティ[{proDef.Name}]の列が存在しません。" +
                                    $"このキーリストプロパティへの値設定はスキップされました。",
                            };
                            logs.Add(log);
                        }
                    }

                    // 設定対象キーリストプロパティセットが図面上に存在するかチェック
                    switch (ctrlData.AssignCondType)
                    {
                        // レイヤとオブジェクトで絞る場合
                        case CtrlData_CreateDef.ASSIGN_COND_TYPE.Lyr:
                            // The completed-count display is turned on for the per-object loop. On
                            // cancellation the method returns before the reset after the loop
                            // runs.
                            formPrg.IsVisible_CompletedNum = true;
                            // エラー行を飛ばしたレイヤとオブジェクトを
                            // アプリケーションデータに保持したオブジェクトの取得
                            for (int j = intStCol_HeaderRow.Item1;
                                j <= arrObjDatas.GetLength(0); j++)
                            {
                                // The layer cell rejects whitespace-only text, while the object
                                // cell below rejects only null or empty text. A blank-looking
                                // object cell therefore reaches ConvertObjType.
                                if (arrObjDatas[j, intStCol_HeaderRow.Item2] == null
                                    || Common.IsNullOrWhiteSpace(
                                        arrObjDatas[j, intStCol_HeaderRow.Item2]))
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"レイヤ名称欄が空欄です。" +
                                            $"この行のオブジェクトのキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。",
                                    };
                                    logs.Add(log);
                                    continue;
                                }
                                if (arrObjDatas[j, intStCol_HeaderRow.Item2 + 1] == null
                                    || Common.IsNullOrEmpty(
                                        arrObjDatas[j, intStCol_HeaderRow.Item2 + 1]))
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"オブジェクト欄が空欄です。" +
                                            $"この行のオブジェクトのキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。",
                                    };
                                    logs.Add(log);
                                    continue;
                                }

                                // オブジェクト欄の値チェック
                                AssignCondData.OBJ_TYPE objType =
                                    AssignCondData.ConvertObjType(
                                        xmlData,
                                        arrObjDatas[j, intStCol_HeaderRow.Item2 + 1].ToString());
                                if (objType == AssignCondData.OBJ_TYPE.None)
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"オブジェクト欄の入力が正しくありません。" +
                                            $"この行のオブジェクトのキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。",
                                    };
                                    logs.Add(log);
                                    continue;
                                }

                                // The selection filter is built from a single object type and the
                                // layer text exactly as written in the cell.
                                TypedValue[] typedVals = GetTypedVals(
                                    new List<AssignCondData.OBJ_TYPE>() { objType },
                                    arrObjDatas[j, intStCol_HeaderRow.Item2].ToString());

                                // レイヤ・オブジェクトに一致するオブジェクトの選択
                                if (!GetObjIds(ed, typedVals, out ObjectId[] objIds))
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"条件に一致するオブジェクトがありません。" +
                                            $"この行のオブジェクトのキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。",
                                    };
                                    logs.Add(log);
                                    continue;
                                }
                                // When the same object matches several rows, each matching row
                                // writes to it in turn. Later rows overwrite earlier values for
                                // non-blank cells.
                                foreach (ObjectId objId in objIds)
                                {
                                    // The finally block advances the completed count for every
                                    // selected object, including ones skipped because they lack
                                    // the key-list property set.
                                    try
                                    {
                                        DBObject objTmp = tr.GetObject(objId, OpenMode.ForRead);
                                        // プロパティセットリスト
                                        ObjectIdCollection proSetIdCol =
                                            PropertyDataServices.GetPropertySetDefinitionsUsed(objTmp);
                                        // 図面上のオブジェクトにキーリストプロパティセットがある場合は値設定
                                        if (!proSetIdCol.Contains(idProSetDef))
                                        {
                                            continue;
                                        }
                                        ObjectId idLstProSet =
                                            PropertyDataServices.GetPropertySet(objTmp, idProSetDef);

                                        // 設定対象オブジェクトの取得
                                        PropertySet propertySet = tr.GetObject(idLstProSet,
                                            OpenMode.ForWrite) as PropertySet;

                                        // キーリストプロパティへの値設定
                                        SetData_LstProSet(
                                            propertySet, arrObjDatas, j, dictColAndColName);
                                    }
                                    finally
                                    {
                                        if (!formPrg.UpdateCompletedNum())
                                        {
                                            bCanceled = true;
                                        }
                                    }
                                    // Cancellation is checked after each object, so a cancel takes
                                    // effect mid-row. Values already set on earlier objects stay
                                    // set in the transaction.
                                    if (bCanceled)
                                    {
                                        return false;
                                    }
                                }
                            }
                            formPrg.IsVisible_CompletedNum = false;
                            break;
                        // プロパティセット定義で絞る場合
                        case CtrlData_CreateDef.ASSIGN_COND_TYPE.ProSetDef:
                            // プロパティセット定義IDを取得
                            ObjectIdCollection proSetIdCol1 =
                                PropertyDataServices.GetAllPropertySetsUsingDefinition(
                                    idProSetDef, false);
                            // プロパティセット定義IDを使用したキーリストプロパティセットが存在しない場合
                            if (proSetIdCol1.Count < 1)
                            {
                                log = new Log
                                {
                                    CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                    FileType = Log.FILE_TYPE.AssignCond,
                                    ErrMsg = $"キーリストプロパティセット[" +
                                        $"{lstProSetDefName}]が" +
                                        $"図面上に存在しません。" +
                                        $"キーリストプロパティセットへの値設定はスキップされました。",
                                };
                                logs.Add(log);
                                continue;
                            }
                            // プロパティ定義名
                            string strProDefName = ctrlData.AssignCondDefInfo.Item1;
                            // 対象欄ヘッダ名
                            string strColName = ctrlData.AssignCondDefInfo.Item2;
                            // プロパティセット定義取得
                            ObjectId idProSetDef1 = dictProSetDef.GetAt(strProDefName);
                            PropertySetDefinition proSetDef1 = tr.GetObject(idProSetDef1,
                                OpenMode.ForRead) as PropertySetDefinition;
                            // 図面上の対象プロパティセット定義を使用したプロパティセットの一覧
                            ObjectIdCollection dwgUseProSetIdCol = PropertyDataServices.
                                GetAllPropertySetsUsingDefinition(idProSetDef1, false);

                            // 対象オブジェクトとオブジェクトタイプの辞書登録
                            // キーは対象プロパティ値とオブジェクトタイプ（Xmlのターゲットオブジェクトタイプ）
                            // 値はキーリストの行番号
                            Dictionary<(string, string), int> dictProDatasAndRowNum = new();
                            for (int j = intStCol_HeaderRow.Item1;
                                j <= arrObjDatas.GetLength(0); j++)
                            {
                                if (arrObjDatas[j, intStCol_HeaderRow.Item2] == null
                                    || Common.IsNullOrWhiteSpace(
                                        arrObjDatas[j, intStCol_HeaderRow.Item2]))
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"{ctrlData.AssignCondDefInfo.Item2}欄が空欄です。" +
                                            $"この行のキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }
                                if (arrObjDatas[j, intStCol_HeaderRow.Item2 + 1] == null
                                    || Common.IsNullOrEmpty(
                                        arrObjDatas[j, intStCol_HeaderRow.Item2 + 1]))
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"オブジェクト欄が空欄です。" +
                                            $"この行のキーリストプロパティセット[{lstProSetDefName}]への" +
                                            "値設定はスキップされました。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }

                                // オブジェクト欄の値チェック
                                AssignCondData.OBJ_TYPE objType =
                                    AssignCondData.ConvertObjType(
                                        xmlData,
                                        arrObjDatas[j, intStCol_HeaderRow.Item2 + 1].ToString());
                                if (objType == AssignCondData.OBJ_TYPE.None)
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = "オブジェクト欄の入力が正しくありません。" +
                                            $"この行のキーリストプロパティセット[{lstProSetDefName}]への" +
                                            "値設定はスキップされました。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }
                                // 該当オブジェクトタイプに合わせた
                                // ターゲットオブジェクトタイプリスト
                                List<string> strTargetObjs =
                                    AssignCondData.GetTargetObj_ProSetDef(objType).ToList();
                                foreach (string strTargetObj in strTargetObjs)
                                {
                                    // Add throws on a repeated key, so the same condition value
                                    // with an overlapping object type must not appear on two rows
                                    // of one sheet. The exception leaves the method after the
                                    // finally block updates progress.
                                    dictProDatasAndRowNum.Add(
                                        (arrObjDatas[j, intStCol_HeaderRow.Item2].ToString(), strTargetObj),
                                        j);
                                }
                            }

                            // This walks the sets of the condition definition, not the key-list
                            // sets. An object is written only if it carries both sets.
                            foreach (ObjectId idDwgUseProSet in dwgUseProSetIdCol)
                            {
                                PropertySet proSet = tr.GetObject(idDwgUseProSet,
                                    OpenMode.ForRead) as PropertySet;
                                DBObject objTmp = tr.GetObject(proSet.ObjectAttachedTo,
                                    OpenMode.ForRead);
                                // プロパティセットリスト
                                ObjectIdCollection proSetIdCol =
                                    PropertyDataServices.GetPropertySetDefinitionsUsed(objTmp);
                                // 図面上のオブジェクトにキーリストプロパティセットがない場合はスキップ
                                if (!proSetIdCol.Contains(idProSetDef))
                                {
                                    continue;
                                }

                                // 対象のプロパティIDを取得
                                int intProOfPid = proSet.PropertyNameToId(strColName);

                                // プロパティの値取得
                                PropertyValueUnitPair proValuePair =
                                    proSet.GetValueAndUnitAt(intProOfPid);
                                // キーリスト
                                if (proValuePair.Value == null
                                    || Common.IsNullOrEmpty(proValuePair.Value))
                                {
                                    continue;
                                }
                                // Matching compares the value's string form with the cell's string
                                // form, using the default case-sensitive comparison. A number
                                // formatted differently in the sheet and in the drawing does not
                                // match.
                                string strProVal = proValuePair.Value.ToString();
                                // The class name from GetRXClass must equal one of the strings
                                // returned by GetTargetObj_ProSetDef, or the object is never
                                // matched.
                                if (!dictProDatasAndRowNum.ContainsKey((strProVal, objTmp.GetRXClass().Name)))
                                {
                                    continue;
                                }
                                ObjectId idLstProSet =
                                    PropertyDataServices.GetPropertySet(objTmp, idProSetDef);

                                // 設定対象オブジェクトの取得
                                PropertySet propertySet = tr.GetObject(idLstProSet,
                                    OpenMode.ForWrite) as PropertySet;

                                // キーリストプロパティへの値設定
                                SetData_LstProSet(
                                    propertySet,
                                    arrObjDatas,
                                    dictProDatasAndRowNum[(strProVal, objTmp.GetRXClass().Name)],
                                    dictColAndColName);
                            }
                            break;
                    }
                }
                finally
                {
                    // UpdatePrgValue returning false means the user cancelled. The flag is read
                    // after the finally block, because returning from inside finally is not
                    // allowed.
                    if (!formPrg.UpdatePrgValue())
                    {
                        bCanceled = true;
                    }
                }
                if (bCanceled)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// キーリストプロパティセットへの値設定(K0004 選択図形から作成)
        ///　・キーリストプロパティセットが数量に紐づく場合は別のメソッドを使用する
        /// </summary>
        /// <param name="dictGrpAndLstProSets">k=制御ファイルグループ名 v=KL名とオブジェクトタイプのタプルをキーにしたオブジェクトIDリスト</param>
        public static bool SetLstProSetVals(
            FormProgress_CreateDefs formPrg,
            Editor ed,
            Transaction tr,
            XmlData xmlData,
            DictionaryPropertySetDefinitions dictProSetDef,
            List<CtrlData_CreateDef> ctrlDatas,
            List<string> strTargetGrps,
            Dictionary<string, object[,]> dictKeyLstSheetAndDatas,
            Dictionary<
                string,
                Dictionary<(string, AssignCondData.OBJ_TYPE),
                List<ObjectId>>> dictGrpAndLstProSets,
            out List<Log> logs)
        {
            logs = new List<Log>();
            Log log = null;
            bool bCanceled = false;
            formPrg.InitPrgValue(strTargetGrps.Count);
            formPrg.NowAction(FormProgress_CreateDefs.ACTION.SetLstProVals);

            foreach (CtrlData_CreateDef ctrlData in ctrlDatas)
            {
                if (!strTargetGrps.Contains(ctrlData.GrpName))
                {
                    continue;
                }
                try
                {
                    formPrg.NowGrp(ctrlData.GrpName);
                    // キーリストプロパティセット定義名
                    string lstProSetDefName = GetLstProSetDefName(xmlData, ctrlData.GrpName);
                    // キーリストプロパティセット定義がない場合
                    // スキップして次の制御ファイルグループをチェック
                    if (!dictProSetDef.Has(lstProSetDefName, tr))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.Ctrl,
                            RowNum = ctrlData.RowNum,
                            ErrMsg = $"キーリスト定義[{lstProSetDefName}]が作成されていません。" +
                                $"キーリストプロパティセット[{lstProSetDefName}]への値設定は" +
                                $"スキップされました。",
                        };
                        logs.Add(log);
                        continue;
                    }
                    // プロパティセット定義取得
                    ObjectId idProSetDef = dictProSetDef.GetAt(lstProSetDefName);

                    if (!dictKeyLstSheetAndDatas.ContainsKey(ctrlData.GrpName))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.KeyLst,
                            ErrMsg = $"キーリストファイルのグループ[{ctrlData.GrpName}]のデータを" +
                                $"取得できませんでした。" +
                                $"キーリストプロパティセット[{lstProSetDefName}]への値設定は" +
                                $"スキップされました。",
                        };
                        logs.Add(log);
                        continue;
                    }
                    object[,] arrObjDatas = dictKeyLstSheetAndDatas[ctrlData.GrpName];
                    // シートのフォーマットチェック
                    if (!DataConv.CheckKeyLstSheetFormat(
                        arrObjDatas, xmlData, ctrlData,
                        out (int, int) intStCol_HeaderRow, out string strErrMsg))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.KeyLst,
                            SheetName = ctrlData.GrpName,
                            ErrMsg = strErrMsg +
                                $"キーリストプロパティセット[{lstProSetDefName}]への値設定は" +
                                $"スキップされました。",
                        };
                        logs.Add(log);
                        continue;
                    }

                    // key=列番号（1始まり） value=列名
                    Dictionary<int, string> dictColAndColName = new();
                    // プロパティセット定義取得
                    PropertySetDefinition proSetDef = tr.GetObject(idProSetDef,
                        OpenMode.ForRead) as PropertySetDefinition;
                    // プロパティ定義一覧
                    PropertyDefinitionCollection proDefs = proSetDef.Definitions;
                    // 「レイヤ名称」「オブジェクト」の直後から列名チェック
                    for (int j = intStCol_HeaderRow.Item2 + 2;
                        j <= arrObjDatas.GetLength(1); j++)
                    {
                        // 対象の列名チェック
                        if (arrObjDatas[intStCol_HeaderRow.Item1 - 1, j] == null
                            || Common.IsNullOrEmpty(
                                arrObjDatas[intStCol_HeaderRow.Item1 - 1, j]))
                        {
                            log = new Log
                            {
                                FileType = Log.FILE_TYPE.KeyLst,
                                SheetName = ctrlData.GrpName,
                                ColNum = j,
                                ErrMsg = $"列名が空欄です。" +
                                    $"この列のキーリストプロパティへの値設定はスキップされました。",
                            };
                            logs.Add(log);
                            continue;
                        }
                        var OrgStrCol = arrObjDatas[
                            intStCol_HeaderRow.Item1 - 1, j].ToString();
                        if (proDefs.IndexOf(OrgStrCol) < 0)
                        {
                            log = new Log
                            {
                                FileType = Log.FILE_TYPE.KeyLst,
                                SheetName = ctrlData.GrpName,
                                ColNum = j,
                                ErrMsg = $"対象キーリスト定義[{lstProSetDefName}]に" +
                                    $"列名[{OrgStrCol}]のプロパティ定義はありません。" +
                                    $"この列のキーリストプロパティへの値設定はスキップされました。",
                            };
                            logs.Add(log);
                            continue;
                        }
                        // 値設定の対象列を辞書登録
                        dictColAndColName.Add(j, OrgStrCol);
                    }
                    // 図面上のキーリストプロパティセットの定義の定義上の
                    // プロパティ登録漏れの警告
                    foreach (PropertyDefinition proDef in proDefs)
                    {
                        if (!dictColAndColName.ContainsValue(proDef.Name))
                        {
                            // キーリストファイルのシートに列が存在しない場合はログ出力して次
                            log = new Log
                            {
                                FileType = Log.FILE_TYPE.KeyLst,
                                SheetName = ctrlData.GrpName,
                                ErrMsg = $"キーリストファイルシート[{ctrlData.GrpName}]に" +
                                    $"対象キーリストプロパティ[{proDef.Name}]の列が存在しません。" +
                                    $"このキーリストプロパティへの値設定はスキップされました。",
                            };
                            logs.Add(log);
                        }
                    }

                    // 設定対象キーリストプロパティセットが図面上に存在するかチェック
                    switch (ctrlData.AssignCondType)
                    {
                        // レイヤとオブジェクトで絞る場合
                        case CtrlData_CreateDef.ASSIGN_COND_TYPE.Lyr:
                            // A missing map, or a group with no entry, means no key-list set was
                            // collected for it. This is logged against the control row and the
                            // whole group is skipped.
                            if (dictGrpAndLstProSets == null
                                || !dictGrpAndLstProSets.ContainsKey(ctrlData.GrpName))
                            {
                                log = new Log
                                {
                                    FileType = Log.FILE_TYPE.Ctrl,
                                    RowNum = ctrlData.RowNum,
                                    ErrMsg = $"キーリストプロパティセット[{lstProSetDefName}]が" +
                                        $"図面上に存在しません。" +
                                        $"キーリストプロパティセット[{lstProSetDefName}]への値設定は" +
                                        $"スキップされました。",
                                };
                                logs.Add(log);
                                continue;
                            }
                            // KL名とオブジェクトタイプのタプルをキーにしたオブジェクトIDリスト
                            Dictionary<
                                (string, AssignCondData.OBJ_TYPE),
                                List<ObjectId>> dictLstAndLstProSets =
                                dictGrpAndLstProSets[ctrlData.GrpName];
                            // The same completed-count display rule applies here. It is left
                            // visible if the loop returns on cancel.
                            formPrg.IsVisible_CompletedNum = true;
                            // エラー行を飛ばしたレイヤとオブジェクトを
                            // アプリケーションデータに保持したオブジェクトの取得
                            for (int j = intStCol_HeaderRow.Item1;
                                j <= arrObjDatas.GetLength(0); j++)
                            {
                                if (arrObjDatas[j, intStCol_HeaderRow.Item2] == null
                                    || Common.IsNullOrWhiteSpace(
                                        arrObjDatas[j, intStCol_HeaderRow.Item2]))
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"レイヤ名称欄が空欄です。" +
                                            $"この行のオブジェクトのキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。",
                                    };
                                    logs.Add(log);
                                    continue;
                                }
                                if (arrObjDatas[j, intStCol_HeaderRow.Item2 + 1] == null
                                    || Common.IsNullOrEmpty(
                                        arrObjDatas[j, intStCol_HeaderRow.Item2 + 1]))
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"オブジェクト欄が空欄です。" +
                                            $"この行のオブジェクトのキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。",
                                    };
                                    logs.Add(log);
                                    continue;
                                }

                                // The layer text is taken as written, without trimming, so it must
                                // equal the layer part of the map key exactly.
                                string strLyr = arrObjDatas[j, intStCol_HeaderRow.Item2].ToString();
                                // レイヤ・オブジェクトに一致するオブジェクトの選択
                                AssignCondData.OBJ_TYPE objType =
                                    AssignCondData.ConvertObjType(
                                        xmlData,
                                        arrObjDatas[j, intStCol_HeaderRow.Item2 + 1].ToString());
                                if (objType == AssignCondData.OBJ_TYPE.None)
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"オブジェクト欄の入力が正しくありません。" +
                                            $"この行のオブジェクトのキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。",
                                    };
                                    logs.Add(log);
                                    continue;
                                }
                                // The map key is the layer text plus the parsed object type. A row
                                // whose pair was not collected is logged as having no matching
                                // objects.
                                if (!dictLstAndLstProSets.ContainsKey((strLyr, objType)))
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"条件に一致するオブジェクトがありません。" +
                                            $"この行のオブジェクトのキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。",
                                    };
                                    logs.Add(log);
                                    continue;
                                }
                                List<ObjectId> lstObjIds = dictLstAndLstProSets[(strLyr, objType)];

                                // The ids in this list are opened directly as property sets. They
                                // must be ids of key-list property sets, not of the drawing
                                // objects themselves.
                                foreach (ObjectId objId in lstObjIds)
                                {
                                    try
                                    {
                                        // 設定対象オブジェクトの取得
                                        PropertySet propertySet = tr.GetObject(objId,
                                            OpenMode.ForWrite) as PropertySet;

                                        // キーリストプロパティへの値設定
                                        SetData_LstProSet(
                                            propertySet, arrObjDatas, j, dictColAndColName);
                                    }
                                    finally
                                    {
                                        // Progress counts each id in the list, and cancellation is
                                        // checked after each write.
                                        if (!formPrg.UpdateCompletedNum())
                                        {
                                            bCanceled = true;
                                        }
                                    }
                                    if (bCanceled)
                                    {
                                        return false;
                                    }
                                }
                            }
                            formPrg.IsVisible_CompletedNum = false;
                            break;
                        // プロパティセット定義で絞る場合
                        case CtrlData_CreateDef.ASSIGN_COND_TYPE.ProSetDef:
                            // プロパティセット定義IDを取得
                            ObjectIdCollection proSetIdCol1 =
                                PropertyDataServices.GetAllPropertySetsUsingDefinition(
                                    idProSetDef, false);
                            // プロパティセット定義IDを使用したキーリストプロパティセットが存在しない場合
                            if (proSetIdCol1.Count < 1)
                            {
                                log = new Log
                                {
                                    CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                    FileType = Log.FILE_TYPE.AssignCond,
                                    ErrMsg = $"キーリストプロパティセット[" +
                                    $"{lstProSetDefName}]が" +
                                    $"図面上に存在しません。" +
                                    "キーリストプロパティセットへの値設定はスキップされました。",
                                };
                                logs.Add(log);
                                continue;
                            }
                            // プロパティ定義名
                            string strProDefName = ctrlData.AssignCondDefInfo.Item1;
                            // 対象欄ヘッダ名
                            string strColName = ctrlData.AssignCondDefInfo.Item2;
                            // プロパティセット定義取得
                            ObjectId idProSetDef1 = dictProSetDef.GetAt(strProDefName);
                            PropertySetDefinition proSetDef1 = tr.GetObject(idProSetDef1,
                                OpenMode.ForRead) as PropertySetDefinition;
                            // 図面上の対象プロパティセット定義を使用したプロパティセットの一覧
                            ObjectIdCollection dwgUseProSetIdCol = PropertyDataServices.
                                GetAllPropertySetsUsingDefinition(idProSetDef1, false);

                            // 対象オブジェクトとオブジェクトタイプの辞書登録
                            // キーは対象プロパティ値とオブジェクトタイプ（Xmlのターゲットオブジェクトタイプ）
                            // 値はキーリストの行番号
                            Dictionary<(string, string), int> dictProDatasAndRowNum = new();
                            for (int j = intStCol_HeaderRow.Item1;
                                j <= arrObjDatas.GetLength(0); j++)
                            {
                                if (arrObjDatas[j, intStCol_HeaderRow.Item2] == null
                                    || Common.IsNullOrWhiteSpace(
                                        arrObjDatas[j, intStCol_HeaderRow.Item2]))
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"{ctrlData.AssignCondDefInfo.Item2}欄が空欄です。" +
                                            $"この行のキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }
                                if (arrObjDatas[j, intStCol_HeaderRow.Item2 + 1] == null
                                    || Common.IsNullOrEmpty(
                                        arrObjDatas[j, intStCol_HeaderRow.Item2 + 1]))
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"オブジェクト欄が空欄です。" +
                                            $"この行のキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }

                                // オブジェクト欄の値チェック
                                AssignCondData.OBJ_TYPE objType =
                                    AssignCondData.ConvertObjType(
                                        xmlData,
                                        arrObjDatas[j, intStCol_HeaderRow.Item2 + 1].ToString());
                                if (objType == AssignCondData.OBJ_TYPE.None)
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.KeyLst,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = j,
                                        ErrMsg = $"オブジェクト欄の入力が正しくありません。" +
                                            $"この行のキーリストプロパティセット[{lstProSetDefName}]への" +
                                            $"値設定はスキップされました。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }
                                // 該当オブジェクトタイプに合わせた
                                // ターゲットオブジェクトタイプリスト
                                List<string> strTargetObjs =
                                    AssignCondData.GetTargetObj_ProSetDef(objType).ToList();
                                foreach (string strTargetObj in strTargetObjs)
                                {
                                    dictProDatasAndRowNum.Add(
                                        (arrObjDatas[j, intStCol_HeaderRow.Item2].ToString(), strTargetObj),
                                        j);
                                }
                            }

                            // As in the overload above, only objects that carry both the condition
                            // set and the key-list set receive values.
                            foreach (ObjectId idDwgUseProSet in dwgUseProSetIdCol)
                            {
                                PropertySet proSet = tr.GetObject(idDwgUseProSet,
                                    OpenMode.ForRead) as PropertySet;
                                DBObject objTmp = tr.GetObject(proSet.ObjectAttachedTo,
                                    OpenMode.ForRead);
                                // プロパティセットリスト
                                ObjectIdCollection proSetIdCol =
                                    PropertyDataServices.GetPropertySetDefinitionsUsed(objTmp);
                                // 図面上のオブジェクトにキーリストプロパティセットがない場合はスキップ
                                if (!proSetIdCol.Contains(idProSetDef))
                                {
                                    continue;
                                }

                                // 対象のプロパティIDを取得
                                int intProOfPid = proSet.PropertyNameToId(strColName);

                                // プロパティの値取得
                                PropertyValueUnitPair proValuePair =
                                    proSet.GetValueAndUnitAt(intProOfPid);
                                // キーリスト
                                if (proValuePair.Value == null
                                    || Common.IsNullOrEmpty(proValuePair.Value))
                                {
                                    continue;
                                }
                                string strProVal = proValuePair.Value.ToString();
                                // The key is the condition value's string form plus the object's
                                // runtime class name. Both must match a row that was registered
                                // above.
                                if (!dictProDatasAndRowNum.ContainsKey((strProVal, objTmp.GetRXClass().Name)))
                                {
                                    continue;
                                }
                                ObjectId idLstProSet =
                                    PropertyDataServices.GetPropertySet(objTmp, idProSetDef);

                                // 設定対象オブジェクトの取得
                                PropertySet propertySet = tr.GetObject(idLstProSet,
                                    OpenMode.ForWrite) as PropertySet;

                                // キーリストプロパティへの値設定
                                SetData_LstProSet(
                                    propertySet,
                                    arrObjDatas,
                                    dictProDatasAndRowNum[(strProVal, objTmp.GetRXClass().Name)],
                                    dictColAndColName);
                            }
                            break;
                    }
                }
                finally
                {
                    if (!formPrg.UpdatePrgValue())
                    {
                        bCanceled = true;
                    }
                }
                if (bCanceled)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///　オブジェクトキー作成
        /// </summary>
        /// <param name="strDocFileName">図面ファイル名（拡張子なし)</param>
        /// <param name="strHndl">オブジェクトハンドル（文字列)</param>
        private static string GetObjKey(
            XmlData xmlData, string strDocFileName, string strHndl)
        {
            return strDocFileName + xmlData.Delimiter.ObjKey + strHndl;
        }

        /// <summary>
        /// キーリストプロパティセットへの値設定
        /// </summary>
        private static void SetData_LstProSet(
            PropertySet lstProSet, object[,] objDatas, int nRowNum,
            Dictionary<int, string> dictColAndColName)
        {
            foreach (KeyValuePair<int, string> colAndColName in dictColAndColName)
            {
                int col = colAndColName.Key;
                // The row index is a sheet row number, and the column index is a 1-based sheet
                // column taken from dictColAndColName.
                var val = objDatas[nRowNum, col];
                // 値チェック
                if (val == null || Common.IsNullOrWhiteSpace(val))
                {
                    continue;
                }
                // プロパティ値設定
                int proOfPid = lstProSet.PropertyNameToId(colAndColName.Value);
                // The data type is read from the set's own data for that property, so it reflects
                // the definition as stored in the drawing.
                PropertySetData proSetData = lstProSet.GetPropertySetDataAt(proOfPid);
                // 文字列型の場合
                if (proSetData.DataType == DataType.Text)
                {
                    // The cell value is stored as its string form. For example, a numeric cell of
                    // 12.5 is stored as "12.5".
                    lstProSet.SetAt(proOfPid, val.ToString());
                }
            }
        }
    }
}
