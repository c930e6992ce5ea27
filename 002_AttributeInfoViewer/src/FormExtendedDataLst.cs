/*
 * Shows Navisworks model objects' attribute values in one editable DataGridView per tab and keeps
 * them in step with the model and with owned FormSelectObjInfoLst windows. While the lock box is
 * checked, selecting objects in the model selects their rows in the active grid (Dgv). Each cell
 * edit is pushed onto a bounded history, checked as a number where the template says so, and
 * rebuilt into per-tab (template, value) lists that replace the edited object's entry in each
 * owned FormSelectObjInfoLst. The ChangeProVal flag set by edits makes closing offer to export to
 * the check file; closing also undoes temporary colour changes and unsubscribes from the
 * document's events.
 */
using Autodesk.Navisworks.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using AN = Autodesk.Navisworks.Api;
using System.Windows.Forms.VisualStyles;
using Autodesk.Navisworks.Internal;
using Label = System.Windows.Forms.Label;
using AttributeInfoViewer.Data;

namespace AttributeInfoViewer
{
    public partial class FormExtendedDataLst : Form
    {
        #region コントロール

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lbl_CtrlFile;
        private System.Windows.Forms.TextBox txt_CtrlPath;
        private System.Windows.Forms.Button btn_SelectCtrl;
        private System.Windows.Forms.ComboBox cmb_Grp;
        private System.Windows.Forms.Label lbl_Grp;
        private System.Windows.Forms.Button btn_ShowList;
        private System.Windows.Forms.TabControl tbc_Main;
        private System.Windows.Forms.Button btn_FocusObj;
        private System.Windows.Forms.Button btn_FocusList;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rdo_Model;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rdo_CheckFile;
        private System.Windows.Forms.Label lbl_CheckFile;
        private System.Windows.Forms.TextBox txt_CheckPath;
        private System.Windows.Forms.Button btn_SelectCheck;
        private System.Windows.Forms.Button btn_ExportCheck;
        private System.Windows.Forms.GroupBox grp_Visualization;
        private System.Windows.Forms.Button btn_ResetClr;
        private System.Windows.Forms.Button btn_AnalysisAndShow;
        private System.Windows.Forms.Button btn_CreateClrIdx;
        private System.Windows.Forms.CheckBox chk_Zoom;
        private System.Windows.Forms.ComboBox cmb_ColName;
        private System.Windows.Forms.TextBox txt_Filter;
        private System.Windows.Forms.Button btn_Previous;
        private System.Windows.Forms.Button btn_Next;
        private System.Windows.Forms.Button btn_Search;
        private System.Windows.Forms.RadioButton rdo_PartialMatch;
        private System.Windows.Forms.RadioButton rdo_PerfectMatch;
        private System.Windows.Forms.Button btn_OpenClrIdx;
        private System.Windows.Forms.Button btn_AutoResizeCols;
        private System.Windows.Forms.GroupBox grp_Search;
        private System.Windows.Forms.Label lbl_Search;
        private System.Windows.Forms.Label lbl_SearchCount;
        private System.Windows.Forms.CheckBox chk_DistinguishFullAndHalf;
        private System.Windows.Forms.CheckBox chk_CaseSensitive;
        private System.Windows.Forms.Button btn_SelectObjInfo;
        private System.Windows.Forms.Button btn_AddLink;
        private System.Windows.Forms.GroupBox grp_CreateNwData;
        private System.Windows.Forms.GroupBox grp_MngNwData;
        private System.Windows.Forms.Button btn_ClearLink;
        private System.Windows.Forms.Button btn_CreateTL;
        private System.Windows.Forms.Button btn_ClearTL;
        /// <summary>
        /// When checked, model selection changes drive grid selection in CurrentSelectionChanged,
        /// and edits reselect the matching key cells.
        /// </summary>
        private System.Windows.Forms.CheckBox chk_lock;

        #endregion

        #region プロパティ

