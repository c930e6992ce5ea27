using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using Common = AttributeInfoManagement.Data.Common;
using AcadPolyline = Autodesk.AutoCAD.Interop.Common.AcadPolyline;
using Dictionary = Autodesk.Aec.DatabaseServices.Dictionary;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using PropertySet = Autodesk.Aec.PropertyData.DatabaseServices.PropertySet;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Surface = Autodesk.AutoCAD.DatabaseServices.Surface;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using static AttributeInfoManagement.Data.AttributeInfoData;
using static AttributeInfoManagement.MngDefs.Define;

namespace AttributeInfoManagement
{
    internal partial class MngDefs
    {
        /// <summary>
        /// Fills property sets on the objects of each target group from imported attribute rows.
        /// Returns false as soon as the user cancels in the progress form and true once every group
        /// has run. Problems are collected in logs and never stop the run. Entity values and parse
        /// failures found along the way are logged as well.
        /// </summary>
        public static bool AddInfoProSetAndSetVals_Reasg_confirmation(FormProgress_CreateDefs formPrg, Editor ed, Transaction tr, XmlData xmlData,
            string strCurDir, DictionaryPropertySetDefinitions dictProSetDef, List<string> strTargetGrps,
            out List<Log> logs,
            Dictionary<string, List<(string strSheetName, ObjectId id, string strCtrlSheetName)>> GetHandleTypes,
            Dictionary<string, Dictionary<string, List<(string strPropName, Data.TplSheetData.DATA_TYPE dataType)>>> GetPro_Attris,
            Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> AttributeNames
        )
        {
            // logs is assigned before any early return, so the caller always gets a list back,
            // even when the run is cancelled.
            logs = new List<Log>();
            Log log = null;
            bool bCancel = false;

            formPrg.NowAction(FormProgress_CreateDefs.ACTION.SetInfoProVals);

            foreach (string strTargetGrp in strTargetGrps)
            {
                formPrg.NowGrp(strTargetGrp);
                // A group is only processed when its key-list property set definition exists.
                // Without it, the whole group is skipped with one log entry.
                string strLstProSetDefName = GetLstProSetDefName(xmlData, strTargetGrp);
                if (!dictProSetDef.Has(strLstProSetDefName, tr))
                {
                    log = new Log
                    {
                        FileType = Log.FILE_TYPE.Ctrl,
                        ErrMsg =
                            $"キーリスト定義[{strLstProSetDefName}]が作成されていません。" +
                            $"オブジェクトへの、グループ[{strTargetGrp}]のプロパティセット追加は" +
                            $"スキップされました。"
                    };
                    logs.Add(log);
                    continue;
                }
                // The three lookups are keyed by the same group name. Their results are used
                // without a null check, so every target group must have an entry in all three
                // dictionaries.
                GetHandleTypes.TryGetValue(strTargetGrp, out var lstSheetNameAndHandleAndCtrlSheetName);
                GetPro_Attris.TryGetValue(strTargetGrp, out var dictSheets);
                AttributeNames.TryGetValue(strTargetGrp, out var dictSheetsAndAttris);

                // The progress range is one step per listed object. The finally block below
                // advances it once for every entry, including skipped ones.
                formPrg.InitPrgValue(lstSheetNameAndHandleAndCtrlSheetName.Count);
                foreach ((string strSheetName, ObjectId id, string strCtrlSheetName) in lstSheetNameAndHandleAndCtrlSheetName)
                {
                    try
                    {
                        // Objects whose DXF class is in DxfNames_SetObjInNw are not written
                        // directly. Their type and layer are used to select matching objects, and
                        // those objects get the property sets instead.
                        if (DxfNames_SetObjInNw.Contains(id.ObjectClass.DxfName))
                        {
                            Data.AssignCondData.OBJ_TYPE objType = Data.AssignCondData.ConvToObjType_FromObjId(id);
                            // Entries whose class cannot be mapped to an object type are skipped.
                            // Because this happens inside try, the finally block still advances
                            // the progress bar.
                            if (objType == Data.AssignCondData.OBJ_TYPE.None)
                            {
                                continue;
                            }
                            DBObject dbObject = tr.GetObject(id, OpenMode.ForRead);
                            Entity entitySrc = dbObject as Entity;
                            // The selection filter is built from this one object type plus the
                            // source object's layer. Every object of that type on the same layer
                            // therefore receives the same values.
                            var typedVals = GetTypedVals(new List<Data.AssignCondData.OBJ_TYPE> { objType }, entitySrc.Layer);
                            if (GetObjIds(ed, typedVals, out ObjectId[] ids))
                            {
                                // Only a selection of two or more objects is processed here. A
                                // selection of one object, or an empty one, writes nothing for
                                // this entry.
                                if (ids.Count() > 1)
                                {
                                    foreach (ObjectId id2 in ids)
                                    {
                                        // Property set names and control sheet names are paired by
                                        // position. The i-th key of dictSheets belongs with the
                                        // i-th key of dictSheetsAndAttris, so both dictionaries
                                        // must hold the same count in the same order.
                                        string[] strProSetNames = dictSheets.Keys.ToArray();
                                        string[] strProSetCtrlSheetNames = dictSheetsAndAttris.Keys.ToArray();
                                        for (int i = 0; i < strProSetNames.Length; i++)
                                        {
                                            dictSheets.TryGetValue(strProSetNames[i], out List<(string strPropName,
                                                Data.TplSheetData.DATA_TYPE dataType)> lstPropNameAndDataType);
                                            string strSetName = strProSetNames[i];
                                            string strProSetCtrlSheetName = strProSetCtrlSheetNames[i];
                                            // A missing property set definition only skips that
                                            // one set. The other sets for the same object are
                                            // still processed.
                                            if (!dictProSetDef.Has(strSetName, tr))
                                            {
                                                log = new Log
                                                {
                                                    FileType = Log.FILE_TYPE.Ctrl,
                                                    ErrMsg = $"プロパティセット定義[{strSetName}]が作成されていません。" +
                                                                $"オブジェクトへのプロパティセット[{strSetName}]の追加は" +
                                                                $"スキップされました。"
                                                };
                                                logs.Add(log);
                                                continue;
                                            }

                                            ObjectId proSetDefId = dictProSetDef.GetAt(strSetName);
                                            // The object is opened for write on every pass,
                                            // because attaching or changing a property set
                                            // modifies it.
                                            DBObject _obj = tr.GetObject(id2, OpenMode.ForWrite);
                                            ObjectIdCollection ids_ProSets = PropertyDataServices.GetPropertySetDefinitionsUsed(_obj);
                                            // Values are written only when the object already
                                            // carries this set. A newly attached set keeps its
                                            // definition defaults until a later run finds it
                                            // present.
                                            if (!ids_ProSets.Contains(proSetDefId))
                                            {
                                                //定義がなかったらプロパティセットを追加
                                                PropertyDataServices.AddPropertySet(_obj, proSetDefId);
                                            }
                                            else
                                            {
                                                //プロパティセットを初期化
                                                ObjectId proSetId = PropertyDataServices.GetPropertySet(_obj, proSetDefId);
                                                PropertySetDefinition proSetDef = tr.GetObject
                                                    (proSetDefId, OpenMode.ForRead) as PropertySetDefinition;
                                                // Existing values are cleared first. Any property
                                                // that is later skipped or fails therefore ends up
                                                // cleared rather than keeping its old value.
                                                ClearProVal(tr, proSetDef, proSetId);
                                                PropertySet proSet = tr.GetObject
                                                    (proSetId, OpenMode.ForWrite) as PropertySet;

                                                // The control sheet must have an entry, because
                                                // dictAttriVals is used without a null check. If the
                                                // row for this sheet name is missing, the set stays
                                                // cleared.
                                                dictSheetsAndAttris.TryGetValue(strProSetCtrlSheetName,
                                                    out Dictionary<string, List<string>> dictAttriVals);
                                                if (dictAttriVals.TryGetValue(strSheetName,
                                                    out List<string> lstPropVals))
                                                {
                                                    PropertySetData proSetData = null;
                                                    // Properties are matched by index. Entry j of the
                                                    // name/type list, entry j of the value row, and slot
                                                    // j of the property set must all refer to the same
                                                    // property. The value row must also be at least as
                                                    // long as the name/type list.
                                                    for (int j = 0; j < lstPropNameAndDataType.Count; j++)
                                                    {
                                                        var propAndType = lstPropNameAndDataType[j];
                                                        string strValue = lstPropVals[j];
                                                        var def_type = Data.TplSheetData.GetProDefType(propAndType.dataType);
                                                        switch (def_type)
                                                        {
                                                            case Data.TplSheetData.DEF_TYPE.Manual:
                                                                // Manual properties take their value from the
                                                                // imported row. Custom properties, handled below,
                                                                // compute their value from the entity's geometry
                                                                // instead.
                                                                proSetData = proSet.GetPropertySetDataAt(j);
                                                                // An empty cell does not write text. For a Real
                                                                // property, it writes the definition's default value
                                                                // instead, or 0.0 when that default does not parse
                                                                // as a number. Any other property type stays
                                                                // cleared.
                                                                if (strValue == null || Common.IsNullOrEmpty(strValue))
                                                                {
                                                                    if (proSetData.DataType == Autodesk.Aec.PropertyData.DataType.Real)
                                                                    {
                                                                        ObjectId ObjId = dictProSetDef.GetAt(strSetName);
                                                                        // The definition is fetched again by name so the
                                                                        // default value of this property can be read through
                                                                        // the property's Id.
                                                                        using (PropertySetDefinition def = tr.GetObject(ObjId, OpenMode.ForWrite) as PropertySetDefinition)
                                                                        {
                                                                            double double2 = 0.0;
                                                                            if (def != null)
                                                                            {
                                                                                PropertyDefinition pd = def.Definitions[proSetData.Id];

                                                                                // If the default cannot be parsed, TryParse leaves
                                                                                // double2 at 0.0, so 0.0 is what gets written. For
                                                                                // example, a default of "12.5" writes 12.5, and an
                                                                                // empty default writes 0.0.
                                                                                if (double.TryParse(Convert.ToString(pd.DefaultData),
                                                                                    out double2) == false)
                                                                                {
                                                                                }
                                                                            }

                                                                            proSet.SetAt(j, double2);
                                                                        }
                                                                    }
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    strValue = strValue.ToString();
                                                                }

                                                                switch (proSetData.DataType)
                                                                {
                                                                    //文字列
                                                                    case Autodesk.Aec.PropertyData.DataType.Text:
                                                                        {
                                                                            //リンク先がURLのときはフルパスのチェックをやめる
                                                                            if ((propAndType.dataType == Data.TplSheetData.DATA_TYPE.ExternalRef ||
                                                                                propAndType.dataType == Data.TplSheetData.DATA_TYPE.Folder) &&
                                                                                !(propAndType.dataType == Data.TplSheetData.DATA_TYPE.ExternalRef && Common.IsURL(strValue)))
                                                                            {
                                                                                // Each failed check logs the problem and breaks out
                                                                                // of this type switch. The SetAt below is then
                                                                                // skipped, and the property stays cleared.
                                                                                if (!string.IsNullOrEmpty(strValue) && !Common.CheckPathChar(strValue, out string strMsg, false, true))
                                                                                {
                                                                                    log = new Log()
                                                                                    {
                                                                                        CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                                                                        FileType = Log.FILE_TYPE.ProSetDef,
                                                                                        SheetName = strProSetCtrlSheetName,
                                                                                        ErrMsg = strMsg + "プロパティセット[" + strSetName + "]" +
                                                                                         "のプロパティ[" + propAndType.strPropName + "]" +
                                                                                         "への値設定はスキップされました。"
                                                                                    };
                                                                                    logs.Add(log);
                                                                                    break;
                                                                                }

                                                                                if (!Common.CheckPathChar(strValue, out strMsg, false, true))
                                                                                {
                                                                                    log = new Log
                                                                                    {
                                                                                        FileType = Log.FILE_TYPE.AttrInfo,
                                                                                        SheetName = strProSetCtrlSheetName,
                                                                                        ErrMsg = strMsg + "このプロパティ値の、プロパティセット[" + strSetName + "]への設定は" +
                                                                                         "スキップされました。"
                                                                                    };
                                                                                    logs.Add(log);
                                                                                    break;
                                                                                }

                                                                                // An ExternalRef value must name a file with an
                                                                                // extension. For example, "docs\spec" is rejected
                                                                                // and "docs\spec.pdf" passes.
                                                                                if (propAndType.dataType ==
                                                                                    Data.TplSheetData.DATA_TYPE.ExternalRef &&
                                                                                    string.IsNullOrEmpty(System.IO.Path.GetExtension(strValue)))
                                                                                {
                                                                                    log = new Log
                                                                                    {
                                                                                        ErrMsg = $"外部参照拡張子が空欄です。" +
                                                                                                $"プロパティセット[{strSetName}]の" +
                                                                                                $"プロパティ[{propAndType.strPropName}]への値設定は" +
                                                                                                $"スキップされました。"
                                                                                    };
                                                                                    logs.Add(log);
                                                                                    break;
                                                                                }

                                                                                string strAttriPath = null;
                                                                                try
                                                                                {
                                                                                    // Relative values are resolved against strCurDir.
                                                                                    // Path.Combine returns strValue unchanged when it is
                                                                                    // already rooted, and throws on illegal characters.
                                                                                    // That exception is logged, and the property is
                                                                                    // skipped.
                                                                                    strAttriPath = System.IO.Path.Combine(strCurDir, strValue);
                                                                                }
                                                                                catch
                                                                                {
                                                                                    log = new Log
                                                                                    {
                                                                                        ErrMsg =
                                                                                            $"外部参照・フォルダーパスの作成に失敗しました。" +
                                                                                            $"このプロパティ値の、プロパティセット[{strSetName}][{propAndType.strPropName}]への設定は" +
                                                                                            $"スキップされました。"
                                                                                    };
                                                                                    logs.Add(log);
                                                                                    break;
                                                                                }

                                                                                // For a Folder value, the target folder is resolved
                                                                                // and created. If this fails, it is only logged, and
                                                                                // the value is still stored by the SetAt that
                                                                                // follows.
                                                                                if (propAndType.dataType == Data.TplSheetData.DATA_TYPE.Folder)
                                                                                {
                                                                                    if (!Common.GetFullPath(strCurDir, strAttriPath, out string strAttriDir, out strMsg))
                                                                                    {
                                                                                        log = new Log
                                                                                        {
                                                                                            ErrMsg = strMsg + "フォルダーの作成に失敗しました。"
                                                                                        };
                                                                                        logs.Add(log);
                                                                                    }
                                                                                    else if (!Common.CreateFolder(strAttriDir, out strMsg))
                                                                                    {
                                                                                        log = new Log
                                                                                        {
                                                                                            ErrMsg = strMsg
                                                                                        };
                                                                                        logs.Add(log);
                                                                                    }
                                                                                }
                                                                            }
                                                                            proSet.SetAt(j, strValue);
                                                                        }
                                                                        break;
                                                                    //実数
                                                                    case Autodesk.Aec.PropertyData.DataType.Real:
                                                                        {
                                                                            // Text that does not parse as a number is logged and
                                                                            // then replaced by the definition's default, or 0.0.
                                                                            // The property is therefore never left cleared in
                                                                            // this case. Parsing uses the current culture.
                                                                            if (double.TryParse(strValue, out double dValue) == false)
                                                                            {
                                                                                log = new Log
                                                                                {
                                                                                    FileType = Log.FILE_TYPE.AttrInfo,
                                                                                    SheetName = strProSetCtrlSheetName,
                                                                                    ErrMsg = $"プロパティ値が実数化できません。" +
                                                                                        $"このプロパティ値の、プロパティセット[{strSetName}][{propAndType.strPropName}]への設定は" +
                                                                                        $"スキップされました。"
                                                                                };
                                                                                logs.Add(log);
                                                                                ObjectId ObjId = dictProSetDef.GetAt(strSetName);
                                                                                using (PropertySetDefinition def = tr.GetObject(ObjId, OpenMode.ForWrite) as PropertySetDefinition)
                                                                                {
                                                                                    double double2 = 0.0;
                                                                                    if (def != null)
                                                                                    {
                                                                                        PropertyDefinition pd = def.Definitions[proSetData.Id];

                                                                                        if (double.TryParse(Convert.ToString(pd.DefaultData),
                                                                                            out double2) == false)
                                                                                        {
                                                                                        }
                                                                                    }

                                                                                    proSet.SetAt(j, double2);
                                                                                }
                                                                                break;
                                                                            }
                                                                            proSet.SetAt(j, dValue);
                                                                        }
                                                                        break;
                                                                    default:
                                                                        {
                                                                            // Property types other than Text and Real are not
                                                                            // written from imported data. They are only logged.
                                                                            log = new Log
                                                                            {
                                                                                ErrMsg = $"プロパティ定義のデータタイプがテキスト・実数以外です。" +
                                                                                        $"このプロパティ値の、プロパティセット[{strSetName}][{propAndType.strPropName}]への設定は" +
                                                                                        $"スキップされました。"
                                                                            };
                                                                            logs.Add(log);
                                                                        }
                                                                        break;
                                                                }
                                                                break;
                                                            case Data.TplSheetData.DEF_TYPE.Custom:
                                                                proSetData = proSet.GetPropertySetDataAt(j);
                                                                //文字列以外
                                                                if (!(proSetData.DataType == Autodesk.Aec.PropertyData.DataType.Text))
                                                                {
                                                                    log = new Log
                                                                    {
                                                                        ErrMsg = $"プロパティ定義のデータタイプがテキスト以外です。" +
                                                                            $"このプロパティ値の、プロパティセット[{strSetName}][{propAndType.strPropName}]への設定は" +
                                                                            $"スキップされました。"
                                                                    };
                                                                    logs.Add(log);
                                                                    break;
                                                                }
                                                                Entity entity = _obj as Entity;
                                                                if (entity == null)
                                                                {
                                                                    log = new Log
                                                                    {
                                                                        ErrMsg = $"オブジェクトの取得に失敗しました。" +
                                                                            $"このプロパティ値の、プロパティセット[{strSetName}][{propAndType.strPropName}]への設定は" +
                                                                            $"スキップされました。"
                                                                    };
                                                                    logs.Add(log);
                                                                    break;
                                                                }
                                                                // "N/A" is the value stored when the entity's kind
                                                                // does not match the requested measure. For example,
                                                                // Line_Length on a circle stores "N/A".
                                                                strValue = "N/A";
                                                                // Geometry and COM reads can throw. Any exception is
                                                                // logged, and the property is left cleared, without
                                                                // stopping the other properties.
                                                                try
                                                                {
                                                                    switch (propAndType.dataType)
                                                                    {
                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_X:
                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_Y:
                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_Z:
                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_X:
                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_Y:
                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_Z:
                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Volume:
                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Centroid_X:
                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Centroid_Y:
                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Centroid_Z:
                                                                            {
                                                                                if (entity is Solid3d)
                                                                                {
                                                                                    Solid3d entity3 = entity as Solid3d;
                                                                                    switch (propAndType.dataType)
                                                                                    {
                                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_X:
                                                                                            // A Bounds value of null falls back to a default
                                                                                            // extents, so the coordinate reads as 0. Numbers are
                                                                                            // formatted in the current culture.
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MinPoint.X.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_Y:
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MinPoint.Y.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_Z:
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MinPoint.Z.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_X:
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.X.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_Y:
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.Y.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_Z:
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.Z.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Volume:
                                                                                            // MassProperties is computed from the solid and can
                                                                                            // throw for invalid solids. That failure is caught
                                                                                            // and logged below.
                                                                                            strValue = entity3.MassProperties.Volume.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Centroid_X:
                                                                                            strValue = entity3.MassProperties.Centroid.X.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Centroid_Y:
                                                                                            strValue = entity3.MassProperties.Centroid.Y.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.S3d_Centroid_Z:
                                                                                            strValue = entity3.MassProperties.Centroid.Z.ToString();
                                                                                            break;
                                                                                        default:
                                                                                            break;
                                                                                    }
                                                                                    // This break and the outer one both only leave the
                                                                                    // switch statements. Execution then reaches the
                                                                                    // SetAt after the try block.
                                                                                    break;
                                                                                }
                                                                                break;
                                                                            }
                                                                        case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_X:
                                                                        case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_Y:
                                                                        case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_Z:
                                                                        case Data.TplSheetData.DATA_TYPE.BlkRef_Name:
                                                                        case Data.TplSheetData.DATA_TYPE.BlkRef_Rote:
                                                                            {
                                                                                if (entity is Autodesk.AutoCAD.DatabaseServices.BlockReference)
                                                                                {
                                                                                    Autodesk.AutoCAD.DatabaseServices.BlockReference entity3 = entity as Autodesk.AutoCAD.DatabaseServices.BlockReference;
                                                                                    switch (propAndType.dataType)
                                                                                    {
                                                                                        case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_X:
                                                                                            strValue = entity3.Position.X.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_Y:
                                                                                            strValue = entity3.Position.Y.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_Z:
                                                                                            strValue = entity3.Position.Z.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.BlkRef_Name:
                                                                                            strValue = entity3.Name;
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.BlkRef_Rote:
                                                                                            // Rotation is stored in radians and written in
                                                                                            // degrees. For example, π/2 becomes "90".
                                                                                            strValue = (entity3.Rotation * 180.0 / Math.PI).ToString();
                                                                                            break;
                                                                                        default:
                                                                                            break;
                                                                                    }
                                                                                    break;
                                                                                }
                                                                                break;
                                                                            }
                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_X:
                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_Y:
                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_Z:
                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_X:
                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_Y:
                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_Z:
                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Type:
                                                                            {
                                                                                if (entity is Surface)
                                                                                {
                                                                                    Surface entity3 = entity as Surface;
                                                                                    switch (propAndType.dataType)
                                                                                    {
                                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_X:
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MinPoint.X.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_Y:
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MinPoint.Y.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_Z:
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MinPoint.Z.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_X:
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.X.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_Y:
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.Y.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_Z:
                                                                                            strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.Z.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Surf_Type:
                                                                                            // The surface type string is read through the COM
                                                                                            // object for each supported subclass. Any other
                                                                                            // surface subclass keeps "N/A".
                                                                                            if (entity is SweptSurface)
                                                                                            {
                                                                                                AcadSweptSurface acadSweptSurface = entity3.AcadObject as AcadSweptSurface;
                                                                                                strValue = acadSweptSurface.SurfaceType;
                                                                                            }
                                                                                            else if (entity is ExtrudedSurface)
                                                                                            {
                                                                                                AcadExtrudedSurface acadSweptSurface = entity3.AcadObject as AcadExtrudedSurface;
                                                                                                strValue = acadSweptSurface.SurfaceType;
                                                                                            }
                                                                                            else if (entity is PlaneSurface)
                                                                                            {
                                                                                                AcadPlaneSurface acadSweptSurface = entity3.AcadObject as AcadPlaneSurface;
                                                                                                strValue = acadSweptSurface.SurfaceType;
                                                                                            }
                                                                                            else if (entity is RevolvedSurface)
                                                                                            {
                                                                                                AcadRevolvedSurface acadSweptSurface = entity3.AcadObject as AcadRevolvedSurface;
                                                                                                strValue = acadSweptSurface.SurfaceType;
                                                                                            }
                                                                                            else if (entity is LoftedSurface)
                                                                                            {
                                                                                                AcadLoftedSurface acadSweptSurface = entity3.AcadObject as AcadLoftedSurface;
                                                                                                strValue = acadSweptSurface.SurfaceType;
                                                                                            }
                                                                                            break;
                                                                                        default:
                                                                                            break;
                                                                                    }
                                                                                    break;
                                                                                }
                                                                                break;
                                                                            }
                                                                        case Data.TplSheetData.DATA_TYPE.Poly_Area:
                                                                        case Data.TplSheetData.DATA_TYPE.Poly_Length:
                                                                            {
                                                                                if (entity is Polyline)
                                                                                {
                                                                                    Polyline entity3 = entity as Polyline;
                                                                                    switch (propAndType.dataType)
                                                                                    {
                                                                                        case Data.TplSheetData.DATA_TYPE.Poly_Area:
                                                                                            // Area is read through COM, because the managed
                                                                                            // Polyline type is used here only for its length.
                                                                                            Autodesk.AutoCAD.Interop.Common.AcadLWPolyline acPoly = entity3.AcadObject as Autodesk.AutoCAD.Interop.Common.AcadLWPolyline;
                                                                                            strValue = acPoly.Area.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Poly_Length:
                                                                                            strValue = entity3.Length.ToString();
                                                                                            break;
                                                                                        default:
                                                                                            break;
                                                                                    }
                                                                                }
                                                                                else if (entity is Autodesk.AutoCAD.DatabaseServices.Polyline2d)
                                                                                {
                                                                                    Autodesk.AutoCAD.DatabaseServices.Polyline2d entity3 = entity as Autodesk.AutoCAD.DatabaseServices.Polyline2d;
                                                                                    switch (propAndType.dataType)
                                                                                    {
                                                                                        case Data.TplSheetData.DATA_TYPE.Poly_Area:
                                                                                            Autodesk.AutoCAD.Interop.Common.AcadPolyline acPoly = entity3.AcadObject as Autodesk.AutoCAD.Interop.Common.AcadPolyline;
                                                                                            strValue = acPoly.Area.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Poly_Length:
                                                                                            strValue = entity3.Length.ToString();
                                                                                            break;
                                                                                        default:
                                                                                            break;
                                                                                    }
                                                                                }
                                                                                else if (entity is Polyline3d)
                                                                                {
                                                                                    Polyline3d entity3 = entity as Polyline3d;
                                                                                    switch (propAndType.dataType)
                                                                                    {
                                                                                        case Data.TplSheetData.DATA_TYPE.Poly_Area:
                                                                                            // A 3D polyline reports an area only when it is
                                                                                            // planar. Otherwise the property stays "N/A".
                                                                                            if (entity3.IsPlanar)
                                                                                            {
                                                                                                strValue = entity3.Area.ToString();
                                                                                            }
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Poly_Length:
                                                                                            strValue = entity3.Length.ToString();
                                                                                            break;
                                                                                        default:
                                                                                            break;
                                                                                    }
                                                                                }
                                                                                break;
                                                                            }
                                                                        case Data.TplSheetData.DATA_TYPE.Line_StartPoint_X:
                                                                        case Data.TplSheetData.DATA_TYPE.Line_StartPoint_Y:
                                                                        case Data.TplSheetData.DATA_TYPE.Line_StartPoint_Z:
                                                                        case Data.TplSheetData.DATA_TYPE.Line_EndPoint_X:
                                                                        case Data.TplSheetData.DATA_TYPE.Line_EndPoint_Y:
                                                                        case Data.TplSheetData.DATA_TYPE.Line_EndPoint_Z:
                                                                        case Data.TplSheetData.DATA_TYPE.Line_Length:
                                                                            {
                                                                                if (entity is Line)
                                                                                {
                                                                                    Line entity3 = entity as Line;
                                                                                    switch (propAndType.dataType)
                                                                                    {
                                                                                        case Data.TplSheetData.DATA_TYPE.Line_StartPoint_X:
                                                                                            strValue = entity3.StartPoint.X.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Line_StartPoint_Y:
                                                                                            strValue = entity3.StartPoint.Y.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Line_StartPoint_Z:
                                                                                            strValue = entity3.StartPoint.Z.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Line_EndPoint_X:
                                                                                            strValue = entity3.EndPoint.X.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Line_EndPoint_Y:
                                                                                            strValue = entity3.EndPoint.Y.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Line_EndPoint_Z:
                                                                                            strValue = entity3.EndPoint.Z.ToString();
                                                                                            break;
                                                                                        case Data.TplSheetData.DATA_TYPE.Line_Length:
                                                                                            strValue = entity3.Length.ToString();
                                                                                            break;
                                                                                        default:
                                                                                            break;
                                                                                    }
                                                                                    break;
                                                                                }
                                                                                break;
                                                                            }
                                                                        default:
                                                                            // For data types not listed here, this continues the
                                                                            // j loop. No value is written, and the property
                                                                            // stays cleared.
                                                                            continue;
                                                                    }

                                                                }
                                                                catch
                                                                {
                                                                    log = new Log
                                                                    {
                                                                        ErrMsg = $"プロパティ[{propAndType.strPropName}]に設定する値の取得中にエラーが発生しました。" +
                                                                            $"このプロパティ値の、プロパティセット[{strSetName}]への設定はスキップされました。"
                                                                    };
                                                                    logs.Add(log);
                                                                    break;
                                                                }
                                                                proSet.SetAt(j, strValue);
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Objects outside DxfNames_SetObjInNw are written directly by their
                            // own id. The rules are the same as in the selection branch above.
                            string[] strProSetNames = dictSheets.Keys.ToArray();
                            string[] strProSetCtrlSheetNames = dictSheetsAndAttris.Keys.ToArray();
                            for (int i = 0; i < strProSetNames.Length; i++)
                            {
                                dictSheets.TryGetValue(strProSetNames[i], out List<(string strPropName,
                                    Data.TplSheetData.DATA_TYPE dataType)> lstPropNameAndDataType);
                                string strSetName = strProSetNames[i];
                                string strProSetCtrlSheetName = strProSetCtrlSheetNames[i];
                                if (!dictProSetDef.Has(strSetName, tr))
                                {
                                    log = new Log
                                    {
                                        FileType = Log.FILE_TYPE.Ctrl,
                                        ErrMsg = $"プロパティセット定義[{strSetName}]が作成されていません。" +
                                                    $"オブジェクトへのプロパティセット[{strSetName}]の追加は" +
                                                    $"スキップされました。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }

                                ObjectId proSetDefId = dictProSetDef.GetAt(strSetName);
                                // The object is opened for write once for each property set,
                                // because attaching a set or changing its values modifies the
                                // object.
                                DBObject dbObject = tr.GetObject(id, OpenMode.ForWrite);
                                ObjectIdCollection ids_ProSets = PropertyDataServices.GetPropertySetDefinitionsUsed(dbObject);
                                // As above, only a set that is already attached gets cleared and
                                // refilled. A newly attached set keeps its defaults.
                                if (!ids_ProSets.Contains(proSetDefId))
                                {
                                    //定義がなかったらプロパティセットを追加
                                    PropertyDataServices.AddPropertySet(dbObject, proSetDefId);
                                }
                                else
                                {
                                    //プロパティセットを初期化
                                    ObjectId proSetId = PropertyDataServices.GetPropertySet(dbObject, proSetDefId);
                                    PropertySetDefinition proSetDef = tr.GetObject
                                        (proSetDefId, OpenMode.ForRead) as PropertySetDefinition;
                                    ClearProVal(tr, proSetDef, proSetId);
                                    PropertySet proSet = tr.GetObject
                                        (proSetId, OpenMode.ForWrite) as PropertySet;

                                    dictSheetsAndAttris.TryGetValue(strProSetCtrlSheetName,
                                        out Dictionary<string, List<string>> dictAttriVals);
                                    // If the control sheet has no row for this sheet name, the set
                                    // stays cleared. dictAttriVals must be non-null at this point.
                                    if (dictAttriVals.TryGetValue(strSheetName,
                                        out List<string> lstPropVals))
                                    {
                                        PropertySetData proSetData = null;
                                        for (int j = 0; j < lstPropNameAndDataType.Count; j++)
                                        {
                                            var propAndType = lstPropNameAndDataType[j];
                                            string strValue = lstPropVals[j];
                                            var def_type = Data.TplSheetData.GetProDefType(propAndType.dataType);
                                            switch (def_type)
                                            {
                                                case Data.TplSheetData.DEF_TYPE.Manual:
                                                    proSetData = proSet.GetPropertySetDataAt(j);
                                                    // An empty cell writes the default value, or 0.0,
                                                    // for Real properties. Any other property type is
                                                    // left cleared.
                                                    if (strValue == null || Common.IsNullOrEmpty(strValue))
                                                    {
                                                        if (proSetData.DataType == Autodesk.Aec.PropertyData.DataType.Real)
                                                        {
                                                            ObjectId ObjId = dictProSetDef.GetAt(strSetName);
                                                            using (PropertySetDefinition def = tr.GetObject(ObjId, OpenMode.ForWrite) as PropertySetDefinition)
                                                            {
                                                                double double2 = 0.0;
                                                                if (def != null)
                                                                {
                                                                    PropertyDefinition pd = def.Definitions[proSetData.Id];

                                                                    if (double.TryParse(Convert.ToString(pd.DefaultData),
                                                                        out double2) == false)
                                                                    {
                                                                    }
                                                                }

                                                                proSet.SetAt(j, double2);
                                                            }
                                                        }
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        strValue = strValue.ToString();
                                                    }

                                                    switch (proSetData.DataType)
                                                    {
                                                        //文字列
                                                        case Autodesk.Aec.PropertyData.DataType.Text:
                                                            {
                                                                //リンク先がURLのときはフルパスのチェックをやめる
                                                                if ((propAndType.dataType == Data.TplSheetData.DATA_TYPE.ExternalRef ||
                                                                    propAndType.dataType == Data.TplSheetData.DATA_TYPE.Folder) &&
                                                                    !(propAndType.dataType == Data.TplSheetData.DATA_TYPE.ExternalRef && Common.IsURL(strValue)))
                                                                {
                                                                    // Each failed check below breaks out of the type
                                                                    // switch before SetAt, so the property stays
                                                                    // cleared.
                                                                    if (!string.IsNullOrEmpty(strValue) && !Common.CheckPathChar(strValue, out string strMsg, false, true))
                                                                    {
                                                                        log = new Log()
                                                                        {
                                                                            CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                                                            FileType = Log.FILE_TYPE.ProSetDef,
                                                                            SheetName = strProSetCtrlSheetName,
                                                                            ErrMsg = strMsg + "プロパティセット[" + strSetName + "]" +
                                                                             "のプロパティ[" + propAndType.strPropName + "]" +
                                                                             "への値設定はスキップされました。"
                                                                        };
                                                                        logs.Add(log);
                                                                        break;
                                                                    }

                                                                    if (!Common.CheckPathChar(strValue, out strMsg, false, true))
                                                                    {
                                                                        log = new Log
                                                                        {
                                                                            FileType = Log.FILE_TYPE.AttrInfo,
                                                                            SheetName = strProSetCtrlSheetName,
                                                                            ErrMsg = strMsg + "このプロパティ値の、プロパティセット[" + strSetName + "]への設定は" +
                                                                             "スキップされました。"
                                                                        };
                                                                        logs.Add(log);
                                                                        break;
                                                                    }

                                                                    if (propAndType.dataType ==
                                                                        Data.TplSheetData.DATA_TYPE.ExternalRef &&
                                                                        string.IsNullOrEmpty(System.IO.Path.GetExtension(strValue)))
                                                                    {
                                                                        log = new Log
                                                                        {
                                                                            ErrMsg = $"外部参照拡張子が空欄です。" +
                                                                                    $"プロパティセット[{strSetName}]の" +
                                                                                    $"プロパティ[{propAndType.strPropName}]への値設定は" +
                                                                                    $"スキップされました。"
                                                                        };
                                                                        logs.Add(log);
                                                                        break;
                                                                    }

                                                                    string strAttriPath = null;
                                                                    try
                                                                    {
                                                                        // Path.Combine throws on illegal path characters.
                                                                        // That case is logged, and the property is skipped.
                                                                        strAttriPath = System.IO.Path.Combine(strCurDir, strValue);
                                                                    }
                                                                    catch
                                                                    {
                                                                        log = new Log
                                                                        {
                                                                            ErrMsg =
                                                                                $"外部参照・フォルダーパスの作成に失敗しました。" +
                                                                                $"このプロパティ値の、プロパティセット[{strSetName}][{propAndType.strPropName}]への設定は" +
                                                                                $"スキップされました。"
                                                                        };
                                                                        logs.Add(log);
                                                                        break;
                                                                    }

                                                                    // Folder creation errors are only logged. The value
                                                                    // is still written.
                                                                    if (propAndType.dataType == Data.TplSheetData.DATA_TYPE.Folder)
                                                                    {
                                                                        if (!Common.GetFullPath(strCurDir, strAttriPath, out string strAttriDir, out strMsg))
                                                                        {
                                                                            log = new Log
                                                                            {
                                                                                ErrMsg = strMsg + "フォルダーの作成に失敗しました。"
                                                                            };
                                                                            logs.Add(log);
                                                                        }
                                                                        else if (!Common.CreateFolder(strAttriDir, out strMsg))
                                                                        {
                                                                            log = new Log
                                                                            {
                                                                                ErrMsg = strMsg
                                                                            };
                                                                            logs.Add(log);
                                                                        }
                                                                    }
                                                                }
                                                                proSet.SetAt(j, strValue);
                                                            }
                                                            break;
                                                        //実数
                                                        case Autodesk.Aec.PropertyData.DataType.Real:
                                                            {
                                                                // Unparsable numbers fall back to the definition
                                                                // default, or to 0.0 when the default is unparsable
                                                                // too.
                                                                if (double.TryParse(strValue, out double dValue) == false)
                                                                {
                                                                    log = new Log
                                                                    {
                                                                        ErrMsg = $"プロパティ値が実数化できません。" +
                                                                            $"このプロパティ値の、プロパティセット[{strSetName}][{propAndType.strPropName}]への設定は" +
                                                                            $"スキップされました。"
                                                                    };
                                                                    logs.Add(log);
                                                                    ObjectId ObjId = dictProSetDef.GetAt(strSetName);
                                                                    using (PropertySetDefinition def = tr.GetObject(ObjId, OpenMode.ForWrite) as PropertySetDefinition)
                                                                    {
                                                                        double double2 = 0.0;
                                                                        if (def != null)
                                                                        {
                                                                            PropertyDefinition pd = def.Definitions[proSetData.Id];

                                                                            if (double.TryParse(Convert.ToString(pd.DefaultData),
                                                                                out double2) == false)
                                                                            {
                                                                            }
                                                                        }

                                                                        proSet.SetAt(j, double2);
                                                                    }
                                                                    break;
                                                                }
                                                                proSet.SetAt(j, dValue);
                                                            }
                                                            break;
                                                        default:
                                                            {
                                                                log = new Log
                                                                {
                                                                    ErrMsg = $"プロパティ定義のデータタイプがテキスト・実数以外です。" +
                                                                            $"このプロパティ値の、プロパティセット[{strSetName}][{propAndType.strPropName}]への設定は" +
                                                                            $"スキップされました。"
                                                                };
                                                                logs.Add(log);
                                                            }
                                                            break;
                                                    }
                                                    break;
                                                case Data.TplSheetData.DEF_TYPE.Custom:
                                                    proSetData = proSet.GetPropertySetDataAt(j);
                                                    //文字列以外
                                                    if (!(proSetData.DataType == Autodesk.Aec.PropertyData.DataType.Text))
                                                    {
                                                        log = new Log
                                                        {
                                                            ErrMsg = $"プロパティ定義のデータタイプがテキスト以外です。" +
                                                                $"このプロパティ値の、プロパティセット[{strSetName}][{propAndType.strPropName}]への設定は" +
                                                                $"スキップされました。"
                                                        };
                                                        logs.Add(log);
                                                        break;
                                                    }
                                                    Entity entity = dbObject as Entity;
                                                    if (entity == null)
                                                    {
                                                        log = new Log
                                                        {
                                                            ErrMsg = $"オブジェクトの取得に失敗しました。" +
                                                                $"このプロパティ値の、プロパティセット[{strSetName}][{propAndType.strPropName}]への設定は" +
                                                                $"スキップされました。"
                                                        };
                                                        logs.Add(log);
                                                        break;
                                                    }
                                                    // "N/A" remains when the entity's kind does not
                                                    // match the requested measure.
                                                    strValue = "N/A";
                                                    try
                                                    {
                                                        switch (propAndType.dataType)
                                                        {
                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_X:
                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_Y:
                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_Z:
                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_X:
                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_Y:
                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_Z:
                                                            case Data.TplSheetData.DATA_TYPE.S3d_Volume:
                                                            case Data.TplSheetData.DATA_TYPE.S3d_Centroid_X:
                                                            case Data.TplSheetData.DATA_TYPE.S3d_Centroid_Y:
                                                            case Data.TplSheetData.DATA_TYPE.S3d_Centroid_Z:
                                                                {
                                                                    if (entity is Solid3d)
                                                                    {
                                                                        Solid3d entity3 = entity as Solid3d;
                                                                        switch (propAndType.dataType)
                                                                        {
                                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_X:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MinPoint.X.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_Y:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MinPoint.Y.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_Z:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MinPoint.Z.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_X:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.X.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_Y:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.Y.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Max_Z:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.Z.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.S3d_Volume:
                                                                                strValue = entity3.MassProperties.Volume.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.S3d_Centroid_X:
                                                                                strValue = entity3.MassProperties.Centroid.X.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.S3d_Centroid_Y:
                                                                                strValue = entity3.MassProperties.Centroid.Y.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.S3d_Centroid_Z:
                                                                                strValue = entity3.MassProperties.Centroid.Z.ToString();
                                                                                break;
                                                                            default:
                                                                                break;
                                                                        }
                                                                        break;
                                                                    }
                                                                    break;
                                                                }
                                                            case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_X:
                                                            case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_Y:
                                                            case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_Z:
                                                            case Data.TplSheetData.DATA_TYPE.BlkRef_Name:
                                                            case Data.TplSheetData.DATA_TYPE.BlkRef_Rote:
                                                                {
                                                                    if (entity is Autodesk.AutoCAD.DatabaseServices.BlockReference)
                                                                    {
                                                                        Autodesk.AutoCAD.DatabaseServices.BlockReference entity3 = entity as Autodesk.AutoCAD.DatabaseServices.BlockReference;
                                                                        switch (propAndType.dataType)
                                                                        {
                                                                            case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_X:
                                                                                strValue = entity3.Position.X.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_Y:
                                                                                strValue = entity3.Position.Y.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.BlkRef_Posi_Z:
                                                                                strValue = entity3.Position.Z.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.BlkRef_Name:
                                                                                strValue = entity3.Name;
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.BlkRef_Rote:
                                                                                // Rotation is converted from radians to degrees. For
                                                                                // example, π becomes "180".
                                                                                strValue = (entity3.Rotation * 180.0 / Math.PI).ToString();
                                                                                break;
                                                                            default:
                                                                                break;
                                                                        }
                                                                        break;
                                                                    }
                                                                    break;
                                                                }
                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_X:
                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_Y:
                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_Z:
                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_X:
                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_Y:
                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_Z:
                                                            case Data.TplSheetData.DATA_TYPE.Surf_Type:
                                                                {
                                                                    if (entity is Surface)
                                                                    {
                                                                        Surface entity3 = entity as Surface;
                                                                        switch (propAndType.dataType)
                                                                        {
                                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_X:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MinPoint.X.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_Y:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MinPoint.Y.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Min_Z:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MinPoint.Z.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_X:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.X.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_Y:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.Y.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Surf_Bounds_Max_Z:
                                                                                strValue = entity3.Bounds.GetValueOrDefault().MaxPoint.Z.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Surf_Type:
                                                                                if (entity is SweptSurface)
                                                                                {
                                                                                    AcadSweptSurface acadSweptSurface = entity3.AcadObject as AcadSweptSurface;
                                                                                    strValue = acadSweptSurface.SurfaceType;
                                                                                }
                                                                                else if (entity is ExtrudedSurface)
                                                                                {
                                                                                    AcadExtrudedSurface acadSweptSurface = entity3.AcadObject as AcadExtrudedSurface;
                                                                                    strValue = acadSweptSurface.SurfaceType;
                                                                                }
                                                                                else if (entity is PlaneSurface)
                                                                                {
                                                                                    AcadPlaneSurface acadSweptSurface = entity3.AcadObject as AcadPlaneSurface;
                                                                                    strValue = acadSweptSurface.SurfaceType;
                                                                                }
                                                                                else if (entity is RevolvedSurface)
                                                                                {
                                                                                    AcadRevolvedSurface acadSweptSurface = entity3.AcadObject as AcadRevolvedSurface;
                                                                                    strValue = acadSweptSurface.SurfaceType;
                                                                                }
                                                                                else if (entity is LoftedSurface)
                                                                                {
                                                                                    AcadLoftedSurface acadSweptSurface = entity3.AcadObject as AcadLoftedSurface;
                                                                                    strValue = acadSweptSurface.SurfaceType;
                                                                                }
                                                                                break;
                                                                            default:
                                                                                break;
                                                                        }
                                                                        break;
                                                                    }
                                                                    break;
                                                                }
                                                            case Data.TplSheetData.DATA_TYPE.Poly_Area:
                                                            case Data.TplSheetData.DATA_TYPE.Poly_Length:
                                                                {
                                                                    if (entity is Polyline)
                                                                    {
                                                                        Polyline entity3 = entity as Polyline;
                                                                        switch (propAndType.dataType)
                                                                        {
                                                                            case Data.TplSheetData.DATA_TYPE.Poly_Area:
                                                                                Autodesk.AutoCAD.Interop.Common.AcadLWPolyline acPoly = entity3.AcadObject as Autodesk.AutoCAD.Interop.Common.AcadLWPolyline;
                                                                                strValue = acPoly.Area.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Poly_Length:
                                                                                strValue = entity3.Length.ToString();
                                                                                break;
                                                                            default:
                                                                                break;
                                                                        }
                                                                    }
                                                                    else if (entity is Autodesk.AutoCAD.DatabaseServices.Polyline2d)
                                                                    {
                                                                        Autodesk.AutoCAD.DatabaseServices.Polyline2d entity3 = entity as Autodesk.AutoCAD.DatabaseServices.Polyline2d;
                                                                        switch (propAndType.dataType)
                                                                        {
                                                                            case Data.TplSheetData.DATA_TYPE.Poly_Area:
                                                                                Autodesk.AutoCAD.Interop.Common.AcadPolyline acPoly = entity3.AcadObject as Autodesk.AutoCAD.Interop.Common.AcadPolyline;
                                                                                strValue = acPoly.Area.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Poly_Length:
                                                                                strValue = entity3.Length.ToString();
                                                                                break;
                                                                            default:
                                                                                break;
                                                                        }
                                                                    }
                                                                    else if (entity is Polyline3d)
                                                                    {
                                                                        Polyline3d entity3 = entity as Polyline3d;
                                                                        switch (propAndType.dataType)
                                                                        {
                                                                            case Data.TplSheetData.DATA_TYPE.Poly_Area:
                                                                                // Area is read only for planar 3D polylines.
                                                                                // Otherwise "N/A" is kept.
                                                                                if (entity3.IsPlanar)
                                                                                {
                                                                                    strValue = entity3.Area.ToString();
                                                                                }
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Poly_Length:
                                                                                strValue = entity3.Length.ToString();
                                                                                break;
                                                                            default:
                                                                                break;
                                                                        }
                                                                    }
                                                                    break;
                                                                }
                                                            case Data.TplSheetData.DATA_TYPE.Line_StartPoint_X:
                                                            case Data.TplSheetData.DATA_TYPE.Line_StartPoint_Y:
                                                            case Data.TplSheetData.DATA_TYPE.Line_StartPoint_Z:
                                                            case Data.TplSheetData.DATA_TYPE.Line_EndPoint_X:
                                                            case Data.TplSheetData.DATA_TYPE.Line_EndPoint_Y:
                                                            case Data.TplSheetData.DATA_TYPE.Line_EndPoint_Z:
                                                            case Data.TplSheetData.DATA_TYPE.Line_Length:
                                                                {
                                                                    if (entity is Line)
                                                                    {
                                                                        Line entity3 = entity as Line;
                                                                        switch (propAndType.dataType)
                                                                        {
                                                                            case Data.TplSheetData.DATA_TYPE.Line_StartPoint_X:
                                                                                strValue = entity3.StartPoint.X.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Line_StartPoint_Y:
                                                                                strValue = entity3.StartPoint.Y.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Line_StartPoint_Z:
                                                                                strValue = entity3.StartPoint.Z.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Line_EndPoint_X:
                                                                                strValue = entity3.EndPoint.X.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Line_EndPoint_Y:
                                                                                strValue = entity3.EndPoint.Y.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Line_EndPoint_Z:
                                                                                strValue = entity3.EndPoint.Z.ToString();
                                                                                break;
                                                                            case Data.TplSheetData.DATA_TYPE.Line_Length:
                                                                                strValue = entity3.Length.ToString();
                                                                                break;
                                                                            default:
                                                                                break;
                                                                        }
                                                                        break;
                                                                    }
                                                                    break;
                                                                }
                                                            default:
                                                                // This moves to the next property without writing,
                                                                // so the cleared value stays.
                                                                continue;
                                                        }

                                                    }
                                                    catch
                                                    {
                                                        log = new Log
                                                        {
                                                            ErrMsg = $"プロパティ[{propAndType.strPropName}]に設定する値の取得中にエラーが発生しました。" +
                                                                $"このプロパティ値の、プロパティセット[{strSetName}]への設定はスキップされました。"
                                                        };
                                                        logs.Add(log);
                                                        break;
                                                    }
                                                    proSet.SetAt(j, strValue);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                    finally
                    {
                        // The progress value advances even when the entry was skipped or threw. A
                        // false return means the user cancelled.
                        if (!formPrg.UpdatePrgValue())
                        {
                            bCancel = true;
                        }
                    }
                    // Cancelling stops after the current entry. Changes already made in the
                    // transaction and the logs collected so far are left to the caller.
                    if (bCancel)
                    {
                        return false;
                    }
                }
            }
            // Reached only when no cancel happened. Logged problems do not turn the result into
            // false.
            return true;
        }
    }
}
