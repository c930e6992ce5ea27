/*
 * Writes values into the attribute-info property set attached to a drawing object.
 * SetData_InfoProSet walks the templates of one attribute type. For a manual property it takes the
 * value from an attribute-info sheet cell; for a custom property it passes no value. It hands each
 * property to SetData_ProVal, which writes it according to its data type, or appends a Log and
 * skips it. Problems are reported through the shared logs list rather than by exceptions, and the
 * caller stamps manual-property logs with the sheet cell they came from. A transaction must be
 * open and the property set must already be attached to the object.
 */
using System;
using System.Collections.Generic;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop.Common;
using AttributeInfoManagement.Data;

namespace AttributeInfoManagement
{
    internal partial class MngDefs
    {
        /// <summary>
        /// 属性情報プロパティセットへの値設定
        /// </summary>
        /// <remarks>
        /// 手動プロパティには属性情報シートの対象行の値を、カスタムプロパティにはオブジェクトから取得した値を設定する。
        /// 自動プロパティはオブジェクトから自動で値が取得されるため設定しない。
        /// 対象行がない（nInfoRowが1未満の）場合は、カスタムプロパティのみ設定する。
        /// </remarks>
        /// <param name="strCurDir">外部参照・フォルダーの基準フォルダーパス</param>
        /// <param name="owner">プロパティセットが付与されたオブジェクト</param>
        /// <param name="strAttrType">属性種別（テンプレート・属性情報シート名）</param>
        /// <param name="strInfoProSetDefName">属性情報プロパティセット定義名</param>
        /// <param name="objInfo">属性情報シートのデータ</param>
        /// <param name="nInfoRow">属性情報シートの対象行</param>
        /// <param name="logs">ログ</param>
        /// <returns>true：ログなし、false：ログあり</returns>
        public static bool SetData_InfoProSet(
            Transaction tr,
            string strCurDir,
            DictionaryPropertySetDefinitions dictProSetDef,
            DBObject owner,
            CtrlData_CreateDef ctrlData,
            string strAttrType,
            string strInfoProSetDefName,
            object[,] objInfo,
            int nInfoRow,
            out List<Log> logs)
        {
            // logs is always a new list, so the return value reflects only the problems found for
            // this one object.
            logs = new List<Log>();

            // The property set is found through the definition stored under strInfoProSetDefName
            // in the dictionary.
            ObjectId proSetId = PropertyDataServices.GetPropertySet(owner, dictProSetDef.GetAt(strInfoProSetDefName));
            // The property set is opened for writing in the caller's transaction, which every
            // SetAt in SetData_ProVal needs.
            PropertySet proSet = tr.GetObject(proSetId, OpenMode.ForWrite) as PropertySet;

            // プロパティ定義の作成（CreateInfoProSetDefs）と同じく、属性名が空欄・重複のテンプレートは対象外
            HashSet<string> strProNames = new HashSet<string>();
            // Templates are taken in list order for the given attribute type, so when two share a
            // name, the first one decides how the property is filled.
            foreach (TplSheetData tplData in ctrlData.DictTplSheetAndData[strAttrType].Item1)
            {
                // HashSet.Add returns false for a name already seen, so for templates named A, B,
                // A the third is skipped before any value is read; templates with an empty name
                // are skipped too.
                if (string.IsNullOrEmpty(tplData.AttrName) || !strProNames.Add(tplData.AttrName)) continue;

                // Stays null for custom properties; SetData_ProVal computes their value from the
                // object itself.
                string strValue = null;
                // This switch only decides whether a value is wanted and where it comes from; the
                // checks and the write itself happen in SetData_ProVal.
                switch (tplData.DefType)
                {
                    case TplSheetData.DEF_TYPE.Manual:
                        // 対象行、または属性情報シートの列がない
                        if (nInfoRow < 1 || tplData.InfoColNum < 1) continue;
                        // Row and column index objInfo directly; a null cell becomes a null string
                        // through ?. and reaches SetData_ProVal as an empty value.
                        strValue = objInfo[nInfoRow, tplData.InfoColNum]?.ToString();
                        break;
                    // Custom templates always reach SetData_ProVal, even when nInfoRow is below 1.
                    case TplSheetData.DEF_TYPE.Custom:
                        break;
                    // Any other DefType skips the template without a call, so it can produce no
                    // log.
                    default:
                        continue;
                }

                // The log count before the call marks where this property's logs begin; with 2
                // logs before and 3 after, GetRange(2, 1) below selects just the new one.
                int nLogCount = logs.Count;
                // PropertyNameToId maps the template's name to the property index in this set. The
                // name and data type travel together as one tuple, used for the value checks and
                // the log texts.
                SetData_ProVal(tr, strCurDir, dictProSetDef, owner, proSet, proSet.PropertyNameToId(tplData.AttrName),
                    strInfoProSetDefName, strAttrType, (tplData.AttrName, tplData.DataType), strValue, logs);

                // 手動プロパティのログには、属性情報ファイルの対象セルを付加
                if (tplData.DefType == TplSheetData.DEF_TYPE.Manual)
                {
                    // Only manual properties get the info file name, row and column stamped on
                    // their new logs, because only they read a sheet cell; custom-property logs
                    // keep what SetData_ProVal gave them.
                    LogMethod.ChangeAll(logs.GetRange(nLogCount, logs.Count - nLogCount), Log.CORRECT_FORM.None,
                        ctrlData.InfoFileName, Log.FILE_TYPE.None, "", nInfoRow, tplData.InfoColNum);
                }
            }

            // Returns true only when no property added a log; a value skipped without a log, such
            // as an empty text cell, still counts as success.
            return logs.Count < 1;
        }

