/*
 * Reloads the attribute-list window by building one DataGridView tab per property set, either from
 * the open Navisworks model's property categories or from the sheets of a chosen check workbook.
 * Both paths first validate the document, the settings XML and the user's inputs. They then build
 * TplData column lists into DictProSetAndTplDatas, create each tab through
 * CreateTabPageAndDataGridView, and fill rows keyed by object key while a FormProgress reports
 * each stage. Most problems are gathered as Log entries instead of stopping the load. After a
 * successful build, each model item passing Common.HasHandle is indexed by key, the form's
 * document state is stored and document and tab events are hooked.
 */
using Autodesk.Navisworks.Api;
using AttributeInfoViewer.Data;
using Rectangle = System.Drawing.Rectangle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    public partial class FormExtendedDataLst : Form
    {
        /// <summary>
        /// Rebuilds every property-set tab from either the model's
        /// properties or a chosen check file, then indexes the drawing's objects by key and hooks
        /// document and tab events. Every early return still runs the finally block, which writes
        /// collected logs only while bOutputLog is true.
        /// </summary>
        private async System.Threading.Tasks.Task SetDataGirdViewAsync()
        {
            // Clears the lock checkbox at the start of every reload, before any validation, so it
            // ends unchecked even when a later check returns early.
            chk_lock.Checked = false;

            // These locals sit outside the try because the finally block reads them: docPath.Item1
            // decides whether log handling happens, fm whether a progress form must be closed, and
            // strDefPath feeds the model-mode log header.
            Document doc = null;
            FormProgress fm = null;
            List<Log> lstAllLogs = new List<Log>();
            List<Log> _lstLog = null;
            string strErrMsg = "";
            (string, string) docPath = ("", "");
            string strDefPath = "";
            // bOutputLog starts true, so a path that returns after only adding to lstAllLogs still
            // gets its log file written; every path that shows a message box sets it false so no
            // log follows the message.
            bool bOutputLog = true;
            // Stays true unless a log file is written and its message shown; the final value is
            // passed to SetDefaultCursor and ChangeEnabledOfAllForms at the end.
            bool bResetCursor = true;
            try
            {
                // When SaveChagedValToCheckFile returns false the reload stops before anything is
                // touched; docPath is still empty then, so the finally block skips logging
                // entirely.
                if (!SaveChagedValToCheckFile())
                {
                    bOutputLog = false;
                    return;
                }

                // Forms owned by this window are collected first and closed afterwards, because
                // closing a form removes it from Application.OpenForms and would break an
                // enumeration still in progress.
                List<Form> lstFrms = null;
                foreach (Form frm in System.Windows.Forms.Application.OpenForms)
                {
                    if (!this.Equals(frm.Owner)) continue;
                    if (lstFrms == null)
                    {
                        lstFrms = new List<Form>();
                    }
                    lstFrms.Add(frm);
                }
                if (lstFrms != null)
                {
                    for (int i = 0; i < lstFrms.Count; i++)
                    {
                        lstFrms[i].Close();
                    }
                    lstFrms = null;
                }
                #region メイン処理
                #region 初期化
                // The active document is read once here; it is stored in Doc only after tabs have
                // been built successfully.
                doc = Autodesk.Navisworks.Api.Application.ActiveDocument;

                // All open forms stay disabled for the whole load; the finally block re-enables
                // them on every exit path.
                Common.ChangeEnabledOfAllForms(false);

                SetWaitCursor();

                // Nothing is read without a loaded model; this message-box path sets bOutputLog
                // false, so no log file is written.
                if (!Common.HasLoadedModel(doc))
                {
                    Common.ShowErrMsg("図面ファイルを読み込んでください。", this, "エラー");
                    bOutputLog = false;
                    return;
                }
                // On success docPath holds the document's directory in Item1 and its file name in
                // Item2; Item1 becomes the log folder, and Item2 is later compared with file names
                // parsed from check-file keys.
                if (!Common.GetDocDirAndFileName(doc, out docPath, out strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg + "\r\n属性情報一覧の表示ができません。", this, "エラー");
                    bOutputLog = false;
                    return;
                }

                // xmlData supplies names and delimiters used throughout both branches, such as the
                // first and second item column names, the list sheet name and the property-set
                // delimiter; failure stops the load with a message only.
                if (!FileIO.ReadXml(out XmlData xmlData, out strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                    bOutputLog = false;
                    return;
                }

                // Both are filled by whichever branch runs and are copied to CurDir and TargetGrp
                // only after at least one tab exists.
                string strCurDir = "";
                string strGrpName = "";
                #endregion
                // Model mode: columns come from the property-set definition workbook of the
                // selected group, and row values come from the model's property categories.
                if (rdo_Model.Checked)
                {
                    #region 対象:図面からの読み込み
                    #region 初期化
                    // CtrlDatas must already be loaded, since it supplies the definition file path
                    // for the chosen group.
                    if (CtrlDatas == null)
                    {
                        Common.ShowErrMsg("コントロールファイルが読み込まれていません。", this, "エラー");
                        bOutputLog = false;
                        return;
                    }
                    if (!Common.CheckPathChar(docPath.Item1, out strErrMsg))
                    {
                        Common.ShowErrMsg(strErrMsg + "\r\n属性情報一覧の表示ができません。", this, "エラー");
                        bOutputLog = false;
                        return;
                    }

                    // In model mode the working directory is the control file's folder; it is used
                    // for the color-index lookup and later stored in CurDir.
                    strCurDir = Common.GetDir(txt_CtrlPath.Text);

                    // The group combo must hold items and have a non-empty selection before its
                    // text is used as the group name.
                    if (cmb_Grp.Items.Count < 1 || string.IsNullOrEmpty(cmb_Grp.SelectedItem.ToString()))
                    {
                        Common.ShowErrMsg("対象グループが選択されていません。", this, "エラー");
                        bOutputLog = false;
                        return;
                    }
                    // A group listed in StrGrpNames already has a check file, so loading from the
                    // model asks first; any answer other than Yes stops without a log.
                    if (StrGrpNames.Contains(cmb_Grp.SelectedItem.ToString()))
                    {
                        if (MessageBox.Show(this, "選択されたグループは確認ファイルがあります。\r\n" +
                            "図面からの読み込みを実行しますか？", "確認", MessageBoxButtons.YesNo) != DialogResult.Yes)
                        {
                            bOutputLog = false;
                            return;
                        }
                    }
                    strGrpName = cmb_Grp.SelectedItem.ToString();

                    // The first control entry whose GrpName equals the selected group supplies the
                    // definition workbook path, also kept in strDefPath for the log header.
                    var ctrlData = CtrlDatas.FirstOrDefault(c => c.GrpName == strGrpName);

                    strDefPath = ctrlData.DefPath;

                    // The progress form is created only after every message-box validation has
                    // passed, so earlier returns leave fm null and the finally block has nothing
                    // to close.
                    fm = new FormProgress();
                    fm.Show(this);
                    fm.InitPrgVal();
                    fm.PrgAction = "プロパティセット定義ファイルを読み込んでいます。";
                    #endregion
                    #region プロパティセット定義ファイル読込
                    // dicTplSheet maps each sheet name of the definition workbook to its data. A
                    // read failure is logged with the file's name and returns with bOutputLog
                    // still true, so that log is written.
                    if (!FileIO.ImportALLSheets(strDefPath, out var dicTplSheet, out strErrMsg))
                    {
                        Log log = new Log()
                        {
                            FileType = Log.FILE_TYPE.ProSetDef,
                            FileName = System.IO.Path.GetFileName(strDefPath),
                            ErrMsg = strErrMsg
                        };
                        lstAllLogs.Add(log);
                        return;
                    }
                    // Each stage resets the bar with InitPrgVal, sets its caption, and completes
                    // with a single UpdatePrgVal.
                    fm.UpdatePrgVal();

                    fm.InitPrgVal();
                    fm.PrgAction = "プロパティセット定義ファイルのリストシートからキーリストプロパティ名を作成しています。";
                    // Builds the key-list property names from the list sheet. A false result
                    // returns with its logs; a true result may still carry warnings, which are
                    // kept.
                    if (!DataConv.ConvToLstProNames(xmlData, dicTplSheet, out var lstLstProName, out _lstLog))
                    {
                        lstAllLogs.AddRange(_lstLog);
                        return;
                    }
                    if (_lstLog.Count > 0)
                    {
                        lstAllLogs.AddRange(_lstLog);
                    }
                    fm.UpdatePrgVal();

                    fm.InitPrgVal();
                    fm.PrgAction = "プロパティセット定義ファイルのテンプレートシートのデータを変換しています。";
                    Dictionary<string, List<TplData>> dicInfoNameAndTpl = new Dictionary<string, List<TplData>>();
                    // Every sheet except the list sheet is treated as a template sheet. A sheet
                    // whose conversion fails is logged and skipped, so the load stops below only
                    // when no sheet converted at all.
                    foreach (var item in dicTplSheet)
                    {
                        if (item.Key == xmlData.ProSetDefItemName.LstSheetName) continue;
                        if (!DataConv.ConvToTplDatas(xmlData, item.Value, IsReasgData, out var lstTplData, out _lstLog))
                        {
                            // Before being kept, these logs go through LogMethod.ChangeAll
                            // together with this sheet's key, as do the warnings of a successful
                            // conversion below.
                            LogMethod.ChangeAll(_lstLog, Log.CORRECT_FORM.None, "", Log.FILE_TYPE.None, item.Key);
                            lstAllLogs.AddRange(_lstLog);
                            continue;
                        }
                        if (_lstLog.Count > 0)
                        {
                            LogMethod.ChangeAll(_lstLog, Log.CORRECT_FORM.None, "", Log.FILE_TYPE.None, item.Key);
                            lstAllLogs.AddRange(_lstLog);
                        }
                        dicInfoNameAndTpl.Add(item.Key, lstTplData);
                    }
                    // With no usable template sheet there is nothing to build tabs from; this one
                    // log entry ends the load and is written to the log file.
                    if (dicInfoNameAndTpl.Count < 1)
                    {
                        Log log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            ErrMsg = "すべてのテンプレートシートのデータ変換に失敗しました。"
                        };
                        lstAllLogs.Add(log);
                        return;
                    }
                    fm.UpdatePrgVal();
                    #endregion
                    #region カラーインデックス作成済みプロパティセット確認
                    // dicClrIdx maps a property-set name to the attribute names that already have
                    // a color index. It stays null for an unsaved document, and an import failure
                    // only adds logs, so columns are then simply left unflagged.
                    Dictionary<string, List<string>> dicClrIdx = null;
                    if (Common.IsSavedDoc(doc))
                    {
                        fm.InitPrgVal();
                        fm.PrgAction = "カラーインデックスの存在チェックをしています。";
                        if (!FileIO.ImportClrIdxAttrNames(xmlData, strCurDir, docPath.Item2, strGrpName, out dicClrIdx, out _lstLog))
                        {
                            lstAllLogs.AddRange(_lstLog);
                        }
                        fm.UpdatePrgVal();
                    }
                    #endregion
                    #region プロパティセットタブ作成
                    // Existing tabs are reset before the new set lists are built and added to
                    // DictProSetAndTplDatas.
                    InitializeAboutTabs();

                    // The progress total is one step for the key-list set plus one per key-list
                    // property, matching the update after the key-list set and the update in each
                    // iteration's finally below.
                    fm.InitPrgVal(lstLstProName.Count + 1);
                    fm.PrgAction = "全プロパティセットのデータリストを作成しています。";

                    // This single TplData instance heads the key-list set and every information
                    // set built in this branch, so it becomes the first text-typed, non-key column
                    // of each tab; a change to it shows in all of them.
                    TplData tplData_FirstItem = new TplData();
                    tplData_FirstItem.SettingData(
                        xmlData.CheckItemName.FirstItemName, TplData.GetStrDataType(TplData.DATA_TYPE.Text), TplData.GetStrKeyFlag(false));
                    // The key-list set's columns are the first item followed by one text column
                    // per key-list property name. A property is flagged HasClrIdx only when the
                    // color-index data has an entry for this set name that lists it.
                    string strLstProSettName = Common.GetLstProSetName(xmlData, cmb_Grp.Text);

                    List<TplData> lstTplData_LstProSet = new List<TplData>()
                    {
                        tplData_FirstItem
                    };

                    bool dicClrIdxFlag = false;
                    if (dicClrIdx != null && dicClrIdx.ContainsKey(strLstProSettName))
                    {
                        dicClrIdxFlag = true;
                    }
                    foreach (var strLstProName in lstLstProName)
                    {
                        TplData tplData = new TplData();
                        tplData.SettingData(
                            strLstProName, TplData.GetStrDataType(TplData.DATA_TYPE.Text), TplData.GetStrKeyFlag(false));
                        if (dicClrIdxFlag && dicClrIdx[strLstProSettName].Contains(tplData.ProName))
                        {
                            tplData.HasClrIdx = true;
                        }
                        lstTplData_LstProSet.Add(tplData);
                    }

                    // Dictionary.Add throws on a set name already present, which would reach the
                    // outer catch and its unexpected-error message.
                    DictProSetAndTplDatas.Add(strLstProSettName, lstTplData_LstProSet);

                    Check_IsTLProSet(strLstProSettName, lstTplData_LstProSet);
                    fm.UpdatePrgVal();
                    // Each key-list property name yields one information property set, and its
                    // template is looked up by name prefix.
                    foreach (var strLstProName in lstLstProName)
                    {
                        try
                        {
                            // 情報系プロパティセット名
                            string strProSetName = Common.GetInfoProSetName(xmlData, strGrpName, strLstProName);

                            List<TplData> lstTplData = new List<TplData>()
                            {
                                tplData_FirstItem
                            };

                            // The first template sheet whose name is a prefix of the property name
                            // supplies the columns; for example, with sheets "Pipe" and "Valve",
                            // the property "Pipe01" takes "Pipe". With no match FirstOrDefault
                            // returns a default pair whose Key and Value are null, which is logged
                            // and the set is skipped.
                            var keyValuePair = dicInfoNameAndTpl
                                .FirstOrDefault(a => strLstProName.StartsWith(a.Key));
                            if (keyValuePair.Equals(null) ||
                                keyValuePair.Key == null || keyValuePair.Value == null)
                            {
                                Log log = new Log()
                                {
                                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                    FileType = Log.FILE_TYPE.ProSetDef,
                                    ErrMsg = "プロパティセット定義ファイルにプロパティセット" +
                                    "[" + strProSetName +
                                    "]の対象テンプレートシートがない、" +
                                    "あるいはシートのデータを取得できませんでした。" +
                                    "属性情報一覧タブ" +
                                    "[" + strProSetName + "]" +
                                    "の追加をスキップします。"
                                };
                                lstAllLogs.Add(log);
                                // continue still passes through the finally, so skipped sets also
                                // advance the progress bar.
                                continue;
                            }

                            // The flag is recomputed for each set because the same variable was
                            // used for the key-list set above.
                            dicClrIdxFlag = false;
                            if (dicClrIdx != null && dicClrIdx.ContainsKey(strProSetName))
                            {
                                dicClrIdxFlag = true;
                            }
                            // Each set gets copies of the template items, so setting HasClrIdx here
                            // or later marks this set's column alone, not the same column of another
                            // set built from the same template.
                            foreach (var item in keyValuePair.Value.Select(t => t.Copy()))
                            {
                                if (dicClrIdxFlag && dicClrIdx[strProSetName].Contains(item.ProName))
                                {
                                    item.HasClrIdx = true;
                                }
                                lstTplData.Add(item);
                            }
                            DictProSetAndTplDatas.Add(strProSetName, lstTplData);

                            Check_IsTLProSet(strProSetName, lstTplData);
                        }
                        finally
                        {
                            fm.UpdatePrgVal();
                        }
                    }
                    #endregion
                    #region プロパティセットタブへデータを設定
                    // Second pass: each stored set gets a tab and grid, then its rows come from
                    // the model items that carry a property category with the set's display name.
                    foreach (var item in DictProSetAndTplDatas)
                    {
                        fm.InitPrgVal();
                        fm.PrgAction = "プロパティセット[" + item.Key + "]のタブを作成しています。";

                        var tplDatas = item.Value;
                        DataGridView_Ex dgv = null;
                        // Off the UI thread, the control is created through Invoke, which waits
                        // for the delegate, so dgv is assigned before it is used below.
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new Action(() =>
                            {
                                CreateTabPageAndDataGridView(item.Key, tplDatas, out dgv);
                            }));
                        }
                        else
                        {
                            CreateTabPageAndDataGridView(item.Key, tplDatas, out dgv);
                        }
                        // lst_strProNames gives each column's position: a property whose display
                        // name matches a column name is written at that index, and index 0 holds
                        // the object key under the first-item column.
                        var lst_strProNames = tplDatas.Select(t => t.ProName).ToList();

                        // The search starts from the whole model and keeps items having a category
                        // whose display name equals the set name; with one condition,
                        // matchAllConditions does not change which items match.
                        Search search = new Search();
                        search.Selection.SelectAll();
                        search.SearchConditions.Add(SearchCondition.HasCategoryByDisplayName(item.Key));
                        var Objs = search.FindAll(doc, matchAllConditions: false);

                        fm.UpdatePrgVal();
                        // A set with no matching items keeps its empty tab; only its tab-creation
                        // step was counted on the progress bar.
                        if (Objs.Count < 1) continue;

                        fm.InitPrgVal(Objs.Count);
                        fm.PrgAction = "プロパティセット[" + item.Key + "]の属性情報一覧にデータを設定しています。";

                        // strObjKeys holds the keys already added to this grid; several model
                        // items can share one key, and only the first successfully added item
                        // supplies that row.
                        List<string> strObjKeys = new List<string>();
                        foreach (var obj in Objs)
                        {
                            try
                            {
                                // One slot per column, with index 0 reserved for the object key.
                                object[] objRowDatas = new object[lst_strProNames.Count];

                                string strObjKey = Common.GetObjKey(xmlData, obj);
                                // continue inside the try still runs the finally, so duplicate
                                // keys advance the progress count as well.
                                if (strObjKeys.Contains(strObjKey)) continue;

                                objRowDatas[0] = strObjKey;
                                foreach (var objProperty in
                                    obj.PropertyCategories.FindCategoryByDisplayName(item.Key).Properties)
                                {
                                    if (!lst_strProNames.Contains(objProperty.DisplayName)) continue;
                                    // Values are typed in this order: any double, then display
                                    // string, then Int32. A property of another kind leaves its
                                    // cell null, as does a column the category lacks.
                                    if (objProperty.Value.IsAnyDouble)
                                    {
                                        objRowDatas[lst_strProNames.IndexOf(objProperty.DisplayName)]
                                            = objProperty.Value.ToAnyDouble();
                                    }
                                    else if (objProperty.Value.IsDisplayString)
                                    {
                                        objRowDatas[lst_strProNames.IndexOf(objProperty.DisplayName)]
                                            = objProperty.Value.ToDisplayString();
                                    }
                                    else if (objProperty.Value.IsInt32)
                                    {
                                        objRowDatas[lst_strProNames.IndexOf(objProperty.DisplayName)]
                                            = objProperty.Value.ToInt32();
                                    }
                                }

                                // The key is recorded only after Rows.Add returns; on the direct
                                // path a failed add is swallowed, so a later item with the same
                                // key can still supply the row.
                                if (dgv.InvokeRequired)
                                {
                                    dgv.Invoke(new Action(() =>
                                    {
                                        dgv.Rows.Add(objRowDatas);
                                        strObjKeys.Add(strObjKey);
                                    }));
                                }
                                else
                                {
                                    try
                                    {
                                        dgv.Rows.Add(objRowDatas);
                                        strObjKeys.Add(strObjKey);
                                    }
                                    catch (Exception exc)
                                    {
                                        // 行追加失敗
                                    }
                                }

                            }
                            finally
                            {
                                // Runs for every object, skipped or not, so progress reaches
                                // Objs.Count; the wait cursor is set again after each await.
                                await fm.Tsk_UpdatePrgVal();
                                SetWaitCursor();
                            }
                        }
                        // Columns are sized once per grid after all its rows are in; a failure
                        // here is ignored and the remaining sets still load.
                        try
                        {
                            if (dgv.InvokeRequired)
                            {
                                dgv.Invoke(new Action(() => { dgv.AutoResizeColumns(); }));
                            }
                            else
                            {
                                dgv.AutoResizeColumns();
                            }
                        }
                        catch
                        {
                        }
                    }
                    #endregion
                    #endregion
                }
                else if (rdo_CheckFile.Checked)
                {
                    #region 対象:確認ファイルからの読み込み
                    #region 初期化
                    // Check-file mode: the key-list sheet and each information sheet of the chosen
                    // workbook become tabs, and the key-list grid's per-set columns are filled
                    // from the information sheets' second-item column. A missing path stops with a
                    // message only.
                    if (string.IsNullOrEmpty(txt_CheckPath.Text))
                    {
                        Common.ShowErrMsg(
                            "確認ファイルを選択してください。",
                            this,
                            "エラー"
                        );
                        bOutputLog = false;
                        return;
                    }
                    if (!Common.CheckPathChar(docPath.Item1, out strErrMsg))
                    {
                        Common.ShowErrMsg(strErrMsg + "\r\n属性情報一覧の表示ができません。", this, "エラー");
                        bOutputLog = false;
                        return;
                    }

                    fm = new FormProgress();
                    fm.Show(this);
                    fm.InitPrgVal();
                    fm.PrgAction = "確認ファイルを読み込んでいます。";
                    #endregion
                    #region 確認ファイル読込
                    // The workbook is read with fm for progress and the document's current file
                    // name. Results -2, 0 and -1 stop with the same not-a-check-file message and
                    // no log; any other result continues.
                    int nImpRslt = FileIO.ImportExcelconfirmationBooks(new List<string>() { txt_CheckPath.Text },
                        out var dicExcelsData, out var dicHandles, out var lstExcelFullName, fm, doc.CurrentFileName, xmlData, conf: true);
                    switch (nImpRslt)
                    {
                        case -2:
                        case 0:
                            Common.ShowErrMsg(
                                "選択されたファイルは確認ファイルではありません。。",
                                this,
                                "エラー"
                            );
                            bOutputLog = false;
                            return;

                        case -1:
                            Common.ShowErrMsg(
                                "選択されたファイルは確認ファイルではありません。。",
                                this,
                                "エラー"
                            );
                            bOutputLog = false;
                            return;
                    }
                    // dicExcelsData is keyed by the path just passed in; its value maps each sheet
                    // name to that sheet's cell array.
                    dicExcelsData.TryGetValue(txt_CheckPath.Text, out var dicData);
                    // In this mode the working directory is the document's own folder, used for
                    // the color-index lookup, for resolving folder values and later stored in
                    // CurDir.
                    strCurDir = docPath.Item1;

                    // The group is derived from the first sheet's name; if that fails the load
                    // ends with one log. The later prefix check then requires every other
                    // information sheet to carry this group.
                    KeyValuePair<string, object[,]> kvp = dicData.First();
                    if (!Common.GetTargetGrpFromCheckSheet(xmlData, kvp.Key,
                        out strGrpName, out strErrMsg))
                    {
                        lstAllLogs.Add(new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                            FileType = Log.FILE_TYPE.Check,
                            ErrMsg = strErrMsg
                        });
                        return;
                    }
                    #endregion
                    #region カラーインデックス作成済みプロパティセット確認
                    // Same color-index lookup as in model mode, but resolved against the
                    // document's folder.
                    Dictionary<string, List<string>> dicClrIdx = null;
                    if (Common.IsSavedDoc(doc))
                    {
                        fm.InitPrgVal();
                        fm.PrgAction = "カラーインデックスの存在チェックをしています。";
                        if (!FileIO.ImportClrIdxAttrNames(xmlData, strCurDir, docPath.Item2, strGrpName, out dicClrIdx, out _lstLog))
                        {
                            lstAllLogs.AddRange(_lstLog);
                        }
                        fm.UpdatePrgVal();
                    }
                    #endregion
                    #region キーリストプロパティセットタブ作成
                    // The key-list sheet is the first whose name starts with the group's key-list
                    // set name; no match leaves the default pair, which is logged and ends the
                    // load.
                    var targetDgvVal = dicData
                        .FirstOrDefault(a => a.Key.StartsWith(Common.GetLstProSetName(xmlData, strGrpName)));

                    if (targetDgvVal.Equals(default(KeyValuePair<string, object[,]>)))
                    {
                        lstAllLogs.Add(new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                            FileType = Log.FILE_TYPE.Check,
                            ErrMsg = "確認ファイルにキーリストプロパティセットのシートがありません。"
                        });
                        return;
                    }

                    string strLstProSet = targetDgvVal.Key;

                    var objExclArray_Lst = targetDgvVal.Value;

                    fm.InitPrgVal();
                    fm.PrgAction = "キーリストプロパティセット[" + strLstProSet + "]の属性情報一覧タブを作成しています。";

                    // On success intStartPos.Item1 is the header row of property names, with data
                    // types and key flags in the next two rows and data from Item1 + 3; Item2 is
                    // the first column read, whose cells serve as row keys.
                    if (!DataConv.CheckCheckFileFormat(xmlData, objExclArray_Lst, out var intStartPos_Lst, out strErrMsg))
                    {
                        lstAllLogs.Add(new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                            FileType = Log.FILE_TYPE.Check,
                            SheetName = strLstProSet,
                            ErrMsg = strErrMsg
                        });
                        return;
                    }

                    List<TplData> lstTplDatas_Lst = new List<TplData>();

                    bool dicClrIdxFlag = false;
                    if (dicClrIdx != null && dicClrIdx.ContainsKey(strLstProSet))
                    {
                        dicClrIdxFlag = true;
                    }
                    // Every column from Item2 through index GetLength(1) inclusive is read as a
                    // column definition; a column with any empty header cell, or one rejected by
                    // SettingData, is logged with its column number and left out.
                    for (int i = intStartPos_Lst.Item2; i <= objExclArray_Lst.GetLength(1); i++)
                    {
                        TplData tplData = new TplData();

                        object _objExclProName = objExclArray_Lst[intStartPos_Lst.Item1, i];
                        object _objExclDataType = objExclArray_Lst[intStartPos_Lst.Item1 + 1, i];
                        object _objExclKeyFlag = objExclArray_Lst[intStartPos_Lst.Item1 + 2, i];

                        if (_objExclProName == null || Common.IsNullOrEmpty(_objExclProName) ||
                            _objExclDataType == null || Common.IsNullOrEmpty(_objExclDataType) ||
                            _objExclKeyFlag == null || Common.IsNullOrEmpty(_objExclKeyFlag) ||
                            !tplData.SettingData(
                                _objExclProName.ToString(), _objExclDataType.ToString(), _objExclKeyFlag.ToString()))
                        {
                            lstAllLogs.Add(new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                FileType = Log.FILE_TYPE.Check,
                                SheetName = strLstProSet,
                                ColNum = i,
                                ErrMsg = "入力不備があります。"
                            });
                            continue;
                        }

                        // The first column is never flagged for a color index, even when its name
                        // appears in the set's color-index list.
                        if (i != intStartPos_Lst.Item2 &&
                            dicClrIdxFlag && dicClrIdx[strLstProSet].Contains(tplData.ProName))
                        {
                            tplData.HasClrIdx = true;
                        }
                        lstTplDatas_Lst.Add(tplData);
                    }
                    // If every column was rejected there is no key-list tab to build, so the load
                    // ends with this log.
                    if (lstTplDatas_Lst.Count < 1)
                    {
                        lstAllLogs.Add(new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                            FileType = Log.FILE_TYPE.Check,
                            SheetName = strLstProSet,
                            ErrMsg = "すべての列に入力不備があるため、" +
                            "キーリストプロパティセット[" + strLstProSet +
                            "]の属性情報一覧タブが作成できません。"
                        });
                        return;
                    }

                    // Because invalid columns are dropped, this checks the first valid column; it
                    // must be the first-item column, or the key-list tab is not created and the
                    // load ends.
                    if (lstTplDatas_Lst[0].ProName != xmlData.CheckItemName.FirstItemName)
                    {
                        lstAllLogs.Add(new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                            FileType = Log.FILE_TYPE.Check,
                            SheetName = strLstProSet,
                            ColNum = intStartPos_Lst.Item2,
                            ErrMsg = Common.ConvToExcelColName(intStartPos_Lst.Item2) +
                                   "列目に[" + xmlData.CheckItemName.FirstItemName +
                                   "]列がない、" +
                                   "または入力不備があるため、" +
                                   "キーリストプロパティセット" +
                                   "[" + strLstProSet + "]" +
                                   "の属性情報一覧タブが作成できません。"
                        });
                        return;
                    }

                    // Tabs are reset only after the key-list headers have passed, so any header
                    // failure above leaves the previous tabs in place.
                    InitializeAboutTabs();
                    DataGridView_Ex dgv_Lst = null;
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new Action(() =>
                        {
                            CreateTabPageAndDataGridView(strLstProSet, lstTplDatas_Lst, out dgv_Lst);
                        }));
                    }
                    else
                    {
                        CreateTabPageAndDataGridView(strLstProSet, lstTplDatas_Lst, out dgv_Lst);
                    }
                    fm.UpdatePrgVal();

                    fm.InitPrgVal();
                    fm.PrgAction = "確認ファイルから" +
                        "キーリストプロパティセット" +
                        "[" + strLstProSet + "]" +
                        "の属性情報一覧データを取得しています。";
                    // Key-list rows are only collected here: each holds its key at index 0,
                    // receives per-set values later from the information sheets, and all rows are
                    // added to the grid at the end.
                    List<object[]> lstRowDatas_Lst = new List<object[]>();
                    List<string> strObjKeys_Lst = new List<string>();

                    // Rows start three below the header row. A row is kept only when its key is
                    // non-empty, not seen before, parses into a file name and matches the open
                    // document's file name; each rejection is logged with its row number.
                    for (int i = intStartPos_Lst.Item1 + 3; i <= objExclArray_Lst.GetLength(0); i++)
                    {
                        // Each row array is sized to the grid's column count so per-set values can
                        // later be written at their column positions.
                        var arr = new object[dgv_Lst.Columns.Count];

                        if (objExclArray_Lst[i, intStartPos_Lst.Item2] == null ||
                            Common.IsNullOrEmpty(objExclArray_Lst[i, intStartPos_Lst.Item2]))
                        {
                            lstAllLogs.Add(new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                FileType = Log.FILE_TYPE.Check,
                                SheetName = strLstProSet,
                                RowNum = i,
                                ErrMsg = "[" + xmlData.CheckItemName.FirstItemName +
                                    "]列が空欄です。"
                            });
                            continue;
                        }
                        string objKey = objExclArray_Lst[i, intStartPos_Lst.Item2].ToString();
                        if (strObjKeys_Lst.Contains(objKey))
                        {
                            lstAllLogs.Add(new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                FileType = Log.FILE_TYPE.Check,
                                SheetName = strLstProSet,
                                RowNum = i,
                                ErrMsg = "[" + xmlData.CheckItemName.FirstItemName +
                                    "]列のデータが" +
                                    "同じ列上で重複しています。"
                            });
                            continue;
                        }

                        // The handle part of the key is discarded; only the file name is used for
                        // the match below.
                        if (!Common.GetFileNameAndHandle(xmlData, objKey, out var strObjFileName, out var _, out strErrMsg))
                        {
                            lstAllLogs.Add(new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                FileType = Log.FILE_TYPE.Check,
                                SheetName = strLstProSet,
                                RowNum = i,
                                ErrMsg = strErrMsg
                            });
                            continue;
                        }

                        // Rows keyed to another drawing are logged and left out of the key-list
                        // grid.
                        if (docPath.Item2 != strObjFileName)
                        {
                            lstAllLogs.Add(new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                FileType = Log.FILE_TYPE.Check,
                                SheetName = strLstProSet,
                                RowNum = i,
                                ErrMsg = "ファイル名[" + strObjFileName +
                                    "]が開いているDWGに対応するファイル名ではありません"
                            });
                            continue;
                        }

                        arr[0] = objKey;
                        strObjKeys_Lst.Add(objKey);
                        lstRowDatas_Lst.Add(arr);
                    }
                    fm.UpdatePrgVal();

                    DictProSetAndTplDatas.Add(strLstProSet, lstTplDatas_Lst);

                    Check_IsTLProSet(strLstProSet, lstTplDatas_Lst);
                    #endregion
                    #region プロパティセットタブへデータを設定
                    // Every sheet other than the key-list sheet is an information set; each
                    // becomes a tab and contributes one column of values to the key-list rows.
                    foreach (var dgvVal in dicData) // シート
                    {
                        string strProSetName = dgvVal.Key;

                        // An exact comparison with the key-list set name skips that sheet here.
                        if (strProSetName == Common.GetLstProSetName(xmlData, strGrpName)) continue;

                        // A sheet whose name does not start with the group plus the definition
                        // delimiter aborts the whole load with a message and no log, even after
                        // earlier sheets already produced tabs.
                        if (!strProSetName.StartsWith(strGrpName + xmlData.Delimiter.ProSetDef))
                        {
                            Common.ShowErrMsg(
                                "確認ファイル[" + txt_CheckPath.Text + "]" +
                                "のシート名のグループ名が" +
                                "統一されていないため、対象確認ファイルを読み込めません。",
                                null,
                                "エラー"
                            );
                            bOutputLog = false;
                            return;
                        }

                        var objExclArray = dgvVal.Value; // シートデータ

                        fm.InitPrgVal();
                        fm.PrgAction = "プロパティセット" +
                            "[" + strProSetName + "]" +
                            "の属性情報一覧タブを作成しています。";

                        if (!DataConv.CheckCheckFileFormat(xmlData, objExclArray, out var intStartPos, out strErrMsg))
                        {
                            lstAllLogs.Add(new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                FileType = Log.FILE_TYPE.Check,
                                SheetName = strProSetName,
                                ErrMsg = strErrMsg +
                                    "プロパティセット" +
                                    "[" + strProSetName + "]" +
                                    "の属性情報一覧タブが作成できません。"
                            });
                            continue;
                        }

                        List<TplData> lstTplDatas = new List<TplData>();

                        dicClrIdxFlag = false;
                        if (dicClrIdx != null && dicClrIdx.ContainsKey(strProSetName))
                        {
                            dicClrIdxFlag = true;
                        }
                        // excl_FirstInfoProIdxs collects sheet columns that get no grid column:
                        // invalid headers and the second-item column. excl_NumPros and
                        // excl_FolderPros mark columns whose values need parsing or folder
                        // creation, and intFirstItemNameIdx records the second-item column, with 0
                        // meaning none found.
                        var excl_FirstInfoProIdxs = new List<int>();
                        var excl_NumPros = new List<int>(); // 情報値が数値列のインデックス
                        var excl_FolderPros = new List<int>(); // 情報値がフォルダ情報列のインデックス
                        int intFirstItemNameIdx = 0;
                        for (int i = intStartPos.Item2; i <= objExclArray.GetLength(1); i++)
                        {
                            TplData tplData = new TplData();

                            object _objExclProName = objExclArray[intStartPos.Item1, i];
                            object _objExclDataType = objExclArray[intStartPos.Item1 + 1, i];
                            object _objExclKeyFlag = objExclArray[intStartPos.Item1 + 2, i];

                            if (_objExclProName == null || Common.IsNullOrEmpty(_objExclProName) ||
                                _objExclDataType == null || Common.IsNullOrEmpty(_objExclDataType) ||
                                _objExclKeyFlag == null || Common.IsNullOrEmpty(_objExclKeyFlag))
                            {
                                lstAllLogs.Add(new Log()
                                {
                                    CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                    FileType = Log.FILE_TYPE.Check,
                                    SheetName = strProSetName,
                                    ColNum = i,
                                    ErrMsg = "入力不備があります。"
                                });
                                excl_FirstInfoProIdxs.Add(i);
                                continue;
                            }

                            // Only the first column named as the second item is taken; it is not
                            // shown in this tab and instead feeds the key-list grid.
                            if (_objExclProName.ToString() == xmlData.CheckItemName.SecondItemName &&
                                intFirstItemNameIdx < 1)
                            {
                                intFirstItemNameIdx = i;
                                excl_FirstInfoProIdxs.Add(i);
                                continue;
                            }

                            if (!tplData.SettingData(
                                _objExclProName.ToString(), _objExclDataType.ToString(), _objExclKeyFlag.ToString()))
                            {
                                lstAllLogs.Add(new Log()
                                {
                                    CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                    FileType = Log.FILE_TYPE.Check,
                                    SheetName = strProSetName,
                                    ColNum = i,
                                    ErrMsg = "入力不備があります。"
                                });
                                excl_FirstInfoProIdxs.Add(i);
                                continue;
                            }
                            if (i != intStartPos.Item2 &&
                                dicClrIdxFlag && dicClrIdx[strProSetName].Contains(tplData.ProName))
                            {
                                tplData.HasClrIdx = true;
                            }

                            // Column kinds are remembered by sheet index so row values can be
                            // handled without looking up the TplData again.
                            if (tplData.DataType == TplData.DATA_TYPE.Num)
                            {
                                excl_NumPros.Add(i);
                            }
                            else if (tplData.DataType == TplData.DATA_TYPE.Folder)
                            {
                                excl_FolderPros.Add(i);
                            }
                            lstTplDatas.Add(tplData);
                        }
                        // As with the key-list sheet, the first remaining column must be the
                        // first-item column; otherwise this sheet is logged and skipped.
                        if (lstTplDatas[0].ProName != xmlData.CheckItemName.FirstItemName)
                        {
                            lstAllLogs.Add(new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                FileType = Log.FILE_TYPE.Check,
                                SheetName = strProSetName,
                                ColNum = intStartPos.Item2,
                                ErrMsg = Common.ConvToExcelColName(intStartPos.Item2) +
                                "列目に[" + xmlData.CheckItemName.FirstItemName +
                                "]列がない、" +
                                "または入力不備があるため、" +
                                "プロパティセット" +
                                "[" + strProSetName + "]" +
                                "の属性情報一覧タブが作成できません。"
                            });
                            continue;
                        }

                        DataGridView_Ex dgv = null;
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new Action(() =>
                            {
                                CreateTabPageAndDataGridView(strProSetName, lstTplDatas, out dgv);
                            }));
                        }
                        else
                        {
                            CreateTabPageAndDataGridView(strProSetName, lstTplDatas, out dgv);
                        }

                        fm.UpdatePrgVal();

                        // The total is the number of data rows, indexes Item1 + 3 through
                        // GetLength(0). For example, a header at row 2 with GetLength(0) = 10
                        // gives rows 5 to 10, six rows, and 10 - (2 + 2) = 6.
                        fm.InitPrgVal(objExclArray.GetLength(0) - (intStartPos.Item1 + 2));
                        fm.PrgAction = "プロパティセット" +
                            "[" + strProSetName + "]" +
                            "の属性情報一覧にデータを設定しています。";

                        List<string> strObjKeys = new List<string>();
                        // Each data row needs a non-empty key that is not already in the grid;
                        // rejected rows are logged and skipped, and continue still runs the
                        // finally for progress.
                        for (int i = intStartPos.Item1 + 3; i <= objExclArray.GetLength(0); i++)
                        {
                            try
                            {
                                var arr = new object[dgv.Columns.Count];

                                if (objExclArray[i, intStartPos.Item2] == null ||
                                    Common.IsNullOrEmpty(objExclArray[i, intStartPos.Item2]))
                                {
                                    lstAllLogs.Add(new Log()
                                    {
                                        CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                        FileType = Log.FILE_TYPE.Check,
                                        SheetName = strProSetName,
                                        RowNum = i,
                                        ErrMsg = "[" + xmlData.CheckItemName.FirstItemName +
                                            "]列が空欄です。"
                                    });
                                    continue;
                                }
                                string strObjKey = objExclArray[i, intStartPos.Item2].ToString();
                                if (strObjKeys.Contains(strObjKey))
                                {
                                    lstAllLogs.Add(new Log()
                                    {
                                        CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                        FileType = Log.FILE_TYPE.Check,
                                        SheetName = strProSetName,
                                        RowNum = i,
                                        ErrMsg = "[" + xmlData.CheckItemName.FirstItemName +
                                            "]列のデータが" +
                                            "同じ列上で重複しています。"
                                    });
                                    continue;
                                }
                                arr[0] = strObjKey;
                                // countJ is the grid position for sheet column j. It starts at 1
                                // after the key and advances for every column except those in
                                // excl_FirstInfoProIdxs, which have no grid column. For example,
                                // with the key in column 2, the second item in column 3 and values
                                // in 4 and 5, column 4 goes to arr[1] and column 5 to arr[2].
                                int countJ = 1;
                                bool EntryFlg = false;
                                for (int j = intStartPos.Item2 + 1; j <= objExclArray.GetLength(1); j++)
                                {
                                    if (excl_FirstInfoProIdxs.Contains(j)) continue;

                                    // An empty cell leaves its grid cell null but still advances
                                    // countJ, keeping later values aligned.
                                    if (objExclArray[i, j] == null ||
                                        Common.IsNullOrEmpty(objExclArray[i, j]))
                                    {
                                        countJ++;
                                        continue;
                                    }
                                    string strInfoVal = objExclArray[i, j].ToString();
                                    // A numeric column takes the value only when double.TryParse
                                    // succeeds; otherwise the cell stays null, the value is logged
                                    // with its row and column, and countJ still advances.
                                    if (excl_NumPros.Contains(j))
                                    {
                                        if (double.TryParse(strInfoVal, out var dblInfoVal))
                                        {
                                            arr[countJ] = dblInfoVal;
                                            EntryFlg = true;
                                        }
                                        else
                                        {
                                            lstAllLogs.Add(new Log()
                                            {
                                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                                FileType = Log.FILE_TYPE.Check,
                                                SheetName = strProSetName,
                                                RowNum = i,
                                                ColNum = j,
                                                ErrMsg = "属性情報値[" + strInfoVal +
                                                    "]は数値ではありません。プロパティセット" +
                                                    "[" + strProSetName + "]" +
                                                    "の属性情報一覧への値設定をスキップしました。"
                                            });
                                        }
                                    }
                                    else
                                    {
                                        // Non-numeric values are always stored. For folder columns
                                        // the value is then checked for path characters, resolved
                                        // against strCurDir and created as a folder; each failure
                                        // is logged without removing the stored value.
                                        arr[countJ] = strInfoVal;
                                        EntryFlg = true;
                                        if (excl_FolderPros.Contains(j))
                                        {
                                            if (!Common.CheckPathChar(strInfoVal, out strErrMsg))
                                            {
                                                lstAllLogs.Add(new Log()
                                                {
                                                    CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                                    FileType = Log.FILE_TYPE.Check,
                                                    SheetName = strProSetName,
                                                    RowNum = i,
                                                    ColNum = j,
                                                    ErrMsg = strErrMsg + "フォルダーの作成に失敗しました。"
                                                });
                                            }
                                            else if (!Common.GetFullPath(strCurDir, strInfoVal, out var strFolderPath, out strErrMsg))
                                            {
                                                lstAllLogs.Add(new Log()
                                                {
                                                    FileType = Log.FILE_TYPE.Check,
                                                    SheetName = strProSetName,
                                                    RowNum = i,
                                                    ColNum = j,
                                                    ErrMsg = strErrMsg + "フォルダーの作成に失敗しました。"
                                                });
                                            }
                                            else if (!Common.CreateFolder(strFolderPath, out strErrMsg))
                                            {
                                                lstAllLogs.Add(new Log()
                                                {
                                                    FileType = Log.FILE_TYPE.Check,
                                                    SheetName = strProSetName,
                                                    RowNum = i,
                                                    ColNum = j,
                                                    ErrMsg = strErrMsg
                                                });
                                            }
                                        }
                                    }
                                    countJ++;
                                }
                                // A row is added only when at least one value was stored; a row
                                // holding just its key appears in no grid, and its key is not
                                // recorded, so the duplicate check only covers keys whose rows
                                // were added.
                                if (EntryFlg)
                                {
                                    if (dgv.InvokeRequired)
                                    {
                                        dgv.Invoke(new Action(() =>
                                        {
                                            dgv.Rows.Add(arr);
                                            strObjKeys.Add(strObjKey);
                                        }));
                                    }
                                    else
                                    {
                                        try
                                        {
                                            dgv.Rows.Add(arr);
                                            strObjKeys.Add(strObjKey);
                                        }
                                        catch (Exception exc)
                                        {
                                            // 行追加失敗
                                        }
                                    }
                                    // In this branch columns are resized after each added row, and
                                    // any resize error is ignored.
                                    try
                                    {
                                        if (dgv.InvokeRequired)
                                        {
                                            dgv.Invoke(new Action(() =>
                                            {
                                                dgv.AutoResizeColumns();
                                            }));
                                        }
                                        else
                                        {
                                            dgv.AutoResizeColumns();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            finally
                            {
                                // The progress step and wait cursor run for every sheet row,
                                // including skipped ones.
                                await fm.Tsk_UpdatePrgVal();
                                SetWaitCursor();
                            }
                        }
                        // The set is stored after its rows are in the grid; Dictionary.Add throws
                        // on a repeated sheet name, which ends in the outer catch.
                        DictProSetAndTplDatas.Add(strProSetName, lstTplDatas);

                        Check_IsTLProSet(strProSetName, lstTplDatas);

                        #region キーリストプロパティセットから情報系プロパティを取得
                        fm.InitPrgVal();
                        fm.PrgAction = "確認ファイルシートから" +
                            "プロパティセット" +
                            "[" + strProSetName + "]" +
                            "の属性情報一覧データを取得しています。";

                        // Without a second-item column this sheet cannot supply a key-list value;
                        // its tab stays, but the key-list grid gets nothing from it.
                        if (intFirstItemNameIdx < 1)
                        {
                            lstAllLogs.Add(new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                FileType = Log.FILE_TYPE.Check,
                                SheetName = strProSetName,
                                ErrMsg = "確認ファイルシートデータ上にキー列がありません。"
                            });
                            continue;
                        }

                        // The information set's key-list property name (the set name without the
                        // group) must also be a column header on the key-list sheet.
                        var intinfoProIdx = lstTplDatas_Lst.FindIndex(i => i.ProName == Common.GetLstProName(xmlData, strProSetName, strGrpName));
                        // If the key-list sheet has no column for this set, its values are
                        // skipped; this log carries only a message, with no form, file type or
                        // sheet name set.
                        if (intinfoProIdx < 0)
                        {
                            lstAllLogs.Add(new Log()
                            {
                                ErrMsg = "キーリストプロパティセット属性情報一覧に" +
                                "対象プロパティセット" +
                                "[" + strProSetName + "]" +
                                "の列がありません。" +
                                "キーリストプロパティセット属性情報一覧の" +
                                "[" + strProSetName + "]" +
                                "列へのデータ設定をスキップしました。"
                            });
                            continue;
                        }

                        // For each key-list row, the first sheet row with the same key and a
                        // non-empty second-item cell supplies the value, written as a string at
                        // the key-list column found above; rows with no match keep null there.
                        for (int i = 0; i < lstRowDatas_Lst.Count; i++)
                        {
                            for (int j = intStartPos.Item1 + 3; j <= objExclArray.GetLength(0); j++)
                            {
                                if (objExclArray[j, intStartPos.Item2] == null ||
                                    Common.IsNullOrEmpty(objExclArray[j, intStartPos.Item2]) ||
                                    objExclArray[j, intFirstItemNameIdx] == null ||
                                    Common.IsNullOrEmpty(objExclArray[j, intFirstItemNameIdx])) continue;

                                if (objExclArray[j, intStartPos.Item2].ToString() !=
                                    lstRowDatas_Lst[i][0].ToString()) continue;

                                lstRowDatas_Lst[i][intinfoProIdx]
                                = objExclArray[j, intFirstItemNameIdx].ToString();

                                break;
                            }
                        }
                        fm.UpdatePrgVal();
                        #endregion
                    }
                    #endregion

                    #region キーリストプロパティセットタブへデータを設定
                    // Key-list rows are added only after every information sheet has filled its
                    // column; a row that fails to add is skipped, and progress still advances.
                    fm.InitPrgVal(lstRowDatas_Lst.Count);
                    fm.PrgAction = "プロパティセット" +
                        "[" + strLstProSet + "]" +
                        "の属性情報一覧にデータを設定しています。";
                    for (int i = 0; i < lstRowDatas_Lst.Count; i++)
                    {
                        try
                        {
                            if (dgv_Lst.InvokeRequired)
                            {
                                dgv_Lst.Invoke(new Action(() =>
                                {
                                    // The lambda reads the loop variable i, which holds its
                                    // current value because Invoke runs the delegate to completion
                                    // before the loop moves on.
                                    dgv_Lst.Rows.Add(lstRowDatas_Lst[i]);
                                }));
                            }
                            else
                            {
                                dgv_Lst.Rows.Add(lstRowDatas_Lst[i]);
                            }

                        }
                        catch
                        {
                            // 行追加失敗
                        }
                        finally
                        {
                            await fm.Tsk_UpdatePrgVal();
                            SetWaitCursor();
                        }
                    }
                    try
                    {
                        if (dgv_Lst.InvokeRequired)
                        {
                            dgv_Lst.Invoke(new Action(() =>
                            {
                                dgv_Lst.AutoResizeColumns();
                            }));
                        }
                        else
                        {
                            dgv_Lst.AutoResizeColumns();
                        }
                    }
                    catch
                    {
                    }
                    #endregion
                    #endregion
                }
                // With no tab built, the tabs are reset and the method ends without storing
                // document state or hooking events.
                if (tbc_Main.TabCount < 1)
                {
                    InitializeAboutTabs();
                    return;
                }

                // Doc and the object index are replaced only after at least one tab exists.
                Doc = doc;
                fm.InitPrgVal();
                fm.PrgAction = "図面上のオブジェクトのデータを取得しています。";
                // Maps each object key to every model item that passes HasHandle and produces that
                // key, in model-tree order, since several items can share one key.
                DictObjKeyAndObjs = new Dictionary<string, List<ModelItem>>();
                var modelItems = Doc.Models.RootItemDescendantsAndSelf
                    .Where(i => Common.HasHandle(i));

                foreach (var item in modelItems)
                {
                    string strItemKey = Common.GetObjKey(xmlData, item);

                    if (!DictObjKeyAndObjs.ContainsKey(strItemKey))
                    {
                        DictObjKeyAndObjs.Add(strItemKey, new List<ModelItem>() { item });
                    }
                    else
                    {
                        DictObjKeyAndObjs[strItemKey].Add(item);
                    }
                }
                fm.UpdatePrgVal();

                // CurDir comes from the control file's folder in model mode and from the
                // document's folder in check-file mode.
                CurDir = strCurDir;
                TargetGrp = strGrpName;
                // InitializeAboutTabs, called before the tabs were built, detached the handlers
                // from the previous document, so each run attaches them only once.
                Doc.FileNameChanged += new EventHandler<EventArgs>(Doc_FileNameChanged);
                // ChangeEnabled_Functions runs only after Doc has been replaced and CurDir and
                // TargetGrp set.
                ChangeEnabled_Functions();

                Doc.CurrentSelection.Changed += new EventHandler<EventArgs>(CurrentSelectionChanged);

                if (tbc_Main.InvokeRequired)
                {
                    tbc_Main.Invoke(new Action(() =>
                    {
                        tbc_Main.SelectedIndex = 0;
                    }));
                }
                else
                {
                    tbc_Main.SelectedIndex = 0;
                }

                if (tbc_Main.InvokeRequired)
                {
                    tbc_Main.Invoke(new Action(() =>
                    {
                        // Dgv is the control named dgv1 on the selected tab; the as cast leaves it
                        // null if that control is not a DataGridView_Ex.
                        Dgv = tbc_Main.SelectedTab.Controls["dgv1"] as DataGridView_Ex;
                    }));
                }
                else
                {
                    Dgv = tbc_Main.SelectedTab.Controls["dgv1"] as DataGridView_Ex;
                }
                // SetCmb_ColName runs after Dgv points at the selected tab's grid.
                SetCmb_ColName();

                // InitializeAboutTabs also removed the tab-change handlers, so they are added once.
                tbc_Main.Deselecting
                    += new TabControlCancelEventHandler(Tbc_Main_Deselecting);
                tbc_Main.Selecting
                    += new TabControlCancelEventHandler(Tbc_Main_Selecting);

                // DocPath is stored only on this success path, after the tabs and handlers are in
                // place.
                DocPath = docPath;

                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        this.Refresh();
                    }));
                }
                else
                {
                    this.Refresh();
                }
                #endregion
            }
            catch
            {
                // Any exception from the steps above lands here; the message replaces the log,
                // because bOutputLog is set false.
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                bOutputLog = false;
            }
            finally
            {
                // Log handling needs the document folder, so a run that left before
                // GetDocDirAndFileName succeeded neither deletes nor writes a log.
                if (!string.IsNullOrEmpty(docPath.Item1))
                {
                    string strLogErrMsg = "";
                    string strLogPath = "";
                    if (rdo_Model.Checked)
                    {
                        // Each mode uses its own log file name inside the document folder.
                        LogMethod.GetLogPath(docPath.Item1, "図面プロパティ読み込みログ.txt", out strLogPath, out strLogErrMsg);
                    }
                    else
                    {
                        LogMethod.GetLogPath(docPath.Item1, "確認ファイル読み込みログ.txt", out strLogPath, out strLogErrMsg);
                    }
                    if (!string.IsNullOrEmpty(strLogErrMsg))
                    {
                        Common.ShowErrMsg(strLogErrMsg, this, "エラー");
                    }
                    else
                    {
                        // The previous log of this mode is deleted whenever the log path was
                        // obtained, so a run that produces no logs, or ends at a message box,
                        // leaves no stale log behind.
                        Common.DeleteFile(strLogPath);
                        if (bOutputLog && lstAllLogs.Count > 0)
                        {
                            // Model mode passes the control file and definition file paths to
                            // GetLstLogs; check-file mode passes only the check-file path.
                            List<List<Log>> lstLogs = null;
                            bool bIsModel = true;
                            if (rdo_Model.Checked)
                            {
                                lstLogs = LogMethod.GetLstLogs(lstAllLogs, false, "", txt_CtrlPath.Text, strDefPath, "");
                            }
                            else
                            {
                                lstLogs = LogMethod.GetLstLogs(lstAllLogs, false, "", "", "", txt_CheckPath.Text);
                                bIsModel = false;
                            }
                            // When the log is written, its count-based message is shown and
                            // bResetCursor becomes false, and that value is then passed to
                            // SetDefaultCursor and ChangeEnabledOfAllForms.
                            if (LogMethod.OutputLog(strLogPath, lstLogs, bIsModel, out int nLogCount, out strLogErrMsg))
                            {
                                string strLogMsg = "";
                                if (rdo_Model.Checked)
                                {
                                    strLogMsg = LogMethod.GetLogExportMsg_ImportModel(nLogCount);
                                }
                                else
                                {
                                    strLogMsg = LogMethod.GetLogExportMsg_ImportCheck(nLogCount);
                                }
                                LogMethod.ShowLogExportMsg(this, strLogMsg, strLogPath);
                                bResetCursor = false;
                            }
                            else
                            {
                                Common.ShowErrMsg(strLogErrMsg, this, "エラー");
                            }
                        }
                    }
                }
                SetDefaultCursor(bResetCursor);
                // fm is null when the method left before either branch created the progress form.
                if (fm != null)
                {
                    fm.CloseForm(true);
                }
                // Forms are re-enabled on every exit path, including early returns that happened
                // before they were disabled.
                Common.ChangeEnabledOfAllForms(true, bResetCursor);
            }
        }
    }
}
