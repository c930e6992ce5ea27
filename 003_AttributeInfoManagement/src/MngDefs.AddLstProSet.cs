using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;

using System.Collections.Generic;
using Autodesk.Aec.PropertyData.DatabaseServices;
using AttributeInfoManagement.Data;


namespace AttributeInfoManagement
{
    internal partial class MngDefs
    {
        #region MakeTypedVals
        ///<summary>
        /// 指定した属性付与対象オブジェクト群についてのフィルターを取得する処理
        ///</summary>
        ///<returns></returns>
        private static bool AddTypedVals_ObjTypes
            (
                List<TypedValue> typedVals,
                List<AssignCondData.OBJ_TYPE> targetObjs
            )
        {
            // Opens an OR group whose closing "OR>" is appended only when at least one type
            // condition was added. On false, the list is left with an unmatched "<OR", so the
            // caller must not pass it to a selection as it stands.
            typedVals.Add(new TypedValue((int)DxfCode.Operator, "<OR"));
            // Count right after the opening operator; if no element is added past this point, no
            // target type produced a condition.
            int num = typedVals.Count;

            foreach (var target in targetObjs)
            {
                switch (target)
                {
                    // A plain polyline can be stored either as a lightweight polyline or as a 2D
                    // polyline, so both DXF names are matched. The 2D form is accepted only when
                    // its flags say it is a planar polyline.
                    case AssignCondData.OBJ_TYPE.Polyline:
                        // Polylineは、頂点の位置によって以下のクラスに分類されるためそれぞれ設定する
                        // AcDbPolyline
                        // AcDb2dPolyline
                        //   かつ
                        //   頂点位置が平面ポリラインによるもの

                        typedVals.Add(new TypedValue((int)DxfCode.Start,
                            RXObject.GetClass(typeof(Polyline)).DxfName));

                        // The 2D polyline branch is an AND group: the class name must match and
                        // the flag test that follows must fail.
                        typedVals.Add(new TypedValue((int)DxfCode.Operator, "<AND"));
                        typedVals.Add(new TypedValue((int)DxfCode.Start,
                            RXObject.GetClass(typeof(Polyline2d)).DxfName));
                        // NOT wraps the bitwise test so that 2D polylines with any of the tested
                        // flag bits set are excluded.
                        typedVals.Add(new TypedValue((int)DxfCode.Operator, "<NOT"));

                        // "&" is a bitwise-AND test on the next group code: it matches when the
                        // entity's group 70 value shares any bit with the mask.
                        typedVals.Add(new TypedValue((int)DxfCode.Operator, "&"));
                        // Group 70 is the polyline flag word; mask 120 is 8+16+32+64, so any of
                        // those four bits set rules the 2D polyline out.
                        typedVals.Add(new TypedValue(70, 120));
                        typedVals.Add(new TypedValue((int)DxfCode.Operator, "NOT>"));
                        // Closes the 2D polyline AND group; the NOT must already be closed,
                        // because the filter operators nest strictly.
                        typedVals.Add(new TypedValue((int)DxfCode.Operator, "AND>"));

                        break;
                    // A 3D polyline counts only when flag bit 8 is set in group 70, so the class
                    // name and the bit test are ANDed.
                    case AssignCondData.OBJ_TYPE.Polyline3D:
                        // 以下のクラスかつ、フラグが規定値
                        // AcDb3dPolyline

                        typedVals.Add(new TypedValue((int)DxfCode.Operator, "<AND"));

                        typedVals.Add(new TypedValue((int)DxfCode.Start,
                            RXObject.GetClass(typeof(Polyline3d)).DxfName));

                        // Bitwise test on group 70 against mask 8; a value such as 9 (closed plus
                        // bit 8) matches, and 1 does not.
                        typedVals.Add(new TypedValue((int)DxfCode.Operator, "&"));
                        typedVals.Add(new TypedValue(70, 8));
                        typedVals.Add(new TypedValue((int)DxfCode.Operator, "AND>"));

                        break;
                    default:
                        // All other types map to one or more DXF class names. An empty result adds
                        // nothing and leaves the OR group without that type.
                        var dxfNames = AssignCondData.GetTargetObj_Filter(target);
                        foreach (string dxfName in dxfNames)
                        {
                            typedVals.Add(new TypedValue((int)DxfCode.Start, dxfName));
                        }
                        break;
                }

            }
            // Nothing was added after the opening "<OR", so the group would be empty. The caller
            // is told no type filter could be made.
            if (typedVals.Count <= num)
            {
                return false;
            }
            // Closes the OR group opened at the top; it must come after every type condition.
            typedVals.Add(new TypedValue((int)DxfCode.Operator, "OR>"));

            return true;

        }
        #endregion