        /// <summary>
        /// Deactivate commits a pending edit only while this is true; Dgv_CellValueChanged sets it
        /// back to false.
        /// </summary>
        public bool Celledit { get; set; } = false;
        public bool REdit { get; set; } = false;
        private List<CtrlData> CtrlDatas { get; set; }
        private bool IsReasgData { get; set; }
        private Document Doc { get; set; } = null;
        private (string OpenDir, string SaveDir) DocPath { get; set; } = ("", "");
        private string CurDir { get; set; } = "";
        private string TargetGrp { get; set; } = "";
        /// <summary>
        /// Maps an object key to the model items that share it.
        /// </summary>
        private Dictionary<string, List<ModelItem>> DictObjKeyAndObjs { get; set; }
        /// <summary>
        /// Keyed by tab text; each list is indexed by grid column, so DictProSetAndTplDatas[tab][c]
        /// is the template for column c. Column 0 holds the object key, so entry 0 is never read as
        /// an attribute.
        /// </summary>
        private Dictionary<string, List<TplData>> DictProSetAndTplDatas { get; set; }
        /// <summary>
        /// Only tabs whose text is a key here are gathered when edits are shared with
        /// FormSelectObjInfoLst.
        /// </summary>
        public Dictionary<string, (string Tbp, string Dgv)> DictTbpTxtAndCtrlName { get; set; }
        /// <summary>
        /// The grid that every handler in this file reads and changes.
        /// </summary>
        private DataGridView_Ex Dgv { get; set; }
        private int SelColIndex { get; set; } = -1;
        /// <summary>
        /// Set when temporary colour or transparency has been applied to focused objects, so the
        /// next selection change or closing resets materials.
        /// </summary>
        private bool HasChangedClrAndTrans_FocusObj { get; set; } = false;
        private bool HasChangedClrOfObj_Visualization { get; set; } = false;
        private List<string> SelObjKeys { get; set; } = null;
        private string SearchStr_Now { get; set; } = "";
        private List<DataGridViewRow> SearchResultRows { get; set; } = null;
        /// <summary>
        /// Get-only, assigned once in the constructor from its argument.
        /// </summary>
        private bool Result_LoadTreeGridView { get; }
        private bool ChangeProVal { get; set; } = false;
        private bool ChangeFileName { get; set; } = false;
        /// <summary>
        /// While false, edits made through I_keep are not added to the history.
        /// </summary>
        private bool Press_Z_B { get; set; } = true;
        private bool Edit_true { get; set; } = true;
        private bool Entk_b { get; set; } = false;
        public (int edit_c, int edit_r) CEdit { get; set; } = (-1,-1);  
        private bool SearchCellOfObjB { get; set; } = true;
        public bool CSelectionChanged { get; set; } = true;

        /// <summary>
        /// Setter only: value is the position of the current hit. For example, 3 with ten
        /// SearchResultRows shows "3/10". Zero shows "0/0" and does not read SearchResultRows, so
        /// it also works while that list is null.
        /// </summary>
        private int SetTxt_SearchCountText
        {
            set
            {
                if (value == 0)
                {
                    lbl_SearchCount.Text = "0/0";
                    return;
                }
                lbl_SearchCount.Text = value.ToString() + "/" + SearchResultRows.Count.ToString();
            }
        }

        public List<String> StrGrpNames { get; set; } = null;
        Dictionary<string, List<int>> DictProSetAndLinkCol { get; set; } = null;

        List<string> TLProSetNames { get; set; } = null;

        public string Keep { get; set; }

        /// <summary>
        /// Press_Z_data holds the edit history as (grid, column, row, text) tuples and is created
        /// on the first edit.
        /// </summary>
        private List<List<(DataGridView_Ex Dgv, int c, int r, string s)>> Renzokudet { get; set; } = null;
        private List<(DataGridView_Ex Dgv, int c, int r, string s)> Press_Z_data { get; set; } = null; 
        private bool Edit_lock { get; set; } = false;
        /// <summary>
        /// One or two (column, row, text) entries from which Dgv_CellValueChanged picks the history
        /// entry.
        /// </summary>
        public List<(int c, int r, string s)> I_keep { get; set; } = null;
        public List<string> StrObjKey_lock { get; set; } = null;
        /// <summary>
        /// Cells found for the current model selection while the lock is on; set back to null on
        /// every early exit so no stale cells are reselected.
        /// </summary>
        public List<DataGridViewCell> SelectCells_Check { get; set; } = null;

