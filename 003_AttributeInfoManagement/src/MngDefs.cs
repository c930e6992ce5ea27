/*
 * Builds and removes AutoCAD Architecture property set definitions from per-group control data.
 * Names are made by joining a group name, the configured delimiter and either a fixed key-list
 * suffix, a key-list property name or an object type. CreateProSetDef is the shared builder. It
 * creates a definition, limits it to the classes of the given object types, adds one property
 * definition per template row and registers the result in the dictionary inside the caller's
 * transaction. The creation methods walk the target groups, log and skip rows whose data is
 * missing, and advance the progress form after each unit of work, stopping with false when that
 * update returns false. Deletion first detaches every property set built from a definition and
 * only then optionally erases the definition.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData;
using Autodesk.Aec.PropertyData.DatabaseServices;
using System.Collections.Specialized;
using AttributeInfoManagement.Data;

namespace AttributeInfoManagement;

/// <summary>
/// プロパティセット定義管理クラス
/// </summary>
internal partial class MngDefs
{
    #region プロパティセット定義名特定メソッド

    /// <summary>
    /// 指定グループのキーリストデータのプロパティセット定義名を返す
    /// </summary>
    /// <param name="xmlData"></param>
    /// <param name="strGrpName"></param>
    /// <returns></returns>
    public static string GetLstProSetDefName(XmlData xmlData, string strGrpName)
    {
        // For example, group "G1" with a delimiter of "-" gives "G1-キーリスト"; each group therefore
        // has exactly one key-list definition name.
        return $"{strGrpName}{xmlData.Delimiter.ProSetDef}キーリスト";
    }

    /// <summary>
    /// 指定グループの指定キーリストプロパティ定義の情報プロパティセット定義名を返す
    /// </summary>
    /// <param name="xmlData"></param>
    /// <param name="strGrpName"></param>
    /// <param name="strLstProDefName"></param>
    /// <returns></returns>
    public static string GetInfoProSetDefName(XmlData xmlData, string strGrpName, string strLstProDefName)
    {
        // Same shape as the key-list name, but the key-list property definition name replaces the
        // fixed suffix, so each key-list entry of a group maps to its own information definition.
        // Example: group "G1", delimiter "-", entry "P" gives "G1-P".
        return $"{strGrpName}{xmlData.Delimiter.ProSetDef}{strLstProDefName}";
    }

    #endregion

    #region プロパティセット定義削除メソッド

    /// <summary>
    /// プロパティセット定義群を削除
    /// </summary>
    public static void DeleteProSets(Transaction tr, DictionaryPropertySetDefinitions dictProSetDef,
        List<string> strProSetDefNames, bool bDeleteDef)
    {
        // Names are processed in list order, and each call opens its own objects in the shared
        // transaction; a name with no dictionary entry is simply passed over by DeleteProSet.
        foreach (string strProSetDefName in strProSetDefNames)
        {
            DeleteProSet(tr, dictProSetDef, strProSetDefName, bDeleteDef);
        }
    }

    /// <summary>
    /// プロパティセット定義を削除
    /// </summary>
    public static void DeleteProSet(Transaction tr, DictionaryPropertySetDefinitions dictProSetDef, string strProSetDefName, bool bDeleteDef)
    {
        // ディクショナリにプロパティセット定義があるか確認し，なければ終了
        if (!dictProSetDef.Has(strProSetDefName, tr))
        { return; }

        // The same id serves both to find the property sets attached to objects and, when
        // requested, to open the definition itself for erasure.
        ObjectId defId = dictProSetDef.GetAt(strProSetDefName);

        #region プロパティセット解除

        // Collects every property set created from this definition so they can be detached before
        // the definition goes away.
        ObjectIdCollection soIds = PropertyDataServices.GetAllPropertySetsUsingDefinition(defId, false);
        if (soIds.Count > 0)
        {
            foreach (ObjectId soId in soIds)
            {
                // The property set is only read to learn its owning object; the owner is opened
                // for write because removing a property set modifies that object.
                PropertySet ps = tr.GetObject(soId, OpenMode.ForRead) as PropertySet;
                Autodesk.AutoCAD.DatabaseServices.DBObject obj = tr.GetObject(ps.ObjectAttachedTo, OpenMode.ForWrite);
                PropertyDataServices.RemovePropertySet(obj, defId);
            }
        }
        #endregion

        // With bDeleteDef false the definition stays in the dictionary and only its attachments
        // are cleared; when true, erasure comes after the detach loop so no object still carries a
        // set of this definition.
        if (bDeleteDef)
        {
            using (PropertySetDefinition propDefSet
                = tr.GetObject(defId, OpenMode.ForWrite) as PropertySetDefinition)
            {
                propDefSet.Erase();
            }
        }
    }
    #endregion

    #region プロパティセット定義作成メソッド

    #region 共通

    /// <summary>
    /// プロパティセット定義を作成
    /// </summary>
    /// <param name="dictProSetDef"></param>
    /// <param name="strProSetDefName"></param>
    /// <param name="targetObjTypes"></param>
    /// <param name="tplSheetDatas"></param>
    /// <returns></returns>
    private static bool CreateProSetDef(Database db, Transaction tr, DictionaryPropertySetDefinitions dictProSetDef,
        string strProSetDefName, List<AssignCondData.OBJ_TYPE> targetObjTypes,
        List<TplSheetData> tplSheetDatas, out List<Log> logs)
    {
        // Starts empty; it gains one entry per automatic property whose source name none of the
        // target classes offers, and any entry makes the method return false.
        logs = new List<Log>();

        #region プロパティセット定義作成

        using (PropertySetDefinition proDef
            = new Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition())
        {
            // These two calls initialise the new definition with the database's standard settings
            // before any filter or property is added.
            proDef.SetToStandard(db);
            proDef.SubSetDatabaseDefaults(db);

            #region 対象オブジェクト型をセット
            // Gathers the class names of every requested object type; this single collection
            // serves both as the applies-to filter and as the set of classes searched for
            // automatic sources below.
            StringCollection keys = new StringCollection();
            foreach (var key in targetObjTypes)
            {
                keys.AddRange(AssignCondData.GetTargetObj_ProSetDef(key));
            }
            proDef.SetAppliesToFilter(keys, false);
            #endregion

            #region プロパティ定義をセット

            // Each template row becomes one property definition, added in list order.
            foreach (var tplSheetData in tplSheetDatas)
            {
                #region プロパティ定義を作成

                var DataType = tplSheetData.DataType;

                using (Autodesk.Aec.PropertyData.DatabaseServices.PropertyDefinition pro
                    = new Autodesk.Aec.PropertyData.DatabaseServices.PropertyDefinition())
                {
                    pro.SetToStandard(db);
                    pro.SubSetDatabaseDefaults(db);

                    #region プロパティ定義の基礎情報登録

                    pro.Name = tplSheetData.AttrName;
                    #endregion

                    #region プロパティ定義の定義種別，データ型の設定

                    // Manual and Custom rows take a fixed data type converted from the row's type;
                    // Automatic rows are bound to a source instead; any other value leaves the
                    // property with only the standard settings.
                    switch (tplSheetData.DefType)
                    {
                        case TplSheetData.DEF_TYPE.Manual:
                        case TplSheetData.DEF_TYPE.Custom:
                            {
                                pro.DataType
                                    = TplSheetData.GetDataType_ProDef(DataType);
                            }
                            break;

                        case TplSheetData.DEF_TYPE.Automatic:
                            {
                                string strDataTypeName
                                    = TplSheetData.GetStrDataType(DataType);

                                // Every class key is checked, and SetAutomaticData is called once
                                // for each key whose automatic source names include the wanted
                                // name. Example: keys K1 and K2 where only K2 lists N leads to one
                                // call, SetAutomaticData(K2, N). When no key matches, Automatic
                                // stays false and the log below is written.
                                foreach (string key in keys)
                                {
                                    string[] keyInfos
                                        = PropertyDataServices
                                            .FindAutomaticSourceNames(
                                                key,
                                                db
                                            );
                                    if (keyInfos.Contains(strDataTypeName))
                                    {
                                        pro.SetAutomaticData(
                                            key,
                                            strDataTypeName
                                        );
                                    }
                                }
                                // 自動プロパティ定義が対象オブジェクト型にない時
                                if (!pro.Automatic)
                                {
                                    Log log = new()
                                    {
                                        ColNum = tplSheetData.ColNum,
                                        ErrMsg =
                                            $"プロパティセット定義[{strProSetDefName}]の対象オブジェクト型に" +
                                            $"自動プロパティ定義[{strDataTypeName}]がありません。" +
                                            $"プロパティ定義[{tplSheetData.AttrName}]の作成をスキップします。"
                                    };
                                    logs.Add(log);
                                }
                            }
                            break;
                    }
                    #endregion

                    #region プロパティ定義をコレクションに登録

                    // The display order is the count after adding, i.e. the 1-based position of
                    // the row; the third row gets order 3.
                    proDef.Definitions.Add(pro);
                    proDef.SetDisplayOrder(
                        pro,
                        proDef.Definitions.Count
                    );
                    #endregion
                }
                #endregion
            }
            #endregion

            #region プロパティセット定義の登録

            // The definition is stored under its name and then handed to the transaction, so it is
            // committed or discarded together with the caller's transaction.
            dictProSetDef.AddNewRecord(strProSetDefName, proDef);
            tr.AddNewlyCreatedDBObject(proDef, true);
            #endregion
        }
        #endregion
        // The definition is registered whatever the logs hold; false only reports that some
        // automatic source was not found.
        if (logs.Count > 0) return false;

        return true;
    }
    #endregion

    #region キーリスト定義

    public static bool CreateLstProSetDefs(FormProgress_CreateDefs formPrg,
        Database db, Transaction tr, XmlData xmlData,
        DictionaryPropertySetDefinitions dictProSetDef,
        List<CtrlData_CreateDef> ctrlDatas, List<string> strTargetGrps, bool bIsReasgData,
        out List<Log> logs)
    {
        // Collects one entry per control row skipped for missing data; no entries come from
        // CreateProSetDef here.
        logs = new List<Log>();
        bool bIsCancel = false;

        #region 予備処理

        // The progress maximum is the number of target groups, matching one update per control row
        // whose group is targeted.
        formPrg.InitPrgValue(strTargetGrps.Count);
        formPrg.NowAction(FormProgress_CreateDefs.ACTION.CreateLstDef);
        #endregion

        #region グループデータごとに処理

        foreach (CtrlData_CreateDef ctrlData in ctrlDatas)
        {
            #region 対象のグループでなければ次のデータへ

            // This check sits before the try, so rows of other groups neither log nor advance the
            // progress.
            if (!strTargetGrps.Contains(ctrlData.GrpName)) { continue; }
            #endregion

            // Each continue inside this try still runs the finally, so a skipped group still
            // advances the progress bar exactly once.
            try
            {
                formPrg.NowGrp(ctrlData.GrpName);

                #region プロパティセット定義名を作成

                string strProSetDefName
                    = GetLstProSetDefName(xmlData, ctrlData.GrpName);
                #endregion

                #region 属性付与条件ファイルから属性付与条件データ群を取得

                // 属性付与条件ファイルのデータがない場合は次のデータへ
                if (ctrlData.DictAttrTypeAndCondDatas == null)
                {
                    Log log = new()
                    {
                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                        FileType = Log.FILE_TYPE.Ctrl, RowNum = ctrlData.RowNum,
                        ErrMsg =
                            $"対象グループの属性付与条件ファイルのデータが" +
                            $"取得できません。" +
                            $"キーリスト定義[{strProSetDefName}]の作成はスキップされました。"
                    };
                    // bIsReasgData is passed on to adjust the message text for the form the user
                    // must correct; the same call follows each skip log below.
                    LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                    logs.Add(log);

                    continue;
                }
                #endregion

                // キーリストプロパティ定義名のデータがない場合は次のデータへ
                if (ctrlData.DictLstProDefAndLstData == null)
                {
                    Log log = new()
                    {
                        CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                        FileType = Log.FILE_TYPE.Ctrl,
                        RowNum = ctrlData.RowNum,
                        ErrMsg =
                            $"キーリストプロパティ定義名のデータが" +
                            $"取得できません。" +
                            $"キーリスト定義[{strProSetDefName}]の作成は" +
                            $"スキップされました。"
                    };
                    LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                    logs.Add(log);

                    continue;
                }

                #region 定義設定処理

                // Condition lists of all attribute types are merged, so the key-list definition
                // applies to every object type any of the group's attribute types targets.
                List<AssignCondData> allCondDatas
                    = new List<AssignCondData>();

                foreach (List<AssignCondData> condDatas in
                    ctrlData.DictAttrTypeAndCondDatas.Values)
                {
                    allCondDatas.AddRange(condDatas);
                }

                // 対象オブジェクト型のリストを取得
                if (!Common.GetTargetObjTypes(allCondDatas,
                    out List<AssignCondData.OBJ_TYPE> targetObjTypes))
                {
                    Log log = new()
                    {
                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                        FileType = Log.FILE_TYPE.Ctrl,
                        RowNum = ctrlData.RowNum,
                        ErrMsg =
                            $"キーリスト定義[{strProSetDefName}]の" +
                            $"対象オブジェクト型が取得できません。" +
                            $"キーリスト定義[{strProSetDefName}]の作成は" +
                            $"スキップされました。"
                    };
                    LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                    logs.Add(log);

                    continue;
                }

                #region キーリストデータからテンプレートシート情報リストを取得

                // Each key-list property definition name becomes one Text property, in the
                // dictionary's key order.
                List<TplSheetData> tplSheetDatas
                    = new List<TplSheetData>();

                foreach (string lstDefName in
                    ctrlData.DictLstProDefAndLstData.Keys)
                {
                    tplSheetDatas.Add(new()
                    {
                        AttrName = lstDefName,
                        DataType = TplSheetData.DATA_TYPE.Text
                    });
                }
                #endregion

                // プロパティセット定義を作成
                CreateProSetDef(db, tr, dictProSetDef, strProSetDefName,
                    targetObjTypes, tplSheetDatas, out List<Log> ps_logs);
                #endregion
            }
            finally
            {
                // A false result from the progress update ends processing after this group; logs
                // gathered so far stay in the out parameter.
                if (!formPrg.UpdatePrgValue())
                {
                    bIsCancel = true;
                }
            }
            if (bIsCancel)
            {
                return false;
            }
        }
        #endregion

        // True means every targeted row was visited; logs may still hold skip entries.
        return true;
    }
    /// <summary>
    /// Builds one definition per object type of each group from prepared dictionaries keyed by
    /// group: objtps supplies the object types for the class filter and GetPro_Attris supplies, per
    /// object type, the (name, data type) pairs of the properties. No progress updates are made
    /// here.
    /// </summary>
    public static bool CreateLstProSetDefs_Confirmation(FormProgress_CreateDefs formPrg,
        Database db, Transaction tr, XmlData xmlData,
        DictionaryPropertySetDefinitions dictProSetDef,
        List<string> strTargetGrps, bool bIsReasgData,
        out List<Log> logs, Dictionary<string, List< AssignCondData.OBJ_TYPE >> objtps,
        Dictionary<string, List<(string, ObjectId, string)>> GetHandleTypes,
        Dictionary<string, Dictionary<string, List<(string, TplSheetData.DATA_TYPE)>>> GetPro_Attris,
        Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> AttributeNames)
    {
        logs = new List<Log>();
        foreach (string grp in strTargetGrps)
        {
            // logs is reset for each group. The first group that logs an entry ends the method
            // with false, so logs then holds that group's entries.
            logs = new List<Log>();
            // Each group is expected to be present in objtps and GetPro_Attris; TryGetValue leaves
            // the variables null for a missing group, and the loops then read them as they are.
            objtps.TryGetValue(grp, out var targetObjTypes);
            #region 対象オブジェクト型をセット
            StringCollection keys = new StringCollection();
            foreach (var key in targetObjTypes)
            {
                keys.AddRange(AssignCondData.GetTargetObj_ProSetDef(key));
            }
            #endregion

            #region プロパティ定義をセット

            GetPro_Attris.TryGetValue(grp, out var objDictProList);
            var grps = objDictProList.Keys.ToArray();
            foreach (var objtype in grps)
            {
                // A definition object is registered under one name only, so each object type gets
                // its own, which holds that type's properties alone.
                using (PropertySetDefinition proDef
                    = new Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition())
                {
                    proDef.SetToStandard(db);
                    proDef.SubSetDatabaseDefaults(db);
                    // Every object-type definition of a group gets the same filter, built from all
                    // of that group's object types.
                    proDef.SetAppliesToFilter(keys, false);

                    List<(string, TplSheetData.DATA_TYPE)> DictAttrTypeAndCondDatas = new List<(string, TplSheetData.DATA_TYPE)>();
                    // The list created on the line above is replaced by the value TryGetValue
                    // returns.
                    objDictProList.TryGetValue(objtype, out DictAttrTypeAndCondDatas);
                    foreach (var tplSheetData in DictAttrTypeAndCondDatas)
                    {
                        #region プロパティ定義を作成
                        var DataType = tplSheetData.Item2;
                        // Unlike CreateProSetDef, which reads the definition type from the row,
                        // here it is derived from the data type alone.
                        TplSheetData.DEF_TYPE defType = TplSheetData.GetProDefType(DataType);
                        using (Autodesk.Aec.PropertyData.DatabaseServices.PropertyDefinition pro
                            = new Autodesk.Aec.PropertyData.DatabaseServices.PropertyDefinition())
                        {
                            pro.SetToStandard(db);
                            pro.SubSetDatabaseDefaults(db);

                            #region プロパティ定義の定義種別，データ型の設定

                            switch (defType)
                            {
                                case TplSheetData.DEF_TYPE.Manual:
                                case TplSheetData.DEF_TYPE.Custom:
                                    {
                                        pro.DataType
                                            = TplSheetData.GetDataType_ProDef(DataType);
                                    }
                                    break;

                                case TplSheetData.DEF_TYPE.Automatic:
                                    {
                                        string strDataTypeName
                                            = TplSheetData.GetStrDataType(DataType);

                                        foreach (string key in keys)
                                        {
                                            string[] keyInfos
                                                = PropertyDataServices
                                                    .FindAutomaticSourceNames(
                                                        key,
                                                        db
                                                    );
                                            if (keyInfos.Contains(strDataTypeName))
                                            {
                                                pro.SetAutomaticData(
                                                    key,
                                                    strDataTypeName
                                                );
                                            }
                                        }
                                        // 自動プロパティ定義が対象オブジェクト型にない時
                                        if (!pro.Automatic)
                                        {
                                            Log log = new()
                                            {
                                                ErrMsg =
                                                    $"プロパティセット定義[{grp}]の対象オブジェクト型に" +
                                                    $"自動プロパティ定義[{strDataTypeName}]がありません。" +
                                                    $"プロパティ定義[{tplSheetData.Item1}]の作成をスキップします。"
                                            };
                                            logs.Add(log);
                                        }
                                    }
                                    break;
                            }
                            #endregion

                            #region プロパティ定義をコレクションに登録

                            proDef.Definitions.Add(pro);
                            proDef.SetDisplayOrder(
                                pro,
                                proDef.Definitions.Count
                            );
                            #endregion
                        }
                        #endregion
                    }
                    #endregion

                    #region プロパティセット定義の登録

                    // Example: group "G1", delimiter "-", object type "T" gives the name "G1-T".
                    dictProSetDef.AddNewRecord(grp + xmlData.Delimiter.ProSetDef + objtype, proDef);
                    tr.AddNewlyCreatedDBObject(proDef, true);
                    #endregion
                }
            }
            // Checked only after all object types of the group are registered, so a failing
            // group's definitions are still added before false is returned.
            if (logs.Count > 0)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Builds one key-list definition per group whose Text properties are named after the
    /// object-type keys of that group's AttributeNames entry. The result reflects only the progress
    /// updates; CreateProSetDef's return value and logs are not passed on.
    /// </summary>
    public static bool CreateLstProSetDefs_confirmation(FormProgress_CreateDefs formPrg,
        Database db, Transaction tr, XmlData xmlData,
        DictionaryPropertySetDefinitions dictProSetDef,
        List<string> strTargetGrps, bool bIsReasgData,
        Dictionary<string, List<AssignCondData.OBJ_TYPE>> objtps, Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> AttributeNames)
    {
        bool bIsCancel = false;

        #region 予備処理

        // One progress step per target group, matching the single update in the finally block.
        formPrg.InitPrgValue(strTargetGrps.Count);
        formPrg.NowAction(FormProgress_CreateDefs.ACTION.CreateLstDef);
        #endregion

        #region グループごとに処理

        foreach (string grp in strTargetGrps)
        {
            try
            {
                formPrg.NowGrp(grp);

                #region プロパティセット定義名を作成

                string strProSetDefName
                    = GetLstProSetDefName(xmlData, grp);
                #endregion
                // The group's object types feed the applies-to filter through CreateProSetDef.
                objtps.TryGetValue(grp, out var targetObjTypes);
                #region キーリストデータからテンプレートシート情報リストを取得

                List<TplSheetData> tplSheetDatas
                    = new List<TplSheetData>();

                AttributeNames.TryGetValue(grp, out var objTypeAndFieldDict);
                var objtypes = objTypeAndFieldDict.Keys.ToArray();
                // One Text property per object-type key, so the key-list definition lists the
                // group's object types as its property names.
                foreach (var objtype in objtypes)
                {
                    tplSheetDatas.Add(new()
                    {
                        AttrName = objtype,
                        DataType = TplSheetData.DATA_TYPE.Text
                    });
                }
                #endregion

                // プロパティセット定義を作成
                CreateProSetDef(db, tr, dictProSetDef, strProSetDefName,
                    targetObjTypes, tplSheetDatas, out List<Log> ps_logs);
            }
            finally
            {
                // A false result from the progress update stops the method with false once the
                // current group is done.
                if (!formPrg.UpdatePrgValue())
                {
                    bIsCancel = true;
                }
            }

            if (bIsCancel)
            {
                return false;
            }
        }
        #endregion

        return true;
    }
    #endregion

    #region 情報定義

    /// <summary>
    /// For each targeted control row with all three data sets present, builds one information
    /// definition per key-list entry. Each definition covers the object types of that entry's
    /// attribute type and holds its template rows. Skips are logged per group and per entry, and
    /// CreateProSetDef logs are merged after being stamped with the definition file context.
    /// </summary>
    public static bool CreateInfoProSetDefs(FormProgress_CreateDefs formPrg,
        Database db, Transaction tr, XmlData xmlData,
        DictionaryPropertySetDefinitions dictProSetDef,
        string strCurDir, List<CtrlData_CreateDef> ctrlDatas, List<string> strTargetGrps,
        bool bIsReasgData, out List<Log> logs)
    {
        logs = new List<Log>();

        #region 予備処理

        bool bIsCancel = false;

        // The action is set once; the progress range is reset per group at the InitPrgValue call
        // below.
        formPrg.NowAction(FormProgress_CreateDefs.ACTION.CreateInfoDefs);
        #endregion

        #region グループデータごとに処理

        foreach (CtrlData_CreateDef ctrlData in ctrlDatas)
        {
            #region 対象のグループでなければ次のデータへ

            if (!strTargetGrps.Contains(ctrlData.GrpName)) { continue; }
            #endregion
            // One variable is reused for every skip log in this loop.
            Log log;

            // The group is shown on the progress form before the checks, so skipped groups still
            // appear there.
            formPrg.NowGrp(ctrlData.GrpName);

            #region データ取得失敗時の処理

            // グループデータの属性付与条件ファイルのデータがない場合は次のデータへ
            if (ctrlData.DictAttrTypeAndCondDatas == null)
            {
                log = new()
                {
                    CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                    FileType = Log.FILE_TYPE.Ctrl,
                    RowNum = ctrlData.RowNum,
                    ErrMsg =
                        $"対象グループの属性付与条件ファイルのデータが取得できません。" +
                        $"グループ[{ctrlData.GrpName}]のプロパティセット定義作成は" +
                        $"スキップされました。"
                };
                LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                logs.Add(log);

                continue;
            }

            // グループデータのプロパティセット定義ファイルのデータがない場合は次のデータへ
            if (ctrlData.DictTplSheetAndData == null)
            {
                log = new()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.Ctrl,
                    RowNum = ctrlData.RowNum,
                    ErrMsg =
                        $"プロパティセット定義ファイルのテンプレートシートデータが" +
                        $"取得できません。" +
                        $"グループ[{ctrlData.GrpName}]のプロパティセット定義作成は" +
                        $"スキップされました。"
                };
                LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                logs.Add(log);

                continue;
            }

            // グループデータのキーリストシートのデータがない場合は次のデータへ
            if (ctrlData.DictLstProDefAndLstData == null)
            {
                log = new()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.Ctrl,
                    RowNum = ctrlData.RowNum,
                    ErrMsg =
                        $"キーリストプロパティ定義名のデータが取得できません。" +
                        $"グループ[{ctrlData.GrpName}]のプロパティセット定義作成は" +
                        $"スキップされました。"
                };
                LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                logs.Add(log);

                continue;
            }
            #endregion

            #region プロパティセット定義作成

            // Progress restarts for each group, with one step per key-list entry.
            formPrg.InitPrgValue(ctrlData.DictLstProDefAndLstData.Count);

            // キーリスト定義シートの情報ごとに処理
            foreach (KeyValuePair<string, LstSheetData> kvpLstPro
                in ctrlData.DictLstProDefAndLstData)
            {
                // continue inside this try still runs the finally, so every key-list entry
                // advances the progress once, processed or skipped.
                try
                {
                    #region 対象属性種別の属性付与条件データへの紐づきチェック

                    // プロパティセット定義名を作成
                    string strProSetDefName
                        = GetInfoProSetDefName(xmlData,
                            ctrlData.GrpName, kvpLstPro.Key);

                    // キーリスト定義の属性種別を取得
                    string strAttrType = kvpLstPro.Value.AttrType;

                    // 属性付与条件ファイルにキーリストの属性種別があるかチェック
                    if (!ctrlData.DictAttrTypeAndCondDatas.ContainsKey(strAttrType))
                    {
                        log = new()
                        {
                            CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                            FileType = Log.FILE_TYPE.AssignCond,
                            SheetName = ctrlData.GrpName,
                            ErrMsg =
                                $"属性種別[{strAttrType}]の属性付与条件データが取得できません。" +
                                $"プロパティセット定義[{strProSetDefName}]の作成はスキップされました。"
                        };
                        LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                        logs.Add(log);

                        continue;
                    }

                    // プロパティセット定義ファイルにキーリストの属性種別があるかチェック
                    if (!ctrlData.DictTplSheetAndData.ContainsKey(strAttrType))
                    {
                        log = new()
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileName = ctrlData.DefFileName,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            ErrMsg =
                                $"属性種別[{strAttrType}]のテンプレートシートデータが取得できません。" +
                                $"プロパティセット定義[{strProSetDefName}]の作成はスキップされました。"
                        };
                        LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                        logs.Add(log);

                        continue;
                    }
                    #endregion

                    #region 属性付与条件データから対象オブジェクト型リストを取得

                    // 属性付与条件リストを，
                    // 属性付与条件リストが紐づくCAD操作定義リストに紐づくグループの
                    // 属性付与条件リスト全体とする
                    var condDatas = ctrlData.DictAttrTypeAndCondDatas[strAttrType];

                    // 対象オブジェクト型のリストを取得
                    if (!Common.GetTargetObjTypes(condDatas,
                        out List<AssignCondData.OBJ_TYPE> targetObjTypes))
                    {
                        log = new()
                        {
                            CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                            FileType = Log.FILE_TYPE.AssignCond,
                            SheetName = ctrlData.GrpName,
                            ErrMsg =
                                $"プロパティセット定義[{strProSetDefName}]の" +
                                $"対象オブジェクト型が取得できません。" +
                                $"プロパティセット定義[{strProSetDefName}]の作成は" +
                                $"スキップされました。"
                        };
                        LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                        logs.Add(log);

                        continue;
                    }
                    #endregion

                    #region テンプレートシートデータのフォルダーパスがある時に正規表現に問題がないかチェック

                    // Item1 of the stored tuple is the list of template rows for this attribute
                    // type.
                    var tplSheetDatas
                        = ctrlData.DictTplSheetAndData[strAttrType].Item1;
                    List<TplSheetData> tplDatas = new List<TplSheetData>();
                    foreach (var tplSheetData in tplSheetDatas)
                    {
                        // Rows with an empty name or a name already kept are dropped, so the first
                        // row with a given name wins. Example: names A, B, A keep only the first A
                        // and B.
                        if (string.IsNullOrEmpty(tplSheetData.AttrName) 
                            || tplDatas.FirstOrDefault(t => t.AttrName == tplSheetData.AttrName) != null) continue;

                        // Only Folder rows with a relative path are resolved against strCurDir and
                        // have their folder created; a failure in either step is logged, yet the
                        // row is still kept at the Add below.
                        if (tplSheetData.DataType == TplSheetData.DATA_TYPE.Folder
                            && !String.IsNullOrEmpty(tplSheetData.RelPath))
                        {
                            // 正規表現に問題がある時
                            if (!Common.GetFullPath(strCurDir, tplSheetData.RelPath,
                                out string strDirPath, out string errMsg))
                            {
                                log = new()
                                {
                                    FileName = ctrlData.DefFileName,
                                    FileType = Log.FILE_TYPE.ProSetDef,
                                    SheetName = strAttrType,
                                    ColNum = tplSheetData.ColNum,
                                    ErrMsg = errMsg + "フォルダーは作成されません。"
                                };
                                logs.Add(log);
                            }
                            // 正規表現には問題ないが親フォルダーを作成出来ない時
                            else if (!Common.CreateFolder(strDirPath, out errMsg))
                            {
                                log = new()
                                {
                                    FileName = ctrlData.DefFileName,
                                    FileType = Log.FILE_TYPE.ProSetDef,
                                    SheetName = strAttrType,
                                    ColNum = tplSheetData.ColNum,
                                    ErrMsg = errMsg
                                };
                                logs.Add(log);
                            }
                        }
                        tplDatas.Add(tplSheetData);
                    }
                    #endregion

                    // プロパティセット定義を作成
                    CreateProSetDef(db, tr, dictProSetDef, strProSetDefName,
                        targetObjTypes, tplDatas, out List<Log> ps_logs);
                    // Only entries that produced logs are rewritten, setting the correct form,
                    // definition file, file type and attribute type sheet before they join the
                    // method's logs.
                    if (ps_logs.Count > 0)
                    {
                        LogMethod.ChangeAll(ps_logs, Log.CORRECT_FORM.MngAttrTypeInfo,
                            ctrlData.DefFileName, Log.FILE_TYPE.ProSetDef, strAttrType, 0, 0,
                            "", false);

                        logs.AddRange(ps_logs);
                    }
                }
                finally
                {
                    // A false result from the progress update ends the whole method after this
                    // entry, leaving the remaining entries and groups unprocessed.
                    if (!formPrg.UpdatePrgValue())
                    {
                        bIsCancel = true;
                    }
                }
                if (bIsCancel)
                {
                    return false;
                }
            }
            #endregion
        }

        #endregion
        // True means all targeted rows were visited; logs may still hold skip and warning entries.
        return true;
    }
    /// <summary>
    /// For each group, creates one definition per object type in GetPro_Attris, named by the object
    /// type alone, from that type's (name, data type) pairs. Progress advances once per group, and
    /// CreateProSetDef's result and logs are not passed on.
    /// </summary>
    public static bool CreateInfoProSetDefs_confirmation(FormProgress_CreateDefs formPrg,
        Database db, Transaction tr, XmlData xmlData,
        DictionaryPropertySetDefinitions dictProSetDef,
        List<string> strTargetGrps, bool bIsReasgData,
        Dictionary<string, List<AssignCondData.OBJ_TYPE>> objtps,
        Dictionary<string, List<(string, ObjectId, string)>> GetHandleTypes,
        Dictionary<string, Dictionary<string, List<(string, TplSheetData.DATA_TYPE)>>> GetPro_Attris,
        Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> AttributeNames)
    {
        bool bIsCancel = false;

        #region 予備処理

        formPrg.InitPrgValue(strTargetGrps.Count);
        formPrg.NowAction(FormProgress_CreateDefs.ACTION.CreateInfoDefs);
        #endregion
        #region グループごとに処理

        foreach (string grp in strTargetGrps)
        {
            try
            {
                formPrg.NowGrp(grp);

                // The group's object types are shared by every definition built for it below.
                objtps.TryGetValue(grp, out var targetObjTypes);

                #region プロパティセット定義作成

                // オブジェクト型ごとに処理
                GetPro_Attris.TryGetValue(grp, out var objDictProDefAndLstData);
                var grps = objDictProDefAndLstData.Keys.ToArray();
                foreach (var objtype in grps)
                {
                    objDictProDefAndLstData.TryGetValue(objtype, out var TplSheetdata);
                    // Each (name, data type) pair becomes a template row; other row fields keep
                    // their defaults.
                    var tplSheetData = TplSheetdata.Select(x => new TplSheetData { AttrName = x.Item1, DataType= x.Item2 }).ToList();

                    // プロパティセット定義を作成
                    CreateProSetDef(db, tr, dictProSetDef, objtype,
                        targetObjTypes, tplSheetData, out List<Log> ps_logs);
                }
                #endregion
            }
            finally
            {
                // A false result from the progress update ends the method after the current group.
                if (!formPrg.UpdatePrgValue())
                {
                    bIsCancel = true;
                }
            }

            if (bIsCancel)
            {
                return false;
            }
        }

        #endregion
        return true;
    }
    #endregion

    #endregion

    /// <summary>
    /// プロパティセットデータを取得する際のフィルターリストを作成
    /// </summary>
    /// <param name="targetObjs"></param>
    /// <param name="strLyrName"></param>
    /// <returns></returns>
    private static TypedValue[] GetTypedVals(List<AssignCondData.OBJ_TYPE> targetObjs, string strLyrName)
    {
        // The layer-name entry is placed first, and AddTypedVals_ObjTypes receives the same list
        // before it is converted to the returned array.
        var valList = new List<TypedValue>()
            {
                new TypedValue((int)DxfCode.LayerName, strLyrName)
            };

        AddTypedVals_ObjTypes(valList, targetObjs);

        return valList.ToArray();
    }
}
