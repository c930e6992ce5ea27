/*
 * Builds or edits a control workbook that lists, for each attribute-information file, a group name
 * and a property-set-definition file path, plus relative paths to the target drawing and the
 * assignment-condition workbook. A control file is picked, created or copied with the top buttons.
 * ImportCtrlFile cross-checks every related workbook and fills CtrlDatas, and the list box then
 * drives the right-hand panel for one entry at a time. Edits go to child dialogs as copies and
 * come back as replacements. ExportCtrlFile validates and writes the result, and each long
 * operation collects Log entries that its finally block writes to one per-drawing log file.
 */
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AttributeInfoManagement.Data;
using static AttributeInfoManagement.Common;
using static AttributeInfoManagement.FormCreateCtrlFile;
using static AttributeInfoManagement.FormProgress;
using static AttributeInfoManagement.Log;
using static AttributeInfoManagement.LogMethod;
using static AttributeInfoManagement.Data.AssignCondData;
using static AttributeInfoManagement.Data.CtrlData;

namespace AttributeInfoManagement
{
    public partial class FormCreateCtrlFile : Form
    {
        /// <summary>
        /// 選択された編集対象の情報ファイルのコントロールデータ
        /// </summary>
        private CtrlData_CreateCtrl SelCtrlData
        {
            // Looks the entry up by the text of the selected list item, so every read needs a
            // selected item; the list box holds only InfoFileName strings, so the name is the only
            // link between a list row and its CtrlDatas entry.
            get
            {
                // GetCtrlData uses FirstOrDefault, so a name missing from CtrlDatas yields null
                // here rather than an exception.
                return GetCtrlData(lst_InfoFileName.SelectedItem.ToString());
            }
            // Assignment swaps the whole object stored in CtrlDatas, so earlier references to the
            // old object no longer reach the list; child dialogs that work on a Copy hand their
            // result back through this setter.
            set
            {
                // FindIndex returns -1 when no entry has the selected name, so the selected name
                // must already be present in CtrlDatas before a value is assigned.
                int nIndex = CtrlDatas.FindIndex(c => c.InfoFileName == lst_InfoFileName.SelectedItem.ToString());
                CtrlDatas[nIndex] = value;
            }
        }
        /// <summary>
        /// ドキュメント(編集対象の図面)
        /// </summary>
        private Document Doc { get; } = null;
        /// <summary>
        /// (作成のため参照する)ドキュメントの情報
        /// </summary>
        private (string strDocFilePath, string strDocDir, string strDocFileName) DocInfo = ("", "", "");
        /// <summary>
        /// XMLデータ
        /// </summary>
        private XmlData XmlData { get; set; } = null;
        /// <summary>
        /// 編集対象のコントロールファイルのフルパス
        /// </summary>
        private string CtrlPath { get; set; } = "";
        /// <summary>
        /// (操作している)ドキュメントのパス
        /// </summary>
        private string CurDir { get; set; } = "";
        /// <summary>
        /// 属性付与条件ファイルのフルパス
        /// </summary>
        private string AssignCondPath { get; set; } = "";
        /// <summary>
        /// 編集対象のコントロールデータ
        /// </summary>
        private List<CtrlData_CreateCtrl> CtrlDatas { get; set; } = null;
        /// <summary>
        /// 再付与データかどうか
        /// </summary>
        private bool IsReasgData { get; set; } = false;
        /// <summary>
        /// 属性情報ファイル一覧リストにおける、属性情報の詳細設定の変更を保存すべき
        /// 項目のIndex番号
        /// </summary>
        private int SelIndex_LstInfoFileName { get; set; } = -1;
        /// <summary>
        /// データ変更フラグ
        /// </summary>
        private bool HasUnsavedData { get; set; } = false;
        /// <summary>
        /// グループ名テキストボックスにフォーカスがあるかどうか
        /// </summary>
        private bool TxtGrpNameHasFocus { get; set; } = false;
        /// <summary>
        /// Holds the character cap applied when SetTxtInGrpAssignTargtCond joins layer names or
        /// object-type names into one comma-separated string for the read-only condition text
        /// boxes.
        /// </summary>
        private static class Define
        {
            public const int nMaxLength = 255; // テキストボックスの最大文字数制限数
        }
        /// <summary>
        /// Only stores the drawing document; nothing is loaded until a control file is selected or
        /// created, and until then the designer leaves the list, the Add, Delete and Save buttons
        /// and the detail group disabled.
        /// </summary>
        public FormCreateCtrlFile(Document doc)
        {
            InitializeComponent();

            // 図面情報の取得
            Doc = doc;
            // Widens the column's minimum by the DPI factor rounded to a whole pixel; for example
            // a 100-pixel column with DpiScale 1.25 rounds the extra to 1, giving a minimum of
            // 101.
            col_AttrName.MinimumWidth = col_AttrName.Width + (int)Math.Round(PubDefine.DpiScale);
            // The designer title gets the PubDefine.C3DVer_FormTitle suffix appended once, in the
            // constructor, so the suffix is never repeated.
            this.Text += PubDefine.C3DVer_FormTitle;
        }
        /// <summary>
        /// Loads an existing control file: settles the one already open, resets the form, validates
        /// the drawing's folder, lets the user pick a workbook in that folder and hands it to
        /// ImportCtrlFile.
        /// </summary>
        private void btn_SelectCtrlFile_Click(object sender, EventArgs e)
        {
            try
            {
                string strErrMsg = "";
                // 読み込み先コントロールファイルの選択
                string strDocFilePath, strDocDir;
                // A non-empty CtrlPath means a control file is already open, so its edits must be
                // settled and the form cleared before another one is loaded.
                if (!string.IsNullOrEmpty(CtrlPath))
                {
                    // Re-assign data is never saved from this form, because ChangeEnabled_Reasg
                    // disables Save for it, so the save prompt is skipped in that mode.
                    if (!IsReasgData)
                    {
                        // The prompt's result is read as three cases: negative cancels the whole
                        // switch, positive saves first through ExportCtrlFile, and zero discards
                        // the edits.
                        int nResult = ShowMsg_SaveEditingCtrl(this, CtrlPath);
                        if (nResult < 0) { return; }
                        if (nResult > 0)
                        {
                            // A failed save stops the switch so the unsaved edits stay on screen
                            // rather than being discarded by InitForm.
                            if (!ExportCtrlFile()) { return; }
                        }
                    }
                    // InitForm runs before the new file is chosen, so backing out of the file
                    // dialog below leaves the form empty, not showing the previous file.
                    InitForm();
                }
                // Each check fills strErrMsg through its out parameter and the chain
                // short-circuits, so the message shown is the one from the first check that
                // failed.
                if (!GetDocPath(Doc, out strDocFilePath, out strErrMsg) || !GetDir(strDocFilePath, out strDocDir, out strErrMsg)
                    || !CheckDirLength(strDocDir, out strErrMsg) || !CheckPathChar(strDocDir, out strErrMsg))
                {
                    ShowErrMsg(strErrMsg + "\r\nコントロールファイルを選択できません。", this);
                    return;
                }
                // The picker opens in the drawing's folder; a false result means the user closed
                // it, so the method returns without a message.
                if (!SelectExcelFile(this, strDocDir, "コントロールファイルを選択してください",
                                     out string strCtrlPath)) { return; }
                // Only the selected path's characters are checked here; its length is checked
                // inside ImportCtrlFile.
                if (!CheckPathChar(strCtrlPath, out strErrMsg))
                {
                    ShowErrMsg(strErrMsg, this);
                    return;
                }
                // [コントロールファイル]と[図面]のディレクトリが同じかどうか
                if (!CheckSelCtrlDirIsSameAsDocDir(strDocDir, strCtrlPath, out strErrMsg))
                {
                    // The control file must sit in the drawing's own folder, because related file
                    // paths are derived from the control file's folder.
                    ShowErrMsg(strErrMsg, this);
                    return;
                }
                // DocInfo is filled before the import because ImportCtrlFile compares the target
                // drawing with DocInfo.strDocFilePath and builds its log path from
                // DocInfo.strDocDir.
                DocInfo = (strDocFilePath, strDocDir, Path.GetFileName(strDocFilePath));
                // ImportCtrlFile shows or logs its own errors, so a failure here just leaves the
                // file-name box empty.
                if (!ImportCtrlFile(strCtrlPath))
                {
                    return;
                }
                // Only the file name is shown; the full path is kept in CtrlPath, which
                // ImportCtrlFile sets on success.
                txt_CtrlFileName.Text = Path.GetFileName(strCtrlPath);
            }
            catch
            {
                // Setting DialogResult on a form shown modally closes it, so any unexpected
                // exception ends the dialog with Abort for the caller.
                ShowErrMsg("想定外のエラーが発生しました。", this);
                this.DialogResult = DialogResult.Abort;
            }
        }
        /// <summary>
        /// Starts a new control file in the drawing's folder, or offers to load the file if the
        /// chosen name already exists; a new file stays only in memory until it is saved.
        /// </summary>
        private void btn_CreateNew_Click(object sender, EventArgs e)
        {
            try
            {
                string strErrMsg = "";
                // 読み込み先コントロールファイルの選択
                string strDocFilePath, strDocDir;
                // Same settle-then-reset step as when selecting a file: re-assign data skips the
                // save prompt, a negative answer cancels, a positive answer saves first.
                if (!string.IsNullOrEmpty(CtrlPath))
                {
                    if (!IsReasgData)
                    {
                        int nResult = ShowMsg_SaveEditingCtrl(this, CtrlPath);
                        if (nResult < 0) { return; }
                        if (nResult > 0)
                        {
                            if (!ExportCtrlFile()) { return; }
                        }
                    }
                    InitForm();
                }
                // The drawing must be saved to a folder whose length and characters pass, because
                // every related path is derived from that folder.
                if (!GetDocPath(Doc, out strDocFilePath, out strErrMsg) || !GetDir(strDocFilePath, out strDocDir, out strErrMsg)
                    || !CheckDirLength(strDocDir, out strErrMsg) || !CheckPathChar(strDocDir, out strErrMsg))
                {
                    ShowErrMsg(strErrMsg + "\r\nコントロールファイルを新規作成できません。", this);
                    return;
                }
                // 他の必要ファイルの取得
                if (!ExcelIO.GetRelFileFolderPath(strDocDir, out string strRelFileFolderPath, out strErrMsg) ||
                    !ExcelIO.GetAssignCondPath(strDocDir, Path.GetFileName(strDocFilePath),
                                               out string strAssignCondPath, out strErrMsg) ||
                    !ExcelIO.GetAliasPath(strDocDir, out string strAliasPath, out strErrMsg) ||
                    !ExcelIO.GetKeyLstTplPath(strDocDir, out string strKeyLstTplPath, out strErrMsg) ||
                    !LogMethod.GetLogDir(strDocDir, out string strLogDirPath, out strErrMsg) ||
                    !CheckDirLength(strRelFileFolderPath, out strErrMsg) ||
                    !CheckExcelPathLength(strAssignCondPath, out strErrMsg) ||
                    !CheckExcelPathLength(strAliasPath, out strErrMsg) ||
                    !CheckExcelPathLength(strKeyLstTplPath, out strErrMsg))
                {
                    // The related folder, condition, alias, key-list-template and log paths must
                    // all be derivable and short enough before a new control file is allowed.
                    ShowErrMsg(strErrMsg + $"\r\n対象図面ディレクトリ[{strDocDir}]には" +
                               $"コントロールファイルを新規作成できません。", this);
                    return;
                }
                string strNewCtrlPath = "";
                // The name dialog gets the folder, the names it must reject and an empty suggested
                // name; NewCtrlPath is read only after an OK result.
                using (FormInputNewCtrlName f = new FormInputNewCtrlName(strDocDir, PubDefine.InvalidNames_Ctrl, ""))
                {
                    // Abort from the child dialog is passed up by closing this form with Abort;
                    // any result other than OK just cancels the creation.
                    switch (f.ShowDialog(this))
                    {
                        case DialogResult.Abort:
                            this.DialogResult = DialogResult.Abort;
                            return;
                        case DialogResult.OK:
                            break;
                        default:
                            return;
                    }
                    strNewCtrlPath = f.NewCtrlPath;
                }
                // DocInfo is set before either branch so that an import of an existing file can
                // check the target drawing and find the log folder.
                DocInfo = (strDocFilePath, strDocDir, Path.GetFileName(strDocFilePath));
                // Typing the name of an existing workbook does not overwrite it; after a Yes the
                // file is loaded like a selected control file, otherwise nothing changes.
                if (File.Exists(strNewCtrlPath))
                {
                    if (MessageBox.Show(this, strNewCtrlPath + "は既に存在します。読み込みますか？", "警告",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    {
                        return;
                    }
                    if (!ImportCtrlFile(strNewCtrlPath))
                    {
                        return;
                    }
                }
                else
                {
                    // XMLインベントリ取得
                    if (!XmlIO.ReadXml(out XmlData xmlData, out strErrMsg))
                    {
                        ShowErrMsg(strErrMsg, this);
                        return;
                    }
                    // The new, empty state is committed field by field: fresh XML settings, the
                    // drawing folder as CurDir, the target path, an empty entry list and the
                    // default condition-workbook path.
                    this.XmlData = xmlData;
                    CurDir = strDocDir;
                    CtrlPath = strNewCtrlPath;
                    CtrlDatas = new List<CtrlData_CreateCtrl>();
                    AssignCondPath = strAssignCondPath;
                    // Only the list-side controls are enabled; the detail group stays disabled
                    // until an entry is added and selected.
                    ChangeEnabledOfInfoFileNameLstCtrls(true);
                }
                // HasUnsavedData stays false here, so closing before any entry is added asks no
                // question and writes nothing.
                txt_CtrlFileName.Text = Path.GetFileName(strNewCtrlPath);
            }
            catch
            {
                ShowErrMsg("想定外のエラーが発生しました。", this);
                this.DialogResult = DialogResult.Abort;
            }
        }
        /// <summary>
        /// Copies the saved control workbook to a new name in the same folder and then continues
        /// editing the copy, so later saves go to the new path.
        /// </summary>
        private void btn_Copy_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(CtrlPath))
                {
                    ShowErrMsg("選択したコントロールファイルがありません。", this);
                    return;
                }
                // The copy is taken from disk, so a control file created in memory but never saved
                // cannot be copied.
                if (!File.Exists(CtrlPath))
                {
                    ShowErrMsg($"コピー元コントロールファイル[{CtrlPath}]が保存されていません。", this);
                    return;
                }
                // With a positive answer the edits are saved first; with zero the in-memory edits
                // are kept and, once CtrlPath switches, will go to the copy on the next save.
                int nResult = ShowMsg_SaveEditingCtrl(this, CtrlPath);
                if (nResult < 0) { return; }
                if (nResult > 0)
                {
                    if (!ExportCtrlFile()) { return; }
                }
                else
                {
                    // Re-checked after the prompt because the copy source must still exist when
                    // the user chose not to save.
                    if (!File.Exists(CtrlPath))
                    {
                        ShowErrMsg($"コピー元コントロールファイル[{CtrlPath}]が未保存のため、別名保存できません。", this);
                        return;
                    }
                }

                string strNewCtrlPath = "";
                // The current file name is offered as the starting name, and the dialog works in
                // CurDir, the control file's folder.
                using (FormInputNewCtrlName f = new FormInputNewCtrlName(CurDir, PubDefine.InvalidNames_Ctrl,
                                                                         txt_CtrlFileName.Text))
                {
                    switch (f.ShowDialog(this))
                    {
                        case DialogResult.Abort:
                            this.DialogResult = DialogResult.Abort;
                            return;
                        case DialogResult.OK:
                            break;
                        default:
                            return;
                    }
                    // FileInfo.CopyTo without an overwrite flag throws when the target exists, so
                    // an existing target is reported instead of reaching the copy.
                    if (File.Exists(f.NewCtrlPath))
                    {
                        ShowErrMsg("コピー先に同名のファイルが存在します。", this);
                        return;
                    }
                    // Checked again just before copying, since the source could have been removed
                    // while the name dialog was open.
                    if (!File.Exists(CtrlPath))
                    {
                        ShowErrMsg($"コピー元コントロールファイル[{CtrlPath}]がありません。", this);
                        return;
                    }
                    FileInfo fi = new FileInfo(CtrlPath);
                    fi.CopyTo(f.NewCtrlPath);
                    // The form now edits the copy; the original file keeps only what was on disk
                    // at the time of copying.
                    CtrlPath = f.NewCtrlPath;
                    txt_CtrlFileName.Text = Path.GetFileName(CtrlPath);
                }
            }
            catch
            {
                ShowErrMsg("想定外のエラーが発生しました。", this);
                this.DialogResult = DialogResult.Abort;
            }
        }
        /// <summary>
        /// フォームの初期化
        /// </summary>
        private void InitForm()
        {
            // Leaving re-assign mode first lets ChangeEnabled_Reasg turn the buttons back on; the
            // call that disables the list controls further down then turns Add, Delete, template
            // and Save off again, leaving Copy and Create New usable.
            if (IsReasgData)
            {
                IsReasgData = false;
                ChangeEnabled_Reasg();
            }
            InitRightOnForm();
            // Clearing the list items together with the panel means no stale file name can be
            // selected against the emptied CtrlDatas.
            lst_InfoFileName.Items.Clear();

            // Every path is blanked so the top-button handlers see no open file (empty CtrlPath)
            // and skip the save prompt next time.
            DocInfo = ("", "", "");
            CurDir = "";
            CtrlPath = "";
            AssignCondPath = "";
            // The list is emptied before the reference is dropped, so any other holder of the same
            // list sees it empty too.
            if (CtrlDatas != null)
            {
                CtrlDatas.Clear();
                CtrlDatas = null;
            }
            if (this.XmlData != null) { this.XmlData = null; }
            // Resetting the remembered index stops SelectedIndexChanged_InfoFile from copying the
            // group-name text onto an entry that no longer exists.
            SelIndex_LstInfoFileName = -1;

            txt_CtrlFileName.Text = "";
            ChangeEnabledOfInfoFileNameLstCtrls(false);
            // After a reset nothing is pending, so closing with Cancel asks no question until new
            // edits are made.
            HasUnsavedData = false;
        }
        /// <summary>
        /// Clears every right-hand text box and the grid and disables the detail group; the radio
        /// buttons keep their state until CheckAssignCondTypeRdo sets them.
        /// </summary>
        private void InitRightOnForm()
        {
            // 右側のフォーム初期化
            txt_GrpName.Text = "";
            // Rows are cleared only when present, and the grid is filled again row by row by
            // SelectedIndexChanged_InfoFile.
            if (dgv_AttrTypeInfo.Rows.Count > 0) { dgv_AttrTypeInfo.Rows.Clear(); }
            txt_TargetLyr.Text = "";
            txt_TargetObj_Lyr.Text = "";
            txt_ProSetDef.Text = "";
            txt_ProDef.Text = "";
            txt_TargetObj_Def.Text = "";
            ChangeEnabledOfGrpDetailedInfo(false);
        }
        /// <summary>
        /// コントロールファイルの読み込み ※再付与データ・再付与完了データも可
        /// </summary>
        /// <param name="strCtrlPath">編集対象のコントロールファイルのフルパス</param>
        /// <returns>読み込み成功：true、それ以外false</returns>
        private bool ImportCtrlFile(string strCtrlPath)
        {
            // The XML settings are read first because they supply the item names and header labels
            // that DataConv needs to parse every workbook below.
            if (!XmlIO.ReadXml(out XmlData xmlData, out string strErrMsg))
            {
                ShowErrMsg(strErrMsg, this);
                return false;
            }
            // Path length and the in-use check come before any reading, so a file that fails them
            // is rejected without opening the progress form.
            if (!CheckExcelPathLength(strCtrlPath, out strErrMsg))
            {
                ShowErrMsg(strErrMsg, this);
                return false;
            }
            if (!ExcelIO.CheckFileOpen(strCtrlPath, out strErrMsg))
            {
                ShowErrMsg(strErrMsg, this);
                return false;
            }
            // The control file's folder, not the drawing's, is the base for the key-list-template,
            // alias and property-set-definition paths below, and becomes CurDir on success.
            string strDir = GetDir(strCtrlPath);
            // Both the template and alias paths must be derivable and short enough, otherwise the
            // file could be loaded but never exported.
            if (!ExcelIO.GetKeyLstTplPath(strDir, out string strKeyLstTplPath, out strErrMsg)
                || !ExcelIO.GetAliasPath(strDir, out string strAliasPath, out strErrMsg)
                || !CheckExcelPathLength(strKeyLstTplPath, out strErrMsg)
                || !CheckExcelPathLength(strAliasPath, out strErrMsg))
            {
                ShowErrMsg(strErrMsg.InsertNewLineToMsg() + "\r\n対象コントロールファイルは読み込めません。", this);
                return false;
            }
            // Shared state for the try/finally: f is the progress form closed in finally,
            // lstLogInStrErrMsg gathers warnings, and ctrlDatas collects only the entries that
            // pass every check.
            FormProgress f = null;
            bool bIsReasgData = false;
            List<Log> lstLogInStrErrMsg = new List<Log>();
            Log log = null;
            // bMustFailLog marks the written log as an aborted load; bSuccessLogOnSb false means
            // the error was already shown in a message box, so finally writes no log file.
            bool bMustFailLog = false;
            bool bSuccessLogOnSb = true;
            string strAssignCondPath = "";
            List<CtrlData_CreateCtrl> ctrlDatas = new List<CtrlData_CreateCtrl>();
            // Set only in finally when the log cannot be written or aborts, and turns an otherwise
            // finished import into a false return.
            bool bCloseForm = false;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // プログレスバー表示
                f = new FormProgress(false);
                // The progress form is shown modeless with this form as owner, and every path out
                // of the try reaches CloseForm in finally.
                f.Show(this);
                // コントロールファイルの読み込み
                int nResult = ExcelIO.ImportExcelSheet(f, strCtrlPath, out object[,] ctrlArr,
                                                       out strErrMsg);
                // -1 from the sheet import is treated as fatal and closes this form with Abort; 0
                // is a reported failure that keeps the form open; any other value goes on.
                switch (nResult)
                {
                    case -1:
                        ShowErrMsg(strErrMsg, this);
                        bSuccessLogOnSb = false;
                        this.DialogResult = DialogResult.Abort;
                        return false;
                    case 0:
                        ShowErrMsg(strErrMsg, this);
                        bSuccessLogOnSb = false;
                        return false;
                }
                // Parses the raw sheet into the target drawing path, the condition path with its
                // row number, the entry list and whether the file is re-assign data.
                if (!DataConv.GetCtrlDatas_Ctrl(xmlData, ctrlArr, strDir, out string strTargetDwgPath,
                                                out (int nRowNum, string strCondpath) condData,
                                                out List<CtrlData_CreateCtrl> outCtrlDatas,
                                                out bIsReasgData, out strErrMsg,
                                                out List<Log> lstLogInDataConv))
                {
                    ShowErrMsg(strErrMsg, this);
                    bSuccessLogOnSb = false;
                    return false;
                }
                if (lstLogInDataConv.Count > 0) { lstLogInStrErrMsg.AddRange(lstLogInDataConv); }
                bool bContinue = false;
                // 不整合の削除
                if (outCtrlDatas.Count > 0)
                {
                    // Repeats while two entries share a definition path: with paths X, X, Y the
                    // distinct count is 2 against 3 entries; the loop re-tests because a corrected
                    // path can collide with another entry.
                    while (outCtrlDatas.Select(c => c.DefPath).Distinct().Count() < outCtrlDatas.Count)
                    {
                        // For normal data the user is asked once whether to drop the
                        // inconsistencies; re-assign data is corrected silently, and a No ends the
                        // load without changing anything.
                        if (!bIsReasgData && !bContinue)
                        {
                            if (MessageBox.Show(this, "コントロールファイルに不整合がありました。\r\n不整合部分を削除して処理を続けますか？",
                                                      "プロパティセット定義ファイル名の重複チェック", MessageBoxButtons.YesNo,
                                                      MessageBoxIcon.Error) != DialogResult.Yes)
                            {
                                bSuccessLogOnSb = false;
                                return false;
                            }
                            else { bContinue = true; }
                        }
                        // Collects only the definition paths used by more than one entry, so
                        // entries with a unique path are left alone.
                        List<string> lstDefFilePath = outCtrlDatas.GroupBy(c => c.DefPath)
                                                                  .Where(g => g.Count() > 1)
                                                                  .Select(g => g.Key).ToList();
                        // Each entry sharing a path gets its path rebuilt from its own info-file
                        // name; RemoveAt is followed by i-- so the entry that moves into the freed
                        // slot is not skipped.
                        for (int i = 0; i < outCtrlDatas.Count; i++)
                        {
                            if (!lstDefFilePath.Contains(outCtrlDatas[i].DefPath)) { continue; }
                            CtrlData_CreateCtrl c = outCtrlDatas[i];
                            // An entry whose proper path cannot be built or is too long is dropped
                            // with a log that names its control row.
                            if (!ExcelIO.GetProSetDefPath(strDir, c.InfoFileName,
                                                          out string strDefPath, out strErrMsg)
                                || !CheckExcelPathLength(strDefPath, out strErrMsg))
                            {
                                log = new Log()
                                {
                                    CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                    FileType = FILE_TYPE.Ctrl,
                                    RowNum = c.RowNum,
                                    ErrMsg = strErrMsg + $"対象属性情報ファイル[{c.InfoFileName}]、" +
                                             $"及びその関連データの読み込みはスキップされました。"
                                };
                                lstLogInStrErrMsg.Add(log);
                                outCtrlDatas.RemoveAt(i);
                                i--;
                            }
                            else if (c.DefPath != strDefPath)
                            {
                                log = new Log()
                                {
                                    CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                    FileType = FILE_TYPE.Ctrl,
                                    RowNum = c.RowNum,
                                    ErrMsg = $"属性情報ファイル[{c.InfoFileName}]の" +
                                             $"プロパティセット定義ファイルパスが属性情報ファイル間で重複しているため、" +
                                             $"修正したパスを読み込みました。"
                                };
                                lstLogInStrErrMsg.Add(log);
                                // Clearing DefRelPath also keeps the corrected path out of the
                                // list of workbooks read below, so such an entry gets default
                                // property-set data instead of a file read.
                                c.DefRelPath = "";
                                c.DefPath = strDefPath;
                            }
                        }
                    }
                }
                // Normal data goes through this branch; re-assign data takes the else branch with
                // its own folder and key-list checks.
                if (!bIsReasgData)
                {
                    // The drawing named in the control file must match the open drawing; the
                    // helper gets this form as owner and a mismatch ends the load.
                    if (!CheckTargetDwgIsSame(this, DocInfo.strDocFilePath, strTargetDwgPath))
                    {
                        bSuccessLogOnSb = false;
                        return false;
                    }
                    // 属性付与条件ファイルのチェック
                    if (string.IsNullOrEmpty(condData.strCondpath))
                    {
                        // A control file without a condition path gets the default path for this
                        // drawing; if even that cannot be built, the load fails with a
                        // mandatory-fail log.
                        if (!ExcelIO.GetAssignCondPath(strDir, DocInfo.strDocFileName,
                                                       out string strAssignCondFilePath,
                                                       out strErrMsg)
                            || !CheckExcelPathLength(strAssignCondFilePath, out strErrMsg))
                        {
                            log = new Log()
                            {
                                FileType = FILE_TYPE.Ctrl,
                                RowNum = condData.nRowNum,
                                ErrMsg = strErrMsg + $"属性付与条件ファイルパスを新規作成できないため、" +
                                         $"対象コントロールファイルを読み込めません。"
                            };
                            lstLogInStrErrMsg.Add(log);
                            bMustFailLog = true;
                            return false;
                        }
                        strAssignCondPath = strAssignCondFilePath;
                    }
                    else { strAssignCondPath = condData.strCondpath; }

                    // After the user agreed to drop inconsistencies, the control workbook is
                    // rewritten at once so the file on disk matches what is loaded.
                    if (bContinue)
                    {
                        // 修正したコントロールファイルを再度出力
                        string[,] outCtrlArr = new string[5 + outCtrlDatas.Count, 3];
                        outCtrlArr[0, 0] = xmlData.CtrlItemName.TargetDwgFileItemName;
                        outCtrlArr[2, 0] = xmlData.CtrlItemName.AssignCondFileItemName;
                        outCtrlArr[4, 0] = xmlData.CtrlItemName.FirstItemName;
                        outCtrlArr[4, 1] = xmlData.CtrlItemName.SecondItemName;
                        outCtrlArr[4, 2] = xmlData.CtrlItemName.ThirdItemName;
                        if (!string.IsNullOrEmpty(strTargetDwgPath))
                        {
                            // Paths are stored relative to the control file, so drawing and
                            // condition workbook can move with it.
                            outCtrlArr[1, 0] = GetRelPath(strCtrlPath, strTargetDwgPath);
                        }
                        if (!string.IsNullOrEmpty(strAssignCondPath))
                        {
                            outCtrlArr[3, 0] = GetRelPath(strCtrlPath, strAssignCondPath);
                        }
                        for (int i = 0; i < outCtrlDatas.Count; i++)
                        {
                            CtrlData_CreateCtrl c = outCtrlDatas[i];
                            outCtrlArr[i + 5, 0] = c.InfoFileName;
                            outCtrlArr[i + 5, 1] = c.GrpName;
                            outCtrlArr[i + 5, 2] = GetRelPath(strCtrlPath, c.DefPath);
                        }
                        Dictionary<string, (string[,] arr, ExcelIO.SHEET_TYPE type)> dictSheetAndData
                        = new Dictionary<string, (string[,], ExcelIO.SHEET_TYPE)>()
                        {{ "ctrl", (outCtrlArr, ExcelIO.SHEET_TYPE.Ctrl) }};
                        // -1 from the export aborts the dialog; 0 is only logged, so the load goes
                        // on with the corrected data in memory even if the rewrite failed.
                        switch (ExcelIO.ExportExcelFile(f, strCtrlPath, dictSheetAndData, true,
                                                        out strErrMsg))
                        {
                            case -1:
                                ShowErrMsg(strErrMsg, this);
                                bSuccessLogOnSb = false;
                                this.DialogResult = DialogResult.Abort;
                                return false;
                            case 0:
                                lstLogInStrErrMsg.Add(new Log() { ErrMsg = strErrMsg });
                                break;
                        }
                    }
                    // 読み込み対象ファイルパスの取得
                    List<string> lstRelPath = new List<string>();
                    if (outCtrlDatas.Count > 0)
                    {
                        foreach (CtrlData_CreateCtrl c in outCtrlDatas)
                        {
                            if (!string.IsNullOrEmpty(c.InfoPath))
                            {
                                lstRelPath.Add(c.InfoPath);
                                if (!string.IsNullOrEmpty(c.DefRelPath)) { lstRelPath.Add(c.DefPath); }
                            }
                        }
                    }
                    // The condition workbook is tidied only when it was named in the control file
                    // and exists; a default path derived above is not touched.
                    if (!string.IsNullOrEmpty(condData.strCondpath) && File.Exists(condData.strCondpath))
                    {
                        // 不要シートの削除・条件データの存在確認
                        f.InitPrgValue();
                        f.PrgAction = "属性付与条件ファイルの不要なシートを削除しています。";
                        // With no entries left, the whole condition workbook is deleted, since
                        // none of its sheets can belong to a group.
                        if (outCtrlDatas.Count < 1)
                        {
                            Common.DeleteFile(condData.strCondpath);
                            log = new Log()
                            {
                                FileType = FILE_TYPE.Ctrl,
                                RowNum = condData.nRowNum,
                                ErrMsg = $"コントロールファイルから属性情報ファイルのデータを" +
                                         $"1つ以上読み込めなかったため、" +
                                         $"属性付与条件ファイル[{condData.strCondpath}]は" +
                                         $"削除されました。"
                            };
                            lstLogInStrErrMsg.Add(log);
                        }
                        else
                        {
                            // Sheets named by a group are kept and all others are removed; blank
                            // group names are skipped and duplicates collapsed before the call.
                            List<string> lstGrpName = outCtrlDatas.Where(c => !string.IsNullOrEmpty(c.GrpName))
                                                                  .Select(c => c.GrpName).Distinct().ToList();
                            // -1 aborts; 0 logs the error message; 1 logs each deleted sheet with
                            // its name plus the returned message, and nothing when no sheet was
                            // deleted.
                            switch (ExcelIO.DeleteSheets(condData.strCondpath, lstGrpName,
                                                         out List<string> lstDeletedSheets,
                                                         out strErrMsg))
                            {
                                case -1:
                                    ShowErrMsg(strErrMsg, this);
                                    bSuccessLogOnSb = false;
                                    this.DialogResult = DialogResult.Abort;
                                    return false;
                                case 0:
                                    log = new Log()
                                    {
                                        FileType = FILE_TYPE.Ctrl,
                                        RowNum = condData.nRowNum,
                                        ErrMsg = strErrMsg
                                    };
                                    lstLogInStrErrMsg.Add(log);
                                    break;
                                case 1:
                                    if (lstDeletedSheets.Count > 0)
                                    {
                                        foreach (string s in lstDeletedSheets)
                                        {
                                            log = new Log()
                                            {
                                                FileType = FILE_TYPE.AssignCond,
                                                SheetName = s,
                                                ErrMsg = $"データに不整合があるため、" +
                                                         $"属性付与条件シート[{s}]を削除しました。"
                                            };
                                            lstLogInStrErrMsg.Add(log);
                                        }
                                        log = new Log()
                                        {
                                            FileType = FILE_TYPE.Ctrl,
                                            RowNum = condData.nRowNum,
                                            ErrMsg = strErrMsg
                                        };
                                        lstLogInStrErrMsg.Add(log);
                                    }
                                    break;
                            }
                        }
                        // The progress step taken for the sheet clean-up, done whether or not any
                        // sheet was removed.
                        f.UpdatePrgValue();
                    }
                    // The detailed read runs only when at least one entry remains and at least one
                    // workbook path was gathered.
                    if (outCtrlDatas.Count > 0 && lstRelPath.Count > 0)
                    {
                        // 属性付与条件ファイルの全データを取得、存在確認
                        var dictCondData_TypeAndInfo = new Dictionary<string, (Dictionary<string, List<AssignCondData>> condData
                                                                           , ASSIGN_COND_TYPE condType
                                                                           , (string strProSetDefName, string strProDefName) defInfo)>();

                        if (!string.IsNullOrEmpty(condData.strCondpath))
                        {
                            // The condition workbook is read directly below, so it must not be in
                            // use by another program.
                            if (!ExcelIO.CheckFileOpen(condData.strCondpath, out strErrMsg))
                            {
                                ShowErrMsg(strErrMsg, this);
                                bSuccessLogOnSb = false;
                                return false;
                            }
                            // -1 aborts the dialog; 0 logs against the condition row and continues
                            // with no condition data; otherwise the sheets are parsed and
                            // validated.
                            switch (ExcelIO.ImportExcelAllSheets(f, condData.strCondpath, out var dictSheetAndData, out strErrMsg))
                            {
                                case -1:
                                    ShowErrMsg(strErrMsg, this);
                                    bSuccessLogOnSb = false;
                                    this.DialogResult = DialogResult.Abort;
                                    return false;
                                case 0:
                                    log = new Log() { FileType = FILE_TYPE.Ctrl, RowNum = condData.nRowNum, ErrMsg = strErrMsg };
                                    lstLogInStrErrMsg.Add(log);
                                    break;
                                default:
                                    // Parses every sheet into condition data; the warnings it
                                    // returns are merged into the shared log list.
                                    DataConv.GetAssignCondDatas(dictSheetAndData, xmlData, bIsReasgData, false, out var dictAssignCondData
                                                                    , out var lstLogInStrErrProDefAndPro);
                                    if (lstLogInStrErrProDefAndPro.Count > 0)
                                    {
                                        lstLogInStrErrMsg.AddRange(lstLogInStrErrProDefAndPro);
                                    }
                                    // The progress bar gets one step per condition sheet, taken in
                                    // the finally of each iteration even when a sheet is skipped.
                                    f.InitPrgValue(dictAssignCondData.Count);
                                    f.PrgAction = $"プロパティセット定義指定である属性付与条件データの、" +
                                                  $"指定プロパティセット定義・プロパティ定義の存在を確認しています。";
                                    // プロパティセット定義指定データは指定定義の存在を確認する
                                    var dictProSetDef = new Autodesk.Aec.PropertyData.DatabaseServices
                                                        .DictionaryPropertySetDefinitions(Doc.Database);
                                    List<string> lstCondSheetName = new List<string>();
                                    // The transaction is only read from and is disposed without a
                                    // commit, which discards it; no drawing data changes.
                                    using (Autodesk.AutoCAD.DatabaseServices.Transaction trans =
                                                                Doc.Database.TransactionManager.StartTransaction())
                                    {
                                        foreach (var cond in dictAssignCondData)
                                        {
                                            try
                                            {
                                                // プロパティセット定義型でないならスルー
                                                if (cond.Value.Item2 != ASSIGN_COND_TYPE.ProSetDef)
                                                {
                                                    dictCondData_TypeAndInfo.Add(cond.Key, cond.Value);
                                                    lstCondSheetName.Add(cond.Key);
                                                    continue;
                                                }
                                                string strSheetName = cond.Key;
                                                (string strProSetDefNm, string strProNm) = cond.Value.Item3;
                                                // 指定プロパティセット定義がDWG中に存在するかどうか
                                                if (!dictProSetDef.Has(strProSetDefNm, trans))
                                                {
                                                    log = new Log()
                                                    {
                                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                                        FileType = FILE_TYPE.AssignCond,
                                                        SheetName = strSheetName,
                                                        ErrMsg = $"属性付与条件ファイルシート[{strSheetName}]の" +
                                                                 $"指定プロパティセット定義[{strProSetDefNm}]が図面上に存在しないため、" +
                                                                 $"対象グループ[{strSheetName}]の属性付与条件データを初期化、" +
                                                                 $"対象シートを削除しました。"
                                                    };
                                                    lstLogInStrErrMsg.Add(log);
                                                    // The key is still added, so an entry of this group
                                                    // finds its sheet and gets no "not set" log, but
                                                    // receives null condition data and blank names.
                                                    dictCondData_TypeAndInfo.Add(strSheetName, (null, ASSIGN_COND_TYPE.ProSetDef,
                                                                                                ("", "")));
                                                    continue;
                                                }
                                                // 指定プロパティセット定義にプロパティ定義があるかどうか
                                                var ids = dictProSetDef.GetAt(strProSetDefNm);
                                                Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition proSet =
                                                    trans.GetObject(ids, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition;
                                                // IndexOf below zero means the named property is
                                                // missing from the definition, and the sheet is
                                                // reset and dropped the same way.
                                                if (proSet.Definitions.IndexOf(strProNm) < 0)
                                                {
                                                    log = new Log()
                                                    {
                                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                                        FileType = FILE_TYPE.AssignCond,
                                                        SheetName = strSheetName,
                                                        ErrMsg = $"属性付与条件ファイルシート[{strSheetName}]の" +
                                                                 $"指定プロパティセット定義[{strProSetDefNm}]に" +
                                                                 $"プロパティ定義[{strProNm}]が" +
                                                                 $"存在しないため、対象グループ[{strSheetName}]の属性付与条件データを初期化、" +
                                                                 $"対象シートを削除しました。"
                                                    };
                                                    lstLogInStrErrMsg.Add(log);
                                                    dictCondData_TypeAndInfo.Add(strSheetName, (null, ASSIGN_COND_TYPE.ProSetDef,
                                                                                                ("", "")));
                                                    continue;
                                                }
                                                else
                                                {
                                                    // A definition that has the named property keeps its
                                                    // data and its sheet.
                                                    dictCondData_TypeAndInfo.Add(strSheetName, cond.Value);
                                                    lstCondSheetName.Add(strSheetName);
                                                }
                                            }
                                            finally { f.UpdatePrgValue(); }
                                        }
                                    }

                                    // Sheets are deleted only when at least one was rejected; the
                                    // keep list holds layer-type sheets and valid definition-type
                                    // sheets.
                                    if (lstCondSheetName.Count < dictAssignCondData.Count)
                                    {
                                        f.InitPrgValue();
                                        f.PrgAction = "属性付与条件ファイルの不整合なシートを削除しています。";
                                        // Both 0 and 1 from the deletion are logged with the
                                        // returned message; only -1 aborts.
                                        switch (ExcelIO.DeleteSheets(condData.strCondpath, lstCondSheetName,
                                                                     out List<string> lstDeletedSheets,
                                                                     out strErrMsg))
                                        {
                                            case -1:
                                                ShowErrMsg(strErrMsg, this);
                                                bSuccessLogOnSb = false;
                                                this.DialogResult = DialogResult.Abort;
                                                return false;
                                            case 0:
                                            case 1:
                                                log = new Log()
                                                {
                                                    FileType = FILE_TYPE.Ctrl,
                                                    RowNum = condData.nRowNum,
                                                    ErrMsg = strErrMsg
                                                };
                                                lstLogInStrErrMsg.Add(log);
                                                break;
                                        }
                                        f.UpdatePrgValue();
                                    }
                                    break;
                            }
                        }
                        // 各excelファイルの全sheetを取得
                        switch (ExcelIO.ImportExcelAllBooks(f, lstRelPath, out var dictAllBook,
                                                            out var strDictErrorListAndDefPathErrMsg))
                        {
                            // -2 shows the last error and closes the dialog; -1 writes a
                            // mandatory-fail log and ends the load; 0 logs each failed path
                            // against its control row.
                            case -2:
                                ShowErrMsg(strDictErrorListAndDefPathErrMsg.Last().Value,
                                           this);
                                bSuccessLogOnSb = false;
                                this.DialogResult = DialogResult.Abort;
                                return false;
                            case -1:
                                lstLogInStrErrMsg.Add(new Log()
                                {
                                    ErrMsg = $"属性情報ファイル・プロパティセット定義ファイルの読み込み時に、" +
                                             $"{strDictErrorListAndDefPathErrMsg.Last().Value}"
                                });
                                bMustFailLog = true;
                                return false;
                            case 0:
                                foreach (var errorList in strDictErrorListAndDefPathErrMsg)
                                {
                                    string strPath = errorList.Key;
                                    log = new Log()
                                    {
                                        FileType = FILE_TYPE.Ctrl,
                                        RowNum = outCtrlDatas.FirstOrDefault(c => c.InfoPath == strPath ||
                                                                                  c.DefPath == strPath).RowNum,
                                        ErrMsg = errorList.Value
                                    };
                                    lstLogInStrErrMsg.Add(log);
                                }
                                break;
                        }
                        // When nothing could be read the load still goes on, but each entry is
                        // then skipped, so ctrlDatas ends up empty.
                        if (dictAllBook.Count < 1)
                        {
                            log = new Log() { FileType = FILE_TYPE.Ctrl,
                                              ErrMsg = "すべての属性情報ファイル・プロパティセット定義ファイルが読み込めませんでした。" };
                            lstLogInStrErrMsg.Add(log);
                        }

                        // One progress step per entry, taken in finally so skipped entries still
                        // advance the bar.
                        f.InitPrgValue(outCtrlDatas.Count);
                        // Holds the (property-set, property) pairs already claimed by a
                        // definition-type group, so a later group naming the same pair is logged.
                        var idDefSets = new HashSet<(string strProSetDef, string strPro)>();
                        foreach (CtrlData_CreateCtrl c in outCtrlDatas)
                        {
                            try
                            {
                                f.PrgAction = $"属性情報ファイル[{c.InfoFileName}]の" +
                                              $"属性付与条件ファイル・属性情報ファイル・プロパティセット定義ファイルのデータを" +
                                              $"確認しています。";
                                // 属性情報ファイルのシートを取得
                                if (dictAllBook.ContainsKey(c.InfoPath))
                                {
                                    // 属性情報
                                    // リストのヘッダー取得
                                    switch (DataConv.GetHeadersOnInfoSheet(xmlData, dictAllBook[c.InfoPath],
                                                                           bIsReasgData,
                                                                           out var dictInfoSheetAndHeaders,
                                                                           out var lstLogInInfoDataConv))
                                    {
                                        case -1:
                                            ShowErrMsg(c.InfoFileName + "：\n\r" +
                                                       lstLogInInfoDataConv.Last().ErrMsg, this);
                                            bSuccessLogOnSb = false;
                                            return false;
                                        case 0:
                                            // ChangeAll re-tags the returned logs with this info
                                            // file's name so the log shows which file they belong
                                            // to.
                                            LogMethod.ChangeAll(lstLogInInfoDataConv, Log.CORRECT_FORM.None,
                                                                c.InfoFileName);
                                            lstLogInStrErrMsg.AddRange(lstLogInInfoDataConv);
                                            continue;
                                        default:
                                            if (lstLogInInfoDataConv.Count > 0)
                                            {
                                                LogMethod.ChangeAll(lstLogInInfoDataConv, Log.CORRECT_FORM.None,
                                                                    c.InfoFileName);
                                                lstLogInStrErrMsg.AddRange(lstLogInInfoDataConv);
                                            }
                                            break;
                                    }

                                    // プロパティセット定義
                                    List<LstSheetData> lstSheetDatas = null;
                                    Dictionary<string, (List<TplSheetData>, (int, int))> dictTplSheetAndData = null;
                                    // 読み込み成功時
                                    if (dictAllBook.ContainsKey(c.DefPath))
                                    {
                                        // A false result is logged under the definition file's
                                        // name, but processing goes on with whatever out values
                                        // the parse produced.
                                        if (!DataConv.GetProSetDefDatas_Ctrl(xmlData, dictAllBook[c.DefPath],
                                                                             dictInfoSheetAndHeaders,
                                                                             bIsReasgData,
                                                                             out lstSheetDatas,
                                                                             out dictTplSheetAndData,
                                                                             out var lstLogInDefDataConv))
                                        {
                                            LogMethod.ChangeAll(lstLogInDefDataConv, Log.CORRECT_FORM.None,
                                                                c.DefFileName);
                                            lstLogInStrErrMsg.AddRange(lstLogInDefDataConv);
                                        }
                                    }
                                    // 読み込み失敗時はデフォルトデータ
                                    else { GetDefaultProSetDefData(dictInfoSheetAndHeaders, out lstSheetDatas,
                                                                   out dictTplSheetAndData); }
                                    // 値代入
                                    c.LstSheetDatas = lstSheetDatas;
                                    c.DictTplSheetAndData = dictTplSheetAndData;
                                    // 対象属性付与条件データ
                                    if (string.IsNullOrEmpty(c.GrpName))
                                    {
                                        log = new Log()
                                        {
                                            CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                            FileType = FILE_TYPE.Ctrl,
                                            RowNum = c.RowNum,
                                            ErrMsg = $"属性情報ファイル[{c.InfoFileName}]のグループ名が取得できなったため、" +
                                                     $"属性付与条件ファイルの対象シートデータが取得できません。"
                                        };
                                        lstLogInStrErrMsg.Add(log);
                                    }
                                    else
                                    {
                                        // A group with no condition sheet is logged as not set;
                                        // the entry is still loaded, with no condition data.
                                        if (!dictCondData_TypeAndInfo.ContainsKey(c.GrpName))
                                        {
                                            log = new Log()
                                            {
                                                CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                                FileType = FILE_TYPE.AssignCond,
                                                SheetName = c.GrpName,
                                                ErrMsg = $"対象グループ[{c.GrpName}]の属性付与条件が未設定です。"
                                            };
                                            lstLogInStrErrMsg.Add(log);
                                        }
                                        else
                                        {
                                            // The condition data, type and definition names are
                                            // copied from the sheet for this group.
                                            c.DictAttrTypeAndCondDatas = dictCondData_TypeAndInfo[c.GrpName].condData;
                                            c.AssignCondType = dictCondData_TypeAndInfo[c.GrpName].condType;
                                            c.AssignCondDefInfo = dictCondData_TypeAndInfo[c.GrpName].defInfo;
                                            // CondSheetName remembers the sheet the data came
                                            // from; ExportCtrlFile uses it to rename that sheet
                                            // when the group name has changed.
                                            c.CondSheetName = c.GrpName;
                                        }
                                    }
                                    // プロパティセット定義指定のDefSetProペアの重複チェック
                                    if (c.AssignCondType == ASSIGN_COND_TYPE.ProSetDef
                                        && !c.AssignCondDefInfo.Equals((string.Empty, string.Empty)))
                                    {
                                        if (idDefSets.Contains(c.AssignCondDefInfo))
                                        {
                                            log = new Log()
                                            {
                                                CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                                FileType = FILE_TYPE.AssignCond,
                                                SheetName = c.GrpName,
                                                ErrMsg = $"属性付与条件がプロパティセット定義指定であるグループ間で、" +
                                                         $"プロパティセット定義[{c.AssignCondDefInfo.Item1}]・" +
                                                         $"プロパティ定義[{c.AssignCondDefInfo.Item2}]の組み合わせの指定が" +
                                                         $"重複しています。"
                                            };
                                            lstLogInStrErrMsg.Add(log);
                                        }
                                        else { idDefSets.Add(c.AssignCondDefInfo); }
                                    }
                                    // 属性種別が二つのファイル間で一緒のは一つ以上か
                                    if (c.DictAttrTypeAndCondDatas != null
                                        && c.DictAttrTypeAndCondDatas.Count > 0
                                        && !DataConv.CheckDiffsInfoAndAssignCond(new List<string>(dictInfoSheetAndHeaders.Keys),
                                                                                 new List<string>(c.DictAttrTypeAndCondDatas.Keys),
                                                                                 out var lstLogInAttrCheck))
                                    {
                                        LogMethod.ChangeAll(lstLogInAttrCheck, Log.CORRECT_FORM.None, "", Log.FILE_TYPE.None, c.GrpName);
                                        lstLogInStrErrMsg.AddRange(lstLogInAttrCheck);
                                    }
                                    // プロパティセット定義獲得成功時、データ型とDWG上のオブジェクトの整合性チェック
                                    if (c.DictTplSheetAndData != null && c.DictTplSheetAndData.Count > 0 &&
                                        c.DictAttrTypeAndCondDatas != null && c.DictAttrTypeAndCondDatas.Count > 0)
                                    {
                                        foreach (var AttDatas in c.DictAttrTypeAndCondDatas)
                                        {
                                            // 対象オブジェクト取得
                                            if (!GetTargetObjTypes(AttDatas.Value, out var lstTargetObjTypes)
                                                || !c.DictTplSheetAndData.ContainsKey(AttDatas.Key))
                                            {
                                                continue;
                                            }
                                            var tplSheetDatas = c.DictTplSheetAndData[AttDatas.Key].Item1;
                                            if (tplSheetDatas != null && tplSheetDatas.Count > 0)
                                            {
                                                foreach (var data in tplSheetDatas)
                                                {
                                                    // Each template row's data type must be allowed for
                                                    // at least the object types the condition targets,
                                                    // otherwise a log names the attribute and data type.
                                                    if (!DataCheck.IsCorrect_TargetObjTypes_DataType(data, lstTargetObjTypes))
                                                    {
                                                        log = new Log()
                                                        {
                                                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                                            FileName = c.DefFileName,
                                                            FileType = FILE_TYPE.ProSetDef,
                                                            InfoHeader = data.InfoHeader,
                                                            AttrType = AttDatas.Key,
                                                            AttrName = data.AttrName,
                                                            ErrMsg = $"属性種別[{AttDatas.Key}]の属性付与条件に、" +
                                                                     $"データタイプ[{data.GetStrDataType()}]の" +
                                                                     $"対象オブジェクト型が含まれていません。"
                                                        };
                                                        lstLogInStrErrMsg.Add(log);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // リストに追加
                                    ctrlDatas.Add(c);
                                }
                            }
                            finally { f.UpdatePrgValue(); }
                        }
                    }
                }
                else
                {
                    // Re-assign data with no readable entry cannot be repaired here, so the load
                    // stops and the message points to re-exporting it.
                    if (outCtrlDatas.Count < 1)
                    {
                        ShowErrMsg("コントロールファイルの、属性情報ファイルに関する情報が全行" +
                                   "読み込めませんでした。\r\n" +
                                   "対象コントロールファイルは読み込めません。\r\n" +
                                   "属性確認機能で再付与データの再出力を行ってください。", this);
                        return false;
                    }
                    // Re-assign control files must sit in the re-assign data folder for this
                    // drawing; the helper builds the message on failure.
                    if (!CheckSelCtrlDirIsInReasgDataFolder(DocInfo.strDocDir, strCtrlPath, out strErrMsg))
                    {
                        ShowErrMsg(strErrMsg, this);
                        bSuccessLogOnSb = false;
                        return false;
                    }
                    // The condition path is taken exactly as stored, and is not replaced with a
                    // default path in this branch.
                    strAssignCondPath = condData.strCondpath;

                    // 存在確認
                    List<string> lstExtServiceFileInfo = new List<string>();
                    foreach (CtrlData_CreateCtrl c in outCtrlDatas)
                    {
                        // excel以外でパスが正しいかどうか
                        if (!string.IsNullOrEmpty(c.InfoPath))
                        {
                            lstExtServiceFileInfo.Add(c.InfoPath);
                            if (!string.IsNullOrEmpty(c.DefRelPath)) { lstExtServiceFileInfo.Add(c.DefPath); }
                        }
                    }
                    if (lstExtServiceFileInfo.Count > 0)
                    {
                        // 属性付与条件ファイルの全データを取得、存在確認
                        var dictCondData_TypeAndInfo = new Dictionary<string, (Dictionary<string, List<AssignCondData>> condData
                                                                           , ASSIGN_COND_TYPE condType
                                                                           , (string strProSetDefName, string strProDefName) defInfo)>();

                        if (!string.IsNullOrEmpty(condData.strCondpath))
                        {
                            if (!ExcelIO.CheckFileOpen(condData.strCondpath, out strErrMsg))
                            {
                                ShowErrMsg(strErrMsg, this);
                                bSuccessLogOnSb = false;
                                return false;
                            }
                            switch (ExcelIO.ImportExcelAllSheets(f, condData.strCondpath
                                                                     , out var dictSheetAndData
                                                                     , out strErrMsg))
                            {
                                case -1:
                                    ShowErrMsg(strErrMsg, this);
                                    bSuccessLogOnSb = false;
                                    this.DialogResult = DialogResult.Abort;
                                    return false;
                                // Unlike normal data, a condition workbook that cannot be read
                                // ends the re-assign load with a logged error.
                                case 0:
                                    log = new Log()
                                    {
                                        FileType = FILE_TYPE.Ctrl,
                                        RowNum = condData.nRowNum,
                                        ErrMsg = strErrMsg
                                    };
                                    lstLogInStrErrMsg.Add(log);
                                    bMustFailLog = false;
                                    return false;
                                default:
                                    // The parsed sheets go straight into the lookup dictionary; no
                                    // property-set check against the drawing and no sheet deletion
                                    // happen in this branch.
                                    DataConv.GetAssignCondDatas(
                                        dictSheetAndData
                                        , xmlData, bIsReasgData, true
                                        , out dictCondData_TypeAndInfo
                                        , out var lstLogInStrErrProDefAndPro);
                                    if (lstLogInStrErrProDefAndPro.Count > 0)
                                    {
                                        lstLogInStrErrMsg.AddRange(lstLogInStrErrProDefAndPro);
                                    }
                                    break;
                            }
                        }
                        // 各excelファイルの全sheetを取得
                        switch (ExcelIO.ImportExcelAllBooks(f, lstExtServiceFileInfo, out var dictAllBook,
                                                            out var strDictErrorListAndDefPathErrMsg))
                        {
                            case -2:
                                ShowErrMsg(strDictErrorListAndDefPathErrMsg.Last().Value, this);
                                bSuccessLogOnSb = false;
                                this.DialogResult = DialogResult.Abort;
                                return false;
                            case -1:
                                lstLogInStrErrMsg.Add(new Log()
                                {
                                    ErrMsg = $"属性情報ファイル・プロパティセット定義ファイルの読み込み時に、" +
                                             $"{strDictErrorListAndDefPathErrMsg.Last().Value}"
                                });
                                bMustFailLog = true;
                                return false;
                            case 0:
                                foreach (var errorList in strDictErrorListAndDefPathErrMsg)
                                {
                                    string strPath = errorList.Key;
                                    log = new Log()
                                    {
                                        FileType = FILE_TYPE.Ctrl,
                                        RowNum = outCtrlDatas.FirstOrDefault(c => c.InfoPath == strPath ||
                                                                                  c.DefPath == strPath).RowNum,
                                        ErrMsg = errorList.Value
                                    };
                                    lstLogInStrErrMsg.Add(log);
                                }
                                break;
                        }
                        if (dictAllBook.Count < 1)
                        {
                            log = new Log() { FileType = FILE_TYPE.Ctrl,
                                              ErrMsg = "すべての属性情報ファイル・プロパティセット定義ファイルが読み込めませんでした。" };
                            lstLogInStrErrMsg.Add(log);
                        }

                        f.InitPrgValue(outCtrlDatas.Count);
                        foreach (CtrlData_CreateCtrl c in outCtrlDatas)
                        {
                            try
                            {
                                f.PrgAction = $"属性情報ファイル[{c.InfoFileName}]の" +
                                              $"属性付与条件ファイル・属性情報ファイル・プロパティセット定義ファイルのデータを" +
                                              $"確認しています。";
                                // 属性情報ファイルのシートを取得
                                if (dictAllBook.ContainsKey(c.InfoPath))
                                {
                                    // 属性情報
                                    List<string> lstKeyList = new List<string>();
                                    // キーリスト
                                    if (!dictAllBook[c.InfoPath].ContainsKey("キーリスト"))
                                    {
                                        log = new Log()
                                        {
                                            CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                            FileName = c.InfoFileName,
                                            FileType = FILE_TYPE.AttrInfo,
                                            ErrMsg = "属性情報ファイルにシート[キーリスト]がありません。"
                                        };
                                        lstLogInStrErrMsg.Add(log);
                                    }
                                    else
                                    {
                                        // The sheet is read from the first data position in
                                        // PubDefine.InfoSheetFirst, and its values become
                                        // lstKeyList.
                                        switch (DataConv.GetInfoHeaders(xmlData,
                                                                        dictAllBook[c.InfoPath]["キーリスト"],
                                                                        "キーリスト",
                                                                        PubDefine.InfoSheetFirst,
                                                                        bIsReasgData,
                                                                        out lstKeyList,
                                                                        out var lstLogInKeyLstDataConv))
                                        {
                                            case -1:
                                                ShowErrMsg(c.InfoFileName + "：\n\r" +
                                                           lstLogInKeyLstDataConv.Last().ErrMsg, this);
                                                bSuccessLogOnSb = false;
                                                return false;
                                            case 0:
                                                LogMethod.ChangeAll(lstLogInKeyLstDataConv, Log.CORRECT_FORM.None,
                                                                    c.InfoFileName);
                                                lstLogInStrErrMsg.AddRange(lstLogInKeyLstDataConv);
                                                break;
                                            default:
                                                if (lstLogInKeyLstDataConv.Count > 0)
                                                {
                                                    LogMethod.ChangeAll(lstLogInKeyLstDataConv, Log.CORRECT_FORM.None,
                                                                        c.InfoFileName);
                                                    lstLogInStrErrMsg.AddRange(lstLogInKeyLstDataConv);
                                                }
                                                break;
                                        }
                                        // The key-list sheet is removed from the workbook data so
                                        // the header read below does not take it for an
                                        // attribute-type sheet.
                                        dictAllBook[c.InfoPath].Remove("キーリスト");
                                    }

                                    // 各属性種別定義
                                    // リストのヘッダー取得
                                    switch (DataConv.GetHeadersOnInfoSheet(xmlData, dictAllBook[c.InfoPath],
                                                                           bIsReasgData,
                                                                           out var dictInfoSheetAndHeaders,
                                                                           out var lstLogInInfoDataConv))
                                    {
                                        case -1:
                                            ShowErrMsg(c.InfoFileName + "：\n\r" +
                                                       lstLogInInfoDataConv.Last().ErrMsg, this);
                                            bSuccessLogOnSb = false;
                                            return false;
                                        case 0:
                                            LogMethod.ChangeAll(lstLogInInfoDataConv, Log.CORRECT_FORM.None,
                                                                c.InfoFileName);
                                            lstLogInStrErrMsg.AddRange(lstLogInInfoDataConv);
                                            continue;
                                        default:
                                            if (lstLogInInfoDataConv.Count > 0)
                                            {
                                                LogMethod.ChangeAll(lstLogInInfoDataConv, Log.CORRECT_FORM.None,
                                                                    c.InfoFileName);
                                                lstLogInStrErrMsg.AddRange(lstLogInInfoDataConv);
                                            }
                                            break;
                                    }

                                    // プロパティセット定義
                                    List<LstSheetData> lstSheetDatas = null;
                                    Dictionary<string, (List<TplSheetData>, (int, int))> dictTplSheetAndData = null;
                                    // 読み込み成功時
                                    if (dictAllBook.ContainsKey(c.DefPath))
                                    {
                                        if (!DataConv.GetProSetDefDatas_Ctrl(xmlData, dictAllBook[c.DefPath],
                                                                             dictInfoSheetAndHeaders,
                                                                             bIsReasgData,
                                                                             out lstSheetDatas,
                                                                             out dictTplSheetAndData,
                                                                             out var lstLogInDefDataConv))
                                        {
                                            LogMethod.ChangeAll(lstLogInDefDataConv, Log.CORRECT_FORM.None,
                                                                c.DefFileName);
                                            lstLogInStrErrMsg.AddRange(lstLogInDefDataConv);
                                        }
                                    }
                                    // 読み込み失敗時はデフォルトデータ
                                    else { GetDefaultProSetDefData(dictInfoSheetAndHeaders, out lstSheetDatas,
                                                                   out dictTplSheetAndData); }
                                    // 属性種別の対応チェック
                                    for (int i = 0; i < lstSheetDatas.Count; i++)
                                    {
                                        string strAttrType = lstSheetDatas[i].AttrType;
                                        if (!lstKeyList.Contains(strAttrType))
                                        {
                                            log = new Log()
                                            {
                                                CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                                FileName = c.InfoFileName,
                                                FileType = FILE_TYPE.AttrInfo,
                                                SheetName = "キーリスト",
                                                ErrMsg = $"属性情報ファイルのキーリストシートに" +
                                                         $"属性種別[{strAttrType}]がありません。"
                                            };
                                            lstLogInStrErrMsg.Add(log);
                                            lstSheetDatas.RemoveAt(i);
                                            i--;
                                            if (dictTplSheetAndData.ContainsKey(strAttrType))
                                            {
                                                dictTplSheetAndData.Remove(strAttrType);
                                            }
                                        }
                                    }
                                    // The reverse direction is only logged: a key-list type
                                    // without template data stays in the key list and nothing is
                                    // added for it.
                                    foreach (string attr in lstKeyList)
                                    {
                                        if (!dictTplSheetAndData.ContainsKey(attr))
                                        {
                                            log = new Log()
                                            {
                                                CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                                FileName = c.InfoFileName,
                                                FileType = FILE_TYPE.AttrInfo,
                                                SheetName = "キーリスト",
                                                ErrMsg = $"属性情報ファイルのキーリストシートにある属性種別" +
                                                         $"[{attr}]がプロパティセット定義ファイルにありません。"
                                            };
                                            lstLogInStrErrMsg.Add(log);
                                        }
                                    }
                                    // 値代入
                                    c.LstSheetDatas = lstSheetDatas;
                                    c.DictTplSheetAndData = dictTplSheetAndData;
                                    // 対象属性付与条件データ
                                    if (string.IsNullOrEmpty(c.GrpName))
                                    {
                                        log = new Log()
                                        {
                                            CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                            FileType = FILE_TYPE.Ctrl,
                                            RowNum = c.RowNum,
                                            ErrMsg = $"属性情報ファイル[{c.InfoFileName}]のグループ名が取得できなかったため、" +
                                                     $"属性付与条件ファイルの対象シートデータが取得できません。"
                                        };
                                        lstLogInStrErrMsg.Add(log);
                                    }
                                    else
                                    {
                                        if (!dictCondData_TypeAndInfo.ContainsKey(c.GrpName))
                                        {
                                            log = new Log()
                                            {
                                                CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                                FileType = FILE_TYPE.AssignCond,
                                                SheetName = c.GrpName,
                                                ErrMsg = $"対象グループ[{c.GrpName}]の属性付与条件が未設定です。"
                                            };
                                            lstLogInStrErrMsg.Add(log);
                                        }
                                        else
                                        {
                                            c.DictAttrTypeAndCondDatas = dictCondData_TypeAndInfo[c.GrpName].condData;
                                            c.AssignCondType = dictCondData_TypeAndInfo[c.GrpName].condType;
                                            c.AssignCondDefInfo = dictCondData_TypeAndInfo[c.GrpName].defInfo;
                                            c.CondSheetName = c.GrpName;
                                        }
                                    }
                                    // 属性種別が二つのファイル間で一緒のは一つ以上か
                                    if (c.DictAttrTypeAndCondDatas != null
                                        && c.DictAttrTypeAndCondDatas.Count > 0
                                        && !DataConv.CheckDiffsInfoAndAssignCond(new List<string>(dictInfoSheetAndHeaders.Keys),
                                                                                 new List<string>(c.DictAttrTypeAndCondDatas.Keys),
                                                                                 out var lstLogInAttrCheck))
                                    {
                                        LogMethod.ChangeAll(lstLogInAttrCheck, Log.CORRECT_FORM.None, "", Log.FILE_TYPE.None, c.GrpName);
                                        lstLogInStrErrMsg.AddRange(lstLogInAttrCheck);
                                    }
                                    // リストに追加
                                    ctrlDatas.Add(c);
                                }
                            }
                            finally { f.UpdatePrgValue(); }
                        }
                    }
                    // どうしても対象のファイルを読み込めない場合は、処理を続行できないため
                    if (ctrlDatas.Count < 1)
                    {
                        // Re-assign data with no usable entry cannot be shown, so a mandatory-fail
                        // log ends the load.
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                            FileType = FILE_TYPE.Ctrl,
                            ErrMsg = "各ファイルに不備があり、属性情報ファイルの関連情報が読み込めなかったため、" +
                                     "対象コントロールファイル(再付与データ)は読み込めません。"
                        };
                        lstLogInStrErrMsg.Add(log);
                        bMustFailLog = true;
                        return false;
                    }
                }
            }
            catch
            {
                // Any exception during the load shows one message, writes no log and closes the
                // dialog with Abort.
                ShowErrMsg("コントロールファイル読み込み処理中にエラーが発生しました。", this);
                bSuccessLogOnSb = false;
                this.DialogResult = DialogResult.Abort;
                return false;
            }
            finally
            {
                // The finally block always closes the progress form and then handles the log,
                // whether the try returned true, false or threw.
                if (f != null) { f.CloseForm(); }
                // The log lives in a fixed-name file in the drawing's folder tree; when its path
                // cannot be found the import is made to return false through bCloseForm.
                if (!LogMethod.GetLogPath(DocInfo.strDocDir, "コントロールファイル作成・修正コマンドログ.txt",
                                          out string strLogPath, out strErrMsg))
                {
                    ShowErrMsg(strErrMsg, this);
                    bCloseForm = true;
                    bSuccessLogOnSb = false;
                }
                else
                {
                    // The previous log is deleted every time, so the file holds only this run's
                    // messages, and no file remains when there were no messages.
                    Common.DeleteFile(strLogPath);
                    // Messages already shown in a message box set bSuccessLogOnSb false, so the
                    // log file is written only for runs that ended through the log.
                    if (bSuccessLogOnSb && lstLogInStrErrMsg.Count > 0)
                    {
                        // The grouped log carries the abort text when bMustFailLog is set, plus
                        // the re-assign flag and the control and condition paths for its heading.
                        List<List<Log>> lstLstLogs = LogMethod.GetLstLogs(lstLogInStrErrMsg, bMustFailLog,
                                                                          $"読み込み処理を中断しました。",
                                                                          bIsReasgData,
                                                                          strCtrlPath, strAssignCondPath);
                        // -1 from writing the log closes the dialog and fails the import; 0 only
                        // shows the error; a positive count shows where the log was written.
                        switch (LogMethod.OutputLog(strLogPath, lstLstLogs, out int nCnt, out strErrMsg))
                        {
                            case -1:
                                ShowErrMsg(strErrMsg, this);
                                bSuccessLogOnSb = false;
                                this.DialogResult = DialogResult.Abort;
                                bCloseForm = true;
                                break;
                            case 0:
                                ShowErrMsg(strErrMsg, this);
                                bSuccessLogOnSb = false;
                                break;
                            default:
                                ShowLogExportMsg(this, GetLogExportMsg(LogMethod.ACTION.ImportCtrlFile,
                                                                       nCnt), strLogPath);
                                break;
                        }
                    }
                }
            }
            // This is reached only when the try did not return; a log failure in finally still
            // makes the import return false.
            if (bCloseForm)
            {
                return false;
            }
            Cursor.Current = Cursors.WaitCursor;
            // Fields are assigned only here, after every check, so a failed import leaves the form
            // in the empty state set by InitForm.
            this.XmlData = xmlData;
            CurDir = strDir;
            CtrlPath = strCtrlPath;
            CtrlDatas = ctrlDatas;
            AssignCondPath = strAssignCondPath;
            IsReasgData = bIsReasgData;

            // 右側の編集領域を使用可能にする
            ChangeEnabledOfInfoFileNameLstCtrls(true);

            if (CtrlDatas.Count > 0)
            {
                foreach (var c in CtrlDatas) { lst_InfoFileName.Items.Add(c.InfoFileName); }
                // Selecting the first item raises SelectedIndexChanged, which fills the right-hand
                // panel for that entry.
                lst_InfoFileName.SelectedIndex = 0;
                ChangeEnabledOfGrpDetailedInfo(true);
            }
            ChangeEnabled_Reasg();
            Cursor.Current = Cursors.Default;
            return true;
        }
        /// <summary>
        /// プロパティセット定義ファイルの関連情報が取得できなかったときの処理
        /// </summary>
        /// <param name="dictInfoSheetAndHeaders">属性情報ファイルのKV(属性種別・ヘッダーリスト)</param>
        /// <param name="lstSheetDatas">プロパティセット定義の管理シートのデフォルトデータ</param>
        /// <param name="dictTplSheetAndData">プロパティセット定義のテンプレートシートのデフォルトデータ</param>
        private void GetDefaultProSetDefData(Dictionary<string, List<string>> dictInfoSheetAndHeaders,
                                             out List<LstSheetData> lstSheetDatas,
                                             out Dictionary<string, (List<TplSheetData>, (int, int))> dictTplSheetAndData)
        {
            // データを取得できない場合はデフォルトデータで生成
            lstSheetDatas = new List<LstSheetData>();
            // One list row with branch number 0 and one template built from the headers is made
            // per info sheet; headers {A: [h1, h2], B: [h3]} give two rows and two template
            // entries.
            dictTplSheetAndData = new Dictionary<string, (List<TplSheetData>, (int, int))>();
            foreach (var infoSheet in dictInfoSheetAndHeaders)
            {
                string strAttType = infoSheet.Key;
                lstSheetDatas.Add(new LstSheetData() { AttrType = strAttType, BranchNum = 0 });
                List<TplSheetData> tplSheetDatas = DataConv.GetDefaultTplSheetDatas(infoSheet.Value);
                // Each template is paired with PubDefine.InfoSheetFirst as its start position, the
                // same constant used when the key-list sheet is read.
                dictTplSheetAndData.Add(strAttType, (tplSheetDatas, PubDefine.InfoSheetFirst));
            }
        }
        /// <summary>
        /// Adds one or more info workbooks from the control file's folder; each file is checked,
        /// read, given default property-set data and appended, and skipped files are reported in
        /// the log.
        /// </summary>
        private void btn_Add_Click(object sender, EventArgs e)
        {
            // エラーメッセージ置き場
            string strErrMsg = "";

            try
            {
                // ファイルの取得
                if (!SelectExcelFiles(this, DocInfo.strDocDir, "属性情報ファイルを選択してください。",
                                      out string[] strInfoFilePath)) { return; }

                // プログレスバー表示
                FormProgress f = null;
                // エラー一時保存依存
                List<Log> lstLogInStrErrMsg = new List<Log>();
                Log log = null;
                bool bMustFailLog = false;
                bool bSuccessLogOnSb = true;
                try
                {
                    // 読み込み可能なファイル
                    List<string> lstAbleReadFile = new List<string>();
                    // 読み込みファイルのチェック
                    foreach (string strFilePath in strInfoFilePath)
                    {
                        // A path with characters that fail the check stops the whole add with a
                        // message, not just that file, and no log is written.
                        if (!CheckPathChar(strFilePath, out strErrMsg))
                        {
                            ShowErrMsg(strErrMsg, this);
                            bSuccessLogOnSb = false;
                            return;
                        }
                        // ファイルの保存場所のチェック
                        if (!IsSameDir(strFilePath, CtrlPath, false, false))
                        {
                            strErrMsg = $"コントロールファイルと異なるディレクトリの属性情報ファイルは" +
                                        $"追加できません。";
                        }
                        else if (
                            // ファイルパスの長さ制限チェック
                            !CheckExcelPathLength(strFilePath, out strErrMsg))
                        {
                        }
                        // 同名の属性情報ファイルが既に項目にあるかどうかをチェック
                        else if (lst_InfoFileName.Items.Contains(Path.GetFileName(strFilePath)))
                        {
                            strErrMsg = "同名の属性情報ファイルが既に項目に存在します。";
                        }
                        else if (
                            // ファイルが開かれていないかどうかをチェック
                            !ExcelIO.CheckFileOpen(strFilePath, out strErrMsg)
                            // 属性定義ファイルパスの取得
                            || !ExcelIO.GetProSetDefPath(CurDir, Path.GetFileName(strFilePath),
                                                         out string strProSetDefPath,
                                                         out strErrMsg)
                            || !CheckExcelPathLength(strProSetDefPath, out strErrMsg))
                        {
                        }
                        // A file is accepted only when strErrMsg ends up empty, so every check in
                        // the chain must leave it empty when it passes.
                        if (!string.IsNullOrEmpty(strErrMsg))
                        {
                            log = new Log()
                            {
                                FileName = Path.GetFileName(strFilePath),
                                FileType = FILE_TYPE.AttrInfo,
                                ErrMsg = strErrMsg + $"対象属性情報ファイル[{Path.GetFileName(strFilePath)}]" +
                                                     $"の追加はスキップされました。"
                            };
                            lstLogInStrErrMsg.Add(log);
                            continue;
                        }
                        lstAbleReadFile.Add(strFilePath);
                    }
                    // When every selected file was rejected, the reasons already in the log are
                    // written with the mandatory-fail heading.
                    if (lstAbleReadFile.Count < 1)
                    {
                        lstLogInStrErrMsg.Add(new Log() { ErrMsg = $"読み込み可能な属性情報ファイルがありません。" });
                        bMustFailLog = true;
                        return;
                    }

                    f = new FormProgress(false);
                    f.Show(this);

                    // -2 shows the last error and closes the dialog; -1 ends with a mandatory-fail
                    // log; 0 logs each unreadable file as skipped.
                    switch (ExcelIO.ImportExcelAllBooks(f, lstAbleReadFile, out var dictAllBook,
                                                        out var strDictErrorListAndDefPathErrMsg))
                    {
                        case -2:
                            ShowErrMsg(strDictErrorListAndDefPathErrMsg.Last().Value, this);
                            bSuccessLogOnSb = false;
                            this.DialogResult = DialogResult.Abort;
                            return;
                        case -1:
                            lstLogInStrErrMsg.Add(new Log()
                            {
                                ErrMsg = $"{strDictErrorListAndDefPathErrMsg.Last().Value}"
                            });
                            bMustFailLog = true;
                            return;
                        case 0:
                            foreach (var errorList in strDictErrorListAndDefPathErrMsg)
                            {
                                log = new Log()
                                {
                                    FileName = Path.GetFileName(errorList.Key),
                                    FileType = FILE_TYPE.AttrInfo,
                                    ErrMsg = errorList.Value + $"対象属性情報ファイル[{Path.GetFileName(errorList.Key)}]の" +
                                                               $"追加はスキップされました。"
                                };
                                lstLogInStrErrMsg.Add(log);
                            }
                            break;
                    }
                    if (dictAllBook.Count < 1)
                    {
                        lstLogInStrErrMsg.Add(new Log()
                        {
                            ErrMsg = $"すべての属性情報ファイルが読み込めませんでした。"
                        });
                        bMustFailLog = true;
                        return;
                    }
                    // One progress step per workbook that was read, taken in finally even for
                    // skipped files.
                    f.InitPrgValue(dictAllBook.Count);
                    f.PrgAction = "属性情報ファイルのデータを確認しています。";
                    string strFirstAddedInfoFileName = "";
                    foreach (var infoBook in dictAllBook)
                    {
                        try
                        {
                            string strInfoPath = infoBook.Key;
                            string strAppendix = $"対象属性情報ファイル[{strInfoPath}]の" +
                                                 $"追加はスキップされました。";
                            // 追加する属性情報ファイル間のファイル名の重複チェック
                            if (lst_InfoFileName.Items.Contains(Path.GetFileName(strInfoPath)))
                            {
                                log = new Log()
                                {
                                    FileName = Path.GetFileName(strInfoPath),
                                    FileType = FILE_TYPE.AttrInfo,
                                    ErrMsg = "追加する属性情報ファイル間でファイル名が重複しています。" + strAppendix
                                };
                                lstLogInStrErrMsg.Add(log);
                                continue;
                            }
                            // 属性情報
                            // リストのヘッダー取得
                            switch (DataConv.GetHeadersOnInfoSheet(this.XmlData, infoBook.Value,
                                                                   IsReasgData,
                                                                   out var dictInfoSheetAndHeaders,
                                                                   out var lstbookLogInInfoSheetErrMsg))
                            {
                                case -1:
                                    log = lstbookLogInInfoSheetErrMsg.Last();
                                    log.FileName = Path.GetFileName(strInfoPath);
                                    log.ErrMsg += strAppendix;
                                    lstLogInStrErrMsg.Add(log);
                                    continue;
                                case 0:
                                    LogMethod.ChangeAll(lstbookLogInInfoSheetErrMsg, Log.CORRECT_FORM.None,
                                                        Path.GetFileName(strInfoPath));
                                    // The skip notice is appended to the last message so the log
                                    // ends with what happened to this file.
                                    lstbookLogInInfoSheetErrMsg.Last().ErrMsg += strAppendix;
                                    lstLogInStrErrMsg.AddRange(lstbookLogInInfoSheetErrMsg);
                                    continue;
                                default:
                                    if (lstbookLogInInfoSheetErrMsg.Count > 0)
                                    {
                                        LogMethod.ChangeAll(lstbookLogInInfoSheetErrMsg, Log.CORRECT_FORM.None,
                                                            Path.GetFileName(strInfoPath));
                                        lstLogInStrErrMsg.AddRange(lstbookLogInInfoSheetErrMsg);
                                    }
                                    break;
                            }
                            // プロパティセット定義
                            // 属性情報に合ったデータを取得
                            GetDefaultProSetDefData(dictInfoSheetAndHeaders, out List<LstSheetData> lstSheetDatas
                                                   , out var dictTplSheetAndData);
                            // ファイルパスの取得
                            ExcelIO.GetProSetDefPath(CurDir, Path.GetFileName(strInfoPath), out string
                                                     strDefPath, out string strDefRelPath);
                            // コントロールデータインスタンス生成
                            CtrlData_CreateCtrl ctrlData = new CtrlData_CreateCtrl();
                            // SetInfoFileName is given a copy of the current entries, so it can
                            // see the other entries without changing the list.
                            ctrlData.SetInfoFileName(Path.GetFileName(strInfoPath)
                                                    , new List<CtrlData>(CtrlDatas), out string strDefFileName);
                            // 値代入
                            ctrlData.InfoPath = strInfoPath;
                            ctrlData.LstSheetDatas = lstSheetDatas;
                            ctrlData.DictTplSheetAndData = dictTplSheetAndData;
                            ctrlData.DefPath = strDefPath;

                            // リストに追加
                            CtrlDatas.Add(ctrlData);
                            lst_InfoFileName.Items.Add((ctrlData).InfoFileName);
                            HasUnsavedData = true;

                            // 先頭に入っていた名前の属性情報ファイルにフォーカスを合わせる処理を行う
                            if (string.IsNullOrEmpty(strFirstAddedInfoFileName))
                            {
                                strFirstAddedInfoFileName = ctrlData.InfoFileName;
                            }
                        }
                        finally { f.UpdatePrgValue(); }
                    }
                    if (!string.IsNullOrEmpty(strFirstAddedInfoFileName))
                    {
                        // Setting SelectedIndex raises SelectedIndexChanged, which loads the
                        // chosen entry into the panel.
                        lst_InfoFileName.SelectedIndex = lst_InfoFileName.Items.IndexOf(strFirstAddedInfoFileName);
                    }
                    ChangeEnabledOfGrpDetailedInfo(true);
                }
                finally
                {
                    // プログレスバー終了処理
                    if (f != null) { f.CloseForm(); }
                    // ログ取得
                    if (!LogMethod.GetLogPath(DocInfo.strDocDir, "コントロールファイル作成・修正コマンドログ.txt",
                                              out string strLogPath, out strErrMsg))
                    {
                        ShowErrMsg(strErrMsg, this);
                    }
                    else
                    {
                        Common.DeleteFile(strLogPath);
                        if (bSuccessLogOnSb && lstLogInStrErrMsg.Count > 0)
                        {
                            List<List<Log>> lstLstLogs = LogMethod.GetLstLogs(lstLogInStrErrMsg, bMustFailLog,
                                                                              $"読み込み処理を中断しました。",
                                                                              false);
                            switch (LogMethod.OutputLog(strLogPath, lstLstLogs, out int nCnt,
                                                        out strErrMsg))
                            {
                                case -1:
                                    ShowErrMsg(strErrMsg, this);
                                    this.DialogResult = DialogResult.Abort;
                                    break;
                                case 0:
                                    ShowErrMsg(strErrMsg, this);
                                    break;
                                default:
                                    ShowLogExportMsg(this, GetLogExportMsg(LogMethod.ACTION.ImportInfoFile,
                                                                           nCnt), strLogPath);
                                    break;
                            }
                        }
                    }
                    // The wait cursor is reset in finally so it is cleared on every path out of
                    // the add.
                    Cursor.Current = Cursors.Default;
                }
            }
            catch
            {
                // Unexpected exceptions show one message and close the dialog with Abort.
                ShowErrMsg("属性情報ファイル読み込み処理中にエラーが発生しました。", this);
                this.DialogResult = DialogResult.Abort;
            }
        }
        /// <summary>
        /// These six controls are switched together: they are usable only while a control file is
        /// open.
        /// </summary>
        private void ChangeEnabledOfInfoFileNameLstCtrls(bool bState)
        {
            // 属性情報ファイル一覧リストと関連コントロールを使用可能にする
            lbl_InfoFileNameLst.Enabled = bState;
            lst_InfoFileName.Enabled = bState;
            btn_Add.Enabled = bState;
            btn_Delete.Enabled = bState;
            btn_CreateKeyLstTpl.Enabled = bState;
            btn_Save.Enabled = bState;
        }
        /// <summary>
        /// Re-assign data is view-only apart from the detail dialogs: creating, copying, adding,
        /// deleting, template output, saving and editing conditions or group names are all blocked.
        /// </summary>
        private void ChangeEnabled_Reasg()
        {
            btn_Copy.Enabled = !IsReasgData;
            btn_CreateNew.Enabled = !IsReasgData;
            btn_Add.Enabled = !IsReasgData;
            btn_Delete.Enabled = !IsReasgData;
            txt_GrpName.ReadOnly = IsReasgData;
            grp_MngAssignCond.Enabled = !IsReasgData;
            btn_CreateKeyLstTpl.Enabled = !IsReasgData;
            btn_Save.Enabled = !IsReasgData;
        }
        private void ChangeEnabledOfGrpDetailedInfo(bool bState)
        {
            grp_DetailedInfo_InfoFile.Enabled = bState;
        }
        /// <summary>
        /// Removes the selected entry from both CtrlDatas and the list box and marks the form as
        /// changed.
        /// </summary>
        private void btn_Delete_Click(object sender, EventArgs e)
        {
            try
            {
                // 全項目の削除を許可しない
                if (IsReasgData && lst_InfoFileName.Items.Count <= 1)
                {
                    ShowErrMsg("現在読み込まれているコントロールファイルは再付与データのため、" +
                               "属性情報ファイル名一覧から全項目を削除することはできません。", this);
                    return;
                }
                else if (lst_InfoFileName.SelectedIndex < 0)
                {
                    ShowErrMsg($"削除する項目を選択してください。", this);
                    return;
                }
                // The entry is removed from CtrlDatas while the item is still selected, because
                // SelCtrlData finds it through the selected name.
                CtrlDatas.Remove(SelCtrlData);
                // Reset before the item is removed, so if the removal changes the selection the
                // handler does not copy the group-name text onto whatever entry now sits at the
                // old index.
                SelIndex_LstInfoFileName = -1;
                lst_InfoFileName.Items.RemoveAt(lst_InfoFileName.SelectedIndex);
                HasUnsavedData = true;
            }
            catch
            {
                ShowErrMsg("想定外のエラーが発生しました。", this);
                this.DialogResult = DialogResult.Abort;
            }
        }
        /// <summary>
        /// All selection changes, including those set in code, go through
        /// SelectedIndexChanged_InfoFile.
        /// </summary>
        private void lst_InfoFileName_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedIndexChanged_InfoFile();
        }
        /// <summary>
        /// 属性情報ファイル一覧リストのアイテム選択後の処理
        /// </summary>
        private void SelectedIndexChanged_InfoFile()
        {
            // フォーム表示初期化
            if (SelIndex_LstInfoFileName > -1)
            {
                // The group name typed for the previously shown entry is written back only here;
                // there is no data binding, so switching entries is what stores the text.
                CtrlData_CreateCtrl c = GetCtrlData(lst_InfoFileName.Items[SelIndex_LstInfoFileName].ToString());
                c.GrpName = txt_GrpName.Text;
                ChangeEnabledOfGrpDetailedInfo(false);
                SelIndex_LstInfoFileName = -1;
            }
            // The panel is cleared and disabled before the new entry is shown, so it stays empty
            // when nothing is selected.
            InitRightOnForm();
            // 選択されていないときはスルー
            if (lst_InfoFileName.SelectedIndex < 0) { return; }
            // The text is set while the box has no focus, so TextChanged does not mark the form as
            // changed.
            txt_GrpName.Text = SelCtrlData.GrpName;
            if (SelCtrlData.LstSheetDatas != null)
            {
                foreach (LstSheetData d in SelCtrlData.LstSheetDatas)
                {
                    // The grid has the one column 属性種別: .NET drops the values past it, Mono throws for them.
                    dgv_AttrTypeInfo.Rows.Add(d.AttrType);
                }
            }
            dgv_AttrTypeInfo.ChangeLastColWidth();
            // Condition text boxes and radio buttons are filled for the new entry, then the panel
            // is enabled.
            SetTxtInGrpAssignTargtCond();
            ChangeEnabledOfGrpDetailedInfo(true);
            // Remembered so the next selection change or flush writes the group-name text back to
            // this entry.
            SelIndex_LstInfoFileName = lst_InfoFileName.SelectedIndex;
        }
        /// <summary>
        /// The grid only lists attribute types; every selection is cleared at once, so no row ever
        /// stays highlighted.
        /// </summary>
        private void dgv_AttrTypeInfo_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // 選択を解除
                dgv_AttrTypeInfo.ClearSelection();
            }
            catch
            {
                ShowErrMsg("想定外のエラーが発生しました。", this);
                this.DialogResult = DialogResult.Abort;
            }
        }
        /// <summary>
        /// 属性付与条件のテキストボックスへの出力
        /// </summary>
        private void SetTxtInGrpAssignTargtCond()
        {
            // For re-assign data the condition boxes stay blank, as InitRightOnForm left them, and
            // the radio buttons are not synchronised.
            if (IsReasgData) { return; }
            txt_TargetLyr.Text = "";
            txt_TargetObj_Lyr.Text = "";
            txt_ProSetDef.Text = "";
            txt_ProDef.Text = "";
            txt_TargetObj_Def.Text = "";
            // Setting the radio button raises CheckedChanged on the layer option, which enables
            // the boxes that match the stored condition type.
            CheckAssignCondTypeRdo();
            if (SelCtrlData.DictAttrTypeAndCondDatas == null || SelCtrlData.DictAttrTypeAndCondDatas.Count < 1) { return; }
            // Only the first attribute type's condition list is shown, taken in the dictionary's
            // enumeration order.
            List<AssignCondData> lstFirstCondDatas = SelCtrlData.DictAttrTypeAndCondDatas.First().Value;
            switch (SelCtrlData.AssignCondType)
            {
                case ASSIGN_COND_TYPE.Lyr:
                    // Layer names are joined with commas; for L1 then L2 the text goes from empty
                    // to L1 to L1,L2, and the first name that would push the text past the cap
                    // stops the loop, dropping it and all later names.
                    foreach (AssignCondData c in lstFirstCondDatas)
                    {
                        string strTempLyrArr = txt_TargetLyr.Text + $",{c.Lyr}";
                        if ((strTempLyrArr.Length - 1) > Define.nMaxLength) { break; }
                        txt_TargetLyr.Text = strTempLyrArr.TrimStart(',');
                    }
                    break;
                case ASSIGN_COND_TYPE.ProSetDef:
                    // For definition-type conditions the set and property names are shown only
                    // when the set name is non-empty; otherwise both boxes stay blank.
                    if (!string.IsNullOrEmpty(SelCtrlData.AssignCondDefInfo.Item1)
                        && !string.IsNullOrEmpty(SelCtrlData.AssignCondDefInfo.Item1))
                    {
                        txt_ProSetDef.Text = SelCtrlData.AssignCondDefInfo.Item1;
                        txt_ProDef.Text = SelCtrlData.AssignCondDefInfo.Item2;
                    }
                    break;
                default:
                    return;
            }
            // When no object types can be derived from the first condition list, the object-type
            // box is left blank.
            if (!GetTargetObjTypes(lstFirstCondDatas, out var lstTargetObjs)) { return; }
            string strTempTargetObjTypes = "";
            foreach (OBJ_TYPE o in lstTargetObjs)
            {
                // Object types are shown by their display names from the XML settings, joined with
                // commas under the same cap as the layer names.
                string strAddType = $",{ConvertObjType(XmlData, o)}";
                if ((strTempTargetObjTypes + strAddType).TrimStart(',').Length > Define.nMaxLength) { break; }
                strTempTargetObjTypes = (strTempTargetObjTypes + strAddType).TrimStart(',');
            }
            // The object-type text goes to the box of the matching condition type; other types set
            // neither box.
            switch (SelCtrlData.AssignCondType)
            {
                case ASSIGN_COND_TYPE.Lyr:
                    txt_TargetObj_Lyr.Text = strTempTargetObjTypes;
                    break;
                case ASSIGN_COND_TYPE.ProSetDef:
                    txt_TargetObj_Def.Text = strTempTargetObjTypes;
                    break;
            }
        }
        /// <summary>
        /// 属性情報ファイル名がstrInfoFileNameと一致するコントロールファイル情報を
        /// 見つける
        /// </summary>
        /// <param name="strInfoFileName">属性情報ファイル名</param>
        /// <returns>strInfoFileNameと一致するコントロールファイル情報</returns>
        private CtrlData_CreateCtrl GetCtrlData(string strInfoFileName)
        {
            // File names are unique in the list because adding rejects duplicates, so the first
            // match is the only one; a name not present gives null.
            return CtrlDatas.FirstOrDefault(c => c.InfoFileName == strInfoFileName);
        }
        /// <summary>
        /// Opens the attribute-type detail dialog on a copy of the selected entry and, on OK,
        /// replaces the entry with the dialog's result.
        /// </summary>
        private void btn_MngAttrItemInfo_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // グループ名のチェック
                if (!CheckTxtGrpName(out string strErrMsg))
                {
                    ShowErrMsg(strErrMsg, this);
                    return;
                }
                // An entry without a definition path gets one derived from CurDir and its
                // info-file name before the dialog opens, so the dialog has a file to create or
                // edit.
                if (string.IsNullOrEmpty(SelCtrlData.DefPath))
                {
                    if (!ExcelIO.GetProSetDefPath(CurDir, SelCtrlData.InfoFileName,
                                                  out string strDefPath, out strErrMsg))
                    {
                        ShowErrMsg(strErrMsg.InsertNewLineToMsg() + $"\r\nプロパティセット定義ファイルを" +
                                   $"作成できません。", this);
                        return;
                    }
                    if (!CheckExcelPathLength(strDefPath, out strErrMsg))
                    {
                        ShowErrMsg(strErrMsg + $"\r\nプロパティセット定義ファイルを" +
                                   $"作成できません。", this);
                        return;
                    }
                    else { SelCtrlData.DefPath = strDefPath; }
                }
                // The dialog works on a copy, so Cancel or any non-OK result leaves the stored
                // entry exactly as it was.
                using (FormMngAttrTypeInfo f = new FormMngAttrTypeInfo(this.Doc, DocInfo.strDocDir, this.XmlData,
                                                                       SelCtrlData.Copy(),
                                                                       IsReasgData))
                {
                    switch (f.ShowDialog(this))
                    {
                        case DialogResult.Abort:
                            this.DialogResult = DialogResult.Abort;
                            return;
                        case DialogResult.OK:
                            break;
                        default:
                            return;
                    }
                    // 本クラスの選択アイテム(属性情報ファイル名)のCtrlDataを第一引数に、
                    // 変更ありを代入
                    SelCtrlData = f.TargetCtrl;
                }
            }
            catch
            {
                ShowErrMsg("想定外のエラーが発生しました。", this);
                this.DialogResult = DialogResult.Abort;
            }
            finally { Cursor.Current = Cursors.Default; }
        }
        /// <summary>
        /// Opens the condition dialog that matches the radio selection, giving it clones of all
        /// entries and the index of the selected one; on OK the whole entry list is replaced.
        /// </summary>
        private void btn_SetConds_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // グループ名のチェック
                if (!CheckTxtGrpName(out string strErrMsg))
                {
                    ShowErrMsg(strErrMsg, this);
                    return;
                }
                // Every other entry with a group name is checked against the whole list, so the
                // dialog never opens while names collide.
                foreach (CtrlData_CreateCtrl c in CtrlDatas)
                {
                    if (c.InfoFileName != SelCtrlData.InfoFileName &&
                        !string.IsNullOrEmpty(c.GrpName) &&
                        !c.CheckGrpName(c.GrpName, new List<CtrlData>(CtrlDatas), out strErrMsg))
                    {
                        ShowErrMsg(strErrMsg, this);
                        return;
                    }
                }
                // 参照渡しに書き換えられてしまうためクローンを使う
                List<CtrlData_CreateCtrl> lstClone = new List<CtrlData_CreateCtrl>();
                foreach (CtrlData_CreateCtrl c in CtrlDatas)
                {
                    lstClone.Add(c.Copy());
                }
                // The radio button, not the stored condition type, decides which dialog opens, so
                // the user can switch an entry's condition type here.
                if (rdo_LyrType.Checked)
                {
                    using (FormAssignCondSetting f = new FormAssignCondSetting(this.Doc, DocInfo.strDocDir,
                                                                               this.XmlData,
                                                                               lstClone
                                                                               , lst_InfoFileName.SelectedIndex
                                                                               , AssignCondPath, this.Location
                                                                               , this.Size, out strErrMsg))
                    {
                        // The dialog constructor reports setup problems through strErrMsg; a
                        // non-empty message means the dialog is not shown.
                        if (!string.IsNullOrEmpty(strErrMsg))
                        {
                            ShowErrMsg(strErrMsg, this);
                            return;
                        }
                        switch (f.ShowDialog(this))
                        {
                            case DialogResult.Abort:
                                this.DialogResult = DialogResult.Abort;
                                return;
                            case DialogResult.OK:
                                break;
                            default:
                                // On cancel the radio buttons are set back to the stored condition
                                // type, undoing any switch the user made before opening the
                                // dialog.
                                CheckAssignCondTypeRdo();
                                return;
                        }
                        // The returned list replaces CtrlDatas as a whole, so any reference to the
                        // old entries no longer reaches the list.
                        CtrlDatas = f.CtrlDatas;
                    }
                }
                else
                {
                    using (FormAssignCondSetting_ByDef f = new FormAssignCondSetting_ByDef(this.Doc, DocInfo.strDocDir,
                                                                                           this.XmlData,
                                                                                           lstClone
                                                                                           , lst_InfoFileName.SelectedIndex
                                                                                           , AssignCondPath, out strErrMsg))
                    {
                        if (!string.IsNullOrEmpty(strErrMsg))
                        {
                            ShowErrMsg(strErrMsg, this);
                            return;
                        }
                        switch (f.ShowDialog(this))
                        {
                            case DialogResult.Abort:
                                this.DialogResult = DialogResult.Abort;
                                return;
                            case DialogResult.OK:
                                break;
                            default:
                                CheckAssignCondTypeRdo();
                                return;
                        }
                        CtrlDatas = f.CtrlDatas;
                    }
                }
                // Reloads the condition boxes from the updated entry.
                SetTxtInGrpAssignTargtCond();
            }
            catch
            {
                ShowErrMsg("想定外のエラーが発生しました。", this);
                this.DialogResult = DialogResult.Abort;
            }
            finally { Cursor.Current = Cursors.Default; }
        }
        /// <summary>
        /// 属性付与条件タイプラジオボタンに正しい値を入力する
        /// </summary>
        private void CheckAssignCondTypeRdo()
        {
            // Condition types other than layer and property-set definition leave both radio
            // buttons as they were.
            switch (SelCtrlData.AssignCondType)
            {
                case ASSIGN_COND_TYPE.Lyr:
                    rdo_LyrType.Checked = true;
                    break;
                case ASSIGN_COND_TYPE.ProSetDef:
                    rdo_ProSetDefType.Checked = true;
                    break;
            }
        }
        /// <summary>
        /// グループ名テキストボックスに正しい文字列が入っているかチェック
        /// </summary>
        /// <returns>成功：true、失敗：false、strErrMsgにグループ名チェックに
        /// 失敗した理由を代入</returns>
        private bool CheckTxtGrpName(out string strErrMsg)
        {
            strErrMsg = "";
            // Blank or whitespace-only names are rejected before the shared name check runs.
            if (string.IsNullOrWhiteSpace(txt_GrpName.Text))
            {
                strErrMsg = $"グループ名が空欄です。";
                return false;
            }
            else if (!SelCtrlData.CheckGrpName(txt_GrpName.Text, new List<CtrlData>(CtrlDatas), out strErrMsg))
            {
                return false;
            }
            else
            {
                // A valid name is stored on the selected entry at once, without waiting for a
                // selection change.
                SelCtrlData.GrpName = txt_GrpName.Text;
                return true;
            }
        }
        /// <summary>
        /// The dialog closes with OK only when the export returns true; warnings written to the log
        /// do not block closing.
        /// </summary>
        private void btn_Save_Click(object sender, EventArgs e)
        {
            try
            {
                // コントロールファイルの選択チェック
                if (string.IsNullOrEmpty(CtrlPath))
                {
                    ShowErrMsg("編集中のコントロールファイルがありません。", this);
                    return;
                }
                if (ExportCtrlFile()) { this.DialogResult = DialogResult.OK; }
            }
            catch
            {
                ShowErrMsg("想定外のエラーが発生しました。", this);
                this.DialogResult = DialogResult.Abort;
            }
        }
        /// <summary>
        /// コントールファイルとアライアスファイルの出力
        /// </summary>
        /// <returns>出力成功：true、それ以外：false</returns>
        private bool ExportCtrlFile()
        {
            // プログレスバー
            FormProgress f = null;
            // エラー一時記憶先
            List<Log> lstLogInStrErrMsg = new List<Log>();
            Log log = null;
            List<Log> lstLogInStrErrMsg2 = null;
            bool bMustFailLog = false;

            if (!ExcelIO.CheckFileOpen(CurDir, out string strErrMsg))
            {
                ShowErrMsg(strErrMsg, this);
                return false;
            }
            // The alias workbook path is derived from CurDir; it must not be in use, because the
            // alias data is rewritten at the end of the export.
            ExcelIO.GetAliasPath(CurDir, out string strAliasPath, out strErrMsg);
            if (!ExcelIO.CheckFileOpen(strAliasPath, out strErrMsg))
            {
                ShowErrMsg(strErrMsg, this);
                return false;
            }

            // Clearing the selection and calling the handler directly writes back the pending
            // group-name text; if ClearSelected already raised the event, the index is -1 and the
            // call only clears the panel.
            lst_InfoFileName.ClearSelected();
            SelectedIndexChanged_InfoFile();
            // 属性情報ファイルの項目が一つ以上の場合
            if (CtrlDatas.Count > 0)
            {
                // Every entry needs a set and valid group name; these checks run before the
                // progress form, so failures are shown directly and nothing is written.
                foreach (CtrlData_CreateCtrl c in CtrlDatas)
                {
                    // グループ名のチェック
                    if (string.IsNullOrEmpty(c.GrpName))
                    {
                        ShowErrMsg($"属性情報ファイル[{c.InfoFileName}]のグループ名が未設定です。", this);
                        return false;
                    }
                    if (!c.CheckGrpName(c.GrpName, new List<CtrlData>(CtrlDatas), out strErrMsg))
                    {
                        ShowErrMsg(strErrMsg, this);
                        return false;
                    }
                }
            }
            // 属性付与条件ファイルのファイルが開かれていないかどうかをチェック
            if (!ExcelIO.CheckFileOpen(AssignCondPath, out strErrMsg))
            {
                ShowErrMsg(strErrMsg, this);
                return false;
            }
            bool bSuccessLogOnSb = true;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // プログレスバー表示
                f = new FormProgress(false);
                f.Show(this);

                // 属性付与条件ファイルの不要なシートを削除する
                if (this.CtrlDatas.Count > 0 && File.Exists(AssignCondPath))
                {
                    f.InitPrgValue();
                    f.PrgAction = $"属性情報ファイルのシート名変更と不要なシートの削除を行っています。";
                    Dictionary<string, string> dictData = new Dictionary<string, string>();
                    foreach (CtrlData_CreateCtrl c in this.CtrlDatas)
                    {
                        if (!string.IsNullOrEmpty(c.CondSheetName) && !dictData.ContainsKey(c.CondSheetName))
                        {
                            dictData.Add(c.CondSheetName, c.GrpName);
                        }
                    }
                    // -1 aborts the dialog; 0 shows the error and stops the export; otherwise the
                    // returned list holds the group names that now exist as sheets.
                    switch (ExcelIO.RenameAndDeleteUnwantedSheets(AssignCondPath, dictData,
                                                                  out List<string> lstRenamedSheets,
                                                                  out strErrMsg))
                    {
                        case -1:
                            ShowErrMsg(strErrMsg, this);
                            bSuccessLogOnSb = false;
                            this.DialogResult = DialogResult.Abort;
                            return false;
                        case 0:
                            ShowErrMsg(strErrMsg, this);
                            bSuccessLogOnSb = false;
                            return false;
                        default:
                            // Entries whose group name is in the list now point at that sheet; the
                            // rest lose their sheet link and their condition data.
                            foreach (CtrlData_CreateCtrl c in CtrlDatas)
                            {
                                if (lstRenamedSheets.Contains(c.GrpName))
                                {
                                    c.CondSheetName = c.GrpName;
                                }
                                else
                                {
                                    c.CondSheetName = "";
                                    if (c.DictAttrTypeAndCondDatas != null)
                                    {
                                        c.DictAttrTypeAndCondDatas.Clear();
                                        c.DictAttrTypeAndCondDatas = null;
                                    }
                                }
                            }
                            break;
                    }
                    f.UpdatePrgValue();
                }

                // 書き出すリストを作成
                string[,] outArr = new string[5 + this.CtrlDatas.Count, 3];
                // エイリアス(翻訳)の値置き場
                List<string[]> lstAlias = new List<string[]>();
                // 初期値代入
                outArr[0, 0] = this.XmlData.CtrlItemName.TargetDwgFileItemName;
                outArr[2, 0] = this.XmlData.CtrlItemName.AssignCondFileItemName;
                outArr[4, 0] = this.XmlData.CtrlItemName.FirstItemName;
                outArr[4, 1] = this.XmlData.CtrlItemName.SecondItemName;
                outArr[4, 2] = this.XmlData.CtrlItemName.ThirdItemName;
                // The target drawing written is always the open document, stored relative to the
                // control file.
                outArr[1, 0] = Common.GetRelPath(CtrlPath, DocInfo.strDocFilePath);
                // 属性付与条件データの存在チェック
                if (!File.Exists(AssignCondPath))
                {
                    log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                        FileType = FILE_TYPE.Ctrl,
                        ErrMsg = $"属性付与条件設定が行われていません。"
                    };
                    lstLogInStrErrMsg.Add(log);
                    // ファイルパスを仮で作成
                    if (string.IsNullOrEmpty(AssignCondPath))
                    {
                        if (!ExcelIO.GetAssignCondPath(CurDir, DocInfo.strDocFileName,
                                                       out string strAssignCondPath, out strErrMsg))
                        {
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                FileType = FILE_TYPE.Ctrl,
                                ErrMsg = strErrMsg
                            };
                            lstLogInStrErrMsg.Add(log);
                        }
                        else if (!CheckExcelPathLength(strAssignCondPath, out strErrMsg))
                        {
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                FileType = FILE_TYPE.Ctrl,
                                ErrMsg = strErrMsg + $"属性付与条件ファイル名が設定できません。"
                            };
                            lstLogInStrErrMsg.Add(log);
                        }
                        else
                        {
                            AssignCondPath = strAssignCondPath;
                        }
                    }
                }
                // Written even when the condition workbook does not exist yet, so later condition
                // settings are found at this path.
                outArr[3, 0] = Common.GetRelPath(CtrlPath, AssignCondPath);

                // データ記入フェーズ
                // 属性情報ファイル・属性付与条件ファイルの項目がないのは危険性が高い
                if (CtrlDatas.Count < 1)
                {
                    log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                        FileType = FILE_TYPE.Ctrl,
                        ErrMsg = $"属性情報ファイル数が0です。"
                    };
                    lstLogInStrErrMsg.Add(log);
                }
                else
                {
                    // 属性付与条件ファイルに属性付与条件の設定が一つ以上かどうか
                    bool bCondSheet = false;
                    // レイヤ名リストの取得
                    if (!GetLyrNames(this.Doc, out var lstLyrs, out strErrMsg))
                    {
                        lstLogInStrErrMsg.Add(new Log() { ErrMsg = strErrMsg });
                    }
                    // プロパティセット定義指定のDefSetProペアの重複チェック用
                    HashSet<(string, string)> idDefSets = new HashSet<(string, string)>();
                    for (int i = 0; i < CtrlDatas.Count; i++)
                    {
                        CtrlData_CreateCtrl c = CtrlDatas[i];
                        // 属性情報ファイルの存在確認(必須)
                        if (!File.Exists(c.InfoPath))
                        {
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                FileType = FILE_TYPE.Ctrl,
                                InfoFileName = c.InfoFileName,
                                ErrMsg = $"属性情報ファイル[{c.InfoPath}]が存在しません。"
                            };
                            lstLogInStrErrMsg.Add(log);
                        }
                        // プロパティセット定義ファイルの存在を確認
                        if (!File.Exists(c.DefPath))
                        {
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                FileType = FILE_TYPE.Ctrl,
                                InfoFileName = c.InfoFileName,
                                ErrMsg = $"属性種別情報の管理・詳細設定が完了していません。"
                            };
                            lstLogInStrErrMsg.Add(log);
                            // ファイルパスを仮で作成
                            if (string.IsNullOrEmpty(c.DefPath))
                            {
                                if (!ExcelIO.GetProSetDefPath(CurDir,
                                                              c.InfoFileName,
                                                              out string strDefPath,
                                                              out strErrMsg))
                                {
                                    log = new Log()
                                    {
                                        CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                        FileType = FILE_TYPE.Ctrl,
                                        InfoFileName = c.InfoFileName,
                                        ErrMsg = strErrMsg
                                    };
                                    lstLogInStrErrMsg.Add(log);
                                }
                                else if (!CheckExcelPathLength(strDefPath, out strErrMsg))
                                {
                                    log = new Log()
                                    {
                                        CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                        FileType = FILE_TYPE.Ctrl,
                                        InfoFileName = c.InfoFileName,
                                        ErrMsg = strErrMsg + $"プロパティセット定義ファイル名が設定できません。"
                                    };
                                    lstLogInStrErrMsg.Add(log);
                                }
                                else
                                {
                                    c.DefPath = strDefPath;
                                }
                            }
                        }
                        // 存在したら属性情報・プロパティセット定義ファイルのデータチェック・存在確認(必須)・非要求管理シートデータをAlias.xlsxに出力するデータ生成
                        else
                        {
                            // プロパティセット定義ファイルの内容チェック・必要なデータ取得を行う
                            if (!DataCheck.CheckProSetDefFileData(this.XmlData, c,
                                                                  out var outLstLog))
                            {
                                lstLogInStrErrMsg.AddRange(outLstLog);
                            }
                            // 属性付与条件のデータ型と選択可能オブジェクト型の整合性チェック
                            foreach (var tplSheet in c.DictTplSheetAndData)
                            {
                                // オブジェクトタイプを取得
                                List<OBJ_TYPE> lstObjType = null;
                                // Object types come only from the condition list of the same
                                // attribute type; without one, the type checks are skipped and
                                // only alias names are collected.
                                if (c.DictAttrTypeAndCondDatas != null && c.DictAttrTypeAndCondDatas.ContainsKey(tplSheet.Key))
                                {
                                    GetTargetObjTypes(c.DictAttrTypeAndCondDatas[tplSheet.Key],
                                                      out lstObjType);
                                }
                                List<string> lstAttrName = new List<string>();
                                foreach (var attrData in tplSheet.Value.Item1)
                                {
                                    lstAttrName.Add(attrData.AttrName);
                                    // 対象オブジェクト関係はデータ型と自動プロパティ定義の存在も確認する
                                    if (lstObjType != null && lstObjType.Count > 0)
                                    {
                                        // For automatic properties the data-type name must be an
                                        // automatic source available on at least one target object
                                        // class in the drawing.
                                        if (attrData.DefType == TplSheetData.DEF_TYPE.Automatic)
                                        {
                                            // オブジェクトからAdaptableな自動プロパティ定義を取得
                                            string strProDefName = TplSheetData.GetStrDataType(attrData.DataType);
                                            bool bIsSameProDef = false;
                                            foreach (var obj in lstObjType)
                                            {
                                                // Each object type can map to several class names;
                                                // the first one offering the source name sets the
                                                // flag.
                                                foreach (string strTargetObj in GetTargetObj_ProSetDef(obj))
                                                {
                                                    string[] arrProDef =
                                                        Autodesk.Aec.PropertyData.DatabaseServices.
                                                        PropertyDataServices.FindAutomaticSourceNames(strTargetObj,
                                                                                                      this.Doc.Database);
                                                    if (arrProDef.Contains(strProDefName))
                                                    {
                                                        bIsSameProDef = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (!bIsSameProDef)
                                            {
                                                log = new Log()
                                                {
                                                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                                    FileName = c.DefFileName,
                                                    FileType = FILE_TYPE.ProSetDef,
                                                    InfoHeader = attrData.InfoHeader,
                                                    AttrType = tplSheet.Key,
                                                    AttrName = attrData.AttrName,
                                                    ErrMsg = $"属性種別[{tplSheet.Key}]の対象オブジェクト型に" +
                                                             $"自動プロパティ定義[{strProDefName}]がありません。"
                                                };
                                                lstLogInStrErrMsg.Add(log);
                                            }
                                        }
                                        else if (!DataCheck.IsCorrect_TargetObjTypes_DataType(attrData, lstObjType))
                                        {
                                            log = new Log()
                                            {
                                                CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                                FileName = c.DefFileName,
                                                FileType = FILE_TYPE.ProSetDef,
                                                InfoHeader = attrData.InfoHeader,
                                                AttrType = tplSheet.Key,
                                                AttrName = attrData.AttrName,
                                                ErrMsg = $"属性種別[{tplSheet.Key}]の属性付与条件に、" +
                                                         $"データタイプ[{attrData.GetStrDataType()}]の" +
                                                         $"対象オブジェクト型が含まれていません。"
                                            };
                                            lstLogInStrErrMsg.Add(log);
                                        }
                                    }
                                }
                                // 日本語のシート名をアライアスにする
                                Common.ConvertToAliasSheetName(lstAttrName, out var dictOutAlias);
                                if (dictOutAlias.Count > 0)
                                {
                                    foreach (var alias in dictOutAlias)
                                    {
                                        lstAlias.Add(new[] { c.GrpName, tplSheet.Key, alias.Key, alias.Value });
                                    }
                                }
                            }
                        }
                        // 属性付与条件ファイル存在確認条件データ型とプロパティセット定義ファイルを非同期で生成した場合のデータ整合性チェック
                        if (File.Exists(AssignCondPath))
                        {
                            // シート名、読み込みデータの存在確認、
                            // プロパティセット定義ファイルが新規作成されていたらデータを空で登録、
                            // 読み込まれていたら中身を確認する
                            if (!DataCheck.CheckAssignCondSheetData(
                                c, lstLyrs, false, true, IsReasgData,
                                out bool bCondSheet_thisSheet,
                                out lstLogInStrErrMsg2
                            ))
                            {
                                lstLogInStrErrMsg.AddRange(lstLogInStrErrMsg2);
                            }
                            if (bCondSheet_thisSheet) { bCondSheet = true; }
                            // プロパティセット定義指定のDefSetProペアの重複チェック
                            if (c.AssignCondType == ASSIGN_COND_TYPE.ProSetDef
                                && !c.AssignCondDefInfo.Equals((string.Empty, string.Empty)))
                            {
                                if (idDefSets.Contains(c.AssignCondDefInfo))
                                {
                                    log = new Log()
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = FILE_TYPE.AssignCond,
                                        SheetName = c.GrpName,
                                        ErrMsg = $"属性付与条件がプロパティセット定義指定であるグループ間で、" +
                                                 $"プロパティセット定義[{c.AssignCondDefInfo.Item1}]・" +
                                                 $"プロパティ定義[{c.AssignCondDefInfo.Item2}]の組み合わせの指定が" +
                                                 $"重複しています。"
                                    };
                                    lstLogInStrErrMsg.Add(log);
                                }
                                else { idDefSets.Add(c.AssignCondDefInfo); }
                            }
                        }
                        // outArrデータ記入
                        outArr[i + 5, 0] = c.InfoFileName;
                        outArr[i + 5, 1] = c.GrpName;
                        outArr[i + 5, 2] = Common.GetRelPath(CtrlPath, c.DefPath);
                    }
                    // An existing condition workbook in which no entry has a valid condition is
                    // logged as having zero conditions.
                    if (File.Exists(AssignCondPath) && !bCondSheet)
                    {
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                            FileType = FILE_TYPE.AssignCond,
                            ErrMsg = $"正しい属性付与条件の総数が0です。"
                        };
                        lstLogInStrErrMsg.Add(log);
                    }
                }

                // ctrlファイルの出力
                Dictionary<string, (string[,] arr, ExcelIO.SHEET_TYPE type)> dictSheetAndData
                    = new Dictionary<string, (string[,], ExcelIO.SHEET_TYPE)>()
                    {{ "ctrl", (outArr, ExcelIO.SHEET_TYPE.Ctrl) }};
                // -1 aborts the dialog; 0 ends the export with a mandatory-fail log, before the
                // alias workbook is touched.
                switch (ExcelIO.ExportExcelFile(f, CtrlPath, dictSheetAndData,
                                                true, out strErrMsg))
                {
                    case -1:
                        ShowErrMsg(strErrMsg, this);
                        bSuccessLogOnSb = false;
                        this.DialogResult = DialogResult.Abort;
                        return false;
                    case 0:
                        lstLogInStrErrMsg.Add(new Log() { ErrMsg = strErrMsg });
                        bMustFailLog = true;
                        return false;
                }
                // アライアスファイルのフォルダがない場合は作成
                if (!Common.GetDir(strAliasPath, out string strRelaDir, out strErrMsg))
                {
                    lstLogInStrErrMsg.Add(new Log() { ErrMsg = strErrMsg + $"関連ファイルフォルダーパスの取得に失敗しました。" });
                    bMustFailLog = true;
                    return false;
                }
                if (!CreateFolder(strRelaDir, out strErrMsg))
                {
                    lstLogInStrErrMsg.Add(new Log() { ErrMsg = strErrMsg });
                    bMustFailLog = true;
                    return false;
                }
                bool bIsSuccess = true;
                object[,] arrBookData = null;
                List<string[]> lstHadExceptionAlias = new List<string[]>();
                // アライアスファイルの取得
                if (!ExcelIO.ImportALLSheets(strAliasPath, out Dictionary<string, object[,]> dictAllSheet, out strErrMsg))
                { }
                try
                {
                    if (dictAllSheet == null) { bIsSuccess = false; }
                    // 1シート目のデータを取得
                    if (bIsSuccess
                        && !dictAllSheet.TryGetValue(dictAllSheet.First().Key, out arrBookData))
                    {
                        bIsSuccess = false;
                    }
                }
                catch { bIsSuccess = false; }
                if (bIsSuccess)
                {
                    // The loops index from 1 and start at row 2, so the array is read as 1-based
                    // with its first row, the header, skipped.
                    for (int i = 2; i <= arrBookData.GetLength(0); i++)
                    {
                        string[] strAliasGrpDatas = new string[arrBookData.GetLength(1)];
                        for (int j = 1; j <= arrBookData.GetLength(1); j++)
                        {
                            strAliasGrpDatas[j - 1] = arrBookData[i, j].ToString();
                        }
                        bool bIsSameGrp = false;
                        // An old row is replaced when a new row has the same first three columns,
                        // group, attribute type and name, whatever its alias; old rows with no
                        // such match are kept.
                        for (int j = 0; j < lstAlias.Count; j++)
                        {
                            string[] strAddAliasData = lstAlias[j];
                            bool bIsSameData = true;
                            for (int k = 0; k < strAddAliasData.Length - 1; k++)
                            {
                                if (strAddAliasData[k] != strAliasGrpDatas[k])
                                {
                                    bIsSameData = false;
                                }
                            }
                            if (bIsSameData)
                            {
                                bIsSameGrp = true;
                                break;
                            }
                        }
                        if (!bIsSameGrp)
                        {
                            lstHadExceptionAlias.Add(strAliasGrpDatas);
                        }
                    }
                }
                // With no new alias rows the alias workbook is left untouched; the return is
                // inside the try, so the log or success message in finally still runs.
                if (lstAlias.Count < 1) { return true; }

                // アライアス用のデータ作成
                string[,] aliasArr = new string[1 + lstAlias.Count + lstHadExceptionAlias.Count, 4];
                aliasArr[0, 0] = "対象グループ";
                aliasArr[0, 1] = "対象属性種別";
                aliasArr[0, 2] = "対象属性名称";
                aliasArr[0, 3] = "エイリアス";
                for (int i = 0; i < lstAlias.Count; i++)
                {
                    string[] strAlias = lstAlias[i];
                    for (int j = 0; j < strAlias.Length; j++)
                    {
                        aliasArr[i + 1, j] = strAlias[j];
                    }
                }
                for (int i = 0; i < lstHadExceptionAlias.Count; i++)
                {
                    string[] strAlias = lstHadExceptionAlias[i];
                    for (int j = 0; j < strAlias.Length; j++)
                    {
                        aliasArr[i + lstAlias.Count + 1, j] = strAlias[j];
                    }
                }
                // アライアスファイルの出力
                dictSheetAndData.Clear();
                dictSheetAndData.Add("alias",
                                     (aliasArr, ExcelIO.SHEET_TYPE.Alias));
                // Rows are to be written here, so the file is always rewritten: the new rows and the
                // old rows that did not match them.
                // アライアスファイルを削除してから出力し直す
                Common.DeleteFile(strAliasPath);
                // -1 aborts the dialog; 0 ends with a mandatory-fail log after the old alias
                // workbook was already deleted.
                switch (ExcelIO.ExportExcelFile(f, strAliasPath, dictSheetAndData,
                                                true, out strErrMsg))
                {
                    case -1:
                        ShowErrMsg(strErrMsg, this);
                        bSuccessLogOnSb = false;
                        this.DialogResult = DialogResult.Abort;
                        return false;
                    case 0:
                        lstLogInStrErrMsg.Add(new Log() { ErrMsg = strErrMsg });
                        bMustFailLog = true;
                        return false;
                }
            }
            catch
            {
                ShowErrMsg("コントロールファイルのデータチェック・出力時にエラーが発生しました。", this);
                bSuccessLogOnSb = false;
                this.DialogResult = DialogResult.Abort;
                return false;
            }
            finally
            {
                // プログレスバー終了処理
                if (f != null) { f.CloseForm(); }
                // ログ出力フェーズ
                if (!LogMethod.GetLogPath(DocInfo.strDocDir, "コントロールファイル作成・修正コマンドログ.txt",
                                          out string strLogPath, out strErrMsg))
                {
                    ShowErrMsg(strErrMsg, this);
                }
                else
                {
                    // The previous log is always deleted, so after a clean export no log file
                    // remains.
                    Common.DeleteFile(strLogPath);
                    if (bSuccessLogOnSb)
                    {
                        if (lstLogInStrErrMsg.Count > 0)
                        {
                            List<List<Log>> lstLstLogs = LogMethod.GetLstLogs(lstLogInStrErrMsg, bMustFailLog,
                                                                              $"書き出し処理を中断しました。",
                                                                              false,
                                                                              CtrlPath, AssignCondPath);
                            switch (LogMethod.OutputLog(strLogPath, lstLstLogs,
                                                        out int nCnt, out strErrMsg))
                            {
                                case -1:
                                    ShowErrMsg(strErrMsg, this);
                                    this.DialogResult = DialogResult.Abort;
                                    break;
                                case 0:
                                    ShowErrMsg(strErrMsg, this);
                                    break;
                                default:
                                    ShowLogExportMsg(this, GetLogExportMsg(LogMethod.ACTION.ExportInfoFile,
                                                                           nCnt), strLogPath);
                                    break;
                            }
                        }
                        else
                        {
                            // The success message appears only when the export produced no log
                            // messages at all.
                            ShowSuccessMsg(this, "コントロールファイルの出力に" +
                                                 "成功しました。");
                        }
                    }
                }
                Cursor.Current = Cursors.Default;
            }
            // Reached whenever the try did not return early, including runs that logged warnings,
            // so Save closes the dialog with OK in that case too.
            return true;
        }
        private void btn_CreateKeyLstTpl_Click(object sender, EventArgs e)
        {
            // bExecute false means the reason was already shown in a message box, so finally
            // writes no log and shows no success message.
            Log log = null;
            List<Log> lstLogInStrErrMsgAndMostFailLog = new List<Log>();
            string strLogPath = "";
            string strErrMsg = "";
            FormProgress f = null;
            bool bExecute = true;
            bool bMustFailLog = false;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Flushes the pending group-name text onto its entry before the checks, the same
                // way the export does.
                lst_InfoFileName.ClearSelected();
                SelectedIndexChanged_InfoFile();
                // コントロールファイル未選択・属性情報ファイルのリストが空ならスルー
                if (string.IsNullOrEmpty(CtrlPath))
                {
                    ShowErrMsg("コントロールファイルを選択してください。", this);
                    bExecute = false;
                    return;
                }
                else if (lst_InfoFileName.Items.Count < 1)
                {
                    ShowErrMsg("属性情報ファイル数が0です。", this);
                    bExecute = false;
                    return;
                }
                // The template path is derived from CurDir and must be short enough before
                // anything is built.
                if (!ExcelIO.GetKeyLstTplPath(CurDir, out string strKeyLstTplPath, out strErrMsg)
                    || !CheckExcelPathLength(strKeyLstTplPath, out strErrMsg))
                {
                    ShowErrMsg(strErrMsg + $"\r\nキーリストテンプレートファイルを作成できません。", this);
                    bExecute = false;
                    return;
                }
                // すでに出力先ファイル存在していたらメッセージ表示でどうするか確認
                if (File.Exists(strKeyLstTplPath))
                {
                    if (MessageBox.Show(this, strKeyLstTplPath + $"に上書きしますか？", "上書き確認",
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning)
                        != DialogResult.Yes)
                    {
                        bExecute = false;
                        return;
                    }
                }
                // 書き出し先ファイルパスが使用中でないかどうかをチェック
                if (!ExcelIO.CheckFileOpen(strKeyLstTplPath, out strErrMsg))
                {
                    ShowErrMsg(strErrMsg, this);
                    bExecute = false;
                    return;
                }
                // 属性付与条件が設定されているかどうか
                bool bCondSheet = false;
                // Every entry needs a valid group name because each group becomes one sheet; any
                // entry with condition data counts as conditions being set.
                foreach (CtrlData_CreateCtrl c in CtrlDatas)
                {
                    // グループ名のチェック
                    if (string.IsNullOrEmpty(c.GrpName))
                    {
                        ShowErrMsg($"属性情報ファイル[{c.InfoFileName}]のグループ名が未設定です。", this);
                        bExecute = false;
                        return;
                    }
                    if (!c.CheckGrpName(c.GrpName, new List<CtrlData>(CtrlDatas), out strErrMsg))
                    {
                        ShowErrMsg(strErrMsg, this);
                        bExecute = false;
                        return;
                    }
                    if (c.DictAttrTypeAndCondDatas != null && c.DictAttrTypeAndCondDatas.Count > 0)
                    {
                        bCondSheet = true;
                    }
                }
                // With no conditions anywhere, the template is written only after the user
                // confirms.
                if (!bCondSheet && MessageBox.Show(this, $"属性付与対象条件が設定されていません。\r\n" +
                                                         $"キーリストテンプレートを出力しますか？", "出力確認",
                                                         MessageBoxButtons.YesNo, MessageBoxIcon.Warning)
                                                         == DialogResult.No)
                {
                    bExecute = false;
                    return;
                }

                // 出力処理
                f = new FormProgress(false);
                f.Show(this);
                f.InitPrgValue(CtrlDatas.Count);
                f.PrgAction = "出力データを作成しています。";
                // レイヤ名リストの取得
                if (!GetLyrNames(this.Doc, out var lstLyrs, out strErrMsg))
                {
                    ShowErrMsg(strErrMsg, this);
                    bExecute = false;
                    return;
                }
                var dbs = this.Doc.Database;
                Dictionary<string, (string[,] arr, ExcelIO.SHEET_TYPE type)> dictSheetsAndDatas
                    = new Dictionary<string, (string[,], ExcelIO.SHEET_TYPE)>();
                // プロパティセット定義指定のDefSetProペアの重複チェック用
                HashSet<(string, string)> idDefSets = new HashSet<(string, string)>();
                foreach (CtrlData_CreateCtrl c in CtrlDatas)
                {
                    try
                    {
                        string[,] sheetArr = null;
                        // プロパティセットリストがなかったときは作成しない
                        if (c.LstSheetDatas == null)
                        {
                            log = new Log()
                            {
                                FileName = Path.GetFileName(AssignCondPath),
                                CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                FileType = FILE_TYPE.AssignCond,
                                InfoFileName = c.InfoFileName,
                                ErrMsg = $"グループ[{c.GrpName}]のプロパティセット定義ファイルのリストシートの" +
                                         $"データ取得に失敗しました。" +
                                         $"キーリストテンプレートファイルへの対象グループのシート出力は" +
                                         $"スキップされました。"
                            };
                            lstLogInStrErrMsgAndMostFailLog.Add(log);
                            continue;
                        }
                        // 別メソッドを使用してリストごとにデータを作成
                        DataConv.GetDictLstProDefAndLstData(c.LstSheetDatas, out var dictLstProDef
                                                            , out var lstFailLog);
                        var lstAttr = new List<string>(dictLstProDef.Keys);
                        switch (c.AssignCondType)
                        {
                            // Layer-type groups get one row per layer and object type taken from
                            // all attribute types' conditions.
                            case ASSIGN_COND_TYPE.Lyr:
                                // レイヤ＋オブジェクト型を辞書に登録する
                                // Lyr,OBJ_TYPE,OBJ_TYPE,...
                                var dictLyrAndObjs = new Dictionary<string, List<OBJ_TYPE>>();
                                if (c.DictAttrTypeAndCondDatas != null
                                    && c.DictAttrTypeAndCondDatas.Count > 0)
                                {
                                    foreach (List<AssignCondData> lstConds in c.DictAttrTypeAndCondDatas.Values)
                                    {
                                        foreach (AssignCondData c2 in lstConds)
                                        {
                                            // ワイルドカードはList<string>で返す
                                            if (c2.IsWildcard)
                                            {
                                                if (!DataCheck.CheckWildcard(lstLyrs, c2.Lyr, out var lstWildcardReturn))
                                                { continue; }
                                                foreach (string strLyrs in lstWildcardReturn)
                                                {
                                                    AddLyrAndObjTypesToDict(dictLyrAndObjs, strLyrs, c2.TargetObjs);
                                                }
                                            }
                                            else
                                            {
                                                // Plain layer names are used only when the layer
                                                // exists in the drawing.
                                                if (lstLyrs.Contains(c2.Lyr))
                                                {
                                                    AddLyrAndObjTypesToDict(dictLyrAndObjs, c2.Lyr, c2.TargetObjs);
                                                }
                                            }
                                        }
                                    }
                                }
                                // レイヤ＋オブジェクト型のリストを作る(レイヤ名で辞書参照し、列に代入する)
                                // OBJ_TYPE ,Layer,Layer,...
                                List<(string, OBJ_TYPE)> lstLyrAndObjs = new List<(string, OBJ_TYPE)>();
                                // Rows are sorted by layer name and keep each layer's object-type
                                // order; {B: [Wall], A: [Door, Wall]} gives A/Door, A/Wall,
                                // B/Wall.
                                foreach (var lyrAndObjTypes in dictLyrAndObjs.OrderBy(d => d.Key))
                                {
                                    foreach (OBJ_TYPE type in lyrAndObjTypes.Value)
                                    {
                                        lstLyrAndObjs.Add((lyrAndObjTypes.Key, type));
                                    }
                                }
                                // One header row plus one row per pair, and two key columns plus
                                // one per attribute; three pairs and two attributes give a 4-by-4
                                // array.
                                sheetArr = new string[lstLyrAndObjs.Count + 1, lstAttr.Count + 2];
                                sheetArr[0, 0] = this.XmlData.KeyLstItemName.FirstItemName;
                                sheetArr[0, 1] = this.XmlData.KeyLstItemName.SecondItemName;
                                for (int i = 0; i < lstAttr.Count; i++)
                                {
                                    sheetArr[0, i + 2] = lstAttr[i];
                                }
                                // Only the two key columns are filled; attribute cells stay null
                                // for the user to fill in the template.
                                for (int i = 0; i < lstLyrAndObjs.Count; i++)
                                {
                                    sheetArr[i + 1, 0] = lstLyrAndObjs[i].Item1;
                                    sheetArr[i + 1, 1] = ConvertObjType(this.XmlData, lstLyrAndObjs[i].Item2);
                                }
                                dictSheetsAndDatas.Add(c.GrpName,
                                                       (sheetArr, ExcelIO.SHEET_TYPE.KeyLst_Lyr));
                                break;
                            // Definition-type groups need both names; without them the group's
                            // sheet is skipped and logged.
                            case ASSIGN_COND_TYPE.ProSetDef:
                                // プロパティセット定義・プロパティ定義の指定がないときはバイパス
                                (string strProSetDefNm, string strProNm) = c.AssignCondDefInfo;
                                if (string.IsNullOrEmpty(strProSetDefNm) || string.IsNullOrEmpty(strProNm))
                                {
                                    log = new Log()
                                    {
                                        FileName = Path.GetFileName(AssignCondPath),
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = FILE_TYPE.AssignCond,
                                        InfoFileName = c.InfoFileName,
                                        ErrMsg = $"グループ[{c.GrpName}]の属性付与条件" +
                                                 $"(プロパティセット定義指定)が設定されていません。" +
                                                 $"キーリストテンプレートファイルへの対象グループの" +
                                                 $"シート出力はスキップされました。"
                                    };
                                    lstLogInStrErrMsgAndMostFailLog.Add(log);
                                    continue;
                                }
                                // A repeated pair is logged, but the group's sheet is still
                                // written.
                                if (c.AssignCondType == ASSIGN_COND_TYPE.ProSetDef
                                    && !c.AssignCondDefInfo.Equals((string.Empty, string.Empty)))
                                {
                                    if (idDefSets.Contains(c.AssignCondDefInfo))
                                    {
                                        log = new Log()
                                        {
                                            CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                            FileType = FILE_TYPE.AssignCond,
                                            SheetName = c.GrpName,
                                            ErrMsg = $"属性付与条件がプロパティセット定義指定であるグループ間で、" +
                                                     $"プロパティセット定義[{c.AssignCondDefInfo.Item1}]・" +
                                                     $"プロパティ定義[{c.AssignCondDefInfo.Item2}]の組み合わせの指定が" +
                                                     $"重複しています。"
                                    };
                                        lstLogInStrErrMsgAndMostFailLog.Add(log);
                                    }
                                    else { idDefSets.Add(c.AssignCondDefInfo); }
                                }
                                // プロパティセット定義一覧の参照取得
                                var proSetDef = new Autodesk.Aec.PropertyData.DatabaseServices
                                                      .DictionaryPropertySetDefinitions(dbs);
                                if (proSetDef == null)
                                {
                                    log = new Log()
                                    {
                                        InfoFileName = c.InfoFileName,
                                        ErrMsg = $"プロパティセット定義一覧の取得に失敗しました。" +
                                                 $"キーリストテンプレートファイルへのグループ[{c.GrpName}]のシート出力は" +
                                                 $"スキップされました。"
                                    };
                                    lstLogInStrErrMsgAndMostFailLog.Add(log);
                                    continue;
                                }
                                // Dictionaryの存在を確認
                                List<string> lstProData = new List<string>();
                                // The transaction is only read from and is disposed without a
                                // commit, so the drawing is not changed.
                                using (Autodesk.AutoCAD.DatabaseServices.Transaction trans =
                                                Doc.TransactionManager.StartTransaction())
                                {
                                    // A definition absent from the drawing, or lacking the named
                                    // property, skips this group's sheet with a log.
                                    if (!proSetDef.Has(strProSetDefNm, trans))
                                    {
                                        log = new Log()
                                        {
                                            FileName = Path.GetFileName(AssignCondPath),
                                            CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                            FileType = FILE_TYPE.AssignCond,
                                            InfoFileName = c.InfoFileName,
                                            ErrMsg = $"図面上にプロパティセット定義[{strProSetDefNm}]が" +
                                                     $"存在しません。" +
                                                     $"キーリストテンプレートファイルへのグループ[{c.GrpName}]の" +
                                                     $"シート出力はスキップされました。"
                                        };
                                        lstLogInStrErrMsgAndMostFailLog.Add(log);
                                        continue;
                                    }
                                    // プロパティ値存在確認
                                    var ids = proSetDef.GetAt(strProSetDefNm);
                                    Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition getProSet =
                                        trans.GetObject(ids, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition;
                                    int nProIndex = getProSet.Definitions.IndexOf(strProNm);
                                    if (nProIndex < 0)
                                    {
                                        log = new Log()
                                        {
                                            FileName = Path.GetFileName(AssignCondPath),
                                            CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                            FileType = FILE_TYPE.AssignCond,
                                            InfoFileName = c.InfoFileName,
                                            ErrMsg = $"プロパティセット定義[{strProSetDefNm}]に" +
                                                     $"プロパティ定義[{strProNm}]が存在しません。" +
                                                     $"キーリストテンプレートファイルへのグループ[{c.GrpName}]の" +
                                                     $"シート出力はスキップされました。"
                                        };
                                        lstLogInStrErrMsgAndMostFailLog.Add(log);
                                        continue;
                                    }
                                    // プロパティセット定義を使用しているプロパティセットを取得し、
                                    // プロパティ値を重複なく収集する
                                    var ids_proset = Autodesk.Aec.PropertyData.DatabaseServices.PropertyDataServices.
                                                               GetAllPropertySetsUsingDefinition(ids, false);
                                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id2 in ids_proset)
                                    {
                                        Autodesk.Aec.PropertyData.DatabaseServices.PropertySet proSet2 =
                                            trans.GetObject(id2, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead)
                                            as Autodesk.Aec.PropertyData.DatabaseServices.PropertySet;
                                        Autodesk.AutoCAD.DatabaseServices.DBObject doc = trans.GetObject(proSet2.ObjectAttachedTo, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                        Autodesk.AutoCAD.DatabaseServices.Entity entDoc = doc as Autodesk.AutoCAD.DatabaseServices.Entity;
                                        int nId = proSet2.PropertyNameToId(strProNm);
                                        Autodesk.Aec.PropertyData.DatabaseServices.PropertyValueUnitPair proParts = proSet2.GetValueAndUnitAt(nId);
                                        if (proParts.Value != null)
                                        {
                                            string strProData = proParts.Value.ToString();
                                            if (!string.IsNullOrEmpty(strProData)
                                                && !lstProData.Contains(strProData))
                                            {
                                                lstProData.Add(strProData);
                                            }
                                        }
                                    }
                                }
                                // ここでプロパティ値の数が0でもファイル出力対象にする
                                if (lstProData.Count > 0) { lstProData.Sort(); }
                                // 全属性種別の属性付与条件を取得
                                List<AssignCondData> lstAttrCond = new List<AssignCondData>();
                                // Object types are taken from the conditions of all attribute
                                // types together.
                                if (c.DictAttrTypeAndCondDatas != null && c.DictAttrTypeAndCondDatas.Count > 0)
                                {
                                    foreach (List<AssignCondData> lstCond in c.DictAttrTypeAndCondDatas.Values)
                                    {
                                        lstAttrCond.AddRange(lstCond);
                                    }
                                }
                                GetTargetObjTypes(lstAttrCond, out var lstObjType);
                                // キーリストに書き出す全対象オブジェクト型を日本語で取得
                                List<string> lstObjTypeStr
                                    = lstObjType.ConvertAll(t => ConvertObjType(this.XmlData, t));
                                lstObjTypeStr.Sort();
                                // Four header rows plus one row per value and object type; three
                                // values, two types and four attributes give a 10-by-6 array.
                                sheetArr = new string[lstProData.Count * lstObjTypeStr.Count + 4, dictLstProDef.Keys.Count + 2];
                                // The first three rows label the key-list type, the definition
                                // name and the property name, each after its prefix from the XML
                                // settings.
                                sheetArr[0, 0] = this.XmlData.AssignCondItemName.ProSetDefTypeNotation.KeyLstType
                                                     + c.KeyLstType;
                                sheetArr[1, 0] = this.XmlData.AssignCondItemName.ProSetDefTypeNotation.ProSetDefName
                                             + strProSetDefNm;
                                sheetArr[2, 0] = this.XmlData.AssignCondItemName.ProSetDefTypeNotation.ProDefName
                                             + strProNm;
                                // Row 3 holds the column headers: the property name, the
                                // object-type label and one column per attribute.
                                sheetArr[3, 0] = strProNm;
                                sheetArr[3, 1] = this.XmlData.KeyLstItemName.SecondItemName;
                                for (int i = 0; i < lstAttr.Count; i++)
                                {
                                    sheetArr[3, i + 2] = lstAttr[i];
                                }
                                int nRow = 4;
                                // Rows are value-major: values a and b with types Door and Wall
                                // give a/Door, a/Wall, b/Door, b/Wall.
                                foreach (string strProValue in lstProData)
                                {
                                    foreach (string objType in lstObjTypeStr)
                                    {
                                        sheetArr[nRow, 0] = strProValue;
                                        sheetArr[nRow, 1] = objType;
                                        nRow++;
                                    }
                                }
                                dictSheetsAndDatas.Add(c.GrpName,
                                                       (sheetArr, ExcelIO.SHEET_TYPE.KeyLst_ProSetDef));
                                break;
                            // Groups with any other condition type get no sheet and no log.
                            default:
                                continue;
                        }
                    }
                    finally { f.UpdatePrgValue(); }
                }
                // When no sheet was built, the template is not written and the log is marked as a
                // failed output.
                if (dictSheetsAndDatas.Count < 1)
                {
                    log = new Log() { ErrMsg = strErrMsg };
                    lstLogInStrErrMsgAndMostFailLog.Add(log);
                    bMustFailLog = true;
                    return;
                }
                // 出力
                switch (ExcelIO.ExportExcelFile(f, strKeyLstTplPath, dictSheetsAndDatas,
                                                false, out strErrMsg))
                {
                    case -1:
                        ShowErrMsg(strErrMsg, this);
                        this.DialogResult = DialogResult.Abort;
                        bExecute = false;
                        return;
                    case 0:
                        log = new Log() { ErrMsg = strErrMsg };
                        lstLogInStrErrMsgAndMostFailLog.Add(log);
                        bMustFailLog = true;
                        return;
                }
            }
            catch
            {
                // Unexpected errors show one message, write no log and close the dialog with
                // Abort.
                ShowErrMsg("キーリストテンプレートファイルの出力中にエラーが発生しました。", this);
                bExecute = false;
                this.DialogResult = DialogResult.Abort;
                return;
            }
            finally
            {
                // プログレスバー終了処理
                if (f != null) { f.CloseForm(); }
                // ログ出力フェーズ
                if (!LogMethod.GetLogPath(DocInfo.strDocDir, "コントロールファイル作成・修正コマンドログ.txt",
                                          out strLogPath, out strErrMsg))
                {
                    ShowErrMsg(strErrMsg, this);
                }
                else
                {
                    // The previous log is deleted on every run, so after a clean output no log
                    // file remains.
                    Common.DeleteFile(strLogPath);
                    if (bExecute)
                    {
                        if (lstLogInStrErrMsgAndMostFailLog.Count > 0)
                        {
                            List<List<Log>> lstLstLogs
                                = LogMethod.GetLstLogs(lstLogInStrErrMsgAndMostFailLog,
                                                       bMustFailLog,
                                                       $"書き出し処理を中断しました。",
                                                       false,
                                                       CtrlPath, AssignCondPath);
                            switch (LogMethod.OutputLog(strLogPath, lstLstLogs,
                                                        out int nCnt, out strErrMsg))
                            {
                                case -1:
                                    ShowErrMsg(strErrMsg, this);
                                    this.DialogResult = DialogResult.Abort;
                                    break;
                                case 0:
                                    ShowErrMsg(strErrMsg, this);
                                    break;
                                default:
                                    ShowLogExportMsg(this, GetLogExportMsg(LogMethod.ACTION.ExportKeyLstTplFile,
                                                                           nCnt), strLogPath);
                                    break;
                            }
                        }
                        else
                        {
                            ShowSuccessMsg(this, "キーリストテンプレートファイルの出力が" +
                                                 "完了しました。");
                        }
                    }
                }
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Merges object types under a layer; the first time the list is copied so the condition's
        /// own list is never changed, later types are appended without duplicates, e.g. [Door] plus
        /// [Door, Wall] gives [Door, Wall].
        /// </summary>
        private void AddLyrAndObjTypesToDict(Dictionary<string, List<OBJ_TYPE>> dictLyrAndObjs,
                                             string strAddLyr,
                                             List<OBJ_TYPE> addObjTypes)
        {
            if (!dictLyrAndObjs.ContainsKey(strAddLyr))
            {
                dictLyrAndObjs.Add(strAddLyr, new List<OBJ_TYPE>(addObjTypes));
            }
            else
            {
                foreach (OBJ_TYPE t in addObjTypes)
                {
                    if (!dictLyrAndObjs[strAddLyr].Contains(t))
                    {
                        dictLyrAndObjs[strAddLyr].Add(t);
                    }
                }
            }
        }
        /// <summary>
        /// The two radio buttons share a container, so checking either one changes this button and
        /// raises this handler for both directions.
        /// </summary>
        private void rdo_LyrType_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rdo_LyrType.Checked)
                {
                    ChangeEnabledOfLyrType(true);
                    ChangeEnabledOfProSetDefType(false);
                }
                else
                {
                    ChangeEnabledOfLyrType(false);
                    ChangeEnabledOfProSetDefType(true);
                }
            }
            catch
            {
                ShowErrMsg("想定外のエラーが発生しました。", this);
                this.DialogResult = DialogResult.Abort;
            }
        }
        private void ChangeEnabledOfLyrType(bool bState)
        {
            lbl_TargetLyr.Enabled = bState;
            txt_TargetLyr.Enabled = bState;
            lbl_TargetObj_Lyr.Enabled = bState;
            txt_TargetObj_Lyr.Enabled = bState;
        }
        private void ChangeEnabledOfProSetDefType(bool bState)
        {
            lbl_ProSetDefAndProDef.Enabled = bState;
            txt_ProSetDef.Enabled = bState;
            lbl_Bar.Enabled = bState;
            txt_ProDef.Enabled = bState;
            lbl_TargetObj_Def.Enabled = bState;
            txt_TargetObj_Def.Enabled = bState;
        }
        /// <summary>
        /// Only a Cancel close with unsaved changes asks first; No is the default answer, and
        /// choosing it clears DialogResult and cancels the close so the form stays open.
        /// </summary>
        private void FormCreateCtrlFile_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.Cancel && HasUnsavedData)
            {
                if (MessageBox.Show(this, "コントロールファイルのデータが変更されています。\r\n" +
                                          "コントロールファイルの作成・編集を中断しますか？",
                                    "警告", MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    this.DialogResult = DialogResult.None;
                    e.Cancel = true;
                }
            }
        }
        /// <summary>
        /// Changes count only while the box has focus, so text set in code when switching entries
        /// never marks the form as changed.
        /// </summary>
        private void txt_GrpName_TextChanged(object sender, EventArgs e)
        {
            if (TxtGrpNameHasFocus)
            {
                HasUnsavedData = true;
            }
        }
        private void txt_GrpName_Enter(object sender, EventArgs e)
        {
            TxtGrpNameHasFocus = true;
        }
        private void txt_GrpName_Leave(object sender, EventArgs e)
        {
            TxtGrpNameHasFocus = false;
        }
        /// <summary>
        /// Minimum and maximum are both pinned to the current size and the border made fixed, so
        /// the dialog cannot be resized.
        /// </summary>
        private void FormCreateCtrlFile_Load(object sender, EventArgs e)
        {
            this.MaximumSize = this.Size;
            this.MinimumSize = this.Size;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }
    }
}