        /// <summary>
        /// Selects every object in the drawing that matches the filter. Returns false when the
        /// selection is not OK, has no result, or is empty, and objIds may then be null.
        /// </summary>
        public static bool GetObjIds
            (
                Editor ed,
                TypedValue[] typedVals,
                out ObjectId[] objIds
            )
        {
            objIds = null;

            // The filter array must be balanced; every "<OR" or "<AND" needs its closing operator,
            // or the selection does not succeed.
            var sf = new SelectionFilter(typedVals);

            var values = ed.SelectAll(sf);
            // SelectAll reports a non-OK status when nothing matches, so "no objects" and a failed
            // selection both come back as false.
            if (values.Status != PromptStatus.OK || values.Value == null)
            {
                return false;
            }

            objIds = values.Value.GetObjectIds();
            // Kept as a further guard so that callers can rely on true meaning at least one id.
            if (objIds.Count() < 1) { return false; }

            return true;
        }


        /// <summary>
        /// Turns a hexadecimal handle string into an ObjectId in this database. On any failure it
        /// returns false with a message and leaves objId as ObjectId.Null.
        /// </summary>
        public static bool GetObjId
            (
                Database db,
                string strHndl,
                out ObjectId objId,
                out string strErrMsg
            )
        {
            objId = ObjectId.Null;
            strErrMsg = "";

            try
            {
                // Handles are written in hexadecimal, so base 16 is used; "1A" becomes 26. A null
                // string converts to 0 here rather than throwing.
                long lHandle = Convert.ToInt64(strHndl, 16);
                var handle = new Handle(lHandle);

                // The first false means erased objects are not looked up. A handle with no object
                // makes this call throw, which the catch turns into the error message.
                objId = db.GetObjectId(false, handle, 0);
            }
            catch
            {
                // おそらくハンドルが存在しない場合を通る
                strErrMsg = "オブジェクトハンドル[" + strHndl + "]が正しくない、あるいは図面上に存在しません。";
                // Bad hex text, overflow and handles not found all end up here with the same
                // message.
                return false;
            }
            return true;
        }

