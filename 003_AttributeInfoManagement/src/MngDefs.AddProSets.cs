/*
 * Attaches AEC property sets to drawing objects in three passes, all run inside the caller's
 * transaction. The confirmation pass adds each group's key-list set to objects preselected per
 * group. The reassignment pass adds or reuses the key-list set and fills it from the matching
 * key-list sheet row. The info pass adds each group's info property sets, either by a layer/type
 * selection filter or to objects already carrying the key-list set. Every method resolves
 * definitions by name through dictProSetDef, records problems as Log entries instead of throwing,
 * and drives the shared progress form, returning false once the user cancels. GetFileNameAndHandle
 * splits an object key into drawing file name and handle for the reassignment pass.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.Aec.Geometry;
using Autodesk.Aec.PropertyData;
using AttributeInfoManagement.Data;

using System.Xml.Serialization;
using System.ComponentModel;

using static AttributeInfoManagement.Common;

using Define = AttributeInfoManagement.MngDefs.Define;


namespace AttributeInfoManagement
{
    partial class MngDefs
    {
        /// <summary>
        /// オブジェクトに、キーリスト定義から作成したキーリストプロパティセットを追加する処理（確認モード用）
        /// </summary>
        /// <param name="formPrg">処理中フォーム</param>
        /// <param name="ed">AutoCADエディタオブジェクト</param>
        /// <param name="tr">トランザクション</param>
        /// <param name="xmlData">統合XMLファイル読込データ</param>
        /// <param name="dictProSetDef">プロパティセット定義の名前辞書</param>
        /// <param name="strTargetGrps">キーリストインポート用ファイル内の対象グループ名リスト</param>
        /// <param name="dictGrpAndLstProSets">キーリストプロパティセットの追加オブジェクト辞書（返し値）　｛グループ名, ｛（レイヤ名, オブジェクト型）, キーリストプロパティセットのオブジェクトIDリスト ｝｝</param>
        /// <param name="logs">Logリスト（返し値）</param>
        /// <param name="GetHandleTypes">キーリスト定義に含まれるオブジェクト型へのフィルタリングを行った、図面内のオブジェクトのレイヤ情報のリスト取得関数</param>
        /// <returns>正常終了したか</returns>
        public static bool AddLstProSet_confirmation
        (
            FormProgress_CreateDefs formPrg,
            Editor ed,
            Transaction tr,
            XmlData xmlData,
            DictionaryPropertySetDefinitions dictProSetDef,
            List<string> strTargetGrps,
            out Dictionary<string, Dictionary<(string, AssignCondData.OBJ_TYPE), List<ObjectId>>> dictGrpAndLstProSets,
            out List<Log> logs,
            Dictionary<string, List<(string, ObjectId, string)>> GetHandleTypes
        )
        {
            //返し値の初期化
            dictGrpAndLstProSets = new Dictionary<string, Dictionary<(string, AssignCondData.OBJ_TYPE), List<ObjectId>>>();
            // Confirmation pass: for each target group it looks up the group's key-list
            // definition, attaches it to each object that GetHandleTypes lists for that group, and
            // groups the new property set ids by (layer, object type). Both out values are created
            // before any work, so the caller gets empty collections rather than nulls even when
            // the method returns false on cancel.
            logs = new List<Log>();

            // Reused for each skipped-group entry, but every Log is a new object before it is
            // added, so entries share nothing.
            Log log = null;
            // Set only inside the finally block and tested right after it, so a cancel is honoured
            // even for a group left through continue.
            bool aborted = false; // 処理中止フラグ

            // 処理状況の表示準備
            formPrg.InitPrgValue(strTargetGrps.Count);
            // The bar counts one step per target group, and the finally below advances it once per
            // group, skipped groups included.
            formPrg.NowAction(FormProgress_CreateDefs.ACTION.AddLstProSet);

            // キーリスト属性付与条件シートからグループ名のみを取り出し、繰り返し処理
            foreach (string strGrpName in strTargetGrps)
            {
                // The try/finally makes every exit from the group body, including the continue for
                // a missing definition, reach the progress update and cancel check.
                try
                {
                    formPrg.NowGrp(strGrpName);

                    //キーリストプロパティセット定義のオブジェクトID取得
                    //-----------------------
                    //構成：[レイヤ名] + [区切り文字] + [グループ名] + [区切り文字] + [ファイル名](+　[区切り文字] + [ハンドル名]) + [接頭辞]
                    string strLstDefName = GetLstProSetDefName(xmlData, strGrpName);
                    // If the key-list definition named by GetLstProSetDefName does not exist, the
                    // group is logged and skipped without touching any object.
                    if (!dictProSetDef.Has(strLstDefName, tr))
                    {
                        log = new Log
                        {
                            FileType = Log.FILE_TYPE.Ctrl,
                            ErrMsg = $"キーリスト定義[{strLstDefName}]が作成されていません。"
                                + $@"オブジェクトへのキーリストプロパティセット[{strLstDefName}]の追加は"
                                + $@"スキップされました。"
                        };
                        logs.Add(log);
                        continue;
                    }
                    // This one definition id serves every object of the group, both for the
                    // containment check and for AddPropertySet/GetPropertySet.
                    ObjectId pDefId = dictProSetDef.GetAt(strLstDefName);
                    //-----------------------

                    //返し値に格納する辞書｛（レイヤ名, オブジェクト型）, キーリストプロパティセットのオブジェクトIDリスト ｝
                    var dictLyrAndObjTypeAndLstProSets = new Dictionary<(string, AssignCondData.OBJ_TYPE), List<ObjectId>>();

                    //キーリスト定義に含まれるオブジェクト型へのフィルタリングを行った、図面内のオブジェクトのレイヤ情報のリスト
                    GetHandleTypes.TryGetValue(strGrpName, out var LyrAndObjectids);

                    // The tuples are deconstructed as (layer, id, type), but only the id is used;
                    // the layer and type for the result key are read again from the opened object.
                    foreach (var (Lyr, objId, objType) in LyrAndObjectids)
                    {
                        // オブジェクト取得
                        DBObject dbObj = tr.GetObject(objId, OpenMode.ForWrite); // 書き込み済み図面のため、ForReadでもOK

                        //プロパティセット定義の追加
                        //-----------------------
                        //オブジェクトに追加されているすべてのプロパティセット定義の objectIdCollection を取得する。
                        ObjectIdCollection pDefIdCol = PropertyDataServices.GetPropertySetDefinitionsUsed(dbObj);
                        //追加対象のプロパティセット定義がすでに追加されている場合、追加をスキップ
                        if (pDefIdCol.Contains(pDefId))
                        {
                            // An object that already carries the key-list set is left out of the
                            // result and also skips the network step further down, because
                            // continue moves straight to the next tuple.
                            continue;
                        }
                        //オブジェクトに指定されたプロパティセット定義を追加する。
                        PropertyDataServices.AddPropertySet(dbObj, pDefId);
                        //追加したプロパティセットのオブジェクトID取得
                        ObjectId pSetId = PropertyDataServices.GetPropertySet(dbObj, pDefId);
                        //-----------------------

                        //返し値に格納する辞書｛（レイヤ名, オブジェクト型）, キーリストプロパティセットのオブジェクトIDリスト ｝への格納
                        //-----------------------
                        Entity dbObjAsEntity = dbObj as Entity;
                        (string, AssignCondData.OBJ_TYPE) key = (dbObjAsEntity.Layer, AssignCondData.ConvToObjType_FromObjId(objId));
                        // Objects are bucketed by (layer, object type). For example, two objects
                        // of one type on layer A give one key with a two-id list, and a third on
                        // layer B starts a new key.
                        if (dictLyrAndObjTypeAndLstProSets.ContainsKey(key))
                        {
                            dictLyrAndObjTypeAndLstProSets[key].Add(pSetId);
                        }
                        else
                        {
                            dictLyrAndObjTypeAndLstProSets.Add(key, new List<ObjectId> { pSetId });
                        }
                        //-----------------------
                        #region プロパティセット追加とは関係ないが、SetObjInNw等とはしかし、緩く紐づいているので。。

                        //属性情報入力GPM(プロパティセット配置)では、他のオブジェクト型は、
                        //プロパティセットと違ってオブジェクトが独立して存在する以上、属性インポートはできない

                        //ネットワークを含む型であれば
                        //「SetObjInNw()」処理と「SetObjInNw()」処理が呼ばれた場合の属性インポート予定オブジェクトのリスト化
                        //「SetStAndLead()」処理と「SetStAndLead()」処理が呼ばれた場合の属性インポート予定オブジェクトのリスト化
                        if (Define.DxfNames_SetObjInNw.Contains(objId.ObjectClass.DxfName))
                        {
                            //オブジェクトのDxfNameから、AssignCondData.OBJ_TYPE表現に変換
                            AssignCondData.OBJ_TYPE objType_asEnum
                                = AssignCondData.ConvToObjType_FromObjId(objId);
                            // A DXF name in the network list with no OBJ_TYPE mapping cannot be
                            // turned into a search filter, so the network step is skipped; this
                            // object's own property set was already recorded above.
                            if (objType_asEnum == AssignCondData.OBJ_TYPE.None)
                            {
                                continue;
                            }

                            // The network search is built from this object's layer and its single
                            // converted type.
                            dbObjAsEntity = dbObj as Entity;
                            //レイヤ毎で、処理を行う。
                            TypedValue[] typedVals = GetTypedVals(new List<AssignCondData.OBJ_TYPE> { objType_asEnum }, dbObjAsEntity.Layer);

                            //属性付与対象オブジェクトの抽出
                            if (!GetObjIds(ed, typedVals, out ObjectId[] TargetObjIds))
                            {
                                // Here and in the checks below, continue moves on to the next
                                // object of the group, not to the next group.
                                continue;//ネットワークが見つからない場合は、それ以外の属性取得元オブジェクトを属性付与対象オブジェクトに設定しても仕方がないので、
                            }
                            // The search uses the source object's own layer and type, so one hit
                            // leaves no other object to extend the set to.
                            if (TargetObjIds.Count() <= 1)
                            {
                                //属性取得元オブジェクトが1件のみであれば、属性取得元＝属性付与対象なので、処理を終了。
                                continue;
                            }

                            // Each other object found gets the same key-list definition, so all
                            // members of one network end up with the key-list set.
                            foreach (var netId in TargetObjIds)
                            {
                                //属性取得元オブジェクト
                                if (netId == objId)
                                {
                                    // The source object was handled above; handling it again would
                                    // add its property set id to the same bucket twice.
                                    continue;
                                }

                                //プロパティセット定義の追加
                                //-----------------------
                                DBObject dbObj_Net = tr.GetObject(netId, OpenMode.ForWrite); // 書き込み済み図面のため、ForReadでもOK
                                //オブジェクトに追加されているすべてのプロパティセット定義の objectIdCollection を取得する。
                                ObjectIdCollection pDefIdCol_Net = PropertyDataServices.GetPropertySetDefinitionsUsed(dbObj_Net);
                                //追加対象のプロパティセット定義がすでに追加されている場合、追加をスキップ
                                if (!pDefIdCol_Net.Contains(pDefId))
                                {
                                    //オブジェクトに指定されたプロパティセット定義を追加する。
                                    PropertyDataServices.AddPropertySet(dbObj_Net, pDefId);
                                }
                                //追加したプロパティセットのオブジェクトID取得
                                ObjectId pSetId_Net = PropertyDataServices.GetPropertySet(dbObj_Net, pDefId);
                                //-----------------------

                                //返し値に格納する辞書｛（レイヤ名, オブジェクト型）, キーリストプロパティセットのオブジェクトIDリスト ｝への格納
                                //-----------------------
                                key = (dbObjAsEntity.Layer, AssignCondData.ConvToObjType_FromObjId(objId));
                                // The search was built from the source object's layer and type, so
                                // reusing the source's key files each network object under the
                                // bucket its own layer and type would give.
                                if (dictLyrAndObjTypeAndLstProSets.ContainsKey(key))
                                {
                                    // Unlike the source object, a network object that already
                                    // carried the definition is still recorded, because the add
                                    // step above only skips the AddPropertySet call.
                                    dictLyrAndObjTypeAndLstProSets[key].Add(pSetId_Net);
                                }
                                else
                                {
                                    dictLyrAndObjTypeAndLstProSets.Add(key, new List<ObjectId> { pSetId_Net });
                                }
                                //-----------------------
                            }//foreach
                        }//if
                        #endregion
                    }//for

                    // 属性付与条件シートからキーリストプロパティセットを追加した
                    // オブジェクトIDリストの辞書を、返し値のリストに追加して返す。
                    if (dictLyrAndObjTypeAndLstProSets.Count > 0)
                    {
                        // Groups that produced no property set ids get no entry, so callers cannot
                        // assume that every target group is a key.
                        dictGrpAndLstProSets.Add(strGrpName, dictLyrAndObjTypeAndLstProSets);
                    }
                }
                finally
                {
                    // 同じ値が続けて進行する場合、画面が更新されず最後までプログレスバーが表示されないので、
                    // 進行を続けながら、画面が更新される程度の遅延を発生させる。メッセージの処理待ち＆スリープ
                    if (!formPrg.UpdatePrgValue())
                    {
                        // フォームのキャンセルボタンが押下された場合
                        aborted = true;
                    }
                }

                // Tested outside the try so the progress update in the finally has already run;
                // logs and entries gathered so far remain in the out values.
                if (aborted)
                {
                    // メインの処理を中止するよう返す
                    return false;
                }
            }//foreach

            // Reached only when no cancel occurred; groups skipped for missing definitions still
            // count as success and show up only in logs.
            return true;
        }


        /// <summary>
        /// オブジェクトにキーリストプロパティセットを追加し、キーリストシートの値を設定する処理（再配置用）
        /// </summary>
        /// <param name="formPrg">処理中フォーム</param>
        /// <param name="db">AutoCADデータベース</param>
        /// <param name="ed">AutoCADエディタオブジェクト</param>
        /// <param name="tr">トランザクション</param>
        /// <param name="xmlData">統合XMLファイル読込データ</param>
        /// <param name="dictProSetDef">プロパティセット定義の名前辞書</param>
        /// <param name="strDocFileName">現在の図面ファイル名</param>
        /// <param name="ctrlDatas">コントロールデータのリスト</param>
        /// <param name="strTargetGrps">キーリストインポート用ファイル内の対象グループ名リスト</param>
        /// <param name="dictGrpAndObjs">キーリストプロパティセットの追加対象オブジェクト辞書（返し値）　｛グループ名, ｛オブジェクトキー, オブジェクトID ｝｝</param>
        /// <param name="logs">Logリスト（返し値）</param>
        /// <returns>正常終了したか</returns>
        public static bool AddLstProSetAndSetVals_Reasg
        (
            FormProgress_CreateDefs formPrg,
            Database db,
            Editor ed,
            Transaction tr,
            XmlData xmlData,
            DictionaryPropertySetDefinitions dictProSetDef,
            string strDocFileName,
            List<CtrlData_CreateDef> ctrlDatas,
            List<string> strTargetGrps,
            out Dictionary<string, Dictionary<string, ObjectId>> dictGrpAndObjs,
            out List<Log> logs
        )
        {
            //返し値の初期化
            dictGrpAndObjs = new Dictionary<string, Dictionary<string, ObjectId>>();
            // Reassignment pass: for each targeted control row it checks the key-list sheet header
            // against the key-list definition. It then resolves each data row's object key to an
            // object in this drawing, attaches or reuses the key-list set and writes the row's
            // values, copying them to same-layer, same-type objects for network types. The result
            // maps group name to {object key → ObjectId} for every object that received values.
            logs = new List<Log>();

            Log log = null;
            // Filled by GetFileNameAndHandle and GetObjId and placed at the front of that row's
            // log message; each call overwrites it.
            string strMsg = "";
            bool aborted = false; // 処理中止フラグ

            // 処理状況の表示準備
            formPrg.InitPrgValue(strTargetGrps.Count);
            // The bar is sized by strTargetGrps.Count but advanced once per targeted ctrlData, so
            // it ends exactly full only when each target group has exactly one control row.
            formPrg.NowAction(FormProgress_CreateDefs.ACTION.AddLstProSetAndSetVals);

            // コントロールシートから繰り返し処理
            foreach (var ctrlData in ctrlDatas)
            {
                // 属性付与条件シートからグループ名のみを取り出し、繰り返し処理
                if (!strTargetGrps.Contains(ctrlData.GrpName))
                {
                    // Control rows of non-target groups are skipped before the try, so they
                    // neither advance the bar nor check for cancel.
                    continue;
                }

                try
                {
                    formPrg.NowGrp(ctrlData.GrpName);

                    //キーリストプロパティセット定義のオブジェクトID取得
                    //-----------------------
                    //構成：[レイヤ名] + [区切り文字] + [グループ名] + [区切り文字] + [ファイル名](+　[区切り文字] + [ハンドル名]) + [接頭辞]
                    string strLstDefName = GetLstProSetDefName(xmlData, ctrlData.GrpName);
                    // Without the key-list definition nothing in this group can be written; the
                    // log carries the control row number so it points back to the control sheet.
                    if (!dictProSetDef.Has(strLstDefName, tr))
                    {
                        log = new Log
                        {
                            CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                            FileType = Log.FILE_TYPE.Ctrl,
                            RowNum = ctrlData.RowNum,
                            ErrMsg = $"キーリスト定義[{strLstDefName}]が作成されていません。"
                                + $@"オブジェクトへのキーリストプロパティセット[{strLstDefName}]の追加は"
                                + $@"スキップされました。"
                        };
                        logs.Add(log);
                        continue;
                    }
                    // The same definition id is used for the source objects and for all network
                    // objects of this group.
                    ObjectId pDefId = dictProSetDef.GetAt(strLstDefName);
                    //-----------------------

                    //キーリスト属性付与条件シートから対象オブジェクト型の列挙型取得
                    var attrTypeAndAssignCondDatas = new List<AssignCondData>();
                    // Conditions of all attribute types are pooled, so the allowed object types
                    // are the union over the group's attribute types.
                    foreach (var assignCondDatas in ctrlData.DictAttrTypeAndCondDatas.Values)
                    {
                        attrTypeAndAssignCondDatas.AddRange(assignCondDatas);
                    }
                    // objTypes is turned into DXF names so each row's object can be checked
                    // through objId.ObjectClass.DxfName without opening it.
                    Common.GetTargetObjTypes(attrTypeAndAssignCondDatas, out var objTypes);
                    //Dxfのリストに変換
                    List<string> objDxfNames = AssignCondData.GetDxfNames_RxCs(objTypes);

                    //キーリストシート　行フォーマットチェックデータの作成
                    //--------------------------------------------
                    var dictIndexAndProDefName = new Dictionary<int, string>();

                    //プロパティセット定義のRxObject取得
                    PropertySetDefinition psDefRxObj = tr.GetObject(pDefId, OpenMode.ForRead) as PropertySetDefinition;
                    //プロパティセット定義のプロパティ定義全取得
                    PropertyDefinitionCollection psProDefCol = psDefRxObj.Definitions;

                    // Header scan: column names sit in the row just above InfoSheetFirst.Item1,
                    // and property columns start one past the object-key column
                    // InfoSheetFirst.Item2 and run through the array's last column.
                    for (int intcol = PubDefine.InfoSheetFirst.Item2 + 1;
                        intcol <= ctrlData.LstInfoSheet_Reasg.GetLength(1); intcol++)
                    {
                        object itm = ctrlData.LstInfoSheet_Reasg[
                            PubDefine.InfoSheetFirst.Item1 - 1, intcol];
                        // A blank header is logged and its column stays out of
                        // dictIndexAndProDefName, the column map later passed to
                        // SetData_LstProSet.
                        if (itm == null || Common.IsNullOrEmpty(itm))
                        {
                            log = new Log
                            {
                                CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                FileType = Log.FILE_TYPE.AttrInfo,
                                SheetName = "キーリスト",
                                RowNum = PubDefine.InfoSheetFirst.Item1 - 1,
                                ColNum = intcol,
                                ErrMsg = "列名が空欄です。この列のキーリストプロパティへの" +
                                          "値設定はスキップされました。"
                            };
                            logs.Add(log);
                            continue;
                        }

                        // The header text is matched as written against the definition's property
                        // names with IndexOf; a header with no such property is logged against the
                        // sheet named after the group.
                        string strProDefName = itm.ToString();
                        //プロパティセット定義にプロパティ定義が含まれているかのチェック
                        if (psProDefCol.IndexOf(strProDefName) < 0)
                        {
                            log = new Log
                            {
                                FileType = Log.FILE_TYPE.KeyLst,
                                SheetName = ctrlData.GrpName,
                                ColNum = intcol,
                                ErrMsg = $"対象キーリスト定義[{strLstDefName}]に" +
                                          $"列名[{strProDefName}]のプロパティ定義はありません。" +
                                          $"この列のキーリストプロパティへの値設定はスキップされました。"
                            };
                            logs.Add(log);
                            continue;
                        }

                        //辞書｛列番号, キーリストプロパティセット定義内のプロパティ定義名 ｝への格納
                        dictIndexAndProDefName.Add(intcol, strProDefName);
                    }//forintcol

                    //キーリストシートに存在しないプロパティがあるかのチェック
                    foreach (PropertyDefinition pDef in psProDefCol)
                    {
                        // Reverse check: each property of the definition with no sheet column is
                        // logged, but processing goes on and the map simply has no column for that
                        // property.
                        if (!dictIndexAndProDefName.ContainsValue(pDef.Name))
                        {
                            log = new Log
                            {
                                FileType = Log.FILE_TYPE.KeyLst,
                                SheetName = ctrlData.GrpName,
                                ErrMsg = $"キーリストファイルシート[{ctrlData.GrpName}]に" +
                                          $"対象キーリストプロパティ[{pDef.Name}]の列が存在しません。" +
                                          $"このキーリストプロパティへの値設定はスキップされました。"
                            };
                            logs.Add(log);
                        }
                    }//foreach
                    //--------------------------------------------
                    // リスト化の進行状況開始
                    formPrg.IsVisible_CompletedNum = true;

                    //返し値に格納する辞書｛okey, ObjectId ｝
                    var dictObjKeyAndObjId = new Dictionary<string, ObjectId>();

                    // 繰り返し処理する
                    for (int intRow = PubDefine.InfoSheetFirst.Item1;
                        intRow <= ctrlData.LstInfoSheet_Reasg.GetLength(0);
                        intRow++)
                    {
                        // Per-row try/finally: the completed-row counter in the finally advances
                        // for every row, including rows left through continue, and catches a
                        // cancel during a long sheet.
                        try
                        {
                            //Oキー　チェック
                            object keyOfRow = ctrlData.LstInfoSheet_Reasg[intRow, PubDefine.InfoSheetFirst.Item2];
                            // A row without an object key cannot be matched to any object, so it
                            // is logged with its sheet row and key column.
                            if (keyOfRow == null || Common.IsNullOrEmpty(keyOfRow))
                            {
                                log = new Log
                                {
                                    CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                    FileName = ctrlData.InfoFileName,
                                    FileType = Log.FILE_TYPE.AttrInfo,
                                    SheetName = "キーリスト",
                                    RowNum = intRow,
                                    ColNum = PubDefine.InfoSheetFirst.Item2,
                                    ErrMsg = $"属性情報ファイルシート[キーリスト]の" +
                                              $"対象行の{xmlData.InfoItemName_Reasg.FirstItemName}列が空欄です。" +
                                              $"この行のオブジェクトへのキーリストプロパティセット[{strLstDefName}]の" +
                                              $"追加はスキップされました。"
                                };
                                logs.Add(log);
                                continue;
                            }
                            // The key is kept in its sheet form and later serves as this row's key
                            // in the result dictionary.
                            string objKey = keyOfRow.ToString();
                            //-----------------------

                            //strObjKeyからファイル名とハンドルを取得する。
                            bool getKey = GetFileNameAndHandle(xmlData, objKey, out string strFileName, out string strHandle, out strMsg);
                            // On failure strMsg already states which form rule failed (no
                            // delimiter, or nothing on one side of it) and is placed in front of
                            // the row's log message.
                            if (!getKey)
                            {
                                //署名IDのキーが正しくない場合、この行はスキップ。
                                log = new Log
                                {
                                    CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                    FileName = ctrlData.InfoFileName,
                                    FileType = Log.FILE_TYPE.AttrInfo,
                                    SheetName = "キーリスト",
                                    RowNum = intRow,
                                    ColNum = PubDefine.InfoSheetFirst.Item2,
                                    ErrMsg = strMsg +
                                            $"属性情報ファイルシート[キーリスト]の" +
                                            $"対象行のオブジェクトへのキーリストプロパティセット[{strLstDefName}]の追加はスキップされました。"
                                };
                                logs.Add(log);
                                continue;
                            }

                            //図面ファイルXMLの図面ファイル名と、キーリストの図面ファイル名が一致しているかを確認
                            if (strFileName != strDocFileName)
                            {
                                // XMLファイルが更新された可能性があるので、このオブジェクトの属性値設定処理はしない。
                                log = new Log
                                {
                                    CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                    FileName = ctrlData.InfoFileName,
                                    FileType = Log.FILE_TYPE.AttrInfo,
                                    SheetName = "キーリスト",
                                    RowNum = intRow,
                                    ColNum = PubDefine.InfoSheetFirst.Item2,
                                    ErrMsg = $"現在の図面ファイルと対象図面ファイル[{strFileName}]が異なります。" +
                                              $"この行のオブジェクトへのキーリストプロパティセット[{strLstDefName}]の" +
                                              $"追加はスキップされました。"
                                };
                                // A row whose key names another drawing file is only logged. The
                                // != test above is ordinal and case-sensitive, so the name must
                                // match strDocFileName exactly.
                                logs.Add(log);
                                continue;
                            }

                            //strHandleからオブジェクトIDを取得。
                            bool getHandle = GetObjId(db, strHandle, out ObjectId objId, out strMsg);
                            // GetObjId resolves the handle in db. On failure there is no object to
                            // open, so the row is logged and the network search is not attempted.
                            if (!getHandle)
                            {
                                // 対象ハンドルのオブジェクトがない場合、同じキーのオブジェクトIDもないので、ネットワーク探索しない。
                                log = new Log
                                {
                                    CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                    FileName = ctrlData.InfoFileName,
                                    FileType = Log.FILE_TYPE.AttrInfo,
                                    SheetName = "キーリスト",
                                    RowNum = intRow,
                                    ColNum = PubDefine.InfoSheetFirst.Item2,
                                    ErrMsg = strMsg +
                                              $"この行のオブジェクトへのキーリストプロパティセット[{strLstDefName}]の追加はスキップされました。"
                                };
                                logs.Add(log);
                                continue;
                            }
                            // Type gate: the object's DXF name must be one of those derived from
                            // the group's assign conditions; any other object is logged and left
                            // untouched.
                            if (!objDxfNames.Contains(objId.ObjectClass.DxfName))
                            {
                                log = new Log
                                {
                                    CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                    FileName = ctrlData.InfoFileName,
                                    FileType = Log.FILE_TYPE.AttrInfo,
                                    SheetName = "キーリスト",
                                    RowNum = intRow,
                                    ColNum = PubDefine.InfoSheetFirst.Item2,
                                    ErrMsg = $@"オブジェクトハンドル[{strHandle}]のオブジェクトは" +
                                              $@"属性付与対象オブジェクト型ではありません。" +
                                              $@"この行のオブジェクトへのキーリストプロパティセット[{strLstDefName}]の" +
                                              $@"追加はスキップされました。"
                                };
                                logs.Add(log);
                                continue;
                            }

                            //プロパティセット定義の追加
                            //-----------------------
                            DBObject dbObj = tr.GetObject(objId, OpenMode.ForWrite); // 書き込み済み図面のため、ForReadでもOK
                            //オブジェクトに追加されているすべてのプロパティセット定義の objectIdCollection を取得する。
                            ObjectIdCollection pDefIdCol = PropertyDataServices.GetPropertySetDefinitionsUsed(dbObj);
                            // isAlreadyAdd records whether the set existed before this call; only
                            // such a set is passed to ClearProVal, and a freshly added set is
                            // written directly.
                            bool isAlreadyAdd = true;//追加対象のプロパティセット定義がすでに追加されている場合、既存の属性情報を削除
                            if (!pDefIdCol.Contains(pDefId))
                            {
                                //オブジェクトに指定されたプロパティセット定義を追加する。
                                PropertyDataServices.AddPropertySet(dbObj, pDefId);
                                isAlreadyAdd = false;//今回追加したプロパティセット
                            }
                            //追加したプロパティセットのオブジェクトID取得
                            ObjectId pSetId = PropertyDataServices.GetPropertySet(dbObj, pDefId);
                            //-----------------------

                            //プロパティセットへの値設定
                            //-----------------------
                            PropertySet pObj = tr.GetObject(pSetId, OpenMode.ForWrite) as PropertySet;
                            // ClearProVal runs only for a pre-existing set and always before
                            // SetData_LstProSet, so this row's values are applied last.
                            if (isAlreadyAdd)
                            {
                                ClearProVal(tr, psDefRxObj, pSetId);
                            }
                            // Values come from sheet row intRow, with each column mapped to its
                            // property by dictIndexAndProDefName from the header scan.
                            SetData_LstProSet(pObj, ctrlData.LstInfoSheet_Reasg, intRow, dictIndexAndProDefName);

                            //返し値の辞書｛objKey, ObjectId ｝への格納
                            if (!dictObjKeyAndObjId.ContainsKey(objKey))
                            {
                                // If two rows carry the same key, both rows still write their
                                // values, but only the first key→id pair is stored.
                                dictObjKeyAndObjId.Add(objKey, objId);
                            }
                            //-----------------------

                            #region プロパティセット追加とは関係ないが、SetObjInNw等とはしかし、緩く紐づいているので。。

                            //属性情報入力GPM(プロパティセット配置)では、他のオブジェクト型は、
                            //プロパティセットと違ってオブジェクトが独立して存在する以上、属性インポートはできない。

                            //ネットワークを含む型であれば
                            //「SetObjInNw()」処理と「SetObjInNw()」処理が呼ばれた場合のキーリストプロパティセットの追加
                            //「SetStAndLead()」処理と「SetStAndLead()」処理が呼ばれた場合のキーリストプロパティセットの追加
                            if (Define.DxfNames_SetObjInNw.Contains(objId.ObjectClass.DxfName))
                            {
                                //オブジェクトのDxfNameから、AssignCondData.OBJ_TYPE表現に変換
                                AssignCondData.OBJ_TYPE objType_asEnum
                                    = AssignCondData.ConvToObjType_FromObjId(objId);
                                // Here continue leaves the network step and moves to the next
                                // sheet row; the source object's values are already written.
                                if (objType_asEnum == AssignCondData.OBJ_TYPE.None)
                                {
                                    continue;
                                }

                                // The layer of the object found by handle, not any sheet value,
                                // bounds the network search.
                                Entity dbObjAsEntity = dbObj as Entity;
                                //レイヤ毎で、処理を行う。
                                TypedValue[] typedVals = GetTypedVals(new List<AssignCondData.OBJ_TYPE> { objType_asEnum }, dbObjAsEntity.Layer);

                                //属性付与対象オブジェクトの抽出
                                if (!GetObjIds(ed, typedVals, out ObjectId[] TargetObjIds))
                                {
                                    continue;//見つからない場合は、それ以外の属性取得元オブジェクトを属性付与対象オブジェクトに設定しても仕方がないので、
                                }
                                // One hit means only the source object matched a search built from
                                // its own layer and type.
                                if (TargetObjIds.Count() <= 1)
                                {
                                    //属性取得元オブジェクトが1件のみであれば、属性取得元＝属性付与対象なので、処理を終了。
                                    continue;
                                }
                                // Each other object found receives the same row's values, so one
                                // sheet row fills the whole network.
                                foreach (var netId in TargetObjIds)
                                {
                                    //属性取得元オブジェクト
                                    if (netId == objId)
                                    {
                                        // The source object was already written above; writing it
                                        // again would clear and refill the same set.
                                        continue;
                                    }
                                    //プロパティセット定義の追加
                                    //-----------------------
                                    DBObject dbObj_Net = tr.GetObject(netId, OpenMode.ForWrite); // 書き込み済み図面のため、ForReadでもOK
                                    //オブジェクトに追加されているすべてのプロパティセット定義の objectIdCollection を取得する。
                                    ObjectIdCollection pDefIdCol_Net = PropertyDataServices.GetPropertySetDefinitionsUsed(dbObj_Net);
                                    // The flag is computed again for each network object, so each
                                    // is cleared or not according to its own state.
                                    isAlreadyAdd = true;//追加対象のプロパティセット定義がすでに追加されている場合、既存の属性情報を削除
                                    if (!pDefIdCol_Net.Contains(pDefId))
                                    {
                                        //オブジェクトに指定されたプロパティセット定義を追加する。
                                        PropertyDataServices.AddPropertySet(dbObj_Net, pDefId);
                                        isAlreadyAdd = false;//今回追加したプロパティセット
                                    }
                                    //追加したプロパティセットのオブジェクトID取得
                                    ObjectId pSetId_Net = PropertyDataServices.GetPropertySet(dbObj_Net, pDefId);
                                    //-----------------------

                                    //プロパティセットへの値設定
                                    //-----------------------
                                    PropertySet pObj_Net = tr.GetObject(pSetId_Net, OpenMode.ForWrite) as PropertySet;
                                    if (isAlreadyAdd)
                                    {
                                        ClearProVal(tr, psDefRxObj, pSetId_Net);
                                    }
                                    SetData_LstProSet(pObj_Net, ctrlData.LstInfoSheet_Reasg, intRow, dictIndexAndProDefName);
                                    
                                    // Network objects have no key in the sheet, so GetObjKey
                                    // builds one from xmlData, the current drawing file name and
                                    // the object's handle. An object reached from several rows is
                                    // written by each of them, but only its first key entry is
                                    // stored.
                                    string strObjKey_Net = GetObjKey(xmlData, strDocFileName, dbObj_Net.Handle.ToString());
                                    //返し値の辞書｛objKey, ObjectId ｝への格納
                                    if (!dictObjKeyAndObjId.ContainsKey(strObjKey_Net))
                                    {
                                        dictObjKeyAndObjId.Add(strObjKey_Net, netId);
                                    }
                                    //-----------------------
                                }//foreach
                            }//if
                            #endregion
                        }
                        finally
                        {
                            //キーリスト登録時の進行状況
                            if (!formPrg.UpdateCompletedNum())
                            {
                                // フォームのキャンセルボタンが押下された場合
                                aborted = true;
                            }
                        }//try

                        // Returning here still runs the outer finally, which advances the group
                        // bar once more before the method exits.
                        if (aborted)
                        {
                            // メインの処理を中止するよう返す
                            return false;
                        }
                    }//for

                    // リスト化の進行状況終了
                    formPrg.IsVisible_CompletedNum = false;

                    // dictObjKeyAndObjId の数が０でなければ、追加する。
                    if (dictObjKeyAndObjId.Count > 0)
                    {
                        // Only groups in which at least one object received values appear in the
                        // result.
                        dictGrpAndObjs.Add(ctrlData.GrpName, dictObjKeyAndObjId);
                    }
                }
                finally
                {
                    // 同じ値が続けて進行する場合、画面が更新されず最後までプログレスバーが表示されないので、
                    // 進行を続けながら、画面が更新される程度の遅延を発生させる。メッセージの処理待ち＆スリープ
                    if (!formPrg.UpdatePrgValue())
                    {
                        // フォームのキャンセルボタンが押下された場合
                        aborted = true;
                    }
                }//try

                // A cancel from either the row counter or the group bar ends the whole method;
                // property sets already written stay in the transaction.
                if (aborted)
                {
                    // メインの処理を中止するよう返す
                    return false;
                }
            }//foreach

            // The result is true also when groups were skipped for missing definitions; those
            // reasons appear only in logs.
            return true;
        }

        /// <summary>
        /// strObjKeyからファイル名とハンドルを取得する。
        /// </summary>
        /// <param name="xmlData">統合XMLファイル読込データ</param>
        /// <param name="strObjKey">オブジェクトキー</param>
        /// <param name="strFileName">返し値のファイル名</param>
        /// <param name="strHandle">返し値のハンドル名</param>
        /// <param name="strErrMsg">返し値のエラーメッセージ</param>
        /// <returns>取得できたか</returns>
        public static bool GetFileNameAndHandle
        (
            XmlData xmlData, 
            string strObjKey, 
            out string strFileName, 
            out string strHandle, 
            out string strErrMsg
        )
        {
            //返し値の初期化
            strFileName = "";
            strHandle = "";
            strErrMsg = "";

            // The key has the form [file name][delimiter][handle]. Only the first delimiter splits
            // it, so for "a_b_c" with delimiter "_" the file is "a" and the handle is "b_c".
            string strDlmtrObjKey = xmlData.Delimiter.ObjKey;
            int intDlmtrOfFirst = strObjKey.IndexOf(strDlmtrObjKey);
            // A key with no delimiter cannot be split at all.
            if(intDlmtrOfFirst < 0)
            {
                strErrMsg = $@"{xmlData.InfoItemName_Reasg.FirstItemName}[{strObjKey}]に" +
                            $@"区切り文字[{strDlmtrObjKey}]が含まれていません。";
                return false;
            }
            else if (intDlmtrOfFirst < 1
                    || strObjKey.Length - 1 < intDlmtrOfFirst + strDlmtrObjKey.Length)
            {
                // The test above rejects a delimiter at index 0 (empty file name) and a key that
                // ends in the delimiter. For example, "plan_" has length 5 with "_" at 4, and 5 -
                // 1 < 4 + 1 holds, so it fails.
                strErrMsg = $@"{xmlData.InfoItemName_Reasg.FirstItemName}[{strObjKey}]の" +
                $@"区切り文字[{strDlmtrObjKey}]の前後に文字がありません。";
                return false;
            }

            // For "plan_1A" with delimiter "_", the index is 4, which gives file "plan" from
            // Substring(0, 4) and handle "1A" from Substring(5).
            strFileName = strObjKey.Substring(0, intDlmtrOfFirst);
            strHandle = strObjKey.Substring(intDlmtrOfFirst + strDlmtrObjKey.Length);
            return true;
        }


        /// <summary>
        /// オブジェクトに、署名登録情報入力GPMで作成したプロパティセット定義からプロパティセットを作成して
        /// オブジェクトに追加する処理。同じプロパティセット定義がオブジェクトに追加されたとしてもエラーにはならない。
        /// </summary>
        /// <param name="formPrg">処理中フォーム</param>
        /// <param name="ed">AutoCADエディタオブジェクト</param>
        /// <param name="tr">トランザクション</param>
        /// <param name="xmlData">統合XMLファイル読込データ</param>
        /// <param name="dictProSetDef">プロパティセット定義の名前辞書</param>
        /// <param name="ctrlDatas">コントロールデータのリスト</param>
        /// <param name="strTargetGrps">キーリストインポート用ファイル内の対象グループ名リスト</param>
        /// <param name="logs">Logリスト（返し値）</param>
        /// <returns>正常終了したか</returns>
        public static bool AddInfoProSet 
        (
            FormProgress_CreateDefs formPrg,
            Editor ed,
            Transaction tr,
            XmlData xmlData,
            DictionaryPropertySetDefinitions dictProSetDef,
            List<CtrlData_CreateDef> ctrlDatas,
            List<string> strTargetGrps,
            out List<Log> logs
        )
        {
            //返し値の初期化
            logs = new List<Log>();

            // Info pass: each targeted control row needs the group's key-list definition. Then
            // each entry of DictLstProDefAndLstData attaches its info definition, either to
            // objects picked by layer/type filters (Lyr) or to key-list carriers whose class the
            // definition applies to (ProSetDef). No values are written, and objects that already
            // have the set are left as they are.
            Log log = null;
            bool aborted = false; // 処理中止フラグ

            // Unlike the other passes, the bar is reset for each control row below and sized by
            // that row's number of info definitions.
            formPrg.NowAction(FormProgress_CreateDefs.ACTION.AddInfoProSets);

            // 属性付与条件シートから繰り返し処理
            foreach (var ctrlData in ctrlDatas)
            {
                // 対象プロパティセット定義のグループ名のみを取り出し、繰り返し処理
                if (!strTargetGrps.Contains(ctrlData.GrpName))
                {
                    // Non-target rows are skipped without a progress step.
                    continue;
                }

                formPrg.NowGrp(ctrlData.GrpName);

                //キーリストプロパティセット定義のオブジェクトID取得
                //-----------------------
                //構成：[レイヤ名] + [区切り文字] + [グループ名] + [区切り文字] + [ファイル名](+　[区切り文字] + [ハンドル名]) + [接頭辞]
                string strLstDefName = GetLstProSetDefName(xmlData, ctrlData.GrpName);
                // The key-list definition is required even for the Lyr case, which never uses its
                // id; a missing one skips the whole control row.
                if (!dictProSetDef.Has(strLstDefName, tr))
                {
                    log = new Log
                    {
                        FileType = Log.FILE_TYPE.Ctrl,
                        RowNum = ctrlData.RowNum,
                        ErrMsg = $"キーリスト定義[{strLstDefName}]が作成されていません。"
                            + $@"オブジェクトへの、グループ[{ctrlData.GrpName}]のプロパティセット追加は"
                            + $@"スキップされました。"
                    };
                    logs.Add(log);
                    continue;
                }
                //-----------------------

                // リスト化の進行状況開始
                // プロパティセットSetの対象リスト数で繰り返し、
                formPrg.InitPrgValue(ctrlData.DictLstProDefAndLstData.Count);
                // Each entry stands for one info property set of the group: its Key feeds the
                // definition name, and its Value gives the attribute type that picks the assign
                // conditions.
                foreach (var lstSheetData in ctrlData.DictLstProDefAndLstData)
                {
                    // The try/finally makes the continue statements inside the switch, and the
                    // default branch, still advance the bar and check for cancel.
                    try
                    {
                        string strInfoDefName = AttributeInfoManagement.MngDefs.GetInfoProSetDefName(xmlData, ctrlData.GrpName, lstSheetData.Key);
                        string strAttrType = lstSheetData.Value.AttrType;
                        // A missing info definition is logged and skips only this entry; the
                        // group's other entries still run.
                        if (!dictProSetDef.Has(strInfoDefName, tr))
                        {
                            log = new Log
                            {
                                FileType = Log.FILE_TYPE.Ctrl,
                                RowNum = ctrlData.RowNum,
                                ErrMsg = $"プロパティセット定義[{strInfoDefName}]が作成されていません。"
                                    + $@"オブジェクトへのプロパティセット[{strInfoDefName}]の追加は"
                                    + $@"スキップされました。"
                            };
                            logs.Add(log);
                            continue;
                        }
                        ObjectId pDefId = dictProSetDef.GetAt(strInfoDefName);

                        //プロパティセットの対象オブジェクト型を、属性付与条件シートの情報に合わせて編集する
                        switch (ctrlData.AssignCondType)
                        {
                            case CtrlData.ASSIGN_COND_TYPE.Lyr://レイヤ指定なら
                                //[レイヤ], [オブジェクト型]の条件で抽出ができるので、追加
                                //抽出条件作成　レイヤ名をキーにして辞書を作り、各レイヤ名にオブジェクト型をEnumのリストで持たせる。
                                var dictLyrAndObjTypeList = new Dictionary<string, List<AssignCondData.OBJ_TYPE>>();
                                // Conditions of this attribute type are merged per layer. For
                                // example, rows (A, [T1]), (A, [T1, T2]) and (B, [T1]) give A →
                                // [T1, T2] and B → [T1].
                                foreach (AssignCondData assignCondData in ctrlData.DictAttrTypeAndCondDatas[strAttrType])
                                {
                                    if (!dictLyrAndObjTypeList.ContainsKey(assignCondData.Lyr))
                                    {
                                        // The map stores a copy of TargetObjs, so adding types to
                                        // it later leaves the condition data itself unchanged.
                                        dictLyrAndObjTypeList.Add(assignCondData.Lyr, new List<AssignCondData.OBJ_TYPE>(assignCondData.TargetObjs));
                                    }
                                    else
                                    {
                                        foreach (AssignCondData.OBJ_TYPE objType in assignCondData.TargetObjs)
                                        {
                                            if (dictLyrAndObjTypeList[assignCondData.Lyr].Contains(objType))
                                            {
                                                //すでにオブジェクト型が入っていたら、重複でオブジェクト型を追加しない。
                                                continue;
                                            }
                                            dictLyrAndObjTypeList[assignCondData.Lyr].Add(objType);
                                        }
                                    }
                                }

                                //フィルタ条件定義がなければ、次へ
                                if (dictLyrAndObjTypeList.Count < 1)
                                {
                                    // An empty map means this attribute type had no conditions, so
                                    // no filter is built and the entry is logged and skipped.
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.Ctrl,
                                        RowNum = ctrlData.RowNum,
                                        ErrMsg = $"プロパティセット[{strInfoDefName}]の属性付与条件の作成に失敗しました。"
                                            + $@"オブジェクトへのキーリストプロパティセットの追加は"
                                            + $@"スキップされました。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }

                                // The selection filter has the shape <OR, then one <AND layer
                                // types AND> block per layer, then OR>. For the example above that
                                // is <OR <AND A …T1,T2… AND> <AND B …T1… AND> OR>, with
                                // AddTypedVals_ObjTypes supplying the type entries.
                                var typedVals = new List<TypedValue>
                                {
                                    new TypedValue((int)DxfCode.Operator, "<OR")
                                };
                                foreach (var pair in dictLyrAndObjTypeList)
                                {
                                    typedVals.Add(new TypedValue((int)DxfCode.Operator, "<AND"));
                                    typedVals.Add(new TypedValue((int)DxfCode.LayerName, pair.Key));
                                    AddTypedVals_ObjTypes(typedVals, pair.Value);
                                    typedVals.Add(new TypedValue((int)DxfCode.Operator, "AND>"));
                                }
                                // Closes the OR group; each <AND opened in the loop was closed in
                                // the same pass, so the operators stay balanced.
                                typedVals.Add(new TypedValue((int)DxfCode.Operator, "OR>"));

                                //属性付与対象オブジェクトの抽出
                                //-----------------------
                                if (!GetObjIds(ed, typedVals.ToArray(), out ObjectId[] TargetObjIds))
                                {
                                    // 属性取得元オブジェクトを取得できない場合、処理を戻す
                                    log = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = Log.FILE_TYPE.AssignCond,
                                        SheetName = ctrlData.GrpName,
                                        ErrMsg = $"属性付与条件からプロパティセット[{strInfoDefName}]の"
                                        + $@"追加対象オブジェクトを取得できませんでした。"
                                        + $@"オブジェクトへのプロパティセットの追加はスキップされました。"
                                    };
                                    LogMethod.AddCorrectFormToErrMsg(log, false);
                                    logs.Add(log);
                                    continue;
                                }
                                // Each object matching any layer clause gets the info set unless
                                // it already has it; nothing is collected for the caller.
                                foreach (var objId in TargetObjIds)
                                {
                                    DBObject dbObj = tr.GetObject(objId, OpenMode.ForWrite); // 書き込み済み図面のため、ForReadでもOK

                                    //プロパティセット定義の追加
                                    //-----------------------
                                    //オブジェクトに追加されているすべてのプロパティセット定義の objectIdCollection を取得する。
                                    ObjectIdCollection pDefIdCol = PropertyDataServices.GetPropertySetDefinitionsUsed(dbObj);
                                    //追加対象のプロパティセット定義がすでに追加されている場合、追加をスキップ
                                    if (pDefIdCol.Contains(pDefId))
                                    {
                                        // An existing set is neither replaced nor cleared here.
                                        continue;
                                    }
                                    //オブジェクトに指定されたプロパティセット定義を追加する。
                                    PropertyDataServices.AddPropertySet(dbObj, pDefId);
                                    //-----------------------
                                }


                                break;
                            case CtrlData.ASSIGN_COND_TYPE.ProSetDef://プロパティセット定義指定なら
                                //キーリストプロパティセット定義を使用しているプロパティセットのオブジェクトID取得
                                ObjectIdCollection pSetCol = PropertyDataServices.GetAllPropertySetsUsingDefinition
                                    (dictProSetDef.GetAt(strLstDefName), false);

                                // AppliesToFilter holds the class names this info definition may
                                // be attached to. It is compared with objVes.GetRXClass().Name
                                // below, so objects of an unlisted class are passed over without a
                                // log.
                                PropertySetDefinition psDef = tr.GetObject(pDefId, OpenMode.ForRead) as PropertySetDefinition;
                                StringCollection appliesToFilter = psDef.AppliesToFilter;
                                // Becomes true once any key-list carrier has or receives the info
                                // set; a single log is written only when none does.
                                bool isChecked = false; //プロパティセットが追加されていることと追加された場合のチェック
                                // pSetCol lists the key-list property sets, so their owners are
                                // the objects that carry the key-list set.
                                foreach (ObjectId psObj in pSetCol)
                                {
                                    //pSetColには、大本のプロパティセットがある
                                    PropertySet ps = tr.GetObject(psObj, OpenMode.ForRead) as PropertySet;
                                    // ObjectAttachedTo yields the owning object, which is opened
                                    // for read first so that objects needing no change are never
                                    // opened for write.
                                    DBObject objVes = tr.GetObject(ps.ObjectAttachedTo, OpenMode.ForRead);

                                    //すでにプロパティセットが追加されていれば
                                    if (PropertyDataServices.GetPropertySetDefinitionsUsed(objVes).Contains(pDefId))
                                    {
                                        isChecked = true;
                                    }
                                    //まだプロパティセットが追加されていないが、適用オブジェクトであれば、プロパティセットを追加。
                                    else if (appliesToFilter.Contains(objVes.GetRXClass().Name))
                                    {
                                        // The object is reopened for write only when a set will
                                        // actually be added.
                                        objVes = tr.GetObject(objVes.ObjectId, OpenMode.ForWrite);
                                        PropertyDataServices.AddPropertySet(objVes, pDefId);
                                        isChecked = true;
                                    }
                                }
                                // No carrier had or accepted the set, so the log points to the
                                // first assign condition row of this attribute type.
                                if (!isChecked)
                                {
                                    // 追加対象オブジェクトを取得できない場合
                                    log = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = Log.FILE_TYPE.AssignCond,
                                        SheetName = ctrlData.GrpName,
                                        RowNum = ctrlData.DictAttrTypeAndCondDatas[strAttrType].FirstOrDefault().RowNum,
                                        ErrMsg = $"追加対象オブジェクトを取得できませんでした。"
                                        + $@"オブジェクトへのプロパティセット[{strInfoDefName}]の"
                                        + $@"追加はスキップされました。"
                                    };
                                    logs.Add(log);
                                }
                                break;

                            // Any other assign condition type attaches nothing; continue still
                            // passes through the finally, so the bar advances.
                            default:
                                continue;
                        }
                    }
                    finally
                    {
                        // 同じ値が続けて進行する場合、画面が更新されず最後までプログレスバーが表示されないので、
                        // 進行を続けながら、画面が更新される程度の遅延を発生させる。メッセージの処理待ち＆スリープ
                        if (!formPrg.UpdatePrgValue())
                        {
                            // フォームのキャンセルボタンが押下された場合
                            aborted = true;
                        }
                    }//try

                    // A cancel ends the method at once, even partway through a group; sets already
                    // attached remain in the transaction.
                    if (aborted)
                    {
                        // メインの処理を中止するよう返す
                        return false;
                    }
                }//foreach
            }//foreach

            // Returned only if the user never cancelled; skipped entries are reported only through
            // logs.
            return true;
        }
    }
}
