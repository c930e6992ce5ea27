/*
 * Lets the user view and edit the per-attribute-type template rows held in TargetCtrl (header,
 * attribute name, data type, key flag, folder path, extension) and writes them all to the property
 * set definition Excel file. The constructor loads the combo with the types from LstSheetDatas.
 * Each combo change first saves the grid into the type shown before, then reloads the grid for the
 * new type, so TargetCtrl always holds every type except the one on screen. OK saves that last
 * type, runs the data check, builds one string table per sheet, exports them, and then writes or
 * shows the check log. In reassign mode the grid is view-only and only Cancel stays active.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using COMInterfaceWrapper;

namespace AttributeInfoManagement
{
    /// <summary>
    /// 属性種別情報の管理・詳細設定画面
    /// </summary>
    public partial class FormMngAttrTypeInfo : Form
    {
        #region 定義

        /// <summary>
        /// Display text for the key flag column. GetBoolFlag treats only strFlagON as true, so any
        /// other cell text reads as false.
        /// </summary>
        private static class Define
        {
            public const string strFlagON = "〇";
            public const string strFlagOFF = "";
        }

        #endregion

        #region プロパティ
        private Document Doc { get; } = null;

        /// <summary>
        /// Folder of the drawing. It is the base for relative-path conversion, the start folder of
        /// the folder dialog, and the folder passed to LogMethod.GetLogPath.
        /// </summary>
        private string DocDir { get; } = "";

        /// <summary>
        /// Supplies the header item names and the list sheet name used to build the output tables,
        /// and is passed to the data check.
        /// </summary>
        private XmlData XmlData { get; } = null;

        /// <summary>
        /// Edited in place: grid values are written back into its TplSheetData and LstSheetData
        /// objects, and OK also sets their RowNum and ColNum.
        /// </summary>
        public AttributeInfoManagement.Data.CtrlData_CreateCtrl TargetCtrl { get; } = null;

        /// <summary>
        /// When true, the form only displays data. The edit handlers return early and the action
        /// buttons are disabled.
        /// </summary>
        private bool IsReasgData { get; } = false;

        private string TargetAttrType
        {
            // Needs an item to be selected; SelectedItem is null otherwise and ToString would
            // throw. The constructor selects index 0 before anything reads this.
            get { return cmb_AttrType.SelectedItem.ToString(); }
        }

        /// <summary>
        /// Index of the type whose data is currently in the grid, or -1 before the first load. The
        /// change handler needs it because SelectedIndex already points at the new item when that
        /// handler runs.
        /// </summary>
        private int SelIndex_CmbAttrType { get; set; } = -1;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="strDocDir"></param>
        /// <param name="xmlData"></param>
        /// <param name="ctrlData"></param>
        /// <param name="bIsReasgData"></param>
        public FormMngAttrTypeInfo(Document doc, string strDocDir, XmlData xmlData, Data.CtrlData_CreateCtrl ctrlData, bool bIsReasgData)
        {
            // Must run first, since every following step fills controls that it creates.
            InitializeComponent();

            // プロパティ値の設定
            Doc = doc;
            DocDir = strDocDir;
            XmlData = xmlData;
            TargetCtrl = ctrlData;
            IsReasgData = bIsReasgData;

            // フォーム値の設定
            foreach (AttributeInfoManagement.Data.LstSheetData lstSheetData in TargetCtrl.LstSheetDatas)
            {
                // Combo items follow the order of LstSheetDatas, so the combo index matches the
                // list index.
                cmb_AttrType.Items.Add(lstSheetData.AttrType);

                // TplSheetDatasのAttrNameを設定する
                foreach (AttributeInfoManagement.Data.TplSheetData tplSheetData in TargetCtrl.DictTplSheetAndData[lstSheetData.AttrType].Item1)
                {
                    if (string.IsNullOrEmpty(tplSheetData.AttrName))
                    {
                        // An empty attribute name defaults to its header passed through
                        // Common.RemoveNewLine, the same value the overwrite button produces.
                        tplSheetData.AttrName = Common.RemoveNewLine(tplSheetData.InfoHeader);
                    }
                }
            }
            Common.SetCmbDropDownWidth(cmb_AttrType);

            lbl_InfoFileName.Text = TargetCtrl.InfoFileName;
            // This fires cmb_AttrType_SelectedIndexChanged, which loads the first type into the
            // grid. Nothing is saved back because SelIndex_CmbAttrType is still -1. With no types
            // at all, ComboBox throws ArgumentOutOfRangeException here.
            cmb_AttrType.SelectedIndex = 0;

            // モード設定
            if (IsReasgData)
            {
                // Cancel stays enabled, so in this mode the dialog can only be closed without
                // output.
                dgv_AttrTypeInfo.ReadOnly = true;
                btn_Overwrite.Enabled = false;
                btn_ConvRelPath.Enabled = false;
                btn_OK.Enabled = false;
            }
        }

        /// <summary>
        /// Inverse of GetBoolFlag: true maps to "〇" and false to the empty string.
        /// </summary>
        private string GetStrKeyFlag(bool bKeyFlag)
        {
            if (bKeyFlag)
            {
                return Define.strFlagON;
            }
            else
            {
                return Define.strFlagOFF;
            }
        }

        private bool GetBoolFlag(int nRowIndex)
        {
            // Flag cells are only written in this form with the two Define strings, so Value is
            // not expected to be null here.
            if (dgv_AttrTypeInfo[col_Flag.Index, nRowIndex].Value.ToString() == Define.strFlagON)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region GUIベント
        private void btn_Overwrite_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (DataGridViewRow row in dgv_AttrTypeInfo.Rows)
                {
                    // Replaces every row's name with its header, discarding typed names. Only the
                    // grid changes; TargetCtrl is updated later, on a type switch or on OK.
                    row.Cells[col_AttrName.Index].Value = Common.RemoveNewLine(row.Cells[col_Header.Index].Value.ToString());
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "BrinoRo");
                // Setting DialogResult on a modal form closes it, so any unexpected error ends the
                // dialog with Abort.
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// Only a run that reaches the end of the try block can set OK. The early returns inside
        /// try still run finally but then leave the method, so the dialog stays open unless
        /// DialogResult was set to Abort.
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            // 全体の処理結果を表す
            bool bIsCancel = false;
            // Assigned only in the finally block, by LogMethod.GetLogPath.
            string strLogOutFilePath;

            // 出力データチェックに用いる
            FormProgress formPrg = null;
            // Filled by the data check, and later steps add their own errors to it. It is still
            // null if the run fails before the check, which is why bOutput gates its use in
            // finally.
            List<Log> lstLogs = null;
            // Passed to LogMethod.GetLogPath's sibling GetLstLogs together with the interruption
            // message, when a folder or export step stopped the run.
            bool bIsStop = false;

            string strProcResult = "";
            // False means an error message has already been shown. The finally block then skips
            // the log output and the success message.
            bool bOutput = true;
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // プロパティセット定義ファイルが開かれていないかチェック
                if (!ExcelIO.CheckFileOpen(TargetCtrl.DefPath, out strProcResult))
                {
                    Common.ShowErrMsg(strProcResult, this, "BrinoRo");
                    bOutput = false;
                    return;
                }

                formPrg = new FormProgress(false);
                formPrg.Show(this);

                formPrg.InitPrgValue();
                formPrg.PrgAction = "属性種別情報の管理・詳細設定画面上のデータを取得しています。";
                // Saves the grid of the type on screen. Other types were saved when the user
                // switched away from them.
                SetAttrTypeInfoToCtrlData(TargetAttrType);
                formPrg.UpdatePrgValue();

                // 出力データチェック
                formPrg.InitPrgValue();
                formPrg.PrgAction = "プロパティセット定義ファイルのデータチェックをしています。";
                // Check results do not stop the export. The run continues and the logs are written
                // afterwards.
                DataCheck.CheckProSetDefFileData(XmlData, TargetCtrl, out lstLogs);
                formPrg.UpdatePrgValue();

                // プロパティセット定義ファイルへのデータ書込
                formPrg.InitPrgValue(TargetCtrl.DictTplSheetAndData.Count + 1); // データ作成を実行する対象の表データ数
                formPrg.PrgAction = "出力データを作成しています。";
                Dictionary<string, (string[,], ExcelIO.SHEET_TYPE)> dictSheetData = new();

                // 一覧シートデータ作成
                string[,] lstSheetDatas = new string[TargetCtrl.LstSheetDatas.Count + 1, 2];
                lstSheetDatas[0, 0] = XmlData.ProSetDefItemName.LstSheetItemName.FirstItemName;
                lstSheetDatas[0, 1] = XmlData.ProSetDefItemName.LstSheetItemName.SecondItemName;
                for (int nRowIndex = 0; nRowIndex < TargetCtrl.LstSheetDatas.Count; nRowIndex++)
                {
                    AttributeInfoManagement.Data.LstSheetData lstSheetData = TargetCtrl.LstSheetDatas[nRowIndex];

                    lstSheetDatas[nRowIndex + 1, 0] = lstSheetData.AttrType;
                    lstSheetDatas[nRowIndex + 1, 1] = lstSheetData.BranchNum.ToString();

                    // RowNum records the table row the type was written to.
                    lstSheetData.RowNum = nRowIndex + 1;
                }
                // Dictionary.Add throws if a template sheet key equals the list sheet name; the
                // outer catch then aborts.
                dictSheetData.Add(XmlData.ProSetDefItemName.LstSheetName, (lstSheetDatas, ExcelIO.SHEET_TYPE.Lst));

                formPrg.UpdatePrgValue();

                // 部品詳細表シートデータ作成
                foreach (KeyValuePair<string, (List<AttributeInfoManagement.Data.TplSheetData>, (int, int))> pair in TargetCtrl.DictTplSheetAndData)
                {
                    List<AttributeInfoManagement.Data.TplSheetData> tplSheetDatas = pair.Value.Item1;

                    // Template sheets are transposed: 8 fixed label rows in column 0 and one
                    // column per row of data. For example, 5 entries give an 8×6 table.
                    string[,] tplSheetDatasArr = new string[8, tplSheetDatas.Count + 1];
                    tplSheetDatasArr[0, 0] = XmlData.ProSetDefItemName.TplSheetItemName.FirstItemName;
                    tplSheetDatasArr[1, 0] = XmlData.ProSetDefItemName.TplSheetItemName.SecondItemName;
                    tplSheetDatasArr[2, 0] = XmlData.ProSetDefItemName.TplSheetItemName.ThirdItemName;
                    tplSheetDatasArr[3, 0] = "キーフラグ";
                    tplSheetDatasArr[4, 0] = "外部参照・フォルダー相対パス";
                    tplSheetDatasArr[5, 0] = "外部参照拡張子";

                    // データ開始行
                    tplSheetDatasArr[6, 0] = "データ開始行";
                    // The data start row and start column fill only column 1 of their rows; the
                    // other cells stay null. The column is written as a column name produced by
                    // Common.ConvertToColName.
                    tplSheetDatasArr[6, 1] = Common.PubDefine.InfoSheetFirst.Item1.ToString();
                    // データ開始列
                    tplSheetDatasArr[7, 0] = "データ開始列";
                    tplSheetDatasArr[7, 1] = Common.ConvertToColName(Common.PubDefine.InfoSheetFirst.Item2);

                    for (int nColIndex = 0; nColIndex < tplSheetDatas.Count; nColIndex++)
                    {
                        AttributeInfoManagement.Data.TplSheetData tplSheetData = tplSheetDatas[nColIndex];

                        tplSheetDatasArr[0, nColIndex + 1] = tplSheetData.InfoHeader;
                        tplSheetDatasArr[1, nColIndex + 1] = tplSheetData.AttrName;
                        tplSheetDatasArr[2, nColIndex + 1] = tplSheetData.GetStrDataType();
                        tplSheetDatasArr[3, nColIndex + 1] = tplSheetData.GetStrKeyFlag();
                        tplSheetDatasArr[4, nColIndex + 1] = tplSheetData.RelPath;
                        tplSheetDatasArr[5, nColIndex + 1] = tplSheetData.Extension;

                        // ColNum records the table column the entry was written to.
                        tplSheetData.ColNum = nColIndex + 1;
                    }
                    dictSheetData.Add(pair.Key, (tplSheetDatasArr, ExcelIO.SHEET_TYPE.Tpl));

                    formPrg.UpdatePrgValue();
                }

                // 関連ファイルフォルダーパスの取得
                string strDefFileDir;
                // Folder failures are logged with bIsStop instead of being shown at once; finally
                // writes them to the check log.
                if (!Common.GetDir(TargetCtrl.DefPath, out strDefFileDir, out strProcResult))
                {
                    lstLogs.Add(new Log { ErrMsg = strProcResult + "関連ファイルフォルダーパスの取得に失敗しました。" });
                    bIsStop = true;
                    return;
                }
                // 関連ファイルフォルダーの作成
                if (!Common.CreateFolder(strDefFileDir, out strProcResult))
                {
                    lstLogs.Add(new Log { ErrMsg = strProcResult });
                    bIsStop = true;
                    return;
                }
                // -1 shows the message and closes with Abort; 0 is logged as an interruption and
                // the dialog stays open; 1 continues to the OK result. Any other value also falls
                // through as success.
                switch (ExcelIO.ExportExcelFile(formPrg, TargetCtrl.DefPath, dictSheetData, true, out strProcResult))
                {
                    case -1:
                        Common.ShowErrMsg(strProcResult, this, "BrinoRo");
                        bOutput = false;
                        DialogResult = DialogResult.Abort;
                        return;
                    case 0:
                        lstLogs.Add(new Log { ErrMsg = strProcResult });
                        bIsStop = true;
                        return;
                    case 1:
                        break;
                }
            }
            catch
            {
                // Any exception in the steps above ends here. bOutput is false, so no log is
                // written.
                Common.ShowErrMsg("プロパティセット定義ファイルのデータチェック・出力時にエラーが発生しました。", this, "BrinoRo");
                bOutput = false;
                DialogResult = DialogResult.Abort;
                return;
            }
            finally
            {
                // The progress window is closed before any log or result message is shown.
                formPrg?.CloseForm();

                #region ログ出力
                // The log is named from GrpName plus a fixed suffix. If no path can be obtained,
                // bIsCancel keeps the dialog open.
                if (!LogMethod.GetLogPath(DocDir, TargetCtrl.GrpName + "_プロパティセット定義ファイルデータチェックログ.txt", out strLogOutFilePath, out strProcResult))
                {
                    Common.ShowErrMsg(strProcResult, this, "BrinoRo");
                    bIsCancel = true;
                }
                else
                {
                    // ログファイル出力（データチェックのエラー等）
                    Common.DeleteFile(strLogOutFilePath);
                    if (bOutput)
                    {
                        if (lstLogs.Count > 0)
                        {
                            // Applies the definition file name and the ProSetDef file type to the
                            // collected logs before they are grouped for output.
                            LogMethod.ChangeAll(lstLogs, Log.CORRECT_FORM.None,
                                            Path.GetFileName(TargetCtrl.DefPath), Log.FILE_TYPE.ProSetDef,
                                            "", 0, 0, "", false);
                            List<List<Log>> lstLstLogs = LogMethod.GetLstLogs(lstLogs, bIsStop, "処理を中断しました。", false);

                            // -1 closes with Abort and skips OK. 0 only shows the message, and the
                            // dialog still closes with OK when the export succeeded. 1 shows the
                            // count and the log path.
                            switch (LogMethod.OutputLog(strLogOutFilePath, lstLstLogs, out int nLogCount, out strProcResult))
                            {
                                case -1:
                                    Common.ShowErrMsg(strProcResult, this, "BrinoRo");
                                    DialogResult = DialogResult.Abort;
                                    bIsCancel = true;
                                    break;
                                case 0:
                                    Common.ShowErrMsg(strProcResult, this, "BrinoRo");
                                    break;
                                case 1:
                                    LogMethod.ShowLogExportMsg(this, LogMethod.GetLogExportMsg(LogMethod.ACTION.DataCheck_Def, nLogCount), strLogOutFilePath);
                                    break;
                            }
                        }
                        else
                        {
                            // Shown only when the check and the steps after it produced no logs.
                            Common.ShowSuccessMsg(this, "プロパティセット定義ファイルの出力が完了しました。");
                        }
                    }
                }
                #endregion

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

            // Reached only when the export returned 1 or an unlisted code.
            if (bIsCancel)
            {
                return;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Rebuilds the grid from TargetCtrl for the selected type. The value array must follow the
        /// designer's column order, with null in both button columns because they display their
        /// column text.
        /// </summary>
        private void SetAttrTypeInfoToForm()
        {
            // 枝番数
            nud_BranchNum.Value = TargetCtrl.GetLstSheetData(TargetAttrType).BranchNum;

            // Clear before registering the information
            if (dgv_AttrTypeInfo.Rows.Count > 0)
            {
                dgv_AttrTypeInfo.Rows.Clear();
            }
            foreach (AttributeInfoManagement.Data.TplSheetData tplSheetData in TargetCtrl.DictTplSheetAndData[TargetAttrType].Item1)
            {
                dgv_AttrTypeInfo.Rows.Add(
                                new object[] {
                                        tplSheetData.InfoHeader,
                                        tplSheetData.AttrName,
                                        tplSheetData.GetStrDataType(),
                                        null,
                                        GetStrKeyFlag(tplSheetData.KeyFlag),
                                        tplSheetData.RelPath,
                                        null,
                                        tplSheetData.Extension
                });
            }

            // Called once all rows are in, so it acts on the final content.
            dgv_AttrTypeInfo.ChangeLastColWidth();
        }

        /// <summary>
        /// Takes the type explicitly because on a combo change the grid still shows the previous
        /// type while SelectedItem already names the new one.
        /// </summary>
        private void SetAttrTypeInfoToCtrlData(string strAttrType)
        {
            List<AttributeInfoManagement.Data.TplSheetData> tplSheetDatas = TargetCtrl.DictTplSheetAndData[strAttrType].Item1;

            foreach (DataGridViewRow row in dgv_AttrTypeInfo.Rows)
            {
                // Rows are matched to data by header text. If headers repeat, every such row
                // writes into the first match, and later rows overwrite earlier ones.
                AttributeInfoManagement.Data.TplSheetData tplSheetData = tplSheetDatas.FirstOrDefault(t => t.InfoHeader == row.Cells[col_Header.Index].Value.ToString());

                // 属性名称はnullや空白のみの行もあり得る
                var attrName = row.Cells[col_AttrName.Index].Value;
                // A name is kept only when it is still non-empty after line breaks are removed,
                // for example "\n" becomes "". Names are stored without line breaks.
                if (attrName != null && !Common.IsNullOrEmpty(attrName) && !string.IsNullOrEmpty(Common.RemoveNewLine(attrName.ToString())))
                {
                    tplSheetData.AttrName = Common.RemoveNewLine(attrName.ToString());
                }
                else
                {
                    tplSheetData.AttrName = "";
                }

                // Parses the display text back into the data type, the inverse of GetStrDataType
                // used when filling the grid.
                tplSheetData.SetDataType(row.Cells[col_DataType.Index].Value.ToString());
                tplSheetData.KeyFlag = GetBoolFlag(row.Index);

                // 外部参照・フォルダー相対パスはnullや空白の行もあり得る
                var relPath = row.Cells[col_RelPath.Index].Value;
                // Stored exactly as typed; null or empty becomes "".
                if (relPath != null && !Common.IsNullOrEmpty(relPath))
                {
                    tplSheetData.RelPath = relPath.ToString();
                }
                else
                {
                    tplSheetData.RelPath = "";
                }

                // 外部参照拡張子はnullや空白の行もあり得る
                var extension = row.Cells[col_Extension.Index].Value;
                if (extension != null && !Common.IsNullOrEmpty(extension))
                {
                    tplSheetData.Extension = extension.ToString();
                }
                else
                {
                    tplSheetData.Extension = "";
                }
            }

            // 枝番数
            if (nud_BranchNum.Value > -1)
            {
                // Writes the branch count back to the list entry of the same type.
                TargetCtrl.GetLstSheetData(strAttrType).BranchNum = (int)nud_BranchNum.Value;
            }
        }

        /// <summary>
        /// Starts editing as soon as an editable text cell (name, path or extension) is entered, so
        /// typing needs no extra click. BeginEdit(true) selects the existing text.
        /// </summary>
        private void dgv_AttrTypeInfo_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (IsReasgData) { return; }

                if (e.RowIndex < 0 || e.ColumnIndex == col_Header.Index || e.ColumnIndex == col_DataType.Index || e.ColumnIndex == col_SelectDataType.Index
                    || e.ColumnIndex == col_Flag.Index || e.ColumnIndex == col_SelectFolder.Index)
                {
                    return;
                }

                dgv_AttrTypeInfo.BeginEdit(true);
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "BrinoRo");
                DialogResult = DialogResult.Abort;
            }
        }

        private void cmb_AttrType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Saves the grid under the type it was showing, then loads the new one. On the
                // constructor's first selection only the load runs.
                if (SelIndex_CmbAttrType > -1)
                {
                    string strSelectedAttrType = cmb_AttrType.Items[SelIndex_CmbAttrType].ToString();
                    SetAttrTypeInfoToCtrlData(strSelectedAttrType);
                }

                SetAttrTypeInfoToForm();
                // Recorded after a successful load, so it always names the type now in the grid.
                SelIndex_CmbAttrType = cmb_AttrType.SelectedIndex;
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "BrinoRo");
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// セルクリック時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_AttrTypeInfo_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (IsReasgData) { return; }
                if (e.RowIndex < 0) { return; }

                // The data type column is read-only, so this dialog is the only way to change it.
                // Only an OK result writes the chosen name.
                if (e.ColumnIndex == col_SelectDataType.Index)
                {
                    using FormSelectDataType formSelectDataType = new(IsReasgData);
                    if (formSelectDataType.ShowDialog(this) == DialogResult.OK)
                    {
                        dgv_AttrTypeInfo[col_DataType.Index, e.RowIndex].Value = formSelectDataType.SelDataTypeName;
                    }
                }
                else if (e.ColumnIndex == col_SelectFolder.Index)
                {
                    try
                    {
                        // Opens at DocDir. The chosen folder is stored as an absolute path, which
                        // the convert button can later turn relative.
                        FolderSelectDialog ofd = new()
                        {
                            Title = "フォルダーを選択してください。",
                            Path = DocDir
                        };

                        if (ofd.ShowDialog(Handle))
                        {
                            dgv_AttrTypeInfo[col_RelPath.Index, e.RowIndex].Value = Path.GetFullPath(ofd.Path);
                        }
                    }
                    catch (PathTooLongException)
                    {
                        Common.ShowErrMsg("選択フォルダーパスの文字数が制限値を超えているため、パスを取得できません。", this, "BrinoRo");
                    }
                    catch
                    {
                        Common.ShowErrMsg("フォルダー選択に失敗しました。", this, "BrinoRo");
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "BrinoRo");
                DialogResult = DialogResult.Abort;
            }
        }

        private void dgv_AttrTypeInfo_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (IsReasgData) { return; }
                if (e.RowIndex < 0) { return; }

                if (e.ColumnIndex == col_Flag.Index)
                {
                    // Toggles the clicked row. Switching a row on clears every other row, so at
                    // most one row is a key; switching off touches no other row. Example: row 0 is
                    // on and row 2 is double-clicked, so row 2 turns on and row 0 turns off.
                    bool bFlag = !GetBoolFlag(e.RowIndex);
                    dgv_AttrTypeInfo[col_Flag.Index, e.RowIndex].Value = GetStrKeyFlag(bFlag);

                    // 他のキーフラグはOFFに変える
                    for (int nIndex = 0; nIndex < dgv_AttrTypeInfo.Rows.Count; nIndex++)
                    {
                        if (nIndex != e.RowIndex && GetBoolFlag(nIndex) && bFlag)
                        {
                            dgv_AttrTypeInfo[col_Flag.Index, nIndex].Value = Define.strFlagOFF;
                        }
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "BrinoRo");
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// 外部参照・フォルダー相対パスを相対パスに変換するイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_ConvRelPath_Click(object sender, EventArgs e)
        {
            // Rewrites absolute paths that lie under DocDir as relative paths. Empty values,
            // values Common.CheckPathChar rejects, unrooted values and paths outside the base
            // folder are left unchanged.
            try
            {
                if (dgv_AttrTypeInfo.Rows.Count < 1) { return; }

                // The trailing separator makes the prefix check match whole folder names. For
                // example, DocDir C:\work gives C:\work\, so C:\work2\x is not treated as inside
                // it.
                string strBasePath = DocDir + Path.DirectorySeparatorChar;
                for (int nRowIndex = 0; nRowIndex < dgv_AttrTypeInfo.Rows.Count; nRowIndex++)
                {
                    // 変換対象の値が存在しない場合は何もしない
                    if (dgv_AttrTypeInfo[col_RelPath.Index, nRowIndex].Value == null
                        || Common.IsNullOrEmpty(dgv_AttrTypeInfo[col_RelPath.Index, nRowIndex].Value))
                    {
                        continue;
                    }
                    string strRelPath = dgv_AttrTypeInfo[col_RelPath.Index, nRowIndex].Value.ToString();

                    // パスでない場合は何もしない
                    string strChkPath = "";
                    if (!Common.CheckPathChar(strRelPath, out strChkPath, false, false) || !Path.IsPathRooted(strRelPath))
                    {
                        continue;
                    }

                    // 基準フォルダー配下のパスかチェックする
                    if (!IsInBaseFolder(strBasePath, ref strRelPath))
                    {
                        // 上記でfalseだった場合
                        try
                        {
                            // A string the Uri constructor rejects is skipped by the catch below.
                            // UNC paths and other rooted forms that are not under the base are
                            // skipped too.
                            Uri uri = new(strRelPath);

                            // UNCパスではなく区切り文字で始まるパスの場合は、カレントドライブのルートを付加し、再度判定を行う
                            if (!uri.IsUnc && strRelPath.StartsWith(Path.DirectorySeparatorChar.ToString()))
                            {
                                // For example, "\work\x" with the current directory on drive C:
                                // becomes "C:\work\x" and is checked again.
                                strRelPath = Path.Combine(Path.GetPathRoot(Directory.GetCurrentDirectory()), strRelPath.TrimStart(Path.DirectorySeparatorChar));
                                if (!IsInBaseFolder(strBasePath, ref strRelPath))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    // 絶対パスを相対パスへ変換する
                    strRelPath = Common.GetRelPath(strBasePath, strRelPath); // 先頭にバックスラッシュは付かない

                    /// チェック上、先頭に、「バックスラッシュ（\）」、ルートパス（例：C:\）、「ピリオドスラッシュ（.\）」、
                    /// 「ピリオド２つスラッシュ（..\）」のいづれかがあれば良いとし、取得できたパスが
                    /// 上記のいづれも含まない場合、「.\」を付加するものとする。
                    if (string.IsNullOrEmpty(strRelPath) ||
                        !Path.IsPathRooted(strRelPath) && !strRelPath.StartsWith("..") && !strRelPath.StartsWith(".\\"))
                    {
                        strRelPath = ".\\" + strRelPath;
                    }

                    // Only the grid changes; TargetCtrl gets the new value when the type is saved.
                    dgv_AttrTypeInfo[col_RelPath.Index, nRowIndex].Value = strRelPath;
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "BrinoRo");
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// パスが基準フォルダー配下にあるか判定する
        /// </summary>
        /// <param name="strBasePath"></param>
        /// <param name="strPath"></param>
        /// <returns></returns>
        private bool IsInBaseFolder(string strBasePath, ref string strPath)
        {
            // Passing through ref lets the caller receive the normalized path. For example, base
            // C:\work\ and path C:\work returns true and changes the path to C:\work\, which
            // GetRelPath then receives.
            if (!strPath.StartsWith(strBasePath))
            {
                if (!strPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && strBasePath == (strPath + Path.DirectorySeparatorChar))
                {
                    ///「strPath」の最後の文字が、「\」ではない、
                    ///かつ「strBasePath」が、「strPath」の最後の文字に「\」を付けた文字列と
                    ///同じであった場合は、「strPath」の最後の文字に「\」を付けた文字列を
                    ///「strPath」に上書きする
                    strPath = strPath + Path.DirectorySeparatorChar;
                }
                else
                {
                    /// 上記以外のものは、メソッドを抜ける。
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// When editing begins, each selected cell's own back and fore colors are set to the grid
        /// defaults. The selection is then cleared and MultiSelect is switched on.
        /// </summary>
        private void Dgv_AttrTypeInfo_OnEditModeOn(object sender, EventArgs e)
        {
            List<int> colIndexs = new List<int>();
            List<int> rowIndexs = new List<int>();
            foreach (DataGridViewCell selectedCell in dgv_AttrTypeInfo.SelectedCells)
            {
                dgv_AttrTypeInfo[selectedCell.ColumnIndex, selectedCell.RowIndex].Style.BackColor = dgv_AttrTypeInfo.DefaultCellStyle.BackColor;
                dgv_AttrTypeInfo[selectedCell.ColumnIndex, selectedCell.RowIndex].Style.ForeColor = dgv_AttrTypeInfo.DefaultCellStyle.ForeColor;
                colIndexs.Add(selectedCell.ColumnIndex);
                rowIndexs.Add(selectedCell.RowIndex);
            }
            dgv_AttrTypeInfo.ClearSelection();
            _ = dgv_AttrTypeInfo.AccessibilityObject;
            dgv_AttrTypeInfo.MultiSelect = true;
        }
        #endregion
    }
}