        /// <summary>
        /// キーリストの属性付与対象オブジェクトのプロパティセット定義付与処理
        /// </summary>
        /// <returns>
        /// true:正常終了
        /// false:異常終了
        /// </returns>
        public static bool AddLstProSet
            (
                FormProgress_CreateDefs formPrg,
                Editor ed,
                Transaction tr,
                XmlData xmlData,
                DictionaryPropertySetDefinitions dictProSetDef,
                List<CtrlData_CreateDef> ctrlDatas,
                List<string> strTargetGrps,
                bool bIsReasgData,
                out List<Log> logs
            )
        {
            // Logs collect each skipped group or row; processing goes on past them, so true can
            // still come with a non-empty log list.
            logs = new List<Log>();
            Log log = null;
            bool bIsCancel = false;

            // プログレスバーのカウンターを再設定
            formPrg.InitPrgValue(strTargetGrps.Count);

            // 実行中処理をセットする
            formPrg.NowAction(FormProgress_CreateDefs.ACTION.AddLstProSet);

            // The progress bar was sized to the number of target groups. Only groups in that list
            // reach the try, so each counted group advances it once.
            foreach (var ctrlData in ctrlDatas)
            {
                // Groups not selected for this run are skipped before the try, so they do not
                // advance the progress bar.
                if (!strTargetGrps.Contains(ctrlData.GrpName))
                {
                    continue;
                }
                // The finally below advances progress even when a group is skipped by continue or
                // throws, keeping the count in step and letting a cancel be seen.
                try
                {
                    // 実行中グループをセットする
                    formPrg.NowGrp(ctrlData.GrpName);

                    // キーリストプロパティセット定義を取得する
                    var strLstProSet = GetLstProSetDefName(xmlData, ctrlData.GrpName);
                    // Without the key-list definition in the drawing there is nothing to attach,
                    // so the whole group is logged and skipped.
                    if (!dictProSetDef.Has(strLstProSet, tr))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.Ctrl,
                            RowNum = ctrlData.RowNum,
                            ErrMsg =
                            $"キーリスト定義[{strLstProSet}]が作成されていません。" +
                            $"オブジェクトへのキーリストプロパティセット[{strLstProSet}]の追加は" +
                            $"スキップされました。"
                        };
                        logs.Add(log);
                        continue;
                    }

                    var objIdLstProSet = dictProSetDef.GetAt(strLstProSet);
                    // Lyr selects targets by layer and object type; ProSetDef selects objects that
                    // already carry a base property set. Any other kind is skipped without a log.
                    switch (ctrlData.AssignCondType)
                    {
                        case CtrlData.ASSIGN_COND_TYPE.Lyr:
                            {
                                // Union of objects over all condition rows; the Contains check
                                // below keeps each object once even when rows overlap.
                                var objIds = new List<ObjectId>();

                                // 条件グループ毎に条件を集計
                                foreach (var condDatas in ctrlData.DictAttrTypeAndCondDatas.Values)
                                {

                                    foreach (var condData in condDatas)
                                    {
                                        // One selection per condition row, so that a row matching
                                        // nothing is logged against its own row number.
                                        var typedVals = GetTypedVals(condData.TargetObjs, condData.Lyr);

                                        if (!GetObjIds(ed, typedVals, out var ids))
                                        {
                                            // 存在しない場合はログを出して処理終わり
                                            log = new Log
                                            {
                                                CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                                FileType = Log.FILE_TYPE.AssignCond,
                                                SheetName = ctrlData.GrpName,
                                                RowNum = condData.RowNum,
                                                ErrMsg =
                                                $"追加対象オブジェクトを取得できませんでした。" +
                                                $"この行のオブジェクトへのキーリストプロパティセット[{strLstProSet}]の" +
                                                $"追加はスキップされました。"
                                            };
                                            LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                                            logs.Add(log);
                                        }
                                        else
                                        {
                                            foreach (var id in ids)
                                            {
                                                // Linear search per id; the cost grows with the
                                                // square of the matched count on large drawings.
                                                if (!objIds.Contains(id))
                                                {
                                                    objIds.Add(id);
                                                }
                                            }

                                        }
                                    }
                                }

                                // Every row found nothing; this group-level log has no row number
                                // because it covers the whole group.
                                if (objIds.Count < 1)
                                {
                                    // 条件に一致するオブジェクトを取得できなかたときlog出して処理終わり
                                    log = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = Log.FILE_TYPE.AssignCond,
                                        SheetName = ctrlData.GrpName,
                                        ErrMsg =
                                        $"追加対象オブジェクトを取得できませんでした。" +
                                        $"オブジェクトへのキーリストプロパティセット[{strLstProSet}]の" +
                                        $"追加はスキップされました。"
                                    };
                                    LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                                    logs.Add(log);

                                    continue;
                                }


                                foreach (var obj in objIds)
                                {
                                    // Opened for write because a property set may be attached to
                                    // it.
                                    var ent = tr.GetObject(obj, OpenMode.ForWrite);
                                    var objIdsHoged = PropertyDataServices.GetPropertySetDefinitionsUsed(ent);

                                    // Skipping objects that already use the definition keeps
                                    // reruns from attaching a second key-list set.
                                    if (objIdsHoged.Contains(objIdLstProSet))
                                    {
                                        // 既にキーリスト定義が使用されていれば何もする必要はない
                                        continue;
                                    }
                                    PropertyDataServices.AddPropertySet(ent, objIdLstProSet);

                                }

                                break;
                            }
                        case CtrlData.ASSIGN_COND_TYPE.ProSetDef:
                            {
                                #region プロパティセット定義名称に設定がある時の処理
                                // Item1 is the base property set definition name and Item2 the
                                // property within it; objects that carry the base set are the
                                // targets.
                                var strProSetObjBase = ctrlData.AssignCondDefInfo.Item1;
                                var strProDefObjBase = ctrlData.AssignCondDefInfo.Item2;

                                if (!dictProSetDef.Has(strProSetObjBase, tr))
                                {
                                    // プロパティセット定義が存在しない場合は、ログを出して処理を飛ばす
                                    log = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = Log.FILE_TYPE.AssignCond,
                                        SheetName = ctrlData.GrpName,
                                        ErrMsg =
                                        $"属性付与基準となるプロパティセット定義[{strProSetObjBase}]が" +
                                        $"図面上に存在しません。" +
                                        $"オブジェクトへのキーリストプロパティセット[{strLstProSet}]の" +
                                        $"追加はスキップされました。"
                                    };
                                    LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                                    logs.Add(log);
                                    continue;

                                }
                                var idProSet = dictProSetDef.GetAt(strProSetObjBase);
                                var proSetDef = tr.GetObject(idProSet, OpenMode.ForRead) as PropertySetDefinition;
                                // IndexOf gives a negative value when the named property is absent
                                // from the base definition.
                                var idxDef = proSetDef.Definitions.IndexOf(strProDefObjBase);

                                if (idxDef<0)
                                {
                                    // プロパティ定義が存在しない場合は、ログを出して処理を飛ばす
                                    log = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = Log.FILE_TYPE.AssignCond,
                                        SheetName = ctrlData.GrpName,
                                        ErrMsg =
                                        $"属性付与基準となるプロパティセット定義[{strProSetObjBase}]に" +
                                        $"プロパティ定義[{strProDefObjBase}]が存在しません。" +
                                        $"キーリストテンプレートファイルへのグループ[{ctrlData.GrpName}]のシート出力は" +
                                        $"スキップされました。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }

                                // The key-list definition's AppliesTo filter limits which classes
                                // can receive it, so objects outside it are left alone.
                                var proSetLst = tr.GetObject(dictProSetDef.GetAt(strLstProSet),
                                    OpenMode.ForRead) as PropertySetDefinition;

                                var appliesFilter = proSetLst.AppliesToFilter;


                                // Every property set instance built from the base definition; each
                                // leads to the object it is attached to.
                                var idProSets = PropertyDataServices.GetAllPropertySetsUsingDefinition(idProSet, false);

                                bool bIsExist = false;

                                foreach (ObjectId idProSet0 in idProSets)
                                {
                                    var proSet = tr.GetObject(idProSet0, OpenMode.ForRead) as PropertySet;
                                    // Opened for read, yet AddPropertySet is used on it below; the
                                    // attach relies on the object being writable through that
                                    // call.
                                    var obj = tr.GetObject(proSet.ObjectAttachedTo, OpenMode.ForRead);
                                    var objIdsHoged = PropertyDataServices.GetPropertySetDefinitionsUsed(obj);

                                    // An object that already has the key-list set counts as a
                                    // target found, so a rerun is not logged as finding nothing.
                                    if (objIdsHoged.Contains(objIdLstProSet))
                                    {
                                        bIsExist = true;
                                    }
                                    else if (appliesFilter.Contains(obj.GetRXClass().Name))
                                    {
                                        PropertyDataServices.AddPropertySet(obj, objIdLstProSet);
                                        bIsExist = true;
                                    }
                                }

                                // The log is written only when no object already had or received
                                // the key-list set.
                                if (!bIsExist)
                                {
                                    // 対象オブジェクトが存在しない場合はログを出して処理終わり
                                    log = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = Log.FILE_TYPE.AssignCond,
                                        SheetName = ctrlData.GrpName,
                                        ErrMsg =
                                        $"追加対象オブジェクトを取得できませんでした。" +
                                        $"オブジェクトへのキーリストプロパティセット[{strLstProSet}]の" +
                                        $"追加はスキップされました。"
                                    };
                                    LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                                    logs.Add(log);
                                }


                                #endregion
                                break;
                            }
                        default:
                            continue;
                    }
                }
                finally
                {
                    // UpdatePrgValue returning false means the user cancelled; the flag is read
                    // after the finally so the group's own skip paths still move the bar.
                    if (!formPrg.UpdatePrgValue()) { bIsCancel = true; }
                }

                // Cancel ends the run at once with false. Changes already made in the transaction
                // stay for the caller to commit or abort.
                if (bIsCancel) { return false; }

            }

            return true;
        }

        /// <summary>
        /// キーリストの属性付与対象オブジェクトのプロパティセット定義付与処理
        /// 再採番時用
        /// </summary>
        /// <returns>
        /// true:正常終了
        /// false:異常終了
        /// </returns>
        public static bool AddLstProSet
            (
                FormProgress_CreateDefs formPrg,
                Editor ed,
                Transaction tr,
                XmlData xmlData,
                DictionaryPropertySetDefinitions dictProSetDef,
                List<CtrlData_CreateDef> ctrlDatas,
                List<string> strTargetGrps,
                out Dictionary<string,
                    Dictionary<(string,AssignCondData.OBJ_TYPE),
                        List<ObjectId>>> dictGrpAndLstProSets,
                out List<Log> logs
            )
        {
            dictGrpAndLstProSets = new Dictionary<string,
                Dictionary<(string,AssignCondData.OBJ_TYPE),
                    List<ObjectId>>>();
            logs = new List<Log>();
            Log log = null;
            bool bIsCancel = false;

            // プログレスバーのカウンターを再設定
            formPrg.InitPrgValue(strTargetGrps.Count);

            // 実行中処理をセットする
            formPrg.NowAction(FormProgress_CreateDefs.ACTION.AddLstProSet);

            foreach (var ctrlData in ctrlDatas)
            {
                if (!strTargetGrps.Contains(ctrlData.GrpName))
                {
                    continue;
                }
                try
                {
                    // 実行中グループをセットする
                    formPrg.NowGrp(ctrlData.GrpName);

                    // キーリストプロパティセット定義を取得する
                    var strLstProSet = GetLstProSetDefName(xmlData, ctrlData.GrpName);
                    if (!dictProSetDef.Has(strLstProSet, tr))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.Ctrl,
                            RowNum = ctrlData.RowNum,
                            ErrMsg =
                            $"キーリスト定義[{strLstProSet}]が作成されていません。" +
                            $"オブジェクトへのキーリストプロパティセット[{strLstProSet}]の追加は" +
                            $"スキップされました。"
                        };
                        logs.Add(log);
                        continue;
                    }

                    var objIdLstProSet = dictProSetDef.GetAt(strLstProSet);
                    switch (ctrlData.AssignCondType)
                    {
                        case CtrlData.ASSIGN_COND_TYPE.Lyr:
                            {
                                // 条件中のレイヤを取得する
                                var dictAssignCond = new Dictionary<string,List<AssignCondData.OBJ_TYPE>>();

                                // 条件グループ毎に条件を集計
                                foreach (var condDatas in ctrlData.DictAttrTypeAndCondDatas.Values)
                                {
                                    foreach (var condData in condDatas)
                                    {

                                        var lyr = condData.Lyr;
                                        if (!dictAssignCond.ContainsKey(lyr))
                                        {
                                            dictAssignCond.Add
                                                (
                                                    lyr,
                                                    new List<AssignCondData.OBJ_TYPE>(condData.TargetObjs)
                                                );
                                        }
                                        else
                                        {
                                            // Adds only types not already listed, so the later
                                            // type filter holds no duplicate conditions.
                                            foreach(var objType in condData.TargetObjs)
                                            {
                                                if (!dictAssignCond[lyr].Contains(objType))
                                                {
                                                    dictAssignCond[lyr].Add(objType);
                                                }
                                            }
                                        }
                                    }
                                }


                                // Rises only when the group has no condition rows, since each row
                                // adds its layer.
                                if (dictAssignCond.Count < 1)
                                {
                                    // 属性付与条件を作成できなかったときlog出して処理終わり
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.Ctrl,
                                        RowNum = ctrlData.RowNum,
                                        ErrMsg =
                                        $"キーリストプロパティセット[{strLstProSet}]の属性付与条件の作成に失敗しました。" +
                                        $"オブジェクトへのキーリストプロパティセットの追加は" +
                                        $"スキップされました。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }

                                // Filter shape: OR over layers, each an AND of the layer name and
                                // an OR of types.
                                var typedVals = new List<TypedValue> { new TypedValue((int)DxfCode.Operator, "<OR") };

                                foreach (var condLyr in dictAssignCond)
                                {
                                    typedVals.Add(new TypedValue((int)DxfCode.Operator, "<AND"));
                                    typedVals.Add(new TypedValue((int)DxfCode.LayerName, condLyr.Key));
                                    // The result is not checked; if a layer's types give no
                                    // condition, an unclosed "<OR" is left inside that AND and the
                                    // whole selection fails.
                                    AddTypedVals_ObjTypes(typedVals, condLyr.Value);
                                    typedVals.Add(new TypedValue((int)DxfCode.Operator, "AND>"));
                                }
                                typedVals.Add(new TypedValue((int)DxfCode.Operator, "OR>"));

                                if (!GetObjIds(ed, typedVals.ToArray(), out var objIds))
                                {
                                    // 条件に一致するオブジェクトを取得できなかたときlog出して処理終わり
                                    log = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = Log.FILE_TYPE.AssignCond,
                                        SheetName = ctrlData.GrpName,
                                        ErrMsg =
                                        $"属性付与条件からキーリストプロパティセット[{strLstProSet}]の" +
                                        $"追加対象オブジェクトを取得できませんでした。" +
                                        $"オブジェクトへのキーリストプロパティセットの追加はスキップされました。"
                                    };
                                    // The renumbering run always passes false here, unlike the
                                    // other overload, which passes its flag through.
                                    LogMethod.AddCorrectFormToErrMsg(log, false);
                                    logs.Add(log);

                                    continue;
                                }

                              
                                // Keyed by the entity's real layer and derived type. Layer names
                                // in the filter may be wildcards, so a key can differ from the
                                // condition's layer text.
                                var dictLyrAndLstProSet = new Dictionary<(string,AssignCondData.OBJ_TYPE), List<ObjectId>>();
                                foreach (var obj in objIds)
                                {
                                    var ent = tr.GetObject(obj, OpenMode.ForWrite);
                                    var objIdsHoged = PropertyDataServices.GetPropertySetDefinitionsUsed(ent);

                                    // Objects already carrying the key-list set are left out of
                                    // the result, so only new sets are handed back for numbering.
                                    if (objIdsHoged.Contains(objIdLstProSet))
                                    {
                                        // 既にキーリスト定義が使用されていれば何もする必要はない
                                        continue;
                                    }
                                    PropertyDataServices.AddPropertySet(ent, objIdLstProSet);
                                    // The id of the property set instance just attached, not the
                                    // definition; this is what the caller gets back.
                                    var objIdLstProSet0 = PropertyDataServices.GetPropertySet(ent, objIdLstProSet);

                                    // レイヤ・オブジェクトタイプ毎に格納する
                                    var ent0 = ent as Entity;
                                    var lyrAndObjType = (ent0.Layer, AssignCondData.ConvToObjType_FromObjId(obj));
                                    if (dictLyrAndLstProSet.ContainsKey(lyrAndObjType))
                                    {
                                        dictLyrAndLstProSet[lyrAndObjType].Add(objIdLstProSet0);
                                    }
                                    else
                                    {
                                        dictLyrAndLstProSet.Add(lyrAndObjType,
                                            new List<ObjectId> { objIdLstProSet0 });
                                    }

                                }

                                // グループ毎に辞書格納する
                                if (dictLyrAndLstProSet.Count > 0)
                                {
                                    // Add throws if a group name appears twice among ctrlDatas.
                                    // Groups with nothing newly attached have no entry.
                                    dictGrpAndLstProSets.Add(ctrlData.GrpName, dictLyrAndLstProSet);
                                }


                                break;
                            }
                        case CtrlData.ASSIGN_COND_TYPE.ProSetDef:
                            {
                                #region プロパティセット定義名称に設定がある時の処理
                                var strProSetObjBase = ctrlData.AssignCondDefInfo.Item1;
                                var strProDefObjBase = ctrlData.AssignCondDefInfo.Item2;


                                if (!dictProSetDef.Has(strProSetObjBase, tr))
                                {
                                    // プロパティセット定義が存在しない場合は、ログを出して処理を飛ばす
                                    log = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = Log.FILE_TYPE.AssignCond,
                                        SheetName = ctrlData.GrpName,
                                        ErrMsg =
                                        $"属性付与基準となるプロパティセット定義[{strProSetObjBase}]が" +
                                        $"図面上に存在しません。" +
                                        $"オブジェクトへのキーリストプロパティセット[{strLstProSet}]の" +
                                        $"追加はスキップされました。"
                                    };
                                    LogMethod.AddCorrectFormToErrMsg(log, false);
                                    logs.Add(log);
                                    continue;
                                }
                                var idProSet = dictProSetDef.GetAt(strProSetObjBase);
                                var proSetDef = tr.GetObject(idProSet, OpenMode.ForRead) as PropertySetDefinition;
                                var idxDef = proSetDef.Definitions.IndexOf(strProDefObjBase);

                                if (idxDef < 0)
                                {
                                    // プロパティ定義が存在しない場合は、ログを出して処理を飛ばす
                                    log = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = Log.FILE_TYPE.AssignCond,
                                        SheetName = ctrlData.GrpName,
                                        ErrMsg =
                                        $"属性付与基準となるプロパティセット定義[{strProSetObjBase}]に" +
                                        $"プロパティ定義[{strProDefObjBase}]が存在しません。" +
                                        $"キーリストテンプレートファイルへのグループ[{ctrlData.GrpName}]のシート出力は" +
                                        $"スキップされました。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }


                                // キーリスト定義の適用対象クラス名称群を取得する
                                var proSetLst = tr.GetObject
                                    (
                                        dictProSetDef.GetAt(strLstProSet),
                                        OpenMode.ForRead
                                    ) as PropertySetDefinition;
                                var appliesFilter = proSetLst.AppliesToFilter;


                                var idProSets = PropertyDataServices.GetAllPropertySetsUsingDefinition
                                    (
                                        idProSet,
                                        false
                                    );

                                bool bIsExist = false;

                                // Unlike the Lyr branch, sets attached here are not recorded in
                                // dictGrpAndLstProSets, so ProSetDef groups return no entry.
                                foreach (ObjectId idProSet0 in idProSets)
                                {
                                    var proSet = tr.GetObject(idProSet0, OpenMode.ForRead) as PropertySet;
                                    var obj = tr.GetObject(proSet.ObjectAttachedTo, OpenMode.ForRead);

                                    //
                                    // キーリスト定義の追加操作
                                    //
                                    var objIdsHoged = PropertyDataServices.GetPropertySetDefinitionsUsed(obj);

                                    if (objIdsHoged.Contains(objIdLstProSet))
                                    {
                                        bIsExist = true;
                                    }
                                    else if (appliesFilter.Contains(obj.GetRXClass().Name))
                                    {
                                        PropertyDataServices.AddPropertySet(obj, objIdLstProSet);
                                        bIsExist = true;
                                    }
                                }

                                if (!bIsExist)
                                {
                                    // 対象オブジェクトが存在しない場合はログを出して処理終わり
                                    log = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = Log.FILE_TYPE.AssignCond,
                                        SheetName = ctrlData.GrpName,
                                        ErrMsg =
                                        $"追加対象オブジェクトを取得できませんでした。" +
                                        $"オブジェクトへのキーリストプロパティセット[{strLstProSet}]の" +
                                        $"追加はスキップされました。"
                                    };
                                    LogMethod.AddCorrectFormToErrMsg(log, false);
                                    logs.Add(log);
                                }


                                #endregion
                                break;
                            }
                        default:
                            continue;
                    }
                }
                finally
                {
                    // A cancel from the bar is checked after each group, the same as in the other
                    // overload.
                    if (!formPrg.UpdatePrgValue()) { bIsCancel = true; }
                }

                if (bIsCancel) { return false; }

            }

            return true;
        }

    }




}
