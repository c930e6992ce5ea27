/*
 * Handles the form's file-selection buttons, the building and resetting of the attribute tabs, and
 * the mouse and tab events of their grids. Selecting a control file first validates the active
 * document's folder and the chosen workbook. It then reads the XML settings and the Excel sheet
 * into control data, checks where the file sits, fills the group combo box, and writes a load log
 * in the finally block. InitializeAboutTabs empties the shared dictionaries and tabs before
 * CreateTabPageAndDataGridView adds one DataGridView_Ex per tab and registers its names under the
 * tab text, which also serves as the key into DictProSetAndTplDatas. Tab switching carries
 * selected object keys (column 0 values) to the next grid through SelObjKeys, while the cell
 * handlers share CSelectionChanged, SelectCells_Check and the edit state in REdit, Keep, I_keep
 * and Celledit.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Controls;
using Autodesk.Navisworks.Api.DocumentParts;
using Autodesk.Navisworks.Api.Interop.ComApi;
using ExpandableGridView.Feature;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Application = Autodesk.Navisworks.Api.Application;
using AttributeInfoViewer.Data;
using GridView = ExpandableGridView.ExpandableGridView;

namespace AttributeInfoViewer
{
    public partial class FormExtendedDataLst : Form
    {
        #region "操作"
        /// <summary>
        /// Loads a control file chosen by the user; every failure shows a message and returns, but
        /// the finally block still runs, so the log file and the progress form are handled on every
        /// exit path.
        /// </summary>
        private void btn_SelectCtrl_Click(object sender, EventArgs e)// コントロールファイル選択ボタンクリック
        {
            // formPrg stays null until the chosen file has passed its path checks, so the finally
            // block only closes a progress form that was actually shown.
            FormProgress formPrg = null;
            // logs gathers the conversion log entries that the finally block writes;
            // canOpenLogFile is cleared on location errors and unexpected errors, so the old log
            // is then deleted but no new one is written or shown.
            List<Log> logs = new List<Log>();
            List<Log> logsCtrl = null;
            // strDocDir stays empty on the returns before the folder lookup, and the finally block
            // touches the log only when it is non-empty, so those early exits leave any existing
            // log alone.
            string strMsg = "", strDocDir = "";
            bool canOpenLogFile = true;

            try
            {
                // When saving changed values to the check file reports false, the load stops
                // before the document or any dialog is touched.
                if (!SaveChagedValToCheckFile(true))
                {
                    return;
                }

                // A loaded model is required because the control file's location is later
                // validated against the document's folder.
                Document doc = Application.ActiveDocument;
                if (!Common.HasLoadedModel(doc))
                {
                    Common.ShowErrMsg("図面ファイルを読み込んでください。", this, "エラー");
                    return;
                }
                string strCtrlPath;
                XmlData _xmldatas;

                (string, string) docPath;
                string strCurDir;
                // The three checks short-circuit in order, so strMsg holds the message of
                // whichever check failed first, and the generic cannot-select line is appended to
                // it.
                if (!Common.GetDocPathAndDir(doc, out strCurDir, out strDocDir, out strMsg) ||
                    !Common.CheckDirLength(strDocDir, out strMsg) ||
                    !Common.CheckPathChar(strDocDir, out strMsg, false, false))
                {
                    Common.ShowErrMsg(strMsg + "\r\nコントロールファイルを選択できません。", this, "エラー");
                    return;
                }
                // The dialog opens in the document folder; cancelling it returns without a
                // message.
                if (!Common.SelectExcelFile(this, strDocDir, "コントロールファイルを選択してください。", out strCtrlPath))// ダイアログでファイル選択
                {
                    return;
                }
                else// コントロールファイルが選択された
                {
                    // The selected file path gets its own character check and then the length
                    // check Excel needs to open it, before anything is read.
                    if (!Common.CheckPathChar(strCtrlPath, out strMsg, false, true))
                    {
                        Common.ShowErrMsg(strMsg, this, "エラー");
                        return;
                    }
                    if (!Common.CheckExcelPathLength(strCtrlPath, out strMsg))//エクセルとして開くのに必要なパスの文字数をクリア
                    {
                        Common.ShowErrMsg(strMsg + "\r\n対象コントロールファイルは読み込めません。", this, "エラー");
                        return;
                    }
                    // The wait cursor and progress form appear only from here on; both are
                    // restored in the finally block.
                    SetWaitCursor();
                    formPrg = new FormProgress();
                    formPrg.Show(this);
                    formPrg.InitPrgVal();
                    formPrg.PrgAction = "コントロールファイルを読み込んでいます。";
                    // The XML settings are read before the workbook because ConvToCtrlDatas needs
                    // them together with the workbook's folder and its raw cell values.
                    if (!FileIO.ReadXml(out _xmldatas, out strMsg))//xmlファイルからデータを取得
                    {
                        Common.ShowErrMsg(strMsg, this, "エラー");
                        return;
                    }
                    // The conversion runs only when the import succeeded; besides the control data
                    // it reports whether the file is reassign data and returns its own log
                    // entries.
                    if (!FileIO.ImportExcel(strCtrlPath, out object[,] XlsVal, out strMsg) || !DataConv.ConvToCtrlDatas(_xmldatas, Common.GetDir(strCtrlPath), XlsVal, out List<AttributeInfoViewer.Data.CtrlData> ctrlDatas, out bool isReasgData, out strMsg, out logsCtrl))
                    {
                        Common.ShowErrMsg(strMsg, this, "エラー");
                        return;
                    }
                    // logsCtrl may be null or empty; only actual entries are copied. A failed
                    // conversion returns above this point, so its entries are not logged.
                    if (logsCtrl != null && logsCtrl.Count > 0)
                    {
                        logs.AddRange(logsCtrl);
                    }

                    // An ordinary control file must sit directly in the document folder, while a
                    // reassign-data file must sit anywhere below the reassign-data folder.
                    if (!isReasgData)
                    {
                        // The directories are compared as plain ordinal strings, so a difference
                        // in letter case or a trailing separator is enough to reject the file.
                        if (!Common.GetDir(strCtrlPath, out string Dir, out strMsg) || strDocDir != Dir)
                        {
                            Common.ShowErrMsg("図面ファイルと同じ階層[" + strDocDir + "]のコントロールファイルを選択してください。", this, "エラー");
                            canOpenLogFile = false;
                            return;
                        }
                    }
                    else
                    {
                        if (!FileIO.GetReasgDataFolderPath(strDocDir, out string Dir, out strMsg))
                        {
                            Common.ShowErrMsg(strMsg + "対象コントロールファイルは読み込めません。", this, "エラー");
                            canOpenLogFile = false;
                            return;
                        }
                        else if (!strCtrlPath.StartsWith(Dir + Path.DirectorySeparatorChar))
                        {
                            Common.ShowErrMsg("再付与用データセットフォルダー[" + Dir + "]以下のコントロールファイルを選択してください。", this, "エラー");
                            canOpenLogFile = false;
                            return;
                        }
                    }

                    // The form's state changes only after every check has passed, so a rejected
                    // file leaves the previous path, CtrlDatas and IsReasgData in place.
                    txt_CtrlPath.Text = strCtrlPath;
                    CtrlDatas = ctrlDatas;
                    IsReasgData = isReasgData;
                    formPrg.UpdatePrgVal();
                    // strMsg is saved here because the check-folder lookups below overwrite it; it
                    // is restored once the scan is done.
                    string TmpMsg = strMsg;

                    List<string> grpNames = new List<string>();
                    // Group names are taken from the control data only, and exact duplicates are
                    // skipped. SelectedIndex 0 assumes at least one group was added;
                    // with an empty ctrlDatas this throws, and the outer catch reports it.
                    void SetCmbItems()
                    {
                        cmb_Grp.Items.Clear();
                        foreach (var ctrlData in ctrlDatas)
                        {
                            // Only a group whose name exactly matches an existing item is treated
                            // as already present and is not added.
                            if (!cmb_Grp.Items.Contains(ctrlData.GrpName))
                            {
                                cmb_Grp.Items.Add(ctrlData.GrpName);
                            }
                        }
                        cmb_Grp.SelectedIndex = 0;
                        cmb_Grp.Enabled = true;
                        cmb_Grp.Refresh();
                    }
                    // StrGrpNames is created if missing, so later code can rely on a list even
                    // when the check-folder scan below is skipped.
                    if (StrGrpNames == null)
                        StrGrpNames = new List<string>();
                    // Group names from existing check files are collected only when the document
                    // path resolves and its check folder exists; otherwise StrGrpNames keeps its
                    // earlier contents.
                    if ((Common.GetDocDirAndFileName(doc, out docPath, out strMsg) &&
                        FileIO.GetCheckDir(docPath.Item1, docPath.Item2, out string strCkDir, out strMsg) &&
                    System.IO.Directory.Exists(strCkDir)))
                    {
                        bool accessFlg = true;
                        string[] files = null;
                        // An exception while listing the folder is swallowed and only skips the
                        // group-name scan.
                        try { files = System.IO.Directory.GetFiles(strCkDir); } catch { accessFlg = false; }
                        if (files == null) { accessFlg = false; }
                        if (accessFlg)
                        {
                            // The progress form is reinitialised with the file count before the
                            // workbooks are scanned one by one.
                            formPrg.InitPrgVal(files.Length);
                            formPrg.PrgAction = "確認ファイルのデータからグループ名を取得しています。";

                            // Every return code ends in a break, so only the grpNames output
                            // affects what follows.
                            switch (FileIO.ImportExcelconfirmationBooks(files.ToList(), out _, out _, out grpNames, formPrg, doc.CurrentFileName, _xmldatas, false))
                            {
                                case (-2):
                                    break;
                                case (-1):
                                    break;
                                case (0):
                                    break;
                                default:
                                    break;
                            }
                            // StrGrpNames was created earlier, so the list from the scan is
                            // assigned directly and replaces the previous names.
                            if (StrGrpNames == null)
                            {
                                StrGrpNames = new List<string>(grpNames);
                            }
                            else
                            {
                                StrGrpNames = grpNames;
                            }
                        }
                    }
                    strMsg = TmpMsg;
                    // The combo box is filled from the new control data, not from StrGrpNames.
                    SetCmbItems();
                    return;
                }
            }
            catch
            {
                // Any exception, including one from filling the combo box, shows a generic message
                // and stops the log from being written.
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                canOpenLogFile = false;
                return;
            }
            finally
            {
                if (!string.IsNullOrEmpty(strDocDir))
                {
                    if (!LogMethod.GetLogPath(strDocDir, "コントロールファイル読み込みログ.txt", out string logDir, out string strErrMsg))
                    {
                        Common.ShowErrMsg(strErrMsg, this, "エラー");
                    }
                    else
                    {
                        // The previous log is deleted whenever the log path resolves, so a log
                        // from an earlier load never stays next to a newer result.
                        Common.DeleteFile(logDir);
                        if (canOpenLogFile && logs.Count > 0)
                        {
                            // Every return after the log entries are added clears canOpenLogFile,
                            // so when this runs txt_CtrlPath already holds the newly accepted
                            // path.
                            List<List<Log>> LogsBKCtrl = LogMethod.GetLstLogs(logs, false, "", txt_CtrlPath.Text, "", "");
                            // The entry count returned by OutputLog is what the export message
                            // reports to the user.
                            if (LogMethod.OutputLog(logDir, LogsBKCtrl,true, out int count, out strErrMsg))
                            {
                                LogMethod.ShowLogExportMsg(this, LogMethod.GetLogExportMsg_ImportModel(count),
                                    logDir);
                            }
                            else
                            {
                                Common.ShowErrMsg(strErrMsg, this, "エラー");
                            }
                        }
                    }
                }
                // The cursor and progress form are restored last, after any log dialogs, on every
                // exit path.
                SetDefaultCursor(true);
                if (formPrg != null)
                {
                    formPrg.CloseForm(true);
                }
            }
        }
        /// <summary>
        /// Only records the chosen check-file path in txt_CheckPath; nothing is read from the file
        /// here.
        /// </summary>
        private void btn_SelectCheck_Click(object sender, EventArgs e)// 確認ファイル選択ボタンクリック
        {
            try
            {
                Document doc = Application.ActiveDocument;
                string strDocDir = "";
                string strCheckDir;

                // dt only receives messages that are not shown; a failed lookup just picks a
                // different start folder.
                if (Common.HasLoadedModel(doc) && Common.GetDocDirAndFileName(doc, out (string, string) docPath, out string dt))
                {
                    // The dialog starts in the document's check folder if it exists, otherwise in
                    // the document folder.
                    if (FileIO.GetCheckDir(docPath.Item1, docPath.Item2, out string Dir, out dt) &&
                    Directory.Exists(Dir))
                    {
                        strDocDir = Dir;
                    }
                    else
                    {
                        strDocDir = docPath.Item1;
                    }
                }
                else
                {
                    // Without a loaded model the dialog starts at the root of the working
                    // directory, e.g. C:\Work\Sub gives C:\.
                    strDocDir = Path.GetPathRoot(System.IO.Directory.GetCurrentDirectory());
                }

                if (Common.SelectExcelFile(this, strDocDir, "確認ファイルを選択してください。", out strCheckDir))// ダイアログでファイル選択
                {
                    // The same character and Excel path-length checks as for the control file
                    // apply before the path is accepted.
                    if (!Common.CheckPathChar(strCheckDir, out string strMsg, false, false))
                    {
                        Common.ShowErrMsg(strMsg, this, "エラー");
                        return;
                    }
                    if (!Common.CheckExcelPathLength(strCheckDir, out strMsg))//エクセルとして開くのに必要なパスの文字数をクリア
                    {
                        Common.ShowErrMsg(strMsg + "\r\n対象確認ファイルは読み込めません。", this, "エラー");
                        return;
                    }
                    txt_CheckPath.Text = strCheckDir;
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                return;
            }
        }
        /// <summary>
        /// Because the list building is awaited inside the try, its exceptions reach this catch
        /// instead of escaping the async void handler; the cursor is reset since the wait cursor
        /// may still be set.
        /// </summary>
        async private void btn_ShowList_Click(object sender, EventArgs e)// 一覧表示ボタンクリック
        {
            try
            {
                await SetDataGirdViewAsync();
                return;
            }
            catch (Exception)
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                Cursor.Current = Cursors.Default;
                // ポップアップで示す
                return;
            }
        }
        #endregion
        #region "図面・ツリー"
        /// <summary>
        /// Adds the property set name to TLProSetNames when its templates contain task name, task
        /// type, and either both planned start and end dates or both actual start and end dates. A
        /// set with task name, task type, planned start and actual end is not added. Calling it
        /// twice with the same name adds the name twice.
        /// </summary>
        private void Check_IsTLProSet(string strProSetName, List<AttributeInfoViewer.Data.TplData> tpls)
        {
            if (tpls.Any(t => t.ProName == "タスク名"))
            {
                if (tpls.Any(t => t.ProName == "タスクタイプ"))
                {
                    if ((tpls.Any(t => t.ProName == "計画開始日") && tpls.Any(t => t.ProName == "計画終了日")) ||
                        (tpls.Any(t => t.ProName == "実際の開始日") && tpls.Any(t => t.ProName == "実際の終了日")))
                    {
                        TLProSetNames.Add(strProSetName);
                    }
                }
            }
        }
        #endregion
        #region "メソッド"
        /// <summary>
        /// When called from another thread, the call is re-run on the UI thread through Invoke, so
        /// the controls are only changed on their own thread.
        /// </summary>
        private void ChangeEnabled_Functions(bool bState = true)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((Action)(() =>
                {
                    ChangeEnabled_Functions(bState);
                }));
            }
            else
            {
                btn_ExportCheck.Enabled = bState;
                btn_AddLink.Enabled = bState;
                grp_Search.Enabled = bState;
                chk_Zoom.Enabled = bState;
                chk_lock.Enabled = bState;
                btn_FocusObj.Enabled = bState;
                btn_FocusList.Enabled = bState;
                // btn_SelectObjInfo follows bState only while Result_LoadTreeGridView is true;
                // otherwise its state is left unchanged.
                if (Result_LoadTreeGridView)
                {
                    btn_SelectObjInfo.Enabled = bState;
                }
                grp_CreateNwData.Enabled = bState;
                grp_MngNwData.Enabled = bState;
                grp_Visualization.Enabled = bState;
                btn_AutoResizeCols.Enabled = bState;
            }
            return;
        }
        /// <summary>
        /// Resets the tab-related state before a new list is built. DictObjKeyAndObjs is cleared
        /// and left null, while the other dictionaries and TLProSetNames are recreated empty.
        /// </summary>
        private void InitializeAboutTabs()
        {
            if (DictObjKeyAndObjs != null)
            {
                DictObjKeyAndObjs.Clear();
                DictObjKeyAndObjs = null;
            }
            if (DictProSetAndTplDatas != null)
            {
                DictProSetAndTplDatas.Clear();
                DictProSetAndTplDatas = null;
            }
            if (DictTbpTxtAndCtrlName != null)
            {
                DictTbpTxtAndCtrlName.Clear();
                DictTbpTxtAndCtrlName = null;
            }
            if (DictProSetAndLinkCol != null)
            {
                DictProSetAndLinkCol.Clear();
                DictProSetAndLinkCol = null;
            }
            if (TLProSetNames != null)
            {
                TLProSetNames.Clear();
                TLProSetNames = null;
            }
            DictProSetAndTplDatas = new Dictionary<string, List<AttributeInfoViewer.Data.TplData>>();
            DictTbpTxtAndCtrlName = new Dictionary<string, (string, string)>();
            DictProSetAndLinkCol = new Dictionary<string, List<int>>();
            TLProSetNames = new List<string>();

            // The grid, document and event state is reset only when tabs exist; on a first build
            // only the collections above are renewed.
            if (tbc_Main.TabCount > 0)
            {
                SelColIndex = -1;
                ChangeEnabled_Functions(false);
                InitSearchResult();
                txt_Filter.Text = "";

                if (Doc != null)
                {
                    if (!Doc.IsClear)
                    {
                        // Permanent material overrides are reset only when the document still has
                        // content and one of the colour flags records a change; the flags are
                        // cleared either way.
                        if (HasChangedClrAndTrans_FocusObj || HasChangedClrOfObj_Visualization)
                        {
                            Doc.Models.ResetAllPermanentMaterials();
                        }
                    }
                    HasChangedClrAndTrans_FocusObj = false;
                    HasChangedClrOfObj_Visualization = false;
                    // Both document events are detached before Doc is dropped, so a later
                    // selection or file-name change no longer reaches this form through the old
                    // document.
                    Doc.CurrentSelection.Changed -= CurrentSelectionChanged;
                    Doc.FileNameChanged -= Doc_FileNameChanged;
                    Doc = null;
                }
                TargetGrp = "";
                CurDir = "";
                DocPath = ("", "");

                // The tab handlers are detached before the pages are cleared; they look up the tab
                // text in DictTbpTxtAndCtrlName, which was just emptied.
                tbc_Main.Deselecting -= Tbc_Main_Deselecting;
                tbc_Main.Selecting -= Tbc_Main_Selecting;


                // Each page's controls are removed before the pages themselves are removed.
                foreach (TabPage tbp in tbc_Main.TabPages)
                {
                    tbp.Controls.Clear();
                }


                tbc_Main.TabPages.Clear();
            }
        }
        /// <summary>
        /// Adds one tab holding a grid with one column per template, in template order. The names
        /// come from the tab count, so with two tabs present the new page is tbp3 and its grid
        /// dgv3. Adding a second tab with the same text throws an ArgumentException at the
        /// DictTbpTxtAndCtrlName.Add call.
        /// </summary>
        private void CreateTabPageAndDataGridView(string strTabText, List<AttributeInfoViewer.Data.TplData> tplDatas, out DataGridView_Ex dgv)
        {
            string TbpName = GetTbpName(tbc_Main.TabCount);
            TabPage tbp = new TabPage(strTabText)
            {
                Name = TbpName,
            };
            tbc_Main.TabPages.Add(tbp);
            dgv = new DataGridView_Ex();
            tbp.Controls.Add(dgv);
            dgv.Name = GetDgvName(tbc_Main.TabCount - 1);
            dgv.Location = new Point(0, 0);
            dgv.Dock = DockStyle.Fill;

            //allocate the column number
            dgv.ColumnCount = tplDatas.Count;

            dgv.EnableHeadersVisualStyles = false;
            List<int> lstColLink = new List<int>();

            for (int i = 0; i < tplDatas.Count; i++)
            {
                AttributeInfoViewer.Data.TplData tplData = tplDatas[i];
                dgv.Columns[i].HeaderText = tplData.ProName;
                // Header colour marks whether the template has a colour index; the header click
                // and tab handlers restore this same colour when a column loses its selection.
                if (tplData.HasClrIdx)
                {
                    dgv.Columns[i].HeaderCell.Style.BackColor = Define.HeaderClr_HasClrIdx;
                }
                else
                {
                    dgv.Columns[i].HeaderCell.Style.BackColor = Define.HeaderClr_NotHasClrIdx;
                }
                // With sorting disabled, a header click does not reorder rows and only marks the
                // column through Dgv_ColumnHeaderMouseClick.
                dgv.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                // External-reference and folder columns are recorded as link columns by their
                // position.
                if (tplData.DataType == AttributeInfoViewer.Data.TplData.DATA_TYPE.ExternalRef ||
                    tplData.DataType == AttributeInfoViewer.Data.TplData.DATA_TYPE.Folder)
                {
                    lstColLink.Add(i);
                }
            }
            // Only tabs with at least one link column get an entry in DictProSetAndLinkCol, so
            // lookups there must allow for a missing key.
            if (lstColLink.Count > 0)
            {
                DictProSetAndLinkCol.Add(strTabText, lstColLink);
            }

            dgv.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

            if (dgv.Columns.Count > 0)
            {
                dgv.Columns[0].Frozen = true;
            }
            dgv.RowHeadersVisible = false;
            dgv.AllowUserToAddRows = false;
            // Column 0 holds the object key that the tab and click handlers read back, so it is
            // kept read-only.
            dgv.Columns[0].ReadOnly = true;
            dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dgv.AllowUserToResizeRows = false;
            dgv.MultiSelect = true;

            dgv.CellDoubleClick += Dgv_CellDoubleClick;
            dgv.ColumnHeaderMouseClick += Dgv_ColumnHeaderMouseClick;
            dgv.ColumnHeaderMouseDoubleClick += Dgv_ColumnHeaderMouseDoubleClick;
            dgv.CellMouseClick += Dgv_CellMouseClick;
            dgv.SelectionChanged += Dgv_SelectionChanged;
            dgv.CellValueChanged += Dgv_CellValueChanged;

            // Maps the tab text to the page and grid names; GetDgv uses this entry to find the
            // grid again.
            DictTbpTxtAndCtrlName.Add(tbp.Text, (tbp.Name, dgv.Name));
            dgv.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            tbp.Show();

        }

        private string GetTbpName(int nTbpIndex)
        {
            return "tbp" + (nTbpIndex + 1).ToString();
        }
        private string GetDgvName(int nTbpIndex)
        {
            return "dgv" + (nTbpIndex + 1).ToString();
        }
        /// <summary>
        /// Throws KeyNotFoundException for a tab whose text was never registered;
        /// Tbc_Main_Selecting checks ContainsKey before calling this.
        /// </summary>
        private DataGridView_Ex GetDgv(TabPage tbp)
        {
            return tbp.Controls[DictTbpTxtAndCtrlName[tbp.Text].Dgv] as DataGridView_Ex;
        }
        private DataGridView_Ex GetDgv(string strTbpTxt)
        {
            return tbc_Main.TabPages[DictTbpTxtAndCtrlName[strTbpTxt].Tbp].Controls[DictTbpTxtAndCtrlName[strTbpTxt].Dgv] as DataGridView_Ex;
        }

        /// <summary>
        /// ChangeFileName is set before Close so that the closing code can tell a file-name change
        /// apart from other ways the form closes.
        /// </summary>
        private void Doc_FileNameChanged(object sender, EventArgs e)
        {
            ChangeFileName = true;
            Close();
            return;
        }
        private AttributeInfoViewer.Data.TplData GetSelTplData()
        {
            return GetTplData(SelColIndex);
        }

        /// <summary>
        /// Finds the template by matching the header text of Dgv, so Dgv must be the grid of the
        /// selected tab. It returns null when no template matches and the first one when several
        /// share the name.
        /// </summary>
        private AttributeInfoViewer.Data.TplData GetTplData(int nColIndex)
        {
            return DictProSetAndTplDatas[tbc_Main.SelectedTab.Text].FirstOrDefault(t => t.ProName == Dgv.Columns[nColIndex].HeaderText);
        }
        #endregion
        #region "イベントメソッド"

        #region "タブコントロール"
        /// <summary>
        /// Before leaving a tab, restores the header colour of the marked column and gathers the
        /// distinct object keys of rows with selected cells. Cells selected in rows 3, 3 and 5
        /// yield the keys of rows 3 and 5 once each, and Tbc_Main_Selecting selects the same rows
        /// in the next tab.
        /// </summary>
        private void Tbc_Main_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // GetSelTplData reads SelColIndex, so the colour is restored before the index is
                // cleared to -1.
                if (SelColIndex > -1)
                {
                    if (GetSelTplData().HasClrIdx)
                    {
                        Dgv.Columns[SelColIndex].HeaderCell.Style.BackColor = Define.HeaderClr_HasClrIdx;
                    }
                    else
                    {
                        Dgv.Columns[SelColIndex].HeaderCell.Style.BackColor = Define.HeaderClr_NotHasClrIdx;
                    }
                    SelColIndex = -1;
                }
                if (Dgv.SelectedCells.Count > 0)
                {
                    SelObjKeys = new List<string>();
                    foreach (DataGridViewCell cell in Dgv.SelectedCells)
                    {
                        string strObjKey = Dgv[0, cell.RowIndex].Value.ToString();
                        if (!SelObjKeys.Contains(strObjKey))
                        {
                            SelObjKeys.Add(strObjKey);
                        }
                    }
                }
                return;
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// An unregistered tab text cancels the switch. Otherwise Dgv is pointed at the new grid
        /// and the column combo is refreshed. Rows whose key is in SelObjKeys get their column 0
        /// cell selected, and the list is then discarded so it is used only once.
        /// </summary>
        private void Tbc_Main_Selecting(object sender, TabControlCancelEventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (!DictTbpTxtAndCtrlName.ContainsKey(e.TabPage.Text))
                {
                    Common.ShowErrMsg(e.TabPage.Text + "の属性情報一覧が取得できません。", this, "エラー");
                    e.Cancel = true;
                    return;
                }
                Dgv = GetDgv(e.TabPage);
                SetCmb_ColName();
                Dgv.ClearSelection();
                if (SelObjKeys != null && SelObjKeys.Count > 0)
                {
                    try
                    {
                        // A null key cell makes ToString throw; the empty catch then keeps
                        // whatever rows were selected so far.
                        foreach (var row in Dgv.Rows.Cast<DataGridViewRow>().Where(r => SelObjKeys.Contains(r.Cells[0].Value.ToString())).ToList())
                        {
                            row.Cells[0].Selected = true;
                        }
                    }
                    catch { }
                    if (Dgv.SelectedCells.Count > 0)
                    {
                        // Scrolls so that the selected cell given by GetMinSelCell is the first
                        // one displayed.
                        Dgv.FirstDisplayedCell = GetMinSelCell;
                    }
                    SelObjKeys.Clear();
                    SelObjKeys = null;
                }
                return;
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion

        #region "DGV"
        /// <summary>
        /// Opens the path stored in a double-clicked cell, interpreted by the column's data type
        /// relative to CurDir. Column 0, header clicks and empty cells are ignored.
        /// </summary>
        private void Dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.ColumnIndex < 1 || e.RowIndex < 0 || Dgv[e.ColumnIndex, e.RowIndex].Value == null || Common.IsNullOrEmpty(Dgv[e.ColumnIndex, e.RowIndex].Value))
                {
                    return;
                }
                // With the lock checked, the locked rows are selected again in column 0 while
                // CSelectionChanged is false.
                if (chk_lock.Checked && SelectCells_Check != null)
                {
                    CSelectionChanged = false;
                    foreach (DataGridViewCell cell in SelectCells_Check)
                    {
                        if (!Dgv[0, cell.RowIndex].Selected)
                            Dgv[0, cell.RowIndex].Selected = true;
                    }
                    CSelectionChanged = true;
                }
                if (!Common.OpenPath(CurDir, Dgv[e.ColumnIndex, e.RowIndex].Value.ToString(), GetTplData(e.ColumnIndex).DataType, out string strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                }
                // Unless a right-click edit is active, the double-clicked cell is deselected again
                // after the path is opened.
                if (!REdit && Dgv[e.ColumnIndex, e.RowIndex].Selected)
                {
                    Dgv[e.ColumnIndex, e.RowIndex].Selected = false;
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
        }
        /// <summary>
        /// Keeps selection and in-place editing consistent. Column 0 and header clicks restore
        /// locked rows, and other buttons clear the clicked cell. A right click enters edit mode on
        /// that cell alone; in the external-edit state it starts editing only for text, numeric,
        /// external-reference and folder columns.
        /// </summary>
        private void Dgv_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // CEdit records the clicked cell position, including the -1 header indexes, before
                // any early return.
                CEdit = (e.ColumnIndex, e.RowIndex);
                if (e.ColumnIndex < 1 || e.RowIndex < 0)
                {
                    REdit = false;
                    if (chk_lock.Checked && SelectCells_Check != null)
                    {
                        CSelectionChanged = false;
                        Dgv.CurrentCell = null;
                        foreach (DataGridViewCell cell in SelectCells_Check)
                        {
                            Dgv[0, cell.RowIndex].Selected = true;
                        }
                        CSelectionChanged = true;
                    }
                    return;
                }
                CSelectionChanged = false;
                if (e.Button == MouseButtons.Right)
                {
                    REdit = true;
                    // ToArray copies the selection first, because deselecting cells while
                    // enumerating SelectedCells would change the collection being read.
                    foreach (var item in Dgv.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.ColumnIndex > 0).ToArray())
                    {
                        if (e.ColumnIndex != item.ColumnIndex || e.RowIndex != item.RowIndex)
                        {
                            CSelectionChanged = false;
                            item.Selected = false;
                        }
                    }
                    Dgv[e.ColumnIndex, e.RowIndex].ReadOnly = false;
                    if (Dgv.CurrentCell != Dgv[e.ColumnIndex, e.RowIndex] && Dgv.CurrentCell != null)
                    {
                        CSelectionChanged = false;
                        Dgv.CurrentCell.Selected = false;
                    }
                    CSelectionChanged = false;
                    Dgv[e.ColumnIndex, e.RowIndex].Selected = true;
                    if (!REdit)
                    {
                        Dgv.CurrentCell = Dgv[e.ColumnIndex, e.RowIndex];
                        Dgv[e.ColumnIndex, e.RowIndex].Selected = true;
                    }
                }
                if (e.Button == MouseButtons.Left)
                {
                    // A left click on a cell that is not being edited makes it read-only and
                    // deselects it, so only the right-click path leaves cells editable.
                    if (!Dgv[e.ColumnIndex, e.RowIndex].IsInEditMode)
                    {
                        CSelectionChanged = false;
                        Dgv[e.ColumnIndex, e.RowIndex].ReadOnly = true;
                        Dgv[e.ColumnIndex, e.RowIndex].Selected = false;
                    }
                }
                else if (e.Button != MouseButtons.Right)
                {
                    if (Dgv[e.ColumnIndex, e.RowIndex].Selected)
                    {
                        CSelectionChanged = false;
                        Dgv[e.ColumnIndex, e.RowIndex].Selected = false;
                        Dgv[e.ColumnIndex, e.RowIndex].ReadOnly = true;
                        if (Dgv[e.ColumnIndex, e.RowIndex] == Dgv.CurrentCell)
                        {
                            Dgv.CurrentCell = null;
                        }
                    }
                    // For other buttons the clicked row's key cell is deselected first, and then
                    // every locked row is selected again, so the locked set remains selected
                    // afterwards.
                    if (chk_lock.Checked && SelectCells_Check != null)
                    {
                        CSelectionChanged = false;
                        Dgv[0, e.RowIndex].Selected = false;
                        foreach (DataGridViewCell cell in SelectCells_Check)
                        {
                            CSelectionChanged = false;
                            Dgv[0, cell.RowIndex].Selected = true;
                        }
                    }
                    Keep = null;
                    REdit = false;
                    CSelectionChanged = true;
                    return;
                }
                CSelectionChanged = true;
                // CheckExtfnctrl is called before Olof_editing is read, so the flag is current for
                // this click.
                Command.CheckExtfnctrl();
                if (Command.Olof_editing && e.Button == MouseButtons.Right)
                {
                    Keep = null;
                    if (Dgv.SelectedCells.Count < 1)
                    {
                        return;
                    }
                    bool can_select = false;
                    Dgv[e.ColumnIndex, e.RowIndex].Selected = true;
                    string AcceptDatatype = "";
                    // The template list is indexed by column position, which relies on
                    // CreateTabPageAndDataGridView having built column i from template i.
                    AcceptDatatype = DictProSetAndTplDatas[tbc_Main.SelectedTab.Text][e.ColumnIndex].GetStrDataType();
                    can_select = false;
                    if (AcceptDatatype == "文字")
                    {
                        can_select = true;
                    }
                    if (AcceptDatatype == "数値")
                    {
                        can_select = true;
                    }
                    if (AcceptDatatype == "外部参照")
                    {
                        can_select = true;
                    }
                    if (AcceptDatatype == "フォルダー")
                    {
                        can_select = true;
                    }
                    // A column of any other data type leaves the cell deselected and read-only, so
                    // no edit starts.
                    if (!can_select)
                    {
                        Dgv[e.ColumnIndex, e.RowIndex].Selected = false;
                        if (!Dgv[e.ColumnIndex, e.RowIndex].ReadOnly)
                        {
                            Dgv[e.ColumnIndex, e.RowIndex].ReadOnly = true;
                        }
                    }
                    else
                    {
                        if (Dgv[e.ColumnIndex, e.RowIndex].ReadOnly)
                        {
                            Dgv[e.ColumnIndex, e.RowIndex].ReadOnly = false;
                        }
                        if (Dgv[e.ColumnIndex, e.RowIndex].ReadOnly)
                        {
                            Dgv[e.ColumnIndex, e.RowIndex].ReadOnly = false;
                        }
                        Dgv[e.ColumnIndex, e.RowIndex].Selected = true;
                        // The row's key cell is selected as well unless a non-empty locked
                        // selection already defines the rows.
                        if (!chk_lock.Checked || SelectCells_Check == null || SelectCells_Check.Count < 1)
                        {
                            Dgv[0, e.RowIndex].Selected = true;
                        }
                        try
                        {
                            Dgv.CurrentCell = Dgv[e.ColumnIndex, e.RowIndex];
                            if (Dgv.CurrentCell != null)
                            {
                                Dgv.CurrentCell.ReadOnly = false;
                            }
                            if (chk_lock.Checked && SelectCells_Check != null)
                            {
                                CSelectionChanged = false;
                                foreach (DataGridViewCell cell in SelectCells_Check)
                                {
                                    if (!Dgv[0, cell.RowIndex].Selected)
                                        Dgv[0, cell.RowIndex].Selected = true;
                                }
                                CSelectionChanged = true;
                            }
                            // BeginEdit(true) selects the cell's whole text; any exception while
                            // entering edit mode is swallowed and the click is treated as handled.
                            Dgv.BeginEdit(true);
                        }
                        catch { }
                        // Keep holds the value before editing, with an empty string for a null
                        // cell.
                        if (Dgv[e.ColumnIndex, e.RowIndex].Value == null)
                        {
                            Keep = "";
                        }
                        else
                        {
                            Keep = Dgv[e.ColumnIndex, e.RowIndex].Value.ToString();
                            if (I_keep == null)
                            {
                                I_keep = new List<(int, int, string)>();
                            }
                            // I_keep keeps at most two entries: holding A and B, a new edit C
                            // drops A and leaves B, C.
                            if (I_keep.Count > 1)
                            {
                                I_keep.RemoveAt(0);
                            }
                            I_keep.Add((e.ColumnIndex, e.RowIndex, Dgv[e.ColumnIndex, e.RowIndex].Value.ToString()));
                        }
                        Celledit = true;
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
        }
        /// <summary>
        /// Marks the clicked header column. The previous column's colour is restored first, because
        /// GetSelTplData reads SelColIndex before it is updated; clicking the same column again
        /// keeps it marked.
        /// </summary>
        private void Dgv_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if (SelColIndex > -1 && SelColIndex != e.ColumnIndex)
                {
                    if (GetSelTplData().HasClrIdx)
                    {
                        Dgv.Columns[SelColIndex].HeaderCell.Style.BackColor = Define.HeaderClr_HasClrIdx;
                    }
                    else
                    {
                        Dgv.Columns[SelColIndex].HeaderCell.Style.BackColor = Define.HeaderClr_NotHasClrIdx;
                    }
                }
                Dgv.Columns[e.ColumnIndex].HeaderCell.Style.BackColor = Define.HeaderClr_Selected;
                SelColIndex = e.ColumnIndex;
                return;
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
        }
        #endregion
        #endregion
    }
}
