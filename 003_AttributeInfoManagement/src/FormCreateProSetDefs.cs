/*
 * A modal dialog that collects what the property set definition command needs before it runs.
 * Picking a control workbook parses it, checks that it fits the current drawing, loads a checkable
 * list of group names, and marks the groups that already have confirmation workbooks. The key list
 * file can only be picked after that. OK checks the choices and that the files are not open, then
 * closes with DialogResult.OK. The caller reads SelCtrlPath, AssignCond, CtrlDatas, IsReasgData,
 * TargetGrps, SelKeyLstPath and SelAction only after that, because each of them is filled in step
 * by step as the user works through the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace AttributeInfoManagement
{
    /// <summary>
    /// Holds the user's choices in properties with private setters, so code outside can read the
    /// results but only the event handlers here can change them.
    /// </summary>
    public class FormCreateProSetDefs : Form
    {
        /// <summary>
        /// アクション列挙体
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// プロパティセット定義の作成のみ
            /// </summary>
            CreateDefs,
            /// <summary>
            /// プロパティセット定義とデータの付与も行う
            /// </summary>
            All
        }

        private Label label1;
        private TextBox txt_CtrlPath;
        private Button btn_SelectCtrlFile;
        private RadioButton rdo_Create;
        private RadioButton rdo_All;
        private Label lbl_KeyLstPath;
        private Button btn_SelectKeyLstFile;
        private TextBox txt_KeyLstFileName;
        private Button btn_OK;
        private Button btn_Cancel;
        private GroupBox groupBox1;
        private Label label2;
        /// <summary>
        /// Checkable list with one item per group in CtrlDatas, in the same order; the checked
        /// items become TargetGrps when OK is pressed.
        /// </summary>
        private ListView listView2;
        private ColumnHeader columnHeader1;

        /// <summary>
        /// Designer container; InitializeComponent does not assign it, so Dispose skips it unless
        /// something else sets it.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;

        public string SelCtrlPath { get; private set; } = "";
        /// <summary>
        /// Kind and path of the assignment condition from the control file; OK checks that condPath
        /// is not open in another program.
        /// </summary>
        public (int icCase, string condPath) AssignCond { get; private set; } = (0, "");
        /// <summary>
        /// Parsed rows of the control file, one per group, each carrying GrpName, InfoPath and
        /// DefPath; set only after a control file loads in full.
        /// </summary>
        public List<Data.CtrlData_CreateDef>? CtrlDatas { get; private set; } = null;
        /// <summary>
        /// When true, the key list controls stay disabled and OK does not require a key list file.
        /// </summary>
        public bool IsReasgData { get; private set; } = false;
        public List<string>? TargetGrps { get; private set; } = null;
        public string SelKeyLstPath { get; private set; } = "";
        public Action SelAction { get; private set; } = Action.All;
        /// <summary>
        /// Group names found in confirmation workbooks next to the control file; used to shade list
        /// items and to warn on OK.
        /// </summary>
        public List<string>? CfmGrps { get; private set; } = null;

        public List<Handle>? handle { get; private set; } = null;

        public List<Handle>? blockhandle { get; private set; } = null;

        /// <summary>
        /// Drawing name and folder passed in by the caller; the folder is the start folder for the
        /// file picker, the place the control file must be in, and the folder the log is written
        /// to.
        /// </summary>
        private (string dwgName, string dwgFolder) DocInfo { get; } = ("", "");

        private XmlData? XmlData { get; } = null;

        /// <summary>
        /// The caller supplies the XML settings and the current drawing's name and folder; both are
        /// stored read-only for the handlers.
        /// </summary>
        public FormCreateProSetDefs(XmlData? xmlData, (string dwgName, string dwgFolder) tDocInfo)
        {
            // Must run first, because it sets the base title that the next lines append to.
            InitializeComponent();

            DocInfo = tDocInfo;
            XmlData = xmlData;

            //フォームのタイトルにバージョン表示
            Text += Common.PubDefine.C3DVer_FormTitle;
        }

        /// <summary>
        /// Loads a control workbook and shows its groups. The error reporting happens in the inner
        /// finally block: that block runs after any early return as well. It deletes the old log,
        /// then either shows errMsg or writes the collected logs, but only while isSuccess is still
        /// true.
        /// </summary>
        private void btn_SelectCtrlFile_Click(object sender, EventArgs e)
        {
            try
            {
                string errMsg = "";
                // A false result returns quietly, before any check or progress form.
                if (!Common.SelectExcelFile(this, DocInfo.dwgFolder, "コントロールファイルを選択してください", out string selPath)) return;

                Cursor.Current = Cursors.WaitCursor;

                // These checks run before the progress form opens, so each rejection shows one
                // message and leaves the dialog unchanged.
                if (!Common.CheckPathChar(selPath, out errMsg)) { Common.ShowErrMsg(errMsg, this); return; }

                //選択したコントロールファイルが図面と同じパスか調べる
                //同じパス(直下)になければ
                if (!Common.CheckSelCtrlDirIsSameAsDocDir(DocInfo.dwgFolder, selPath, out errMsg)) { Common.ShowErrMsg(errMsg, this); return; }

                if (!ExcelIO.CheckFileOpen(selPath, out errMsg)) { Common.ShowErrMsg(errMsg, this); return; }

                FormProgress? frmPrg = null;
                List<Log> lstLogs = new List<Log>();
                bool isSuccess = true;

                try
                {
                    //プログレスバー
                    frmPrg = new FormProgress(false);
                    frmPrg.Show(this);

                    string ctrlDir = Common.GetDir(selPath);

                    // A result of -1 cancels the whole dialog. A result of 0 returns, leaving any
                    // errMsg for the finally block to show. Any other value goes on to parsing.
                    int rtn = ExcelIO.ImportExcelSheet(frmPrg, selPath, out object[,] ctrlResults, out errMsg);
                    if (rtn == -1)
                    {
                        DialogResult = DialogResult.Cancel;
                        return;
                    }
                    else if (rtn == 0)
                    {
                        return;
                    }

                    frmPrg.InitPrgValue();
                    frmPrg.PrgAction = "コントロールファイルのデータを確認しています。";
                    // On failure the check logs are kept and the method returns; isSuccess stays
                    // true, so the finally block writes those logs to the log file.
                    if (!DataConv.GetCtrlDatas_Def(XmlData,
                                                        ctrlResults,
                                                        ctrlDir,
                                                        out string targetDwgName,
                                                        out (int icCase, string condPath) assignCond,
                                                        out List<Data.CtrlData_CreateDef>? ctrlDatas,
                                                        out bool isReasgData,
                                                        out errMsg,
                                                        out var lstLgs_Chk))
                    {
                        lstLogs.AddRange(lstLgs_Chk);
                        return;
                    }

                    if (lstLgs_Chk.Count > 0)
                    {
                        lstLogs.AddRange(lstLgs_Chk);
                    }

                    // In reassign mode the file must be inside the project data folder and no key
                    // list is needed. Otherwise the control file must name the current drawing,
                    // and the key list controls are turned back on.
                    if (isReasgData)
                    {
                        //選択したコントロールファイルが
                        //(プロジェクトフォルダ)の中に存在するか調べる
                        if (!Common.CheckSelCtrlDirIsInReasgDataFolder(DocInfo.dwgFolder, selPath, out errMsg))
                        {
                            //上記のパスに存在しなければ
                            Common.ShowErrMsg(errMsg, this);
                            isSuccess = false;
                            return;
                        }

                        ChangeEnabledOfSelectedKeyLstCtrls(false);
                    }
                    else
                    {
                        //コントロールファイルの対象図面が現在の図面と同じか調べる
                        if (!Common.CheckTargetDwgIsSame(this, DocInfo.dwgName, targetDwgName))
                        {
                            isSuccess = false;
                            return;
                        }

                        ChangeEnabledOfSelectedKeyLstCtrls(true);
                    }

                    //確認ファイルがあるか確認
                    if (ExcelIO.GetFileFolderPath(ctrlDir, targetDwgName, out string excelDir, out string errMsg_Dir))
                    {
                        if (Common.CheckExcelPathLength(excelDir, out errMsg))
                        {
                            bool isExistDir = true;

                            string[]? confiFilePaths = null;
                            try
                            {
                                confiFilePaths = Directory.GetFiles(excelDir);
                            }
                            catch
                            {
                                isExistDir = false;
                            }

                            if (confiFilePaths == null)
                            {
                                isExistDir = false;
                            }

                            if (isExistDir && confiFilePaths != null)
                            {
                                //プログレスバー
                                frmPrg.InitPrgValue(confiFilePaths.Length);
                                frmPrg.PrgAction = "確認ファイルのデータからグループ名を取得しています。";

                                ExcelIO.ImportExcelConfirmationBooks(confiFilePaths.ToList(),
                                                                        out var excelConfiNames,
                                                                        out var errMsg_Cfm,
                                                                        out var cfmGrps,
                                                                        frmPrg,
                                                                        DocInfo.dwgName,
                                                                        XmlData);

                                // Both branches store the new group names; the first also copies
                                // them into a new list.
                                if (CfmGrps == null) CfmGrps = new List<string>(cfmGrps);
                                else CfmGrps = cfmGrps;
                            }
                        }
                    }

                    //まずは、チェックをして、グループ名も取得した
                    //コントロールファイルを画面上に表示する。

                    txt_CtrlPath.Text = selPath;

                    // The list is rebuilt from scratch, so index always points at the item just
                    // added. Every group starts checked. Groups that also appear in CfmGrps get a
                    // light steel blue background.
                    listView2.Items.Clear();

                    var index = 0;
                    //コントロールファイルのデータにより

                    foreach (var ctrlData in ctrlDatas)
                    {
                        //画面上に、処理対象グループの一覧を表示する
                        listView2.Items.Add(ctrlData.GrpName);
                        listView2.Items[index].Checked = true;

                        listView2.Refresh();

                        index++;
                        if (CfmGrps != null)
                        {
                            if (CfmGrps.Contains(ctrlData.GrpName))
                            {
                                if (listView2.Items.Count > 0)
                                {
                                    listView2.Items[listView2.Items.Count - 1].BackColor = Color.LightSteelBlue;
                                }
                            }
                        }
                    }

                    #region ListViewの幅を調整するコード

                    // A width of -2 makes the list view fit the column to the space left; taking 2
                    // off then makes it a little narrower than that.
                    columnHeader1.Width = -2;
                    columnHeader1.Width -= 2;

                    #endregion ListViewの幅を調整するコード

                    // These properties are set only here, after the list is filled. Any earlier
                    // return keeps the values from the last control file that loaded.
                    AssignCond = (assignCond.icCase, assignCond.condPath);
                    CtrlDatas = ctrlDatas;
                    IsReasgData = isReasgData;
                }
                catch
                {
                    // Here isSuccess turns false, so no log or message follows, and the dialog
                    // closes as cancelled.
                    Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                    isSuccess = false; //Ver.1.1.2.0_作成取消時のエラー処理対応
                    DialogResult = DialogResult.Cancel;
                }
                finally
                {
                    //プログレスバー
                    frmPrg?.CloseForm();

                    //ログファイルのパス
                    //拡張子込みのログファイル名
                    if (!LogMethod.GetLogPath(DocInfo.dwgFolder, "プロパティセット定義作成・付与コマンドログ.txt", out string logPath, out string logErrMsg))
                    {
                        Common.ShowErrMsg(logErrMsg, this);
                    }
                    else
                    {
                        //201026 ログファイル削除処理追加
                        Common.DeleteFile(logPath);

                        if (isSuccess)
                        {
                            // The plain message is shown only when there are no logs; when logs
                            // exist, errMsg is added to the export message instead.
                            if (!string.IsNullOrEmpty(errMsg) && lstLogs.Count < 1)
                            {
                                Common.ShowErrMsg(errMsg, this);
                            }
                            else if (lstLogs.Count > 0)
                            {
                                // IsReasgData and txt_CtrlPath.Text are read from the form. After
                                // an early return they still hold the previous control file's
                                // values, or the defaults if none has loaded yet.
                                var lstLstLogs = LogMethod.GetLstLogs(lstLogs,
                                                    false,
                                                    "",
                                                    IsReasgData,
                                                    txt_CtrlPath.Text,
                                                    "",
                                                    "");

                                //ログの書き出し
                                var rtn = LogMethod.OutputLog(logPath, lstLstLogs, out int outputCnt, out logErrMsg);

                                //ログの書き出しのエラー
                                if (rtn == -1)
                                {
                                    //エラーメッセージボックス
                                    Common.ShowErrMsg(logErrMsg, this);
                                    // If the log cannot be written, the dialog closes as
                                    // cancelled; a result of 0 only shows the message and keeps
                                    // the dialog open.
                                    DialogResult = DialogResult.Cancel;
                                }
                                //入力された条件に該当するログがなかった
                                else if (rtn == 0)
                                {
                                    //エラーメッセージボックス
                                    Common.ShowErrMsg(logErrMsg, this);
                                }
                                //ログ書き出し成功
                                else
                                {
                                    // Example: 3 entries written and errMsg not empty gives the
                                    // count message, then a line break, then errMsg.
                                    var exportMsg = LogMethod.GetLogExportMsg(LogMethod.ACTION.CreateProSetDefs, outputCnt);
                                    if (!string.IsNullOrEmpty(errMsg))
                                    {
                                        exportMsg += "\r\n" + errMsg;
                                    }

                                    LogMethod.ShowLogExportMsg(this, exportMsg, logPath);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                DialogResult = DialogResult.Cancel;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Needs an existing control file path in txt_CtrlPath. The picker opens in that file's
        /// folder and accepts only a file from the same folder. The text box shows just the file
        /// name, while SelKeyLstPath keeps the full path that OK checks.
        /// </summary>
        private void btn_SelectKeyLstFile_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txt_CtrlPath.Text) || !File.Exists(txt_CtrlPath.Text))
                { Common.ShowErrMsg("コントロールファイルを選択してください。", this); return; }

                if (!Common.GetDir(txt_CtrlPath.Text, out string initDir, out string errMsg))
                { Common.ShowErrMsg(errMsg + "\r\nキーリストファイルを選択できません。", this); return; }

                if (!Common.SelectExcelFile(this, initDir, "キーリストファイルを選択してください", out string selPath)) return;

                if (!Common.CheckPathChar(selPath, out errMsg)) { Common.ShowErrMsg(errMsg, this); return; }

                if (!Common.IsSameDir(txt_CtrlPath.Text, selPath, false, false))
                { Common.ShowErrMsg("コントロールファイルと同じディレクトリのファイルを選択してください。", this); return; }

                txt_KeyLstFileName.Text = Path.GetFileName(selPath);

                SelKeyLstPath = selPath;
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Checks the choices in order and returns on the first problem, so the dialog stays open.
        /// DialogResult is set to OK only at the end, because btn_OK has no DialogResult of its
        /// own.
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            string errMsg = "";
            // Used only as the owner window of the warning message box below.
            var acadForm = new AcadMainWindow();

            try
            {
                if (string.IsNullOrWhiteSpace(txt_CtrlPath.Text))
                {
                    Common.ShowErrMsg("コントロールファイルが選択されていません。", this);
                    btn_SelectCtrlFile.Focus();
                    return;
                }
                if (!File.Exists(txt_CtrlPath.Text))
                {
                    Common.ShowErrMsg("コントロールファイル[" + txt_CtrlPath.Text + "]が存在しません。" + "\r\n" + "コントロールファイルを選択しなおしてください。", this);
                    btn_SelectCtrlFile.Focus();
                    return;
                }

                // Stored before the later checks, so it can be set even when OK is then rejected.
                SelCtrlPath = txt_CtrlPath.Text;

                if (listView2.CheckedItems.Count < 1)
                {
                    Common.ShowErrMsg("処理対象グループを1つ以上選択してください。", this);
                    return;
                }
                else
                {
                    // Rebuilt on every press, from the checked items in list order.
                    if (TargetGrps == null) TargetGrps = new List<string>();
                    else
                    {
                        TargetGrps.Clear();
                    }

                    var cfmGrp_Checked = "";

                    foreach (ListViewItem chkItem in listView2.CheckedItems)
                    {
                        var text = chkItem.Text;

                        TargetGrps.Add(text);
                    }

                    // Example: checked groups A and B, with only B in CfmGrps, gives the text
                    // "[B]" and one Yes/No warning. Any answer other than Yes returns and leaves
                    // the dialog open.
                    var existsCf = false;
                    foreach (var targetGrp in TargetGrps)
                    {
                        if (CfmGrps != null && CfmGrps.Contains(targetGrp))
                        {
                            existsCf = true;
                            cfmGrp_Checked += "[" + targetGrp + "]";
                        }
                    }

                    if (existsCf)
                    {
                        var result = MessageBox.Show(acadForm, "グループ" + cfmGrp_Checked + "はArk-Navisで作成された確認ファイルがあります。" + "\r\n" + "コントロールファイルを使った属性付与を実行しますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        if (result != DialogResult.Yes) { return; }
                    }
                }

                // Creating definitions only needs no key list. Assigning data needs one unless in
                // reassign mode.
                if (rdo_Create.Checked)
                {
                    SelAction = Action.CreateDefs;
                }
                else
                {
                    //選択した図面データ(鉄筋組立図作成用)か
                    if (!IsReasgData)
                    {
                        //キーリストファイルが選択されているか
                        if (string.IsNullOrWhiteSpace(txt_KeyLstFileName.Text) || string.IsNullOrWhiteSpace(SelKeyLstPath))
                        {
                            Common.ShowErrMsg("キーリストファイルが選択されていません。", this);
                            btn_SelectKeyLstFile.Focus();
                            return;
                        }
                        //キーリストファイルが存在するか
                        if (!Common.IsSameDir(txt_CtrlPath.Text, SelKeyLstPath, false, false))
                        { Common.ShowErrMsg("コントロールファイルと同じディレクトリのファイルを選択してください。", this); return; }
                        // If the file is missing or its path is too long, the key list choice is
                        // cleared, so the user has to pick it again.
                        if (!File.Exists(SelKeyLstPath))
                        {
                            Common.ShowErrMsg("キーリストファイル[" + SelKeyLstPath + "]が存在しません。" + "\r\n" + "キーリストファイルを選択しなおしてください。", this);
                            txt_KeyLstFileName.Text = "";
                            SelKeyLstPath = "";
                            btn_SelectKeyLstFile.Focus();
                            return;
                        }

                        if (!Common.CheckExcelPathLength(SelKeyLstPath, out errMsg))
                        {
                            Common.ShowErrMsg(errMsg + "\r\nキーリストファイルを選択しなおしてください。", this);
                            txt_KeyLstFileName.Text = "";
                            SelKeyLstPath = "";
                            btn_SelectKeyLstFile.Focus();
                            return;
                        }
                    }

                    SelAction = Action.All;
                }

                //ファイルが開かれているかのチェック
                if (!ExcelIO.CheckFileOpen(AssignCond.condPath, out errMsg))
                {
                    Common.ShowErrMsg(errMsg, this);
                    return;
                }

                //ファイルが開かれているかのチェック
                foreach (var ctrlData in CtrlDatas)
                {
                    //処理対象グループにチェック入っていれば
                    if (TargetGrps.Contains(ctrlData.GrpName))
                    {
                        if (!ExcelIO.CheckFileOpen(ctrlData.InfoPath, out errMsg))
                        {
                            Common.ShowErrMsg(errMsg, this);
                            return;
                        }
                        if (!ExcelIO.CheckFileOpen(ctrlData.DefPath, out errMsg))
                        {
                            Common.ShowErrMsg(errMsg, this);
                            return;
                        }
                    }
                }
                if (SelAction == Action.All && !IsReasgData)
                {
                    if (!ExcelIO.CheckFileOpen(SelKeyLstPath, out errMsg))
                    {
                        Common.ShowErrMsg(errMsg, this);
                        return;
                    }
                }

                DialogResult = DialogResult.OK;
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// 全て付与を指定するラジオボタンの状態が変更(チェック)された時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rdo_All_CheckedChanged(object sender, EventArgs e)
        {
            // Raised when rdo_All is checked and also when it is unchecked because rdo_Create was
            // picked. So the key list controls follow the All option, except in reassign mode,
            // where they stay disabled.
            try
            {
                if (!IsReasgData)
                {
                    ChangeEnabledOfSelectedKeyLstCtrls(rdo_All.Checked);
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// キーリスト選択用のLabelとファイル名のTextBoxと…ボタンの有効無効を切り替える
        /// </summary>
        /// <param name="bStatu">有効無効</param>
        private void ChangeEnabledOfSelectedKeyLstCtrls(bool bStatu)
        {
            lbl_KeyLstPath.Enabled = bStatu;
            txt_KeyLstFileName.Enabled = bStatu;
            btn_SelectKeyLstFile.Enabled = bStatu;
        }

        /// <summary>
        /// Locks the window to its designed size and sets a fixed border. The single column is
        /// fitted to the list before any groups are loaded.
        /// </summary>
        private void FormCreateProSetDefs_Load(object sender, EventArgs e)
        {
            this.MaximumSize = this.Size;
            this.MinimumSize = this.Size;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;


            columnHeader1.Width = -2;
            columnHeader1.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);

        }

        /// <summary>
        /// Frees the designer container when there is one, then lets the base form free its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// Designer layout. rdo_All starts checked, matching the default SelAction of All. Enter
        /// triggers btn_OK through AcceptButton. Esc and btn_Cancel close the dialog as cancelled
        /// with no checks. The three handlers for clicks and the Load handler are wired up here.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            txt_CtrlPath = new TextBox();
            btn_SelectCtrlFile = new Button();
            rdo_Create = new RadioButton();
            rdo_All = new RadioButton();
            lbl_KeyLstPath = new Label();
            btn_SelectKeyLstFile = new Button();
            txt_KeyLstFileName = new TextBox();
            btn_OK = new Button();
            btn_Cancel = new Button();
            groupBox1 = new GroupBox();
            label2 = new Label();
            listView2 = new ListView();
            columnHeader1 = new ColumnHeader();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(13, 13);
            label1.Name = "label1";
            label1.Size = new Size(127, 15);
            label1.TabIndex = 0;
            label1.Text = "コントロールファイルの選択";
            // 
            // txt_CtrlPath
            // 
            txt_CtrlPath.Location = new Point(23, 28);
            txt_CtrlPath.Name = "txt_CtrlPath";
            txt_CtrlPath.ReadOnly = true;
            txt_CtrlPath.Size = new Size(315, 23);
            txt_CtrlPath.TabIndex = 1;
            txt_CtrlPath.TabStop = false;
            // 
            // btn_SelectCtrlFile
            // 
            btn_SelectCtrlFile.Location = new Point(333, 26);
            btn_SelectCtrlFile.Name = "btn_SelectCtrlFile";
            btn_SelectCtrlFile.Size = new Size(31, 23);
            btn_SelectCtrlFile.TabIndex = 2;
            btn_SelectCtrlFile.Text = "…";
            btn_SelectCtrlFile.UseVisualStyleBackColor = true;
            btn_SelectCtrlFile.Click += new EventHandler(btn_SelectCtrlFile_Click);
            // 
            // rdo_Create
            // 
            rdo_Create.AutoSize = true;
            rdo_Create.Location = new Point(8, 19);
            rdo_Create.Name = "rdo_Create";
            rdo_Create.Size = new Size(197, 19);
            rdo_Create.TabIndex = 0;
            rdo_Create.Text = "プロパティセット定義をDWG内に作る";
            rdo_Create.UseVisualStyleBackColor = true;
            // 
            // rdo_All
            // 
            rdo_All.AutoSize = true;
            rdo_All.Checked = true;
            rdo_All.Location = new Point(8, 43);
            rdo_All.Name = "rdo_All";
            rdo_All.Size = new Size(308, 19);
            rdo_All.TabIndex = 1;
            rdo_All.TabStop = true;
            rdo_All.Text = "プロパティセット定義をオブジェクトに付与し、データもセットする";
            rdo_All.UseVisualStyleBackColor = true;
            rdo_All.CheckedChanged += new EventHandler(rdo_All_CheckedChanged);
            // 
            // lbl_KeyLstPath
            // 
            lbl_KeyLstPath.AutoSize = true;
            lbl_KeyLstPath.Location = new Point(22, 82);
            lbl_KeyLstPath.Name = "lbl_KeyLstPath";
            lbl_KeyLstPath.Size = new Size(117, 15);
            lbl_KeyLstPath.TabIndex = 2;
            lbl_KeyLstPath.Text = "キーリストファイルの選択";
            // 
            // btn_SelectKeyLstFile
            // 
            btn_SelectKeyLstFile.Location = new Point(292, 103);
            btn_SelectKeyLstFile.Name = "btn_SelectKeyLstFile";
            btn_SelectKeyLstFile.Size = new Size(31, 23);
            btn_SelectKeyLstFile.TabIndex = 4;
            btn_SelectKeyLstFile.Text = "…";
            btn_SelectKeyLstFile.UseVisualStyleBackColor = true;
            btn_SelectKeyLstFile.Click += new EventHandler(btn_SelectKeyLstFile_Click);
            // 
            // txt_KeyLstFileName
            // 
            txt_KeyLstFileName.Location = new Point(24, 105);
            txt_KeyLstFileName.Name = "txt_KeyLstFileName";
            txt_KeyLstFileName.ReadOnly = true;
            txt_KeyLstFileName.Size = new Size(272, 23);
            txt_KeyLstFileName.TabIndex = 3;
            txt_KeyLstFileName.TabStop = false;
            // 
            // btn_OK
            // 
            btn_OK.Location = new Point(168, 308);
            btn_OK.Name = "btn_OK";
            btn_OK.Size = new Size(95, 27);
            btn_OK.TabIndex = 4;
            btn_OK.Text = "OK";
            btn_OK.UseVisualStyleBackColor = true;
            btn_OK.Click += new EventHandler(btn_OK_Click);
            // 
            // btn_Cancel
            // 
            btn_Cancel.DialogResult = DialogResult.Cancel;
            btn_Cancel.Location = new Point(269, 308);
            btn_Cancel.Name = "btn_Cancel";
            btn_Cancel.Size = new Size(95, 27);
            btn_Cancel.TabIndex = 5;
            btn_Cancel.Text = "キャンセル";
            btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(rdo_Create);
            groupBox1.Controls.Add(rdo_All);
            groupBox1.Controls.Add(btn_SelectKeyLstFile);
            groupBox1.Controls.Add(txt_KeyLstFileName);
            groupBox1.Controls.Add(lbl_KeyLstPath);
            groupBox1.Location = new Point(15, 163);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(349, 139);
            groupBox1.TabIndex = 3;
            groupBox1.TabStop = false;
            groupBox1.Text = "実行オプション";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(15, 54);
            label2.Name = "label2";
            label2.Size = new Size(124, 15);
            label2.TabIndex = 6;
            label2.Text = "処理対象グループの指定";
            // 
            // listView2
            // 
            listView2.AutoArrange = false;
            listView2.CheckBoxes = true;
            listView2.Columns.AddRange(new ColumnHeader[] { columnHeader1 });
            listView2.FullRowSelect = true;
            listView2.HeaderStyle = ColumnHeaderStyle.None;
            listView2.Location = new Point(23, 69);
            listView2.Name = "listView2";
            listView2.Size = new Size(240, 87);
            listView2.TabIndex = 8;
            listView2.UseCompatibleStateImageBehavior = false;
            listView2.View = View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "";
            columnHeader1.Width = 236;
            // 
            // FormCreateProSetDefs
            // 
            AcceptButton = btn_OK;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = btn_Cancel;
            ClientSize = new Size(376, 340);
            Controls.Add(listView2);
            Controls.Add(label2);
            Controls.Add(groupBox1);
            Controls.Add(btn_Cancel);
            Controls.Add(btn_OK);
            Controls.Add(btn_SelectCtrlFile);
            Controls.Add(txt_CtrlPath);
            Controls.Add(label1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormCreateProSetDefs";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "プロパティセット定義の作成・属性付与";
            Load += new EventHandler(FormCreateProSetDefs_Load);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