        /// <summary>
        /// DataGridViewで選択されているセルのうち、最初に処理される（＝最も左上にあるはず）セルを返す。
        /// </summary>
        private DataGridViewCell GetMinSelCell
        {
            // Finds the top-left selected cell by lowest row, then lowest column within that row.
            // For example, (row 2, col 5), (row 1, col 3) and (row 1, col 1) give (row 1, col 1).
            // A single selected cell is returned directly.
            get
            {
                DataGridViewSelectedCellCollection dgvSelCells = Dgv.SelectedCells;
                if (dgvSelCells.Count < 2) return dgvSelCells[0];
                DataGridViewCell dgvC = dgvSelCells[0];

                for (int i = 1; i < dgvSelCells.Count; i++)
                {
                    if (dgvSelCells[i].RowIndex < dgvC.RowIndex
                        || (dgvSelCells[i].RowIndex == dgvC.RowIndex && dgvSelCells[i].ColumnIndex < dgvC.ColumnIndex))
                    {
                        dgvC = dgvSelCells[i];
                    }
                }
                return dgvC;
            }
        }

        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>                                                                            
        public FormExtendedDataLst(bool bLoadTreeGridView)
        {
            // Must run first, because every following line touches controls it creates.
            InitializeComponent();
            Result_LoadTreeGridView = bLoadTreeGridView;
            
            this.Text += Common.PubDefine.NWVer_FormTitle;
            // Width stays at the designed width; the minimum height is 500 pixels scaled by the
            // DPI factor.
            this.MinimumSize = new Size(this.Width, (int)(500 * Common.PubDefine.DpiScale));
            // Stays disabled until a control file path is entered; the radio handlers below
            // enforce the same rule.
            cmb_Grp.Enabled = false;
            Deactivate += new EventHandler(FormExtendedDataLst_Deactivate);
            cmb_Grp.DropDownStyle = ComboBoxStyle.DropDownList;
            // Owner-draw mode makes cmb_Grp_DrawItem paint every item.
            cmb_Grp.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;                        
            cmb_Grp.DrawItem += new System.Windows.Forms.DrawItemEventHandler(cmb_Grp_DrawItem);
        }
        #endregion

        #region イベント処理
        /// <summary>
        /// DataGridView Deactivateイベント処理
        /// </summary>
        private void FormExtendedDataLst_Deactivate(object sender, EventArgs e)
        {
            // Only acts while a cell edit is flagged.
            if (Dgv == null) return;
            if (Celledit == false) return;
            // 編集中・最後に変更されたセルが選択されていないなら、変更を確定して選択する
            if (Dgv.IsCurrentCellDirty) Dgv.EndEdit();
            foreach (DataGridViewCell dgvCell in Dgv.SelectedCells) dgvCell.Selected = true;
        }