        /// <summary>
        /// プロパティセットの1プロパティへの値設定（データ種別ごとの設定処理）
        /// </summary>
        /// <remarks>
        /// 手動プロパティ：strValueを設定（文字列は外部参照・フォルダーのパスをチェック、実数は変換できない・空欄の場合は既定値）。
        /// カスタムプロパティ：オブジェクトの形状から値を取得して設定（対象外のオブジェクトは"N/A"）。
        /// 設定できない場合はログを追加し、値は設定しない。
        /// </remarks>
        /// <param name="strCurDir">外部参照・フォルダーの基準フォルダーパス</param>
        /// <param name="_obj">プロパティセットが付与されたオブジェクト</param>
        /// <param name="proSet">プロパティセット（書き込みモード）</param>
        /// <param name="j">プロパティID</param>
        /// <param name="strSetName">プロパティセット定義名</param>
        /// <param name="strProSetCtrlSheetName">ログに記載するシート名</param>
        /// <param name="propAndType">プロパティ名、データ種別</param>
        /// <param name="strValue">手動プロパティに設定する値</param>
        /// <param name="logs">ログ</param>
        private static void SetData_ProVal(
            Transaction tr,
            string strCurDir,
            DictionaryPropertySetDefinitions dictProSetDef,
            DBObject _obj,
            PropertySet proSet,
            int j,
            string strSetName,
            string strProSetCtrlSheetName,
            (string strPropName, TplSheetData.DATA_TYPE dataType) propAndType,
            string strValue,
            List<Log> logs)
        {
            // One Log variable is reused on every failure path; each path builds a new Log and
            // appends it to logs before leaving the switch.
            Log log = null;
            PropertySetData proSetData = null;
            // The branch is chosen from the data type through GetProDefType, not from the
            // template's DefType that the caller switched on.
            var def_type = Data.TplSheetData.GetProDefType(propAndType.dataType);
            switch (def_type)
            {
                case Data.TplSheetData.DEF_TYPE.Manual:
                    // Holds the property's current data, whose DataType and Id drive the checks
                    // below.
                    proSetData = proSet.GetPropertySetDataAt(j);
                    // A value that is null, or that Common.IsNullOrEmpty reports as empty, writes
                    // nothing and adds no log for text properties; for real properties the
                    // definition's default is written instead.
                    if (strValue == null || Common.IsNullOrEmpty(strValue))
                    {
                        if (proSetData.DataType == Autodesk.Aec.PropertyData.DataType.Real)
                        {
                            // The definition is fetched again by set name to read the property's
                            // DefaultData, found through the Id of the property's data.
                            ObjectId ObjId = dictProSetDef.GetAt(strSetName);
                            using (PropertySetDefinition def = tr.GetObject(ObjId, OpenMode.ForWrite) as PropertySetDefinition)
                            {
                                double double2 = 0.0;
                                if (def != null)
                                {
                                    PropertyDefinition pd = def.Definitions[proSetData.Id];

                                    // The default is turned into a string and parsed, and TryParse
                                    // leaves double2 at 0 when parsing fails. A default of "2.5"
                                    // writes 2.5; a missing default converts to an empty string
                                    // and writes 0.
                                    if (double.TryParse(Convert.ToString(pd.DefaultData),
                                        out double2) == false)
                                    {
                                    }
                                }

                                // This write happens even when def is null, in which case the
                                // value is 0.0.
                                proSet.SetAt(j, double2);
                            }
                        }
                        // Leaves the outer switch, so the type checks below run only for non-empty
                        // values.
                        break;
                    }
                    else
                    {
                        strValue = strValue.ToString();
                    }

                    // This branch follows the data type stored in the property definition, while
                    // the path checks inside it follow the template's data type.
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
                                    // A value that fails CheckPathChar is logged with CreateCtrl
                                    // and ProSetDef as the place to correct and is not written.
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
                                        // break here exits the DataType switch, not just the if,
                                        // so control goes on to the break that ends the manual
                                        // branch and the SetAt below is skipped.
                                        break;
                                    }

                                    // This failure is logged as an attribute-info file problem
                                    // and, like every break in this block, skips the write.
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

                                    // An external reference needs an extension: for "docs\spec"
                                    // GetExtension returns an empty string, so the value is logged
                                    // and skipped, while "docs\spec.pdf" passes.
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
                                        // The extension test runs on the raw value, before it is
                                        // combined with strCurDir.
                                        break;
                                    }

