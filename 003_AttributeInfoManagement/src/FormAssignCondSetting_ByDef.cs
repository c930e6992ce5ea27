/*
 * Runs a dialog that lets the user pick a property set definition, one of its property definitions
 * and the object types it applies to, then writes the assignment-condition file. The constructor
 * reads the drawing's property set definitions in a read-only transaction and keeps only those
 * with at least one property and at least one applies-to filter matching a known object type.
 * Choosing a definition refills the property list and locks the object-type rows that definition
 * cannot apply to. The OK handler stores the choice on the target group, validates every group's
 * sheet data, exports the file and writes or deletes the check log.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using AttributeInfoManagement.Data;
using System.Data;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using System.IO;

namespace AttributeInfoManagement
{
    /// <summary>
    /// 属性付与条件設定(プロパティセット定義指定)画面クラス
    /// </summary>
    public class FormAssignCondSetting_ByDef : Form

    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbl_InfoFileName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cmb_ProSetDef;
        private System.Windows.Forms.ComboBox cmb_ProDef;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// Each grid row is bound to the row at the same index in Dt_ObjType; the handlers rely on
        /// that index match and never sort the grid.
        /// </summary>
        private System.Windows.Forms.DataGridView dgv_ObjType;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
        /// <summary>
        /// The Name of this column and of col_ObjType is also the DataTable column name and the
        /// DataPropertyName, which is how the grid binds to Dt_ObjType.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_Chk;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_ObjType;

        /// <summary>
        /// 必要なデザイナー変数
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="doc">ドキュメントオブジェクト</param>
        /// <param name="strDocDir">作図ファイルフォルダーパス</param>
        /// <param name="xmlData">XMLデータ</param>
        /// <param name="ctrlDatas">作成グループ毎のコントロールデータ一覧</param>
        /// <param name="nTargetCtrlIndex">対象の作成グループ毎のコントロールデータ一覧のインデックス</param>
        /// <param name="strAssignCondPath">対象の属性付与条件ファイルのパス</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        public FormAssignCondSetting_ByDef(Document doc, string strDocDir, XmlData xmlData, List<CtrlData_CreateCtrl> ctrlDatas, int nTargetCtrlIndex,
                                           string strAssignCondPath, out string strErrMsg)

        {
            // An empty message means the form was fully built; every early return below leaves a
            // non-empty message and a form with an empty or unusable definition list.
            strErrMsg = "";

            InitializeComponent();

            this.Doc = doc;
            this.DocDir = strDocDir;
            this.XmlData = xmlData;
            this.CtrlDatas = ctrlDatas;
            this.TargetCtrlIndex = nTargetCtrlIndex;
            this.AssignCondPath = strAssignCondPath;

            // TargetCtrl indexes CtrlDatas with TargetCtrlIndex, so the index must already be set.
            this.lbl_InfoFileName.Text = TargetCtrl.InfoFileName;

            AcDb.Database db = doc.Database;

            DictionaryPropertySetDefinitions dicProSetDefs = new DictionaryPropertySetDefinitions(db);
            if (dicProSetDefs == null)
            {
                strErrMsg = "プロパティセット定義一覧の取得に失敗しました。";
                return;
            }
            if (dicProSetDefs.Records == null || dicProSetDefs.Records.Count < 1)
            {
                strErrMsg = "指定できるプロパティセット定義がありません。";
                return;
            }

            // The columns are added by name only, so they hold strings; the check values end up as
            // "True"/"False" text, which is why later code parses them with bool.Parse/TryParse.
            this.Dt_ObjType = new DataTable();
            foreach (DataGridViewColumn column in this.dgv_ObjType.Columns)
            {
                this.Dt_ObjType.Columns.Add(column.Name);
            }
            // Makes the Select filters at the Load and OK steps match object-type names exactly,
            // including letter case.
            this.Dt_ObjType.CaseSensitive = true;
            // Maps each applies-to filter name a definition can carry to the display name of its
            // object type. Add throws if two object types return the same filter name, so the
            // names must be unique across types.
            Dictionary<string, string> dictProSetDefObjNames = new Dictionary<string, string>();
            // Every public property of TargetObjName gives one object-type name and one unchecked
            // grid row.
            foreach (System.Reflection.PropertyInfo propertyInfo in this.XmlData.TargetObjName.GetType().GetProperties())
            {
                string strObjTypeName = propertyInfo.GetValue(this.XmlData.TargetObjName).ToString();

                DataRow dr = this.Dt_ObjType.NewRow();
                dr[this.col_Chk.Name] = false;
                dr[this.col_ObjType.Name] = strObjTypeName;
                this.Dt_ObjType.Rows.Add(dr);

                AssignCondData.OBJ_TYPE checkObjType = AssignCondData.ConvertObjType(xmlData, strObjTypeName);
                List<string> lstTargetProSetDef = AssignCondData.GetTargetObj_ProSetDef(checkObjType).ToList();
                foreach (string targetProSetDef in lstTargetProSetDef)
                {
                    dictProSetDefObjNames.Add(targetProSetDef, strObjTypeName);
                }
            }
            if (this.Dt_ObjType.Rows.Count > 0)
            {
                this.dgv_ObjType.DataSource = this.Dt_ObjType;
                // DataPropertyName already matches the table columns, so no extra grid columns
                // should be generated from the table.
                this.dgv_ObjType.AutoGenerateColumns = false;
            }

            // The transaction only reads and is never committed; disposing it at the end of the
            // block ends it without changes.
            using (AcDb.Transaction tr = db.TransactionManager.StartTransaction())
            {
                this.DictProSetDefAndDefDatas =
                                            new Dictionary<string, (List<string> propDefNames, List<string> applyToFilters)>();

                foreach (String proSetDefName in dicProSetDefs.NamesInUse)
                {
                    AcDb.ObjectId proSetDefId = dicProSetDefs.GetAt(proSetDefName);
                    Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition propSetDef =
                                            tr.GetObject(proSetDefId, AcDb.OpenMode.ForRead) as PropertySetDefinition;
                    // Definitions with no property definitions, or with none at all, are skipped
                    // so cmb_ProDef is never empty once a definition is chosen.
                    if (propSetDef.Definitions == null)
                    {
                        continue;
                    }

                    List<string> propDefNames = new List<string>();
                    foreach (PropertyDefinition propDef in propSetDef.Definitions)
                    {
                        propDefNames.Add(propDef.Name);
                    }
                    if (propDefNames.Count < 1)
                    {
                        continue;
                    }

                    List<string> applyToFilters = new List<string>();
                    // Filter names that don't map to a known object type are dropped. Example:
                    // filters X and Y where only X maps to type "A" give applyToFilters ["A"];
                    // with no match the definition is skipped.
                    foreach (string name in propSetDef.AppliesToFilter)
                    {
                        if (dictProSetDefObjNames.ContainsKey(name))
                        {
                            applyToFilters.Add(dictProSetDefObjNames[name]);
                        }
                    }
                    if (applyToFilters.Count < 1)
                    {
                        continue;
                    }

                    // Only definitions that passed all three checks go into both the dictionary
                    // and the combo, so every combo item is a valid dictionary key in the
                    // selection handler.
                    this.DictProSetDefAndDefDatas.Add(proSetDefName, (propDefNames, applyToFilters));

                    this.cmb_ProSetDef.Items.Add(proSetDefName);
                }
            }

            // Reaching this point with no items means every definition was filtered out, which is
            // reported with the same message as an empty dictionary.
            if (this.cmb_ProSetDef.Items.Count < 1)
            {
                strErrMsg = "指定できるプロパティセット定義がありません。";
                return;
            }

            Common.SetCmbDropDownWidth(this.cmb_ProSetDef);

        }
        /// <summary>
        /// プロパティセット定義名毎のプロパティ定義名一覧・適用先オブジェクトタイプ一覧
        /// </summary>
        private Dictionary<string, (List<string> propDefNames, List<string> applyToFilters)> DictProSetDefAndDefDatas { get; } = null;
        /// <summary>
        /// ドキュメントオブジェクト
        /// </summary>
        private Document Doc { get; } = null;
        /// <summary>
        /// 作図ファイルフォルダーパス
        /// </summary>
        private string DocDir { get; } = "";
        /// <summary>
        /// XMLデータ
        /// </summary>
        private XmlData XmlData { get; } = null;
        /// <summary>
        /// 作成グループ毎のコントロールデータ一覧
        /// </summary>
        public List<CtrlData_CreateCtrl> CtrlDatas { get; } = null;
        /// <summary>
        /// 対象の作成グループ毎のコントロールデータ一覧のインデックス
        /// </summary>
        private int TargetCtrlIndex { get; } = -1;
        /// <summary>
        /// 対象の属性付与条件ファイルのパス
        /// </summary>
        private string AssignCondPath { get; } = "";
        /// <summary>
        /// 対象の作成グループ毎のコントロールデータ
        /// </summary>
        private CtrlData_CreateCtrl TargetCtrl
        {
            get
            {
                // Evaluated on each access, so it always reflects the current list entry at
                // TargetCtrlIndex.
                return this.CtrlDatas[this.TargetCtrlIndex];

            }
        }
        /// <summary>
        /// オブジェクトタイプ一覧用データテーブル
        /// </summary>
        private DataTable Dt_ObjType { get; } = null;
        /// <summary>
        /// 属性付与条件設定(プロパティセット定義指定)ロード時
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void FormAssignCondSetting_ByDef_Load(object sender, EventArgs e)
        {
            // ウィンドウサイズ変更不可に設定
            this.MaximumSize = this.Size;
            // Setting both limits to the current size keeps the dialog from being resized.
            this.MinimumSize = this.Size;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;

            // The pair ("", "") means no definition has been stored yet for this group. In that
            // case, and when the stored definition is not offered here, the first definition is
            // preselected.
            if (!TargetCtrl.AssignCondDefInfo.Equals(("", "")) &&
                this.cmb_ProSetDef.Items.Contains(TargetCtrl.AssignCondDefInfo.strProSetDef))
            {
                // Setting the index raises cmb_ProSetDef_SelectedIndexChanged, which fills
                // cmb_ProDef and resets the grid; it must come before the property selection and
                // the check restore below.
                this.cmb_ProSetDef.SelectedIndex =
                                this.cmb_ProSetDef.Items.IndexOf(TargetCtrl.AssignCondDefInfo.strProSetDef);
                // IndexOf returns -1 when the stored property name is no longer in the definition,
                // which leaves cmb_ProDef with no selection.
                this.cmb_ProDef.SelectedIndex =
                                this.cmb_ProDef.Items.IndexOf(TargetCtrl.AssignCondDefInfo.strPropDef);

                // The OK handler stores one list of conditions shared by every attribute type, so
                // the first entry's target types stand for all of them.
                if (TargetCtrl.DictAttrTypeAndCondDatas != null && TargetCtrl.DictAttrTypeAndCondDatas.Count > 0 &&
                     TargetCtrl.DictAttrTypeAndCondDatas.First().Value.Count > 0)
                {
                    List<AssignCondData.OBJ_TYPE> lstObjType = TargetCtrl.DictAttrTypeAndCondDatas.First().Value.First().TargetObjs;
                    if (lstObjType != null && lstObjType.Count > 0)
                    {
                        foreach (AssignCondData.OBJ_TYPE objType in lstObjType)
                        {
                            // Converts the stored object type back to its display name and finds
                            // the matching table row by exact name.
                            DataRow checkDr = this.Dt_ObjType.Select(this.col_ObjType.Name + "='" + AssignCondData.ConvertObjType(this.XmlData, objType) + "'").
                                                                                                                        FirstOrDefault();
                            // Only rows the selected definition applies to are re-checked;
                            // read-only rows stay unchecked.
                            if (!this.dgv_ObjType[Common.GetDgvColIdx(this.Dt_ObjType, col_Chk), this.Dt_ObjType.Rows.IndexOf(checkDr)].ReadOnly)
                            {
                                checkDr[this.col_Chk.Name] = true;
                            }
                        }
                    }
                }

            }
            else
            {
                // Selecting the first definition runs the selection handler, which fills the
                // property list; the constructor guarantees at least one definition when it
                // succeeds.
                this.cmb_ProSetDef.SelectedIndex = 0;
            }


        }
        /// <summary>
        /// プロパティセット定義選択時
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void cmb_ProSetDef_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                this.cmb_ProDef.Items.Clear();
                (List<string> propDefNames, List<string> applyToFilters) dictProSetDefDatas =
                                this.DictProSetDefAndDefDatas[this.cmb_ProSetDef.SelectedItem.ToString()];
                List<string> propDefNames = dictProSetDefDatas.propDefNames;
                List<string> applyToFilters = dictProSetDefDatas.applyToFilters;
                foreach (string propDefName in propDefNames)
                {
                    this.cmb_ProDef.Items.Add(propDefName);
                }
                // The constructor guaranteed a non-empty property list, so index 0 always exists
                // here.
                this.cmb_ProDef.SelectedIndex = 0;

                Common.SetCmbDropDownWidth(this.cmb_ProDef);

                // Every check is cleared on each definition change, so checks never carry over to
                // types of a different definition.
                foreach (DataRow r in this.Dt_ObjType.Rows)
                {
                    r[this.col_Chk.Name] = false;
                }
                foreach (DataGridViewRow dgvr in this.dgv_ObjType.Rows)
                {
                    // A row is editable only if its object-type name is in the definition's mapped
                    // applies-to list; other rows become read-only and gray.
                    if (applyToFilters.Contains(this.Dt_ObjType.Rows[dgvr.Index][this.col_ObjType.Name].ToString()))
                    {
                        dgvr.ReadOnly = false;
                        dgvr.DefaultCellStyle.ForeColor = SystemColors.WindowText;
                    }
                    else
                    {
                        dgvr.ReadOnly = true;
                        dgvr.DefaultCellStyle.ForeColor = Color.Gray;
                        if (bool.Parse(this.Dt_ObjType.Rows[dgvr.Index][this.col_Chk.Name].ToString()))
                        {
                            this.Dt_ObjType.Rows[dgvr.Index][this.col_Chk.Name] = false;
                        }
                    }
                }

            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "Ark-Civil");

                // Setting DialogResult on a modal dialog closes it, so any failure here ends the
                // dialog with Abort.
                this.DialogResult = DialogResult.Abort;

            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

        }
        /// <summary>
        /// オブジェクトタイプ一覧セル選択時
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void dgv_ObjType_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // Clears each new selection so no cell stays highlighted; the check boxes still
                // toggle because editing does not depend on the highlight.
                this.dgv_ObjType.ClearSelection();
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "Ark-Civil");

                this.DialogResult = DialogResult.Abort;

            }

        }
        /// <summary>
        /// OKボタンクリック時
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btn_OK_Click(object sender, EventArgs e)

        {
            FormProgress frmProgress = null;

            List<Log> lstLogAll = new List<Log>();
            List<Log> lstLogs = null;

            // Set when a step stops partway; the log then records that processing was interrupted.
            bool isCaliceled = false;
            string strErrMsg = "";
            // False when the user was stopped before anything was exported; the finally block then
            // writes no log and shows no success message.
            bool isCompleted = true;
            // Set when the log path or log file cannot be handled, which stops the dialog from
            // closing with OK.
            bool isOutputLogNoneErr = false;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Stops before any change if the output file is already open in another program.
                if (!ExcelIO.CheckFileOpen(this.AssignCondPath, out strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, this, "Ark-Civil");

                    isCompleted = false;

                    return;
                }

                // At least one object type must be checked before anything is stored or exported.
                if (this.Dt_ObjType.Select(this.col_Chk.Name + $" = {true}").Count() < 1)
                {
                    Common.ShowErrMsg("オブジェクトタイプ一覧のチェック数が0です。", this, "Ark-Civil");

                    isCompleted = false;

                    return;
                }

                frmProgress = new FormProgress(false);
                frmProgress.Show(this);

                // The choice is written into the shared group data before validation and export,
                // so it stays set even if a later step returns early.
                this.TargetCtrl.AssignCondType = CtrlData.ASSIGN_COND_TYPE.ProSetDef;
                this.TargetCtrl.AssignCondDefInfo = (this.cmb_ProSetDef.SelectedItem.ToString(), this.cmb_ProDef.SelectedItem.ToString());

                frmProgress.InitPrgValue();

                frmProgress.PrgAction = "属性付与条件設定画面上のデータを取得しています";

                List<AssignCondData.OBJ_TYPE> lstObjType = new List<AssignCondData.OBJ_TYPE>();
                foreach (DataRow dr in this.Dt_ObjType.Rows)
                {
                    bool isCheck = false;
                    if (bool.TryParse(dr[this.col_Chk.Name].ToString(), out isCheck) && isCheck)
                    {
                        lstObjType.Add(AssignCondData.ConvertObjType(this.XmlData, dr[this.col_ObjType.Name].ToString()));
                        continue;
                    }
                }
                // One condition holding all checked types is shared by every sheet's attribute
                // type below.
                List<AssignCondData> lstAssignCondDatas = new List<AssignCondData>() { new AssignCondData() { TargetObjs = lstObjType } };

                if (this.TargetCtrl.DictAttrTypeAndCondDatas == null)
                {
                    this.TargetCtrl.DictAttrTypeAndCondDatas =
                                            new Dictionary<string, List<AssignCondData>>();
                }
                else
                {
                    // Clearing or creating the dictionary replaces any earlier conditions for this
                    // group; Add throws if two sheets share an attribute type.
                    this.TargetCtrl.DictAttrTypeAndCondDatas.Clear();
                }
                if (this.TargetCtrl.LstSheetDatas != null)
                {
                    foreach (LstSheetData lstSheet in this.TargetCtrl.LstSheetDatas)
                    {
                        this.TargetCtrl.DictAttrTypeAndCondDatas.Add(lstSheet.AttrType, lstAssignCondDatas);
                    }
                }

                frmProgress.UpdatePrgValue();

                frmProgress.InitPrgValue();

                frmProgress.PrgAction = "画層指定である属性付与条件ファイルデータ数をチェックしています";

                // Layer names are read once and passed to the sheet-data check of every group.
                if (!Common.GetLyrNames(this.Doc, out List<string> lyrNames, out strErrMsg))
                {
                    lstLogAll.Add(new Log { ErrMsg = strErrMsg });

                    isCaliceled = true;

                    return;
                }

                bool hasExportData = false;
                // Every group, not only the target, is checked; problems go to the log, and one
                // group with exportable data is enough to go on without asking.
                foreach (CtrlData_CreateCtrl ctrlData in this.CtrlDatas)
                {
                    if (!DataCheck.CheckAssignCondSheetData(ctrlData, lyrNames, false, false, false,
                                                             out bool checkHasExportData, out lstLogs))
                    {
                        lstLogAll.AddRange(lstLogs);
                    }
                    if (checkHasExportData)
                    {
                        hasExportData = true;
                    }
                }

                frmProgress.UpdatePrgValue();

                if (!hasExportData)
                {
                    DialogResult dlgResult = DialogResult.None;
                    // With nothing to export the user is asked first: OK continues, Abort closes
                    // this dialog with Cancel, and any other result leaves it open.
                    using (FormMsg_ExportAssignCond frmMsg_ExportAssignCond = new FormMsg_ExportAssignCond())
                    {
                        dlgResult = frmMsg_ExportAssignCond.ShowDialog(this);
                    }
                    if (dlgResult != DialogResult.OK)
                    {
                        isCompleted = false;

                        if (dlgResult == DialogResult.Abort) { this.DialogResult = DialogResult.Cancel; }

                        return;
                    }
                }

                // A failure here is logged but export still goes on with whatever data was
                // produced.
                if (!FormAssignCondSetting.CreateAssignCondFileDatas(frmProgress, this.XmlData,
                                                                    this.CtrlDatas, this.TargetCtrl.GrpName, this.AssignCondPath,
                                                                    out Dictionary<string, (string[,] exData, ExcelIO.SHEET_TYPE sheetType)> outExDatas,
                                                                    out lstLogs))
                {
                    lstLogAll.AddRange(lstLogs);
                }

                // The output folder is derived from the file path and created if needed before
                // writing.
                if (!Common.GetDir(this.AssignCondPath, out string strAssignCondDir, out strErrMsg))
                {
                    lstLogAll.Add(new Log { ErrMsg = strErrMsg + "関連ファイルフォルダーパスの取得に失敗しました。" });

                    isCaliceled = true;

                    return;
                }

                if (!Common.CreateFolder(strAssignCondDir, out strErrMsg))
                {
                    lstLogAll.Add(new Log { ErrMsg = strErrMsg });

                    isCaliceled = true;

                    return;
                }

                // Export returns -1 for a fatal error (message and Abort), 0 for an error that is
                // logged and interrupts processing, and 1 for success.
                switch (ExcelIO.ExportExcelFile(frmProgress, this.AssignCondPath, outExDatas, true, out strErrMsg))
                {
                    case -1:

                        Common.ShowErrMsg(strErrMsg, this, "Ark-Civil");

                        isCompleted = false;

                        this.DialogResult = DialogResult.Abort;

                        return;

                    case 0:

                        lstLogAll.Add(new Log { ErrMsg = strErrMsg });

                        isCaliceled = true;

                        return;

                    case 1:

                        break;
                }

            }
            catch
            {
                Common.ShowErrMsg("属性付与条件ファイルのデータチェック・出力時にエラーが発生しました。", this, "Ark-Civil");

                isCompleted = false;

                this.DialogResult = DialogResult.Abort;

                return;

            }
            finally
            {
                // Runs on every exit, including the early returns, so the progress form is always
                // closed and the log is handled.
                if (frmProgress != null)
                {
                    frmProgress.CloseForm();
                }

                if (!LogMethod.GetLogPath(this.DocDir, "属性付与条件ファイルデータチェックログ.txt", out string strLogFilePath, out strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, this, "Ark-Civil");

                    isOutputLogNoneErr = true;
                }
                else
                {
                    // Any previous log is deleted first, so a stale log never remains beside a new
                    // run's result.
                    Common.DeleteFile(strLogFilePath);

                    // Logs or a success message are produced only when processing got past the
                    // user-facing checks; interrupted runs with isCaliceled still log here.
                    if (isCompleted)
                    {
                        if (lstLogAll.Count > 0)
                        {
                            LogMethod.ChangeAll(lstLogAll, Log.CORRECT_FORM.None, Path.GetFileName(this.AssignCondPath),
                                                  Log.FILE_TYPE.AssignCond, "", 0, 0, "", false);

                            List<List<Log>> outLstLogs = LogMethod.GetLstLogs(lstLogAll, isCaliceled, "処理を中断しました。", false, "", this.AssignCondPath, "");

                            // Log output returns -1 for a fatal error that also aborts the dialog,
                            // 0 for a non-fatal error, and otherwise the number of logged entries
                            // is reported.
                            switch (LogMethod.OutputLog(strLogFilePath, outLstLogs, out int allLogCount, out strErrMsg))
                            {
                                case -1:

                                    Common.ShowErrMsg(strErrMsg, this, "Ark-Civil");

                                    this.DialogResult = DialogResult.Abort;

                                    isOutputLogNoneErr = true;

                                    break;

                                case 0:

                                    Common.ShowErrMsg(strErrMsg, this, "Ark-Civil");

                                    break;

                                default:

                                    LogMethod.ShowLogExportMsg(this, LogMethod.GetLogExportMsg(LogMethod.ACTION.DataCheck_Assign, allLogCount), strLogFilePath);

                                    break;

                            }

                        }
                        else
                        {
                            Common.ShowSuccessMsg(this, "属性付与条件ファイルの出力が完了しました。");
                        }

                    }

                }

                Cursor.Current = Cursors.Default;

            }

            // Reached only when the try block finished without returning; early returns exit after
            // the finally block and never set OK here.
            if (isOutputLogNoneErr) { return; }

            this.DialogResult = DialogResult.OK;

        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.lbl_InfoFileName = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cmb_ProSetDef = new System.Windows.Forms.ComboBox();
            this.cmb_ProDef = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.dgv_ObjType = new System.Windows.Forms.DataGridView();
            this.col_Chk = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_ObjType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_ObjType)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "属性情報ファイル名";
            // 
            // lbl_InfoFileName
            // 
            this.lbl_InfoFileName.AutoSize = true;
            this.lbl_InfoFileName.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lbl_InfoFileName.Location = new System.Drawing.Point(30, 35);
            this.lbl_InfoFileName.Name = "lbl_InfoFileName";
            this.lbl_InfoFileName.Size = new System.Drawing.Size(72, 12);
            this.lbl_InfoFileName.TabIndex = 1;
            this.lbl_InfoFileName.Text = "InfoFileName";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 61);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(189, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "プロパティセット定義・オブジェクトの指定";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(32, 77);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(110, 12);
            this.label3.TabIndex = 3;
            this.label3.Text = "プロパティセット定義名";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(228, 77);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(29, 12);
            this.label4.TabIndex = 5;
            this.label4.Text = "名前";
            // 
            // cmb_ProSetDef
            // 
            this.cmb_ProSetDef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_ProSetDef.FormattingEnabled = true;
            this.cmb_ProSetDef.Location = new System.Drawing.Point(34, 93);
            this.cmb_ProSetDef.Name = "cmb_ProSetDef";
            this.cmb_ProSetDef.Size = new System.Drawing.Size(184, 20);
            this.cmb_ProSetDef.TabIndex = 4;
            this.cmb_ProSetDef.SelectedIndexChanged += new System.EventHandler(this.cmb_ProSetDef_SelectedIndexChanged);
            // 
            // cmb_ProDef
            // 
            this.cmb_ProDef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_ProDef.FormattingEnabled = true;
            this.cmb_ProDef.Location = new System.Drawing.Point(230, 92);
            this.cmb_ProDef.Name = "cmb_ProDef";
            this.cmb_ProDef.Size = new System.Drawing.Size(184, 20);
            this.cmb_ProDef.TabIndex = 6;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(424, 77);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(82, 12);
            this.label5.TabIndex = 7;
            this.label5.Text = "オブジェクトタイプ";
            // 
            // dgv_ObjType
            // 
            this.dgv_ObjType.AllowUserToAddRows = false;
            this.dgv_ObjType.AllowUserToDeleteRows = false;
            this.dgv_ObjType.AllowUserToResizeColumns = false;
            this.dgv_ObjType.AllowUserToResizeRows = false;
            this.dgv_ObjType.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv_ObjType.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgv_ObjType.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_ObjType.ColumnHeadersVisible = false;
            this.dgv_ObjType.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_Chk,
            this.col_ObjType});
            this.dgv_ObjType.Location = new System.Drawing.Point(426, 92);
            this.dgv_ObjType.Name = "dgv_ObjType";
            this.dgv_ObjType.RowHeadersVisible = false;
            this.dgv_ObjType.RowTemplate.Height = 21;
            this.dgv_ObjType.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgv_ObjType.Size = new System.Drawing.Size(152, 183);
            this.dgv_ObjType.TabIndex = 8;
            this.dgv_ObjType.SelectionChanged += new System.EventHandler(this.dgv_ObjType_SelectionChanged);
            // 
            // col_Chk
            // 
            this.col_Chk.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.col_Chk.DataPropertyName = "col_Chk";
            this.col_Chk.HeaderText = "Column1";
            this.col_Chk.Name = "col_Chk";
            this.col_Chk.Width = 5;
            // 
            // col_ObjType
            // 
            this.col_ObjType.DataPropertyName = "col_ObjType";
            this.col_ObjType.HeaderText = "Column1";
            this.col_ObjType.Name = "col_ObjType";
            this.col_ObjType.ReadOnly = true;
            // 
            // btn_OK
            // 
            this.btn_OK.Location = new System.Drawing.Point(379, 286);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(100, 25);
            this.btn_OK.TabIndex = 9;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(485, 286);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(97, 25);
            this.btn_Cancel.TabIndex = 10;
            this.btn_Cancel.Text = "キャンセル";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // FormAssignCondSetting_ByDef
            // 
            this.AcceptButton = this.btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(596, 329);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.dgv_ObjType);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cmb_ProDef);
            this.Controls.Add(this.cmb_ProSetDef);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lbl_InfoFileName);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAssignCondSetting_ByDef";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "属性付与条件設定(プロパティセット定義指定)";
            this.Load += new System.EventHandler(this.FormAssignCondSetting_ByDef_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_ObjType)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