        /// <summary>
        /// FormClosingイベント処理
        /// </summary>
        private void FormExtendedDataLst_FormClosing(object sender, FormClosingEventArgs e)
        {                                                 
            try
            {
                if (Doc != null)
                {
                    // When the file name has changed, the prompt offers only Yes/No, so closing
                    // cannot be cancelled there. A false result (Cancel chosen or export failed)
                    // keeps the form open.
                    if (SaveChagedValToCheckFile(!(ChangeFileName)) == false)
                    {
                        e.Cancel = true; // 取り消し
                        return;
                    }

                    // Materials are reset only when the document still has content and this form
                    // applied colour changes.
                    if (Doc.IsClear == false)
                    {
                        if (HasChangedClrAndTrans_FocusObj || HasChangedClrOfObj_Visualization ) Doc.Models.ResetAllPermanentMaterials();
                    }
                    
                    HasChangedClrAndTrans_FocusObj = false;
                    HasChangedClrOfObj_Visualization = false;
                    
                    // Detaching from the document stops its events from reaching a closed form.
                    Doc.CurrentSelection.Changed -= CurrentSelectionChanged;
                    Doc.FileNameChanged -= Doc_FileNameChanged;
                }
            }
            catch
            {
                // After an error the close still goes ahead, because e.Cancel is not set here.
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
        }

        /// <summary>
        /// SelectionChangedイベント処理
        /// </summary>
        private void CurrentSelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // Any temporary highlight left by focusing objects is cleared before the new
                // selection is handled.
                if (Doc != null && Doc.IsClear == false && HasChangedClrAndTrans_FocusObj)
                {
                    // テンポラリー表示のクリア
                    Doc.Models.ResetAllPermanentMaterials(); // Modelの全てのPermanentMaterialをリセット（Modelの色（Colorのうちの表示色）と透明度（PermanentTransparency）をリセットする）                    
                    HasChangedClrAndTrans_FocusObj = false;
                }
                // Without the lock, model selection does not affect the grid.
                if (chk_lock.Checked)
                {
                    FormProgress frmPrg = null;
                    try
                    {
                        try
                        {
                            if (!Common.HasLoadedModel(Doc))
                            {
                                SelectCells_Check = null;
                                return;
                            }

                            // ノードが選択されていない場合             
                            if (Doc.CurrentSelection.SelectedItems.Count <= 0)
                            {
                                Dgv.ClearSelection();
                                SelectCells_Check = null;
                                return;
                            }

                            // The XML data read here is passed to SearchCellOfObj for each
                            // selected item.
                            if (!FileIO.ReadXml(out XmlData XmlData, out string errMSg))
                            {
                                SelectCells_Check = null;
                                return;
                            }

                            if (Dgv.Rows.Count < 1)
                            {
                                SelectCells_Check = null;
                                return;
                            }

                            Dgv.ClearSelection(); // ChangedのActionにて初期化する
                            List<string> lstObjKeys = new List<string>();                           
                            // Builds the list of object keys from column 0 of every row, in row
                            // order, for matching model items to rows.
                            foreach (DataGridViewRow row in Dgv.Rows)
                            {
                                lstObjKeys.Add(row.Cells[0].Value.ToString());
                            }
                            // オブジェクトの選択状態を取得する   
                            ModelItemCollection modelItemColl = new ModelItemCollection();
                            SelectCells_Check = new List<DataGridViewCell>();
                            // With more than 1000 selected items that have a handle, a wait cursor
                            // is shown and functions are disabled. The finally block restores both
                            // on every path, including early returns.
                            if (Doc.CurrentSelection.SelectedItems.DescendantsAndSelf.Where(i => Common.HasHandle(i)).Count() > 1000)
                            {
                                SetWaitCursor();
                                ChangeEnabled_Functions(false);
                            }
                            // Searches each selected item and its descendants that have a handle;
                            // every cell found is collected.
                            foreach (var ModelItem in Doc.CurrentSelection.SelectedItems.DescendantsAndSelf.Where(i => Common.HasHandle(i)))
                            {
                                
                                SearchCellOfObj(XmlData, ModelItem, lstObjKeys, modelItemColl, out DataGridViewCell ObjCell);
                                if (ObjCell != null)
                                {
                                    SelectCells_Check.Add(ObjCell);
                                }
                            }
                            // If nothing is selected after the searches, every collected cell is
                            // selected; an empty result leaves the grid unselected.
                            if (Dgv.SelectedCells.Count < 1)
                            {
                                if (SelectCells_Check == null || SelectCells_Check.Count < 1 ) return;
                                foreach (DataGridViewCell cell in SelectCells_Check)
                                {
                                    cell.Selected = true;
                                }
                            }
                            // Scrolls so the top-left selected cell is the first one displayed.
                            Dgv.FirstDisplayedCell = GetMinSelCell;

                        }
                        catch
                        {
                            Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                        }
                    }
                    finally
                    {
                        SetDefaultCursor(true);
                        ChangeEnabled_Functions(true);
                        frmPrg?.CloseForm(true);
                    }                             

                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
        }                                                

        /// <summary>
        /// Depth-first search by control Name. A container's children are searched before its own
        /// name is compared, and the first match (or null) is returned.
        /// </summary>
        public static Control FindControl(Control hParent, string stName)
        {
            foreach (Control control in hParent.Controls)
            {
                if (control.HasChildren)
                {
                    Control hFind = FindControl(control, stName);
                    if (hFind != null) return hFind;
                }

                if (control.Name == stName) return control;
            }
            return null;
        }
        
        /// <summary>
        /// DataGridView上のセルの値変更後の処理
        /// </summary>
        private void Dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The handler unsubscribes itself so that value writes below (number reformatting,
                // restoring Keep) do not re-enter it; finally subscribes it again.
                Dgv.CellValueChanged -= Dgv_CellValueChanged; // 削除                
                Edit_true = true;
                if (Press_Z_data == null)
                {
                    Press_Z_data = new List<(DataGridView_Ex Dgv, int c, int r, string s)>();
                }
                // Dropping the oldest entry before adding keeps the history at no more than 51
                // entries.
                if (Press_Z_data.Count > 50)
                {
                    Press_Z_data.RemoveAt(0);
                }

                // Marks unsaved changes, which SaveChagedValToCheckFile asks about on close.
                ChangeProVal = true;
                Celledit = false;
                // Entk_b ensures the selection is cleared only once while the cell is still dirty;
                // it is reset right after.
                if (Dgv.IsCurrentCellDirty && !Entk_b)
                {
                    Entk_b = true;
                    Dgv.ClearSelection();
                    
                }
                Entk_b = false;
                // 更新が必要なオブジェクト情報を取得して共有する
                Dictionary<string, Dictionary<string, List<(TplData, string)>>> ObjAndInfo = new Dictionary<string, Dictionary<string, List<(TplData, string)>>>(); //オブジェクトキー、タブ名、（TPLデーター、属性値）

                // When FormSelectObjInfoLst.Change is set, the history entry uses
                // FormSelectObjInfoLst.EditString as the text.
                if (FormSelectObjInfoLst.Change != null)
                {
                    bool bSameAsLast = false;
                    if (Press_Z_data.Count != 0)
                    {
                        var lastData = Press_Z_data[Press_Z_data.Count - 1];
                        // An entry equal to the last one (same grid text, column, row and text) is
                        // not added again, except when that last entry has column and row -1.
                        bSameAsLast = lastData.Dgv.ToString() == Dgv.ToString()
                            && lastData.c == e.ColumnIndex
                            && lastData.r == e.RowIndex
                            && lastData.s == FormSelectObjInfoLst.EditString;
                        if (bSameAsLast && lastData.c == -1 && lastData.r == -1)
                        {
                            Press_Z_data.Add((Dgv, e.ColumnIndex, e.RowIndex, FormSelectObjInfoLst.EditString));
                        }
                    }
                    if (!bSameAsLast)
                    {
                        Press_Z_data.Add((Dgv, e.ColumnIndex, e.RowIndex, FormSelectObjInfoLst.EditString));
                    }

                    // On the grid for FormSelectObjInfoLst.EdittabPage, the current cell is
                    // cleared and all selected cells beyond column 0 are deselected, with
                    // CSelectionChanged off meanwhile. Only the edited cell is then selected.
                    DataGridView_Ex EditDgv = GetDgv(FormSelectObjInfoLst.EdittabPage);
                    EditDgv.CurrentCell = null;
                    CSelectionChanged = false;
                    foreach (DataGridViewCell unselectCell in EditDgv.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.ColumnIndex > 0).ToArray())
                    {
                        unselectCell.Selected = false;
                    }
                    CSelectionChanged = true;
                    EditDgv[e.ColumnIndex, e.RowIndex].Selected = true;
                }
                else if (I_keep != null)
                {
                    // With two entries, the second is recorded when it matches the edited cell.
                    // Otherwise the first is recorded when it shares the edited column or row.
                    if (I_keep.Count == 2 && I_keep[1].c == e.ColumnIndex && I_keep[1].r == e.RowIndex)
                    {
                        if (Press_Z_B) Press_Z_data.Add((Dgv, I_keep[1].c, I_keep[1].r, I_keep[1].s));
                    }
                    else if (I_keep[0].c == e.ColumnIndex || I_keep[0].r == e.RowIndex)
                    {
                        if (Press_Z_B) Press_Z_data.Add((Dgv, I_keep[0].c, I_keep[0].r, I_keep[0].s));
                    }
                }

                // If nothing is selected (for example after the clear above), the edited cell is
                // reselected. Under the lock, the key cell of every row in SelectCells_Check is
                // selected as well.
                if (Dgv.SelectedCells.Count < 1)
                {
                    CSelectionChanged = false;
                    Dgv[e.ColumnIndex, e.RowIndex].Selected = true;
                    if(chk_lock.Checked && SelectCells_Check != null)
                    {
                        foreach (DataGridViewCell cell in SelectCells_Check)
                        {
                            if (!Dgv[0, cell.RowIndex].Selected)
                            {
                                Dgv[0, cell.RowIndex].Selected = true;
                            }
                        }
                    }
                    CSelectionChanged = true;
                }

                // The object key of the edited row, from column 0, identifies the object in every
                // tab and in the other form.
                string strObjKey = Dgv[0, e.RowIndex].Value.ToString();     
                
                Command.CheckExtfnctrl();
                // Number checking runs only while Command.Olof_editing is true and the edit did
                // not come through FormSelectObjInfoLst.Change.
                if(Command.Olof_editing == true &&  FormSelectObjInfoLst.Change == null)
                {
                    // The data type comes from the template at the edited column of the selected
                    // tab.
                    string DataType = DictProSetAndTplDatas[tbc_Main.SelectedTab.Text][e.ColumnIndex].GetStrDataType();
                    if (DataType == "数値")
                    {
                        string strValue = "";
                        if (Dgv[e.ColumnIndex, e.RowIndex].Value != null)
                        {
                            strValue = Dgv[e.ColumnIndex, e.RowIndex].Value.ToString();
                            
                        }
                        // Parsable text is rewritten in normalised form, for example "0012.50"
                        // becomes "12.5". Values whose default text uses an exponent are shortened
                        // to five significant digits, so 123456789012345678901 becomes
                        // "1.2346E+20".
                        if (double.TryParse(strValue, out double doValue))
                        {
                            Dgv[e.ColumnIndex, e.RowIndex].Value = doValue.ToString();
                            if (doValue.ToString().Contains("E+"))
                            {
                                Dgv[e.ColumnIndex, e.RowIndex].Value = string.Format("{0:G5}", doValue);
                            }
                        }
                        else
                        {
                            // Text that is not a number is reported, the cell is restored from
                            // Keep and Edit_true is set false.
                            Common.ShowErrMsg("属性情報値[" + strValue + "]は数値ではありません。", this, "エラー");
                            Dgv[e.ColumnIndex, e.RowIndex].Value = Keep;            
                            Edit_true = false;
                        }
                    }
                }

                // Collects, per tab text, the (template, value) pairs of the edited object across
                // all tabs.
                var tabPageDict = new Dictionary<string, List<(TplData, string)>>();

                // Only open forms owned by this form and named "FormSelectObjInfoLst" are updated.
                foreach (Form frm in System.Windows.Forms.Application.OpenForms)
                {
                    if (this == frm.Owner && frm.Name == "FormSelectObjInfoLst")
                    {
                        // The Change form is always rebuilt for this key. Other forms are rebuilt
                        // only when they already hold the key.
                        if (FormSelectObjInfoLst.Change == frm)
                        {
                            foreach (TabPage tabPage in tbc_Main.TabPages)
                            {
                                if (DictTbpTxtAndCtrlName.ContainsKey(tabPage.Text))
                                {
                                    DataGridView_Ex TDgv = GetDgv(tabPage);
                                    List<(TplData, string)> avPrList = new List<(TplData, string)>();
                                    // Looks up the edited object's row in each tab's grid by its
                                    // key.
                                    DataGridViewRow FDR = TDgv.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells[0].Value.ToString().Equals(strObjKey));
                                    // An object with no row in this tab gets an empty value for
                                    // every column after the key column.
                                    if (FDR == null) // ツリーにはない要素を編集していたら
                                    {
                                        for (int i = 1; i < TDgv.Columns.Count; i++)
                                        {
                                            avPrList.Add((DictProSetAndTplDatas[tabPage.Text][i], ""));
                                        }
                                    }
                                    else
                                    {
                                        // While a search is active and the edited column is the
                                        // one being searched, InitSearchResult is called.
                                        if (SearchResultRows != null)
                                        {
                                            string ColName = "";

                                            if (cmb_ColName.Items.Count >= 1 &&
                                                !string.IsNullOrEmpty(cmb_ColName.SelectedItem.ToString()))
                                            {
                                                ColName = cmb_ColName.SelectedItem.ToString();
                                                if (Dgv.Columns[e.ColumnIndex].HeaderText == ColName)
                                                {
                                                    InitSearchResult();
                                                }
                                            }
                                        }
                                        // Column i pairs with template i; null or empty cells
                                        // become "".
                                        for (int i = 1; i < TDgv.Columns.Count; i++)
                                        {
                                            if(FDR.Cells[i].Value != null && !Common.IsNullOrEmpty(FDR.Cells[i].Value))
                                            {
                                                avPrList.Add((DictProSetAndTplDatas[tabPage.Text][i], FDR.Cells[i].Value.ToString()));
                                            }
                                            else
                                            {
                                                avPrList.Add((DictProSetAndTplDatas[tabPage.Text][i], ""));
                                            }
                                        }
                                    }
                                    // Tabs with no attribute columns, and repeated tab texts, are
                                    // skipped.
                                    if (!tabPageDict.ContainsKey(tabPage.Text) && avPrList.Count > 0)
                                    {
                                        tabPageDict.Add(tabPage.Text, avPrList); 
                                    }
                                }

                            }
                            if (tabPageDict.Count > 0)
                            {
                                // Remove followed by Add replaces any existing entry for the key
                                // without throwing on duplicates.
                                ObjAndInfo.Remove(strObjKey);
                                ObjAndInfo.Add(strObjKey, tabPageDict);
                            }

                            FormSelectObjInfoLst frmSelObj = (FormSelectObjInfoLst)frm;
                            // Replaces the other form's data for this object with the rebuilt
                            // lists, even when they are empty.
                            frmSelObj.DictObjAndInfoDatas.Remove(strObjKey);
                            frmSelObj.DictObjAndInfoDatas.Add(strObjKey, tabPageDict);
                        }
                        else
                        {
                            FormSelectObjInfoLst frmSelObj = (FormSelectObjInfoLst)frm;
                            if (frmSelObj.DictObjAndInfoDatas.ContainsKey(strObjKey))
                            {
                                foreach (TabPage tabPage in tbc_Main.TabPages)
                                {
                                    if (DictTbpTxtAndCtrlName.ContainsKey(tabPage.Text))
                                    {
                                        DataGridView_Ex TDgv = GetDgv(tabPage);
                                        List<(TplData, string)> avPrList = new List<(TplData, string)>();
                                        // Same row lookup as above, for forms that already track
                                        // this object.
                                        DataGridViewRow FDR = TDgv.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells[0].Value.ToString().Equals(strObjKey));
                                        if (FDR == null) // ツリーにはない要素を編集していたら
                                        {
                                            for (int i = 1; i < TDgv.Columns.Count; i++)
                                            {
                                                avPrList.Add((DictProSetAndTplDatas[tabPage.Text][i], ""));
                                            }
                                        }
                                        else
                                        {
                                            if (SearchResultRows != null)
                                            {
                                                string ColName = "";

                                                if (cmb_ColName.Items.Count >= 1 &&
                                                    !string.IsNullOrEmpty(cmb_ColName.SelectedItem.ToString()))
                                                {
                                                    ColName = cmb_ColName.SelectedItem.ToString();
                                                    if (Dgv.Columns[e.ColumnIndex].HeaderText == ColName)
                                                    {
                                                        InitSearchResult();
                                                    }
                                                }
                                            }
                                            // Column i pairs with template i; null or empty cells
                                            // become "".
                                            for (int i = 1; i < TDgv.Columns.Count; i++)
                                            {
                                                if (FDR.Cells[i].Value != null && !Common.IsNullOrEmpty(FDR.Cells[i].Value))
                                                {
                                                    avPrList.Add((DictProSetAndTplDatas[tabPage.Text][i], FDR.Cells[i].Value.ToString()));
                                                }
                                                else
                                                {
                                                    avPrList.Add((DictProSetAndTplDatas[tabPage.Text][i], ""));
                                                }
                                            }
                                        }
                                        if (!tabPageDict.ContainsKey(tabPage.Text) && avPrList.Count > 0)
                                        {
                                            tabPageDict.Add(tabPage.Text, avPrList);
                                        }

                                    }

                                }
                                if (tabPageDict.Count > 0)
                                {
                                    ObjAndInfo.Remove(strObjKey);
                                    ObjAndInfo.Add(strObjKey, tabPageDict);
                                }

                                // Replaces this form's data for the object with the rebuilt lists.
                                frmSelObj.DictObjAndInfoDatas.Remove(strObjKey);
                                frmSelObj.DictObjAndInfoDatas.Add(strObjKey, tabPageDict);

                                // These forms also receive the single change: the new text (null
                                // becomes ""), the tab heading and the property name of the edited
                                // column.
                                var changeValue = Dgv[e.ColumnIndex, e.RowIndex].Value == null ? "" : Dgv[e.ColumnIndex, e.RowIndex].Value.ToString();
                                var tabName = Dgv.Parent.AccessibilityObject.Name; // タブページの見出し
                                var proName = DictProSetAndTplDatas[tabName][e.ColumnIndex].ProName;
                                frmSelObj.SetChangeList(strObjKey, tabName, proName, changeValue, frmSelObj);
                            }
                        }
                    }
                }