                                    string strAttriPath = null;
                                    try
                                    {
                                        // Path.Combine resolves the value against strCurDir:
                                        // "Ref\a.pdf" with "D:\Work" gives "D:\Work\Ref\a.pdf",
                                        // and a value that is already rooted, such as "E:\x", is
                                        // returned as is.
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
                                        // Path.Combine throws, for example, when strCurDir is
                                        // null; any exception here ends with a log and no write.
                                        break;
                                    }

                                    // For folder values the combined path is made absolute and the
                                    // folder is created; a failure in either step adds a log, but
                                    // with no break the value is still written.
                                    if (propAndType.dataType == Data.TplSheetData.DATA_TYPE.Folder)
                                    {
                                        // GetFullPath gets the base folder and the combined path
                                        // and returns the absolute folder through strAttriDir;
                                        // CreateFolder runs only when that succeeds.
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
                                // The stored value is the text from the cell, not the combined
                                // full path, so a relative entry stays relative in the property.
                                proSet.SetAt(j, strValue);
                            }
                            break;
                        //実数
                        case Autodesk.Aec.PropertyData.DataType.Real:
                            {
                                // TryParse uses the current culture. Text that fails, such as
                                // "abc", is logged, and the property then gets the definition's
                                // default.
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
                                    // The default is read from the property definition exactly as
                                    // in the empty-value branch, so a bad number and an empty cell
                                    // end up with the same stored value.
                                    ObjectId ObjId = dictProSetDef.GetAt(strSetName);
                                    using (PropertySetDefinition def = tr.GetObject(ObjId, OpenMode.ForWrite) as PropertySetDefinition)
                                    {
                                        double double2 = 0.0;
                                        // def is null when the fetched object is not a
                                        // PropertySetDefinition; double2 then stays 0.0 and that
                                        // is written.
                                        if (def != null)
                                        {
                                            PropertyDefinition pd = def.Definitions[proSetData.Id];

                                            if (double.TryParse(Convert.ToString(pd.DefaultData),
                                                out double2) == false)
                                            {
                                            }
                                        }

                                        // Unlike the other failures in this block, this one both
                                        // logs and writes a value.
                                        proSet.SetAt(j, double2);
                                    }
                                    break;
                                }
                                proSet.SetAt(j, dValue);
                            }
                            break;
                        // Definitions of any other data type are logged and left unwritten.
                        default:
                            {
                                log = new Log
                                {
                                    ErrMsg = $"プロパティ定義のデータタイプがテキスト・実数以外です。" +
                                            $"このプロパティ値の、プロパティセット[{strSetName}][{propAndType.strPropName}]への設定は" +
                                            $"スキップされました。"
                                };
                                // Nothing is written, so the property keeps the value it already
                                // had.
                                logs.Add(log);
                            }
                            break;
                    }
                    break;
                case Data.TplSheetData.DEF_TYPE.Custom:
                    // For custom properties the strValue passed in is ignored; the value always
                    // comes from the object's geometry.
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
                    // Only entities have geometry to read; any other DBObject is logged and
                    // skipped.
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
                    // N/A is what gets written when the entity's class does not match the data
                    // type's group, for example S3d_Volume requested for a Line.
                    strValue = "N/A";
                    try
                    {
                        // Data types are grouped by entity class. Numbers are turned into text
                        // with ToString in the current culture.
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
                                    // Each group tests the entity's class first. The inner break
                                    // leaves the inner switch and the group's break leaves the
                                    // data-type switch, so control falls through to the write with
                                    // strValue either computed or N/A.
                                    if (entity is Solid3d)
                                    {
                                        Solid3d entity3 = entity as Solid3d;
                                        switch (propAndType.dataType)
                                        {
                                            case Data.TplSheetData.DATA_TYPE.S3d_Bounds_Min_X:
                                                // Bounds is nullable; GetValueOrDefault gives
                                                // default extents with zero coordinates, so a solid
                                                // without bounds reports 0 instead of throwing.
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
                                                // Volume and centroid components come from the
                                                // solid's MassProperties.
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
                                    // Position and name are read straight from the block
                                    // reference; Name is the name of the referenced block.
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
                                                // Rotation is held in radians and converted to
                                                // degrees, so a rotation of π/2 is written as 90.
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
                                    // Surface bounds use the same zero fallback as solids.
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
                                                // The surface type text is read from the COM object
                                                // behind the managed surface, cast to the interface
                                                // that matches its subclass; a surface of any other
                                                // subclass keeps N/A.
                                                if (entity is SweptSurface)
                                                {
                                                    AcadSweptSurface acadSweptSurface = entity3.AcadObject as AcadSweptSurface;
                                                    // Each branch casts to the COM interface of one
                                                    // surface subclass; an ExtrudedSurface, for example,
                                                    // is read through AcadExtrudedSurface.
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
                                    // Three polyline classes are handled in turn: lightweight, 2D
                                    // and 3D; any other entity keeps N/A for these two data types.
                                    if (entity is Polyline)
                                    {
                                        Polyline entity3 = entity as Polyline;
                                        switch (propAndType.dataType)
                                        {
                                            case Data.TplSheetData.DATA_TYPE.Poly_Area:
                                                // Area for a lightweight polyline comes through its
                                                // COM object, while length comes from the managed
                                                // Length property.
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
                                                // A 2D polyline takes the same COM route for its
                                                // area, through AcadPolyline.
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
                                                // Area is read only for a planar 3D polyline; a
                                                // non-planar one keeps N/A for area, while its
                                                // length is always read.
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
                                    // Start and end coordinates and length are read directly from
                                    // the managed Line.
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
                                // For data types not listed here, this returns without
                                // writing, and the property stays cleared.
                                return;
                        }

                    }
                    catch
                    {
                        // Any exception while reading geometry or COM properties is logged with
                        // the property name, and the property is left unwritten.
                        log = new Log
                        {
                            ErrMsg = $"プロパティ[{propAndType.strPropName}]に設定する値の取得中にエラーが発生しました。" +
                                $"このプロパティ値の、プロパティセット[{strSetName}]への設定はスキップされました。"
                        };
                        logs.Add(log);
                        break;
                    }
                    // Writes the computed text, or N/A when the entity's class did not match.
                    proSet.SetAt(j, strValue);
                    break;
                // Any other DEF_TYPE writes nothing and adds no log.
                default:
                    break;
            }
        }
    }
}
