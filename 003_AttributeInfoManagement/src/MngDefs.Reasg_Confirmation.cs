/*
 * Attaches property sets to drawing objects and fills in their values, one group at a time. Each
 * group has a caller-built list of (sheet name, object id, control sheet name) entries. For each
 * entry and each property set listed for the group, the set is attached to the object if absent,
 * or cleared and refilled if already present. Objects whose DXF class is in DxfNames_SetObjInNw
 * are not written directly: their object type and layer build a selection filter, and every object
 * GetObjIds returns is written instead. Missing definitions are logged and skipped, and the
 * progress form is advanced once per entry and can cancel the run.
 */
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
using AcadPolyline = Autodesk.AutoCAD.Interop.Common.AcadPolyline;
using Dictionary = Autodesk.Aec.DatabaseServices.Dictionary;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using PropertySet = Autodesk.Aec.PropertyData.DatabaseServices.PropertySet;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Surface = Autodesk.AutoCAD.DatabaseServices.Surface;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using static AttributeInfoManagement.MngDefs.Define;

namespace AttributeInfoManagement
{
    internal partial class MngDefs
    {
        /// <summary>
        /// Returns true after all groups are processed, or false as soon as the progress form
        /// reports a cancel. logs returns one entry per skipped definition. All three dictionaries
        /// are keyed by group name. For each group that passes the key-list check, all three must
        /// hold an entry, because the looked-up values are used without null checks.
        /// </summary>
        public static bool AddInfoProSetAndSetVals_Reasg_confirmation(FormProgress_CreateDefs formPrg, Editor ed, Transaction tr, XmlData xmlData,
            string strCurDir, DictionaryPropertySetDefinitions dictProSetDef, List<string> strTargetGrps,
            out List<Log> logs,
            Dictionary<string, List<(string strSheetName, ObjectId id, string strCtrlSheetName)>> GetHandleTypes,
            Dictionary<string, Dictionary<string, List<(string strPropName, Data.TplSheetData.DATA_TYPE dataType)>>> GetPro_Attris,
            Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> AttributeNames
        )
        {
            // logs must be assigned before any return, because it is an out parameter; it starts
            // empty so a run with nothing skipped returns an empty list.
            logs = new List<Log>();
            Log log = null;
            bool bCancel = false;

            // Sets the progress form's action once; the per-group label and the bar are updated
            // inside the loops.
            formPrg.NowAction(FormProgress_CreateDefs.ACTION.SetInfoProVals);

            foreach (string strTargetGrp in strTargetGrps)
            {
                formPrg.NowGrp(strTargetGrp);
                // A group is processed only when its key-list definition already exists in the
                // property set definition dictionary; otherwise one Ctrl log entry is added and
                // the whole group is skipped.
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
                // TryGetValue leaves these null when the group is absent, and Count on the next
                // line would then throw.
                GetHandleTypes.TryGetValue(strTargetGrp, out var lstSheetNameAndHandleAndCtrlSheetName);
                GetPro_Attris.TryGetValue(strTargetGrp, out var dictSheets);
                AttributeNames.TryGetValue(strTargetGrp, out var dictSheetsAndAttris);

                // The bar's range is the number of entries, matching the one UpdatePrgValue call
                // made per entry in the finally block.
                formPrg.InitPrgValue(lstSheetNameAndHandleAndCtrlSheetName.Count);
                foreach ((string strSheetName, ObjectId id, string strCtrlSheetName) in lstSheetNameAndHandleAndCtrlSheetName)
                {
                    try
                    {
                        // The branch is chosen by the object's DXF class name, not by its sheet or
                        // group.
                        if (DxfNames_SetObjInNw.Contains(id.ObjectClass.DxfName))
                        {
                            // An object that ConvToObjType_FromObjId maps to None is skipped; the
                            // skip still passes through the finally, so it counts toward progress.
                            Data.AssignCondData.OBJ_TYPE objType = Data.AssignCondData.ConvToObjType_FromObjId(id);
                            if (objType == Data.AssignCondData.OBJ_TYPE.None)
                            {
                                continue;
                            }
                            DBObject dbObject = tr.GetObject(id, OpenMode.ForRead);
                            Entity entitySrc = dbObject as Entity;
                            // The filter combines the single object type with the source entity's
                            // layer, so the objects written are those of that type on that layer.
                            var typedVals = GetTypedVals(new List<Data.AssignCondData.OBJ_TYPE> { objType }, entitySrc.Layer);
                            if (GetObjIds(ed, typedVals, out ObjectId[] ids))
                            {
                                // The selection holds the object itself, so one object alone is
                                // written too; an empty selection writes nothing for this entry.
                                if (ids.Count() > 0)
                                {
                                    foreach (ObjectId id2 in ids)
                                    {
                                        // Set names and control sheet names are paired by
                                        // position. For index i, the i-th key of dictSheets goes
                                        // with the i-th key of dictSheetsAndAttris, so both must
                                        // list their keys in the same order, and the second must
                                        // have at least as many keys as the first.
                                        string[] strProSetNames = dictSheets.Keys.ToArray();
                                        string[] strProSetCtrlSheetNames = dictSheetsAndAttris.Keys.ToArray();
                                        for (int i = 0; i < strProSetNames.Length; i++)
                                        {
                                            dictSheets.TryGetValue(strProSetNames[i], out List<(string strPropName,
                                                Data.TplSheetData.DATA_TYPE dataType)> lstPropNameAndDataType);
                                            string strSetName = strProSetNames[i];
                                            string strProSetCtrlSheetName = strProSetCtrlSheetNames[i];
                                            // Each property set is checked on its own: a missing
                                            // definition logs one entry and moves to the next set,
                                            // leaving the other sets on the same object
                                            // unaffected.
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
                                            // Opened for write because AddPropertySet and the
                                            // value writes change the object.
                                            DBObject _obj = tr.GetObject(id2, OpenMode.ForWrite);
                                            ObjectIdCollection ids_ProSets = PropertyDataServices.GetPropertySetDefinitionsUsed(_obj);
                                            // Only an object that already carries the set has its
                                            // values cleared and rewritten. When the set is newly
                                            // attached here, no values are written to it in this
                                            // pass.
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
                                                // Values are reset through ClearProVal before the
                                                // set is opened for writing. As a result, any
                                                // property not supplied below is left cleared rather
                                                // than keeping its earlier value.
                                                ClearProVal(tr, proSetDef, proSetId);
                                                PropertySet proSet = tr.GetObject
                                                    (proSetId, OpenMode.ForWrite) as PropertySet;

                                                // The values are found in two steps: the control
                                                // sheet name picks a dictionary, and within it the
                                                // entry's own sheet name picks this object's value
                                                // list.
                                                dictSheetsAndAttris.TryGetValue(strProSetCtrlSheetName,
                                                    out Dictionary<string, List<string>> dictAttriVals);
                                                // If no value list exists for the sheet, the set
                                                // stays attached with its values cleared.
                                                if (dictAttriVals.TryGetValue(strSheetName,
                                                    out List<string> lstPropVals))
                                                {
                                                    // Property j gets value j: with properties [A, B, C]
                                                    // and values ["1", "2", "3"], A receives "1" and C
                                                    // receives "3". The value list must be at least as
                                                    // long as the property list.
                                                    for (int j = 0; j < lstPropNameAndDataType.Count; j++)
                                                    {
                                                        var propAndType = lstPropNameAndDataType[j];
                                                        string strValue = lstPropVals[j];
                                                        // SetData_ProVal receives the index and the log
                                                        // list, so a value it cannot set can be recorded
                                                        // without stopping the loop.
                                                        SetData_ProVal(tr, strCurDir, dictProSetDef, _obj, proSet, j, strSetName, strProSetCtrlSheetName, propAndType, strValue, logs);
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
                            // This branch writes the listed object itself, with the same
                            // positional pairing of set names and control sheet names as above.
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
                                // The object is reopened for write for each property set; the
                                // transaction returns it in the same state for every set.
                                DBObject dbObject = tr.GetObject(id, OpenMode.ForWrite);
                                ObjectIdCollection ids_ProSets = PropertyDataServices.GetPropertySetDefinitionsUsed(dbObject);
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
                                    if (dictAttriVals.TryGetValue(strSheetName,
                                        out List<string> lstPropVals))
                                    {
                                        for (int j = 0; j < lstPropNameAndDataType.Count; j++)
                                        {
                                            var propAndType = lstPropNameAndDataType[j];
                                            string strValue = lstPropVals[j];
                                            SetData_ProVal(tr, strCurDir, dictProSetDef, dbObject, proSet, j, strSetName, strProSetCtrlSheetName, propAndType, strValue, logs);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    finally
                    {
                        // The finally block advances progress even when the entry was skipped or
                        // an exception is leaving the method. A continue inside the try still runs
                        // this block but skips the cancel check below, so a cancel raised on a
                        // skipped entry takes effect only after a later entry.
                        if (!formPrg.UpdatePrgValue())
                        {
                            bCancel = true;
                        }
                    }
                    if (bCancel)
                    {
                        // Returning false ends the whole run, including later groups. Entries
                        // already written stay in the caller's transaction.
                        return false;
                    }
                }
            }
            // Reached only when no cancel was seen; skipped groups and definitions do not change
            // the result and appear only in logs.
            return true;
        }
    }
}