                // Refits the edited column to its contents after the change.
                Dgv.AutoResizeColumn(e.ColumnIndex, DataGridViewAutoSizeColumnMode.AllCells);
            }
            catch
            {
                // 何もしない
            }
            finally
            {
                // Runs even after an exception, so later edits are still handled.
                Dgv.CellValueChanged += Dgv_CellValueChanged; // 追加             
            }
        }
        /// <summary>
        /// 確認ファイルへ属性情報を一括出力する
        /// </summary>
        /// <returns>true：処理成功　false：処理失敗</returns>
        private bool SaveChagedValToCheckFile(bool bHasBtnCansel = true)
        {
            // With no unsaved edits, closing goes ahead without a prompt.
            if (ChangeProVal == false) return true;
            MessageBoxButtons msgBtn = MessageBoxButtons.YesNoCancel;
            // Without the Cancel button only Yes/No is offered, so the caller cannot be stopped by
            // the user.
            if (!bHasBtnCansel) msgBtn = MessageBoxButtons.YesNo;

            switch (MessageBox.Show(this, "属性情報一覧上の値が変更されています。\r\n確認ファイルへ出力しますか？", "警告",
                 msgBtn, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
            {
                case DialogResult.Cancel:
                    return false; // 取り消し
                // No discards the pending-change flag and lets the caller continue.
                case DialogResult.No:
                    ChangeProVal = false; // 確認ファイルへ属性値を保存しない場合
                    return true;
                // Yes exports. A failed export returns false and keeps ChangeProVal set, so the
                // prompt appears again next time.
                default:
                    if (!ExportCheckFile(false)) return false;
                    ChangeProVal = false;
                    return true;
            }
        }

        /// <summary>
        /// キャンセルボタンイベント処理
        /// </summary>
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosing, which may still keep the form open.
            Close();
        }

        /// <summary>
        /// モデルラジオボタンの表示切替処理
        /// </summary>
        private void rdo_Model_CheckedChanged(object sender, EventArgs e)
        {
            // Model mode enables the control file and group controls and unchecks the check file
            // option.
            bool bMdlEnabled = rdo_Model.Checked;
            lbl_CtrlFile.Enabled = bMdlEnabled;
            txt_CtrlPath.Enabled = bMdlEnabled;
            btn_SelectCtrl.Enabled = bMdlEnabled;
            lbl_Grp.Enabled = bMdlEnabled;
            cmb_Grp.Enabled = bMdlEnabled;

            if (bMdlEnabled) rdo_CheckFile.Checked = false;
            // The group list stays disabled while no control file path is set, even in model mode.
            if (txt_CtrlPath.Text == "") cmb_Grp.Enabled = false;
        }

        /// <summary>
        /// 確認ファイルラジオボタンの表示切替処理
        /// </summary>
        private void rdo_CheckFile_CheckedChanged(object sender, EventArgs e)
        {
            // Check file mode enables only its own path controls and unchecks model mode.
            bool bCheckFileEnabled = rdo_CheckFile.Checked;
            lbl_CheckFile.Enabled = bCheckFileEnabled;
            txt_CheckPath.Enabled = bCheckFileEnabled;
            btn_SelectCheck.Enabled = bCheckFileEnabled;

            if (bCheckFileEnabled) rdo_Model.Checked = false;
            // This only ever disables the group list; it never enables it.
            if (txt_CtrlPath.Text == "") cmb_Grp.Enabled = false;
        }
        #endregion
    }
}
