/*
 * Shows the attributes of a group of objects and sends edits back to the owner form. The upper
 * grid lists the object keys. Selecting one rebuilds the tree grid: each category is a parent row,
 * and its child rows hold attribute name, value and data type. A value-cell click that passes the
 * checks unlocks the cell for editing. The value-changed handler validates the new value, writes
 * it into the matching grid on the owner's tab page, and records an undo entry. Ctrl+U pops the
 * latest entry and writes the stored value back. The owner must be a FormExtendedDataLst, because
 * SetInfoList, GetDgv and the write paths cast it.
 */
using AttributeInfoViewer.Data;
using TreeGridView;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    public partial class FormSelectObjInfoLst : Form
    {
        /// <summary>
        /// Base directory passed to Common.OpenPath when a value is opened by double-click.
        /// </summary>
        private string CurDir { get; set; } = "";
        private XmlData XmlData { get; set; }
        private string GrpName { get; set; } = "";
        /// <summary>
        /// Object key, then category name, then that category's attributes as (template, value
        /// string) pairs; SetInfoList builds the tree from one object's entry.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<(TplData tplData, string pValueStr)>>>
            DictObjAndInfoDatas { get; set; }

        /// <summary>
        /// Maps a tab page's text to the name of its grid control; copied from the owner in
        /// SetInfoList and read by GetDgv, so SetInfoList must run before any write to the owner.
        /// </summary>
        public Dictionary<string, (string tabPage, string dataGridViewName)> SabDictTbpTxtAndCtrlName { get; set; }

        /// <summary>
        /// True once a click has opened a value cell for editing; reset by the value-changed
        /// handler; Deactivate picks its branch on it.
        /// </summary>
        public bool Editbool { get; set; }
        /// <summary>
        /// Row of the last click that was let through; -1 when none. Only a right-click sets it to
        /// a real row, so a left click reaches the edit path only on the row that was last
        /// right-clicked.
        /// </summary>
        int NcellRow { get; set; } = -1;
        /// <summary>
        /// When false, the value-changed handler still writes to the owner but records no undo
        /// entry; turned off around programmatic writes such as undo.
        /// </summary>
        public bool Press_Z_B { get; set; } = true;
        /// <summary>
        /// When false, the value-changed handler returns at once; set around the handler's own
        /// rewrites of a cell so they do not re-enter it.
        /// </summary>
        bool CellChangeB = true;

        /// <summary>
        /// Value of the value cell when it was entered or clicked; restored when a numeric entry
        /// fails to parse. Static, so all open instances share it.
        /// </summary>
        private static string Selcheck { get; set; } = "";

        public TreeGridView.TreeGridView Selected { get; set; }
        /// <summary>
        /// Set to the editing form, the owner cell's previous text and the target tab page only
        /// while a value is written into the owner's grid, then reset to null.
        /// </summary>
        public static Form Change { get; set; } = null;
        public static TabPage EdittabPage { get; set; } = null;
        public static string EditString { get; set; } = null;
        /// <summary>
        /// Undo entries of (object key, tab text, attribute name taken from column 0, value to
        /// restore, form), newest last.
        /// </summary>
        List<(string objName, string tabName, string pValueSource, string pValueDest, FormSelectObjInfoLst form)>
            Press_U_data { get; set; } = null;
        /// <summary>
        /// The last two clicks that reached the edit path, as (1, row index, value at click time).
        /// colNo holds a row index, not a column index.
        /// </summary>
        public List<(int mode, int colNo, string pValue)> i_keep { get; set; } = null;

        public FormSelectObjInfoLst(XmlData xmlData, string strCurDir, string strGrpName,
            Dictionary<string, Dictionary<string, List<(TplData tplData, string pValueStr)>>>
                          dictObjAndInfoDatas, int nDisplayedRowIndex)
        {
            // Designer setup must run first; the lines below modify the grid it creates.
            InitializeComponent();

            this.Text = "選択オブジェクトの属性確認 : " + strGrpName;
            CurDir = strCurDir;
            XmlData = xmlData;
            DictObjAndInfoDatas = dictObjAndInfoDatas;
            GrpName = strGrpName;

            // The object list's single column takes its header from the loaded XML data.
            dgv_SelectObjs.Columns[0].HeaderText = xmlData.CheckItemName.FirstItemName;

            // ビュー
            dgv_SelectObjs.ColumnHeadersDefaultCellStyle.SelectionBackColor = System.Drawing.Color.White;
            dgv_SelectObjs.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.Color.White;


            // Each key is inserted at the top, so the list shows keys in reverse enumeration
            // order; keys A, B, C appear as C, B, A.
            foreach (var kvp in dictObjAndInfoDatas)
            {
                dgv_SelectObjs.Rows.Insert(0, kvp.Key);
            }


            // The double-click handler is attached here rather than in the designer setup.
            this.tgv_InfoList.CellDoubleClick += tgv_InfoList_CellDoubleClick;
            dgv_SelectObjs.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;

        }

        /// <summary>
        /// When focus leaves the form during an edit, the pending cell value is committed while the
        /// value-changed handler is still attached, so the edit reaches the owner grid. Only after
        /// that are the handlers detached so the current cell can be reset.
        /// </summary>
        private void FormSelectObjInfoLst_Deactivate(object sender, EventArgs e)
        {
            if (tgv_InfoList == null)
                return;

            if (Editbool == false)
            {
                // No edit is in progress, so any open editing is just closed.
                dgv_SelectObjs.EndEdit();
                this.tgv_InfoList.EndEdit();
            }
            else
            {
                if (tgv_InfoList.IsCurrentCellDirty == true)
                {
                    // The commit raises CellValueChanged, so this must happen before the handler
                    // is detached below.
                    tgv_InfoList.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    dgv_SelectObjs.EndEdit();
                    this.tgv_InfoList.EndEdit();
                }


                this.tgv_InfoList.CellValueChanged -= tgv_InfoList_CellChange;
                CellChangeB = false;
                this.tgv_InfoList.CellMouseClick -= tgv_InfoList_CellMouseClick;
                // Only the first selected cell is used. The current cell is cleared, and then
                // moved to that row's value column, unless the grid refused to clear it.
                foreach (DataGridViewCell Dcell in this.tgv_InfoList.SelectedCells)
                {
                    this.tgv_InfoList.CurrentCell = null;
                    if (this.tgv_InfoList.CurrentCell != null)
                    {
                        break;
                    }
                    this.tgv_InfoList.CurrentCell = this.tgv_InfoList[1, Dcell.RowIndex];
                    break;
                }
                CellChangeB = true;
                this.tgv_InfoList.CellValueChanged += tgv_InfoList_CellChange;
                this.tgv_InfoList.CellMouseClick += tgv_InfoList_CellMouseClick;
                // Leaving the form during an edit discards this form's undo history.
                Press_U_data = null;
            }
        }

        /// <summary>
        /// Rebuilds the tree for one object. A category row has null value and null type, and the
        /// other methods find categories by a null in column 2, so that must hold for every
        /// category row.
        /// </summary>
        public void SetInfoList(string strObjKey)
        {
            if (tgv_InfoList.Rows.Count > 0)
                tgv_InfoList.Nodes.Clear();

            TreeGridNode node = null;
            // Throws KeyNotFoundException if strObjKey is not a key of the dictionary.
            foreach (var kvp in DictObjAndInfoDatas[strObjKey])
            {
                node = tgv_InfoList.Nodes.Add(kvp.Key, null, null);
                foreach (var (tplData, strValue) in kvp.Value)
                {
                    // Child row: attribute name, current value string and the template's data type
                    // text.
                    node.Nodes.Add(tplData.ProName, strValue, tplData.GetStrDataType());
                }
            }

            /*
             * 読み込み専用の設定
             */
            this.tgv_InfoList.Columns[0].ReadOnly = true;
            // All columns are locked; the click handler unlocks a single value cell when an edit
            // is allowed.
            this.tgv_InfoList.Columns[1].ReadOnly = true;
            this.tgv_InfoList.Columns[2].ReadOnly = true;

            // イベントスレッド 変更
            FormExtendedDataLst form1 = (FormExtendedDataLst)Owner;
            // Owner is cast without a null check here; the selection handler returns early when
            // Owner is null, before this is reached.
            this.SabDictTbpTxtAndCtrlName = form1.DictTbpTxtAndCtrlName;

            // Detached first so that each rebuild leaves one handler of each, not one more.
            this.tgv_InfoList.CellValueChanged -= tgv_InfoList_CellChange;
            this.tgv_InfoList.CellValueChanged += tgv_InfoList_CellChange;
            // Same detach-then-attach pattern for the cell-enter handler that records the pre-edit
            // value.
            this.tgv_InfoList.CellEnter -= CellEventHandler;
            this.tgv_InfoList.CellEnter += CellEventHandler;

            this.tgv_InfoList.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
        }
        /// <summary>
        /// Updates one attribute's value in the given form's tree, or rebuilds the tree when no row
        /// matches. Press_Z_B is off throughout, so any handler run here adds no undo entry.
        /// </summary>
        public void SetChangeList(string strObjKey, string tabChange, string ProName, string ChangeValue, FormSelectObjInfoLst form)
        {
            Press_Z_B = false;
            form.tgv_InfoList.CellValueChanged -= tgv_InfoList_CellChange;
            bool b = false;
            string Category = "";
            // Rows are scanned top-down, and each category row sets the category for the attribute
            // rows under it. A match needs the same name, the same category, and strObjKey being
            // the object this form currently shows.
            for (int i = 0; i < form.tgv_InfoList.Rows.Count; i++)
            {
                if (form.tgv_InfoList[2, i].Value == null)
                {
                    Category = (string)form.tgv_InfoList[0, i].Value;
                }
                else if (((string)form.tgv_InfoList[0, i].Value == ProName) && Category == tabChange && strObjKey == (string)dgv_SelectObjs.CurrentCell.Value)
                {
                    // The current cell is cleared before the write and then moved to the written
                    // cell. This leaves the changed value cell current.
                    form.tgv_InfoList.CurrentCell = null;
                    // An empty ChangeValue is stored as null, not as an empty string.
                    if (ChangeValue != "")
                        form.tgv_InfoList[1, i].Value = ChangeValue;
                    else
                        form.tgv_InfoList[1, i].Value = null;
                    if (form.tgv_InfoList.CurrentCell == null)
                        form.tgv_InfoList.CurrentCell = form.tgv_InfoList[1, i];
                    b = true;
                    break;
                }
            }
            if (!b)
            {
                form.tgv_InfoList.CellValueChanged -= form.tgv_InfoList_CellChange;

                // No row matched. If the object is the one shown, the whole tree is rebuilt from
                // the dictionary.
                if (strObjKey == (string)dgv_SelectObjs.CurrentCell.Value) SetInfoList(strObjKey);
            }
            // SetInfoList attaches the handler again, so it is detached before it is attached.
            form.tgv_InfoList.CellValueChanged -= form.tgv_InfoList_CellChange;
            form.tgv_InfoList.CellValueChanged += form.tgv_InfoList_CellChange;

            Press_Z_B = true;
        }
        /// <summary>
        /// Rebuilds the tree when strObjKey is the object this form shows, with the value-changed
        /// handler detached and undo recording off during the rebuild.
        /// </summary>
        public void SetChangeList(string strObjKey, FormSelectObjInfoLst form)
        {
            Press_Z_B = false;
            form.tgv_InfoList.CellValueChanged -= form.tgv_InfoList_CellChange;
            if (strObjKey == (string)dgv_SelectObjs.CurrentCell.Value)
            {
                SetInfoList(strObjKey);
            }
            form.tgv_InfoList.CellValueChanged -= form.tgv_InfoList_CellChange;
            form.tgv_InfoList.CellValueChanged += form.tgv_InfoList_CellChange;
            Press_Z_B = true;
        }
        /// <summary>
        /// Applies one undo entry. Press_Z_B is switched off by the Ctrl+U handler, not here. If
        /// the attribute row is shown, writing its cell raises the value-changed handler, which
        /// then updates the owner grid. Otherwise the value is written straight into the owner's
        /// grid.
        /// </summary>
        public void SetChangeList_U_press(string strObjKey, string tabChange, string ProName, string ChangeValue, FormSelectObjInfoLst form)
        {
            bool b = false;
            string Category = "";
            for (int i = 0; i < form.tgv_InfoList.Rows.Count; i++)
            {
                if (form.tgv_InfoList[2, i].Value == null)
                {
                    Category = (string)form.tgv_InfoList[0, i].Value;
                }
                else if (((string)form.tgv_InfoList[0, i].Value == ProName) && Category == tabChange && strObjKey == (string)dgv_SelectObjs.CurrentCell.Value)
                {
                    // Same clear-write-restore of the current cell as in SetChangeList; an empty
                    // value becomes null.
                    form.tgv_InfoList.CurrentCell = null;
                    if (ChangeValue != "")
                        form.tgv_InfoList[1, i].Value = ChangeValue;
                    else
                        form.tgv_InfoList[1, i].Value = null;
                    if (form.tgv_InfoList.CurrentCell == null)
                        form.tgv_InfoList.CurrentCell = form.tgv_InfoList[1, i];
                    b = true;
                    break;
                }
            }
            if (!b)
            {
                // The shared Change value is saved here and put back after the direct write, which
                // resets it to null.
                System.Windows.Forms.Form fm = FormSelectObjInfoLst.Change;
                FormExtendedDataLst form1 = (FormExtendedDataLst)Owner;
                if (form1 == null)
                    return;
                // Looks up the owner's main tab control; if either the owner or the control is
                // missing, nothing is restored.
                System.Windows.Forms.Control ctr = FormExtendedDataLst.FindControl(form1, "tbc_Main");
                if (ctr == null)
                    return;
                foreach (System.Windows.Forms.TabPage n4 in ((System.Windows.Forms.TabControl)ctr).TabPages)
                {
                    if (tabChange == n4.Text)
                    {
                        FormSelectObjInfoLst.EdittabPage = n4;
                        // Same column and row search as in the cell change handler, but for the
                        // edited object's row. The undo value is written straight into the main
                        // table.
                        DataGridView_Ex dataGridView = GetDgv(n4);
                        int a1 = 0;
                        // Finds the column whose header equals the attribute name.
                        for (int count = dataGridView.Columns.Count; a1 < count; a1++)
                        {
                            if (dataGridView.Columns[a1].HeaderText == ProName)
                            {
                                break;
                            }
                        }
                        int num = 0;
                        // Finds the row whose first cell equals the object key. The last row is
                        // never tested, so without a match num ends at RowCount - 1.
                        for (int a2 = dataGridView.RowCount - 1; num < a2; num++)
                        {
                            if ((string)dataGridView[0, num].Value == strObjKey)
                            {
                                break;
                            }
                        }
                        FormSelectObjInfoLst.Change = this;
                        if (dataGridView[a1, num].Value != null)
                        {
                            // EditString keeps the owner cell's old text while the write runs; it
                            // is left null when that cell was empty.
                            FormSelectObjInfoLst.EditString = dataGridView[a1, num].Value.ToString();
                        }
                        dataGridView[a1, num].Value = ChangeValue;
                        // The handler is detached while selection is cleared, so clearing it
                        // raises no write of its own.
                        this.tgv_InfoList.CellValueChanged -= tgv_InfoList_CellChange;
                        foreach (DataGridViewCell dataGridViewCell in this.tgv_InfoList.SelectedCells)
                        {
                            dataGridViewCell.Selected = false;
                        }
                        this.tgv_InfoList.CellValueChanged += tgv_InfoList_CellChange;
                        FormSelectObjInfoLst.EditString = null;
                        FormSelectObjInfoLst.Change = null;
                        FormSelectObjInfoLst.EdittabPage = null;
                        break;
                    }
                }
                FormSelectObjInfoLst.Change = fm;
                // The tree is rebuilt afterward so it shows the value just restored, when the
                // edited object is the one shown.
                if (strObjKey == (string)dgv_SelectObjs.CurrentCell.Value) SetInfoList(strObjKey);
            }
        }

        /* Event */

        /* ボタン */
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /* 属性情報取得オブジェクトリスト */
        private void dgv_SelectObjs_SelectionChanged(object sender, EventArgs e)
        {
            // Any exception while loading the selection is reported as a generic error, and the
            // cursor is reset in finally.
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                if (dgv_SelectObjs.SelectedRows.Count <= 0)
                    return;
                // Monoでは閉じる時、オーナーを外した後にも一覧が選択をやり直して通知する（表示する属性情報はもう無い）
                if (Owner == null)
                    return;

                // The key is taken from column 0 of the first selected row; MultiSelect is off, so
                // there is at most one.
                SetInfoList(dgv_SelectObjs[0, dgv_SelectObjs.SelectedRows[0].Index].Value.ToString());

            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /* 属性情報リスト */
        private void tgv_InfoList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Header rows, empty values and rows without a data type are ignored, so category
                // rows never open anything.
                if (e.RowIndex < 0 || this.tgv_InfoList[1, e.RowIndex].Value == null ||
                    Common.IsNullOrEmpty(this.tgv_InfoList[1, e.RowIndex].Value) ||
                    this.tgv_InfoList[2, e.RowIndex].Value == null || Common.IsNullOrEmpty(this.tgv_InfoList[2, e.RowIndex].Value))
                {
                    return;
                }

                // A writable cell is switched to read-only and straight back, so it remains
                // writable after the double-click.
                if (!this.tgv_InfoList[e.ColumnIndex, e.RowIndex].ReadOnly)
                {
                    this.tgv_InfoList[e.ColumnIndex, e.RowIndex].ReadOnly = true;
                    this.tgv_InfoList[e.ColumnIndex, e.RowIndex].ReadOnly = false;
                }


                // Opens the value as a path relative to CurDir, using the data type parsed back
                // from its display text; a failure message from OpenPath is shown to the user.
                if (!Common.OpenPath(CurDir, this.tgv_InfoList[1, e.RowIndex].Value.ToString(),
                                     TplData.GetDataType(tgv_InfoList[2, e.RowIndex].Value.ToString()),
                                     out string strOpenErrMsg))
                {
                    Common.ShowErrMsg(strOpenErrMsg, this, "エラー");
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /* 属性情報取得オブジェクトリスト(右クリック) */
        private void dgv_SelectObjs_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // A right-click on an object row opens another instance of this form over the same
                // data, owned by the same owner.
                if (e.Button == MouseButtons.Right)
                {
                    if (e.RowIndex < 0)
                        return;

                    Cursor.Current = Cursors.WaitCursor;

                    var val = dgv_SelectObjs[0, e.RowIndex].Value.ToString();

                    var frm = new FormSelectObjInfoLst(XmlData, CurDir, GrpName, DictObjAndInfoDatas, e.RowIndex);
                    // The new form is shown owned by this form's owner, so its SetInfoList cast of
                    // Owner works the same way.
                    frm.Show(Owner);

                    // The new form lists the keys in the same order, but the clicked object is
                    // found by its value. Setting the current cell raises selection change, which
                    // fills the new form's tree.
                    for (int i = 0; i < frm.dgv_SelectObjs.Rows.Count; i++)
                    {
                        if (val == frm.dgv_SelectObjs[0, i].Value.ToString())
                        {
                            frm.dgv_SelectObjs.CurrentCell = frm.dgv_SelectObjs[0, i];
                            break;
                        }
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /*------------------*/
        /* 属性情報のセルの操作 */
        /*------------------*/

        private void tgv_InfoList_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // A left click on a row other than NcellRow locks that row's value cell and resets
                // NcellRow. For example, after a right-click on row 4, a left click on row 4
                // continues, while one on row 6 stops here.
                if (NcellRow != e.RowIndex && e.Button != MouseButtons.Right)
                {
                    if (e.RowIndex != -1)
                    {
                        tgv_InfoList[1, e.RowIndex].ReadOnly = true;
                    }
                    NcellRow = -1;
                    return;
                }
                NcellRow = e.RowIndex;
                // Only clicks on data cells in column 1 or later go further; a click on column 2
                // or on a category row locks the value cell and stops.
                if (e.ColumnIndex >= 1 && e.RowIndex >= 0)
                {
                    if (e.ColumnIndex != 1)
                    {
                        this.tgv_InfoList[1, e.RowIndex].ReadOnly = true;
                        NcellRow = -1;
                        return;
                    }
                    if (this.tgv_InfoList[2, e.RowIndex].Value == null)
                    {
                        this.tgv_InfoList[1, e.RowIndex].ReadOnly = true;
                        NcellRow = -1;
                        return;
                    }
                    else
                    {
                        // Editing also depends on the state that Command.CheckExtfnctrl sets up;
                        // when Command.Olof_editing is false the cell stays locked.
                        Command.CheckExtfnctrl();
                        if (Command.Olof_editing == false)
                        {
                            this.tgv_InfoList[1, e.RowIndex].ReadOnly = true;
                            NcellRow = -1;
                            return;
                        }
                        try
                        {
                            if (Command.Olof_editing == false)
                            {
                                NcellRow = -1;
                                return;
                            }
                            if (e.RowIndex < 0)
                            {
                                NcellRow = -1;    // 戻る
                                return;
                            }
                            if (e.Button == MouseButtons.Right)
                            {
                                this.tgv_InfoList[e.ColumnIndex, e.RowIndex].Selected = true;
                            }
                            string Gyou;
                            // A value cell may hold a double rather than a string; the string cast
                            // then throws, and the catch formats the double instead.
                            try
                            {
                                if (tgv_InfoList[1, e.RowIndex].Value == null)
                                {
                                    Gyou = "";
                                }
                                else
                                {
                                    Gyou = (string)tgv_InfoList[1, e.RowIndex].Value;
                                }
                            }
                            catch
                            {
                                Gyou = ((double)tgv_InfoList[1, e.RowIndex].Value).ToString();
                            }
                            // Keeps only the two most recent clicks: with two entries present, the
                            // oldest is dropped before adding.
                            if (i_keep == null)
                            {
                                i_keep = new List<(int mode, int colNo, string pValue)>();
                            }
                            if (i_keep.Count > 1)
                            {
                                i_keep.RemoveAt(0);
                            }
                            i_keep.Add((1, e.RowIndex, Gyou));


                            // The click-time value is the fallback if a numeric edit is rejected.
                            Selcheck = Gyou;
                            Cursor.Current = Cursors.WaitCursor;

                            if (e.RowIndex < 0 || this.tgv_InfoList[1, e.RowIndex].Value == null || this.tgv_InfoList[2, e.RowIndex].Value == null || Common.IsNullOrEmpty(this.tgv_InfoList[2, e.RowIndex].Value))
                            {
                                Cursor.Current = Cursors.Default;
                                this.tgv_InfoList[1, e.RowIndex].ReadOnly = true;
                            }
                            var dataType = (string)tgv_InfoList[2, e.RowIndex].Value;
                            // Only the four data types named here can be edited. Any other type
                            // keeps the cell locked and switches the tree to full-row selection.
                            if (dataType != "文字" && dataType != "数値" &&
                                dataType != "外部参照" && dataType != "フォルダー")
                            {
                                if (this.tgv_InfoList[1, e.RowIndex].ReadOnly == false)
                                {
                                    this.tgv_InfoList[1, e.RowIndex].ReadOnly = true;
                                }

                                dgv_SelectObjs.CellMouseClick -= dgv_SelectObjs_CellMouseClick;
                                if (this.tgv_InfoList.SelectionMode != DataGridViewSelectionMode.FullRowSelect)
                                {
                                    this.tgv_InfoList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                                }

                                dgv_SelectObjs.CellMouseClick += dgv_SelectObjs_CellMouseClick;
                                return;
                            }
                            // Unlocks just this value cell; its column stays read-only.
                            if (this.tgv_InfoList[1, e.RowIndex].ReadOnly == true)
                            {
                                this.tgv_InfoList[1, e.RowIndex].ReadOnly = false;
                            }
                            this.Editbool = true;
                            this.Selected = tgv_InfoList;

                        }
                        catch
                        {
                            Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        // Enters edit mode on the current cell; the argument selects all of the
                        // cell's text.
                        this.tgv_InfoList.BeginEdit(true);

                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
        }

        /* 属性情報 セルの値の編集 */
        private void tgv_InfoList_CellChange(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (!CellChangeB)
                    return;
                // Any value change ends the edit state that Deactivate checks.
                Editbool = false;

                if (this.tgv_InfoList == null)
                    return;

                if (DictObjAndInfoDatas == null)
                    return;

                if (XmlData == null)
                    return;

                if (tgv_InfoList.IsCurrentCellDirty == true)
                {
                    dgv_SelectObjs.EndEdit();
                    this.tgv_InfoList.EndEdit();

                }

                string pName = (string)tgv_InfoList[0, e.RowIndex].Value;    // 直近のPName
                string dataType = (string)tgv_InfoList[2, e.RowIndex].Value;


                switch (dataType)
                {
                    case "文字":
                        break;

                    case "数値":
                        try
                        {
                            // A parsable number is rewritten in its standard form, with
                            // CellChangeB off so the rewrite does not re-enter this handler. For
                            // example, "0012.50" becomes "12.5".
                            if (double.TryParse(tgv_InfoList[1, e.RowIndex].Value.ToString(), out double DvalueBase))
                            {

                                CellChangeB = false;
                                this.tgv_InfoList[1, e.RowIndex].Value = DvalueBase.ToString();

                                // Exponent output is shortened to five significant digits:
                                // 123456789012345678901234 prints with E+23 and becomes
                                // "1.2346E+23".
                                if (DvalueBase.ToString().Contains("E+"))
                                {
                                    this.tgv_InfoList[1, e.RowIndex].Value = string.Format("{0:G5}", DvalueBase);
                                }



                                CellChangeB = true;

                            }
                            else
                            {
                                // A non-number is reported, then replaced by the value saved at
                                // click or cell entry, and nothing is sent to the owner.
                                Common.ShowErrMsg(string.Format("属性情報値[{0}]は数値ではありません。",
                                    tgv_InfoList[1, e.RowIndex].Value), this, "エラー");
                                this.CellChangeB = false;
                                this.tgv_InfoList[1, e.RowIndex].Value = Selcheck;
                                CellChangeB = true;
                                return;
                            }
                        }
                        catch
                        {

                        }
                        break;

                    case "外部参照":
                        break;

                    case "フォルダー":
                        break;

                    // Any other data type is not copied to the owner grid.
                    default:
                        return;
                }

                string editText = "";

                // A null value is sent to the owner as an empty string.
                if (tgv_InfoList[1, e.RowIndex].Value == null)
                {
                    editText = "";
                }
                else
                {
                    editText = tgv_InfoList[1, e.RowIndex].Value.ToString();
                }

                string TabCategory = null;
                // Walks upward from the edited row to the nearest category row, which has a null
                // type. For rows [Cat, a, b] and an edit on b, rows b, a and Cat are checked, and
                // the result is "Cat".
                for (int i = 0; i <= e.RowIndex; i++)
                {
                    if (tgv_InfoList[2, e.RowIndex - i].Value == null)
                    {
                        TabCategory = (string)tgv_InfoList[0, e.RowIndex - i].Value;
                        break;
                    }
                }
                FormExtendedDataLst form1 = (FormExtendedDataLst)Owner;
                if (form1 == null)
                    return;
                System.Windows.Forms.Control ctr = FormExtendedDataLst.FindControl(form1, "tbc_Main");
                if (ctr == null)
                    return;

                // The target tab is the owner tab whose text equals the category; with no such
                // tab, nothing is written.
                foreach (System.Windows.Forms.TabPage tp in ((System.Windows.Forms.TabControl)ctr).TabPages)
                {
                    if (TabCategory == tp.Text)
                    {
                        EdittabPage = tp;
                        var dataGridView = GetDgv(tp);

                        int j;
                        // Finds the owner column whose header equals the edited attribute's name.
                        for (j = 0; j < dataGridView.Columns.Count; j++)
                        {
                            if (dataGridView.Columns[j].HeaderText == (string)tgv_InfoList[0, e.RowIndex].Value)
                            {
                                break;
                            }
                        }

                        int i;
                        // Finds the row whose first cell is the selected object; the last row is
                        // not tested, so without a match i ends at RowCount - 1.
                        for (i = 0; i < dataGridView.RowCount - 1; i++)
                        {
                            if ((string)dataGridView[0, i].Value == dgv_SelectObjs.CurrentCell.Value.ToString())
                            {
                                break;
                            }
                        }
                        // The shared fields describe this write only while it runs; EditString
                        // holds the cell's old text, or "" if it was empty.
                        Change = this;
                        if (dataGridView[j, i].Value != null)
                        {
                            EditString = dataGridView[j, i].Value.ToString();
                        }
                        else
                        {
                            EditString = "";
                        }
                        dataGridView[j, i].Value = editText;
                        // The handler is detached while selection is cleared, so clearing it
                        // causes no further write.
                        this.tgv_InfoList.CellValueChanged -= tgv_InfoList_CellChange;
                        foreach (DataGridViewCell dcell in tgv_InfoList.SelectedCells)
                        {
                            dcell.Selected = false;
                        }
                        this.tgv_InfoList.CellValueChanged += tgv_InfoList_CellChange;

                        if (Press_Z_B == true)
                        {
                            if (Press_U_data == null)
                            {
                                Press_U_data = new List<(string objName, string tabName, string pValueSource, string pValueDest, FormSelectObjInfoLst form)>();
                            }
                            // When the list already holds more than 50 entries, the oldest is
                            // dropped. The list therefore never grows past 51.
                            if (Press_U_data.Count > 50)
                            {
                                Press_U_data.RemoveAt(0);
                            }

                            if (i_keep != null)
                            {
                                // The value to restore is the one saved at the click on this row,
                                // taken from the newer click first. For example, clicks on rows 3
                                // then 5 with an edit on row 5 store row 5's pre-edit value.
                                if (i_keep.Count == 2 && (i_keep[1].colNo == e.RowIndex))
                                {
                                    if (Press_U_data.Count == 0)
                                    {
                                        // The entry holds the object, the tab text, the attribute
                                        // name and the pre-edit value; an entry identical to the
                                        // newest one is not added again.
                                        Press_U_data.Add(((string)dgv_SelectObjs.CurrentCell.Value, tp.Text, (string)tgv_InfoList[0, e.RowIndex].Value, i_keep[1].pValue, this));
                                    }
                                    else if ((Press_U_data[Press_U_data.Count - 1].objName != (string)dgv_SelectObjs.CurrentCell.Value) ||
                                                (Press_U_data[Press_U_data.Count - 1].tabName != tp.Text) ||
                                                (Press_U_data[Press_U_data.Count - 1].pValueSource != (string)tgv_InfoList[0, e.RowIndex].Value) ||
                                                (Press_U_data[Press_U_data.Count - 1].pValueDest != i_keep[1].pValue) ||
                                                (Press_U_data[Press_U_data.Count - 1].form != this))
                                    {
                                        Press_U_data.Add(((string)dgv_SelectObjs.CurrentCell.Value, tp.Text, (string)tgv_InfoList[0, e.RowIndex].Value, i_keep[1].pValue, this));
                                    }
                                }
                                else if (i_keep[0].colNo == e.RowIndex)
                                {
                                    if (Press_U_data.Count == 0)
                                    {
                                        Press_U_data.Add(((string)dgv_SelectObjs.CurrentCell.Value, tp.Text, (string)tgv_InfoList[0, e.RowIndex].Value, i_keep[0].pValue, this));
                                    }
                                    else if ((Press_U_data[Press_U_data.Count - 1].objName != (string)dgv_SelectObjs.CurrentCell.Value) ||
                                        (Press_U_data[Press_U_data.Count - 1].tabName != tp.Text) ||
                                        (Press_U_data[Press_U_data.Count - 1].pValueSource != (string)tgv_InfoList[0, e.RowIndex].Value) ||
                                        (Press_U_data[Press_U_data.Count - 1].pValueDest != i_keep[0].pValue) ||
                                        (Press_U_data[Press_U_data.Count - 1].form != this))
                                    {
                                        Press_U_data.Add(((string)dgv_SelectObjs.CurrentCell.Value, tp.Text, (string)tgv_InfoList[0, e.RowIndex].Value, i_keep[0].pValue, this));
                                    }
                                }
                            }
                        }

                        // Shared fields are reset once the owner grid has been updated.
                        EditString = null;
                        Change = null;
                        EdittabPage = null;
                        break;
                    }
                }

            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns the tab page's grid control, found by the control name recorded for the tab
        /// text. The dictionary indexer throws KeyNotFoundException for an unknown tab, and the as
        /// cast yields null for a control of another type.
        /// </summary>
        private DataGridView_Ex GetDgv(TabPage tbp)
        {
            // イベントスレッド 変更
            FormExtendedDataLst form1 = (FormExtendedDataLst)Owner;
            var dataGridView = tbp.Controls[SabDictTbpTxtAndCtrlName[tbp.Text].Item2] as DataGridView_Ex;

            return dataGridView;
        }


        /// <summary>
        /// On cell entry, all columns are locked again, and the entered cell's value is saved as
        /// the fallback for a rejected numeric edit.
        /// </summary>
        private void CellEventHandler(object sender, DataGridViewCellEventArgs e)
        {
            this.tgv_InfoList.Columns[0].ReadOnly = true;
            this.tgv_InfoList.Columns[1].ReadOnly = true;
            this.tgv_InfoList.Columns[2].ReadOnly = true;
            try
            {
                if ((string)this.tgv_InfoList[1, e.RowIndex].Value != null)
                {
                    Selcheck = (string)this.tgv_InfoList[1, e.RowIndex].Value;
                }
                else
                {
                    Selcheck = "";
                }

            }
            catch
            {
                // A double value makes the string cast throw, so the double is formatted instead.
                Selcheck = ((double)this.tgv_InfoList[1, e.RowIndex].Value).ToString();
            }
        }

        /// <summary>
        /// The form has KeyPreview on, so Ctrl+U reaches this handler while the grids have focus.
        /// The first press during an edit only commits it; a later press undoes the newest entry.
        /// </summary>
        private void FormSelectObjInfoLst_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.U && e.Control == true)
            {
                if (tgv_InfoList.IsCurrentCellDirty == true)
                {
                    // Committing the edit raises the value-changed handler, which records an undo
                    // entry for it.
                    tgv_InfoList.EndEdit();
                }
                else
                {
                    tgv_InfoList.ClearSelection();
                    if (Press_U_data == null)
                        return;
                    if (Press_U_data.Count < 1)
                        return;
                    // The list reference is saved first, so the entry can still be removed if the
                    // field is set to null during the undo, as Deactivate does.
                    var Data = Press_U_data;
                    string objName = Press_U_data[Press_U_data.Count - 1].objName;

                    string tabName = Press_U_data[Press_U_data.Count - 1].tabName;
                    string pValueSource = Press_U_data[Press_U_data.Count - 1].pValueSource;
                    string pValueDest = Press_U_data[Press_U_data.Count - 1].pValueDest;
                    FormSelectObjInfoLst form = Press_U_data[Press_U_data.Count - 1].form;
                    // With Press_Z_B off, the write made by the undo goes to the owner but is not
                    // recorded as a new entry.
                    Press_Z_B = false;
                    SetChangeList_U_press(objName, tabName, pValueSource, pValueDest, form);

                    Press_Z_B = true;
                    Press_U_data = Data;
                    // The applied entry is removed only after it has been written back.
                    Press_U_data.RemoveAt(Press_U_data.Count - 1);
                }
            }
        }
    }
}
