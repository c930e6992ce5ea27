/*
 * Ties the attribute grid Dgv to the Navisworks document and exports its contents as a check
 * workbook. SelectionChanged keeps selection on column 0, which holds each row's object key. Data
 * cells become read-only and their row's key cell is selected instead, unless REdit asks to open
 * one text-like cell for editing. When chk_lock is checked, the key cells saved in
 * SelectCells_Check are selected again. The focus buttons map selected rows to model items through
 * DictObjKeyAndObjs, and map selected model items back to rows through SearchCellOfObj. Export
 * builds one string array per tab, with four header rows, for FileIO.ExportCheckExcel;
 * SelectObjInfo gathers every tab's values for the selected keys and opens FormSelectObjInfoLst.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using System.Collections.Generic;
using AttributeInfoViewer.Data;
using System.ComponentModel;
using Autodesk.Navisworks.Api.DocumentParts;
using System.IO;
using System.Data;
using DataTable = System.Data.DataTable;

namespace AttributeInfoViewer
{
    public partial class FormExtendedDataLst : Form
    {
        /// <summary>
        /// Toggles sorting on a double-clicked header. If the clicked column is already the sorted
        /// column and is ascending, it becomes descending; in every other case, including a newly
        /// clicked column, the sort is ascending.
        /// </summary>
        void Dgv_ColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                DataGridViewColumn column = this.Dgv.Columns[e.ColumnIndex];
                ListSortDirection direction = ListSortDirection.Ascending;
                if (this.Dgv.SortedColumn != null && this.Dgv.SortedColumn.Equals(column))
                {
                    direction = (this.Dgv.SortOrder == SortOrder.Ascending) ? ListSortDirection.Descending : ListSortDirection.Ascending;
                }
                this.Dgv.Sort(column, direction);

                // Sort reorders Dgv.Rows, so SearchResultRows is rebuilt by walking the rows in
                // their new order and keeping those already in the list. The list keeps the same
                // row objects, now in display order.
                if (this.SearchResultRows != null)
                {
                    List<DataGridViewRow> searchResultRows = new List<DataGridViewRow>();
                    foreach (DataGridViewRow row in this.Dgv.Rows)
                    {
                        if (this.SearchResultRows.Contains(row))
                        {
                            searchResultRows.Add(row);
                        }
                    }
                    this.SearchResultRows = searchResultRows;
                }
            }
            catch
            {
                // Any failure shows the generic unexpected-error message with the error title.
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
        }
        /// <summary>
        /// Redirects a grid selection to the key column and decides whether one cell may be edited.
        /// The handler detaches itself while it changes Selected, ReadOnly and CurrentCell, and
        /// re-attaches in the inner finally. The outer try also covers the checks made before it
        /// detaches.
        /// </summary>
        void Dgv_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.Dgv == null)
                    return;

                if (this.Dgv.SelectedCells.Count < 1)
                    return;

                // While CSelectionChanged is false, the handler does nothing; the branches below
                // clear it while they reset CurrentCell and reapply the saved selection.
                if (!this.CSelectionChanged)//2020-11-24追加
                    return;

                try
                {
                    // Without removing the handler first, each Selected assignment below would
                    // raise this event again inside itself. The finally re-adds it on every exit,
                    // including the early returns.
                    this.Dgv.SelectionChanged -= new EventHandler(Dgv_SelectionChanged);

                    #region プロジェクトツリーでオブジェクトが変更された場合
                    // While FormSelectObjInfoLst.Change is set, the handler only selects the saved
                    // key cells again and stops, so no cell is made read-only or opened for
                    // editing.
                    if (FormSelectObjInfoLst.Change != null)
                    {
                        if (this.SelectCells_Check != null)
                        {
                            foreach (DataGridViewCell cell in this.SelectCells_Check)
                            {
                                this.Dgv[0, cell.RowIndex].Selected = true;
                            }
                        }
                        return;
                    }
                    #endregion


                    // With the lock on, the top-left visible cell is remembered so the scroll
                    // position can be put back at the end, after selection changes have moved it.
                    DataGridViewCell FirstDspCell = null;
                    if (this.chk_lock.Checked)
                        FirstDspCell = Dgv.FirstDisplayedCell;


                    //2020-11-26
                    bool selTF = true;
                    // Reselects the saved key cells. If one of them is the first displayed cell,
                    // selTF becomes false and the deselect step below is skipped, so that restored
                    // cell stays selected.
                    if (this.chk_lock.Checked)
                    {
                        if (this.SelectCells_Check != null)
                        {
                            foreach (DataGridViewCell cell in this.SelectCells_Check)
                            {
                                this.Dgv[0, cell.RowIndex].Selected = true;
                                if (FirstDspCell == this.Dgv[0, cell.RowIndex])
                                {
                                    selTF = false;
                                }
                            }

                        }
                    }


                    if (selTF)
                    {
                        // SearchCellOfObjB is false only while SearchCellOfObj is selecting a key
                        // cell. Otherwise, a selected first displayed cell is deselected when
                        // saved key cells exist. Exceptions in this step are ignored, as the
                        // existing comment notes.
                        if (this.SearchCellOfObjB)
                        {
                            try
                            {
                                if (FirstDspCell != null)
                                {
                                    if (FirstDspCell.Selected)
                                    {
                                        if (this.SelectCells_Check != null)
                                        {
                                            if (this.SelectCells_Check.Count > 0)
                                            {
                                                FirstDspCell.Selected = false;
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                //2020-11-26：チェック列から別のチェック列へ移動した場合のエラーを回避
                            }
                        }
                    }


                    // Column 0 is left out, so selCells holds only the data cells the user picked.
                    DataGridViewCell[] selCells = 
                        this.Dgv.SelectedCells
                        .Cast<DataGridViewCell>()
                        .Where(cell => cell.ColumnIndex > 0)
                        .ToArray();//チェック列以外のセル配列


                    // When only key cells are selected, nothing is edited. With the lock on, the
                    // current cell is cleared and the saved key cells are selected again before
                    // returning.
                    if (selCells.Count() < 1)
                    {
                        if (this.chk_lock.Checked)
                            if (this.SelectCells_Check != null)
                            {
                                this.CSelectionChanged = false;
                                Dgv.CurrentCell = null;
                                foreach (DataGridViewCell cell in this.SelectCells_Check)
                                {
                                    this.Dgv[0, cell.RowIndex].Selected = true;
                                }
                                this.CSelectionChanged = true;
                            }

                        
                        return;
                    }//チェック列のみが選択された場合は処理をキャンセル

                    // CEdit holds the column and row of the cell being edited. A selected cell
                    // that differs from CEdit is locked and redirected, and the handler returns.
                    // Only selecting the CEdit cell again reaches the edit code below. Example:
                    // with CEdit (3,5), selecting (2,5) makes that cell read-only and selects key
                    // cell (0,5), while selecting (3,5) falls through.
                    if (this.CEdit.Item1 != selCells[0].ColumnIndex || this.CEdit.Item2 != selCells[0].RowIndex)
                    {
                        // Without the lock, the key cell of the first selected data cell's row is
                        // selected if it is not selected already.
                        if (!Dgv[0, selCells[0].RowIndex].Selected)
                        {
                            if (!this.chk_lock.Checked)
                            {
                                Dgv[0, selCells[0].RowIndex].Selected = true;
                            }
                        }



                        // With the lock on, the whole selection is cleared, the picked data cells
                        // are made read-only, and only the saved key cells end up selected.
                        if (this.chk_lock.Checked)
                            if (this.SelectCells_Check != null)
                            {
                                Dgv.ClearSelection();
                                foreach (DataGridViewCell cell in selCells)
                                {
                                    cell.ReadOnly = true;
                                    cell.Selected = false;
                                }
                                foreach (DataGridViewCell cell in this.SelectCells_Check)
                                {
                                    this.Dgv[0, cell.RowIndex].Selected = true;
                                }
                                return;
                            }


                        // Without the lock, each picked data cell is made read-only and
                        // deselected, and its row's key cell is selected in its place.
                        foreach (DataGridViewCell cell in selCells)
                        {
                            this.Dgv[cell.ColumnIndex, cell.RowIndex].ReadOnly = true;
                            cell.Selected = false;
                            Dgv[0, cell.RowIndex].Selected = true;
                        }
                        return;
                    }//同じセルを2回エンターも選択した場合
                    else
                    {
                        // The CEdit cell was selected again. With the lock on, the current cell is
                        // cleared and the saved key cells are selected again, and the code then
                        // goes on to the edit decision.
                        if (this.chk_lock.Checked)
                            if (this.SelectCells_Check != null)
                            {
                                this.CSelectionChanged = false;
                                Dgv.CurrentCell = null;
                                foreach (DataGridViewCell cell in this.SelectCells_Check)
                                {
                                    this.Dgv[0, cell.RowIndex].Selected = true;
                                }
                                this.CSelectionChanged = true;
                            }
                    }






                    // When no edit is requested, cells are only locked. Under the lock with saved
                    // cells, the selection is left as it is. Otherwise, the selection moves to the
                    // key column, as above.
                    if (!this.REdit)
                    {
                        if (this.chk_lock.Checked)
                        {
                            if (this.SelectCells_Check != null)
                            {
                                foreach (DataGridViewCell cell in selCells)
                                {
                                    cell.ReadOnly = true;
                                }
                            }
                        }
                        else
                        {
                            foreach (DataGridViewCell cell in selCells)
                            {
                                this.Dgv[cell.ColumnIndex, cell.RowIndex].ReadOnly = true;
                                cell.Selected = false;
                                Dgv[0, cell.RowIndex].Selected = true;
                            }
                        }
                    }
                    else if (this.REdit)
                    {
                        // The column's TplData comes from the current tab's list, indexed by grid
                        // column. Only the first selected cell whose type is one of the four
                        // listed types becomes editable, because the loop breaks there. Cells of
                        // other types met before it are deselected and set read-only.
                        foreach (DataGridViewCell cell in selCells)
                        {
                            string strDataType = this.DictProSetAndTplDatas[tbc_Main.SelectedTab.Text][cell.ColumnIndex].GetStrDataType();

                            bool typeTF = false;
                            if (strDataType == "文字") typeTF = true;
                            if (strDataType == "数値") typeTF = true;
                            if (strDataType == "外部参照") typeTF = true;
                            if (strDataType == "フォルダー") typeTF = true;//2020-12-02

                            if (typeTF)
                            {
                                this.Dgv[cell.ColumnIndex, cell.RowIndex].ReadOnly = false;
                                this.Dgv[cell.ColumnIndex, cell.RowIndex].Selected = true;

                                // I_keep keeps at most two entries: the oldest is dropped once two
                                // are held, before the new one is added. Example:
                                // [(1,0,"a"),(2,3,"b")] followed by selecting an empty cell (4,7)
                                // gives [(2,3,"b"),(4,7,"")]. Keep holds the same value, with null
                                // stored as "".
                                if (this.I_keep == null) this.I_keep = new List<(int, int, string)>();
                                if (this.I_keep.Count > 1) this.I_keep.RemoveAt(0);

                                if (this.Dgv[cell.ColumnIndex, cell.RowIndex].Value == null)
                                {
                                    this.Keep = "";
                                    this.I_keep.Add((cell.ColumnIndex, cell.RowIndex, ""));
                                }
                                else
                                {
                                    this.Keep = this.Dgv[cell.ColumnIndex, cell.RowIndex].Value.ToString();
                                    this.I_keep.Add((cell.ColumnIndex, cell.RowIndex, this.Dgv[cell.ColumnIndex, cell.RowIndex].Value.ToString()));
                                }

                                // Under the lock with at least one saved key cell, the editable
                                // cell is left unselected. Otherwise, the row's key cell is
                                // selected next to it.
                                if (this.chk_lock.Checked)
                                    if (this.SelectCells_Check != null)
                                        if (this.SelectCells_Check.Count >= 1)
                                            this.Dgv[cell.ColumnIndex, cell.RowIndex].Selected = false;

                                if (!this.chk_lock.Checked || this.SelectCells_Check == null || this.SelectCells_Check.Count < 1)
                                    this.Dgv[0, cell.RowIndex].Selected = true;
                                break;
                            }
                            else
                            {
                                this.Dgv[cell.ColumnIndex, cell.RowIndex].Selected = false;
                                if (!this.Dgv[cell.ColumnIndex, cell.RowIndex].ReadOnly) this.Dgv[cell.ColumnIndex, cell.RowIndex].ReadOnly = true;
                            }
                        }
                    }

                    // REdit is cleared, so the next selection locks cells again unless REdit is
                    // set anew. Then the scroll position captured earlier is restored.
                    this.REdit = false;
                    if (FirstDspCell != null)
                        this.Dgv.FirstDisplayedCell = FirstDspCell;
                }
                catch
                {
                    Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                }
                finally
                {
                    this.Dgv.SelectionChanged += new EventHandler(Dgv_SelectionChanged);
                }
            }
            catch
            {
                // Catches failures in the checks made before the handler is detached.
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }

        }

        /// <summary>
        /// Selects and highlights the model items behind the selected rows. Each selected cell's
        /// row key is looked up in DictObjKeyAndObjs, and keys with no entry add nothing. The items
        /// become the document selection, and the view zooms to the first one if chk_Zoom is
        /// checked.
        /// </summary>
        void btn_FocusObj_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Common.HasLoadedModel(this.Doc))
                    return;

                XmlData xmlData;
                string strErrMsg;
                if (!FileIO.ReadXml(out xmlData, out strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                    return;
                }

                if (this.Dgv.Rows.Count < 1)
                {
                    Common.ShowErrMsg("属性情報一覧にデータがありません。", this, "エラー");
                    return;
                }
                else if (this.Dgv.SelectedCells.Count < 1)
                {
                    Common.ShowErrMsg("セルが選択されていません。", this, "エラー");
                    return;
                }
                else
                {
                    ModelItemCollection modelItems = new ModelItemCollection();
                    foreach (DataGridViewCell cell in this.Dgv.SelectedCells)
                    {
                        // The key always comes from column 0 of the cell's row, so several
                        // selected cells in one row point to the same key.
                        string strObjKey = this.Dgv[0, cell.RowIndex].Value.ToString();
                        if (this.DictObjKeyAndObjs.ContainsKey(strObjKey))
                        {
                            modelItems.AddRange(this.DictObjKeyAndObjs[strObjKey]);
                        }
                    }

                    if (modelItems.Count() < 1)
                    {
                        Common.ShowErrMsg("該当するオブジェクトが存在しません。", this, "エラー");
                        return;
                    }

                    // Colour overrides left by the visualization feature are cleared before the
                    // focus overrides are applied, and the flag is reset.
                    if (this.HasChangedClrOfObj_Visualization)
                    {
                        this.Doc.Models.ResetAllPermanentMaterials();
                        this.HasChangedClrOfObj_Visualization = false;
                    }
                    this.Doc.CurrentSelection.Clear();
                    this.Dgv.SelectionChanged -= new EventHandler(Dgv_SelectionChanged);//2020-11-24
                    this.Doc.CurrentSelection.CopyFrom(modelItems);
                    this.Dgv.SelectionChanged += new EventHandler(Dgv_SelectionChanged);//2020-11-24

                    if (this.chk_Zoom.Checked) Common.Zoom(this.Doc, modelItems.First());

                    #region 縁取り色
                    // Invert turns the collection into the document's other items. The RGB colour
                    // read from the XML settings and the 0.9 transparency are therefore applied
                    // around the focused objects, not to them.
                    modelItems.Invert(this.Doc);
                    (byte r, byte g, byte b) = xmlData.RGB.GetRGB;
                    this.Doc.Models.OverridePermanentColor(modelItems, Autodesk.Navisworks.Api.Color.FromByteRGB(r, g, b));
                    this.HasChangedClrAndTrans_FocusObj = true;
                    #endregion

                    this.Doc.Models.OverridePermanentTransparency(modelItems, 0.9);
                    this.HasChangedClrAndTrans_FocusObj = true;
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                // The default cursor is restored on every exit, including the early returns.
                SetDefaultCursor(true);
            }
        }
        /// <summary>
        /// Does the reverse of btn_FocusObj: it selects the grid rows of the objects selected in
        /// the model. Each selected item and its descendants that have a handle are matched by
        /// object key. The matched items replace the document selection, and the grid scrolls to
        /// GetMinSelCell. With chk_lock checked, the method returns without changing anything.
        /// </summary>
        void btn_FocusList_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Common.HasLoadedModel(this.Doc))
                    return;

                ModelItemCollection selectedItems = this.Doc.CurrentSelection.SelectedItems;

                if (selectedItems.Count <= 0)
                {
                    Common.ShowErrMsg("オブジェクトを選択してください。", this, "エラー");
                    return;
                }
                else//オブジェクトが選択されていた場合
                {
                    XmlData xmlData;
                    string strErrMsg;
                    if (!FileIO.ReadXml(out xmlData, out strErrMsg))
                    {
                        Common.ShowErrMsg(strErrMsg, this, "エラー");
                        return;
                    }
                    if (this.Dgv.Rows.Count < 1)
                    {
                        Common.ShowErrMsg("属性情報一覧にデータがありません。", this, "エラー");
                        return;
                    }
                    else if (this.chk_lock.Checked)//オブジェクト選択からのセル外縁取りロックが有効だった場合
                    {
                        return;
                    }
                    else
                    {
                        // The selection is cleared first, so afterwards only the matched rows' key
                        // cells are selected.
                        this.Dgv.ClearSelection();

                        // The keys are collected in row order, so a key's index in strObjKeys is
                        // its row index, which SearchCellOfObj relies on.
                        List<string> strObjKeys = new List<string>();
                        foreach (DataGridViewRow row in this.Dgv.Rows)
                        {
                            strObjKeys.Add(row.Cells[0].Value.ToString());
                        }

                        ModelItemCollection selModelItemColl = new ModelItemCollection();

                        foreach (ModelItem selectedItem
                            in selectedItems//選択したオブジェクト毎に
                                .DescendantsAndSelf
                                .Where(i => Common.HasHandle(i)))
                        {
                            this.SearchCellOfObj(xmlData, selectedItem, strObjKeys, selModelItemColl, out DataGridViewCell deleteCell);
                        }

                        if (selModelItemColl.Count < 1)
                        {
                            Common.ShowErrMsg("該当するオブジェクトが属性情報一覧に存在しません。", this, "エラー");
                            return;
                        }
                        else
                        {
                            this.Doc.CurrentSelection.Clear();
                            this.Doc.CurrentSelection.CopyFrom(selModelItemColl);

                            // The grid scrolls only when at least one cell ended up selected.
                            if (this.Dgv.SelectedCells.Count > 0)
                                Dgv.FirstDisplayedCell = GetMinSelCell;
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
                SetDefaultCursor(true);
            }
        }
        /// <summary>
        /// Recurses down the model tree until it reaches an item whose ClassDisplayName equals the
        /// fixed class name compared here. Each direct child of that item is then matched to a grid
        /// row, and the search does not go below those children.
        /// </summary>
        void SearchHierarchy
            (XmlData xmlData, ModelItem modelItem, ref ModelItemCollection modelItems)//2020-07-21
        {
            if (modelItem.ClassDisplayName == "画層")
            {
                foreach (ModelItem children in modelItem.Children)
                {
                    this.SearchCellOfObj(xmlData, children, ref modelItems, out DataGridViewCell deleteCell);
                }
            }
            else 
            {
                foreach (var i in modelItem.Children)
                {
                    SearchHierarchy(xmlData, i, ref modelItems);
                }
            }
        }
        /// <summary>
        /// Matches an item's handled descendants to grid rows. The item itself is included only
        /// when it has a handle, because DescendantsAndSelf is used only in that branch.
        /// </summary>
        void SearchHierarchy
            (XmlData xmlData, ModelItem modelItem, List<String> strObjKeys, ModelItemCollection selModelItemColl)
        {
            if (!Common.HasHandle(modelItem))
            {
                foreach (ModelItem dItem in modelItem.Descendants)
                {
                    if (Common.HasHandle(dItem))
                    {
                        this.SearchCellOfObj(xmlData, dItem, strObjKeys, selModelItemColl, out DataGridViewCell deleteCell);
                    }
                }
            }
            else
            {
                foreach (ModelItem dItem in modelItem.DescendantsAndSelf)
                {
                    if (Common.HasHandle(dItem))
                    {
                        this.SearchCellOfObj(xmlData, dItem, strObjKeys, selModelItemColl, out DataGridViewCell deleteCell);
                    }
                }
            }
        }
        /// <summary>
        /// Scans the rows in order for the first one whose column 0 text equals the item's object
        /// key. On a match, that key cell is selected and returned, and the item is added to
        /// modelItems. With no match, the out value stays null and nothing is added.
        /// </summary>
        void SearchCellOfObj(XmlData xmlData, ModelItem modelItem, ref ModelItemCollection modelItems, out DataGridViewCell dataGridViewCells)
        {
            dataGridViewCells = null;

            DataGridViewRow findRow = this.Dgv.Rows
                .Cast<DataGridViewRow>()
                .FirstOrDefault(x => x.Cells[0].Value.ToString().Equals(Common.GetObjKey(xmlData, modelItem)));
            if (findRow == null)
                return;
            findRow.Cells[0].Selected = true;
            dataGridViewCells = findRow.Cells[0];
            modelItems.Add(modelItem);
        }
        /// <summary>
        /// Matches an item to a row through the precomputed key list, whose indices are row
        /// indices. An item already in the collection is skipped, so an item reached both directly
        /// and as a descendant is handled once.
        /// </summary>
        void SearchCellOfObj(XmlData xmlData, ModelItem modelItem, List<string> strObjKeys, ModelItemCollection modelItemColl, out DataGridViewCell dataGridViewCells)
        {
            dataGridViewCells = null;
            if (!modelItemColl.Contains(modelItem))
            {
                int rowIndex = strObjKeys.IndexOf(Common.GetObjKey(xmlData, modelItem));
                if (rowIndex > -1)
                {
                    // SearchCellOfObjB is false while the key cell is selected, so the
                    // SelectionChanged this raises skips its step that deselects the first
                    // displayed cell.
                    this.SearchCellOfObjB = false;
                    this.Dgv[0, rowIndex].Selected = true;
                    dataGridViewCells = this.Dgv[0, rowIndex];
                    modelItemColl.Add(modelItem);
                    this.SearchCellOfObjB = true;
                }
            }
        }
        /// <summary>
        /// ChangeProVal is cleared only when the export succeeds.
        /// </summary>
        void btn_ExportCheck_Click(object sender, EventArgs e)
        {
            if (ExportCheckFile(true))
                this.ChangeProVal = false;
        }
        /// <summary>
        /// Writes every tab to the check workbook and returns true only when the file was written.
        /// All forms are disabled during the run; the finally re-enables them, restores the cursor
        /// and closes the progress form, whatever the outcome. An unsaved document is saved through
        /// SaveNWD first.
        /// </summary>
        bool ExportCheckFile(bool bShowSuccessMsg)
        {
            FormProgress frm = null;
            try
            {
                Common.ChangeEnabledOfAllForms(false, true);
                SetWaitCursor();

                if (!Common.HasLoadedModel(this.Doc))
                {
                    Common.ShowErrMsg("図面ファイルを読み込んでください。", this, "エラー");
                    return false;
                }

                string strErrMsg;
                if (!Common.IsSavedDoc(this.Doc))
                {
                    if (!SaveNWD(out strErrMsg))
                    {
                        Common.ShowErrMsg(strErrMsg, this, "エラー");
                        return false;
                    }
                }

                XmlData xmlData;
                if (!FileIO.ReadXml(out xmlData, out strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                    return false;
                }
                string strDir;
                string strPath;
                // The steps run in order and stop at the first failure, whose message is shown:
                // resolve the check folder, create it, build the file path, check the path length,
                // then check that the file is not open.
                if (!FileIO.GetCheckDir(this.CurDir, this.DocPath.Item2, out strDir, out strErrMsg) ||
                    !Common.CreateFolder(strDir, out strErrMsg) ||
                    !FileIO.GetCheckPath(xmlData, this.CurDir, this.DocPath.Item2, this.TargetGrp, out strPath, out strErrMsg) ||
                    !Common.CheckExcelPathLength(strPath, out strErrMsg) ||
                    !FileIO.CheckFileOpen(strPath, out strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                    return false;
                }
                else
                {
                    frm = new FormProgress();
                    frm.Show(this);
                    // The progress maximum equals the tab count, and UpdatePrgVal is called once
                    // for the first tab and once for each other tab, including skipped ones.
                    frm.InitPrgVal(this.tbc_Main.TabPages.Count);
                    frm.PrgAction = "全属性情報一覧のデータを読み込んでいます。";

                    Dictionary<string, string[,]> dict = new Dictionary<string, string[,]>();
                    string fileTitle = Path.GetFileNameWithoutExtension(strPath);


                    TabPage allProTab = this.tbc_Main.TabPages[0];
                    string[,] cells = null;
                    List<string> objKeys = null;

                    // The first tab is read as the all-properties list only when its text matches
                    // the list name from the settings and it holds the expected grid control.
                    // Otherwise, cells and objKeys stay null.
                    if (allProTab.Text == Common.GetLstProSetName(xmlData, this.TargetGrp) && allProTab.Controls.ContainsKey(this.DictTbpTxtAndCtrlName[allProTab.Text].Item2))//全属性情報一覧タブだった場合
                    {
                        DataGridView_Ex dgv = GetDgv(allProTab);
                        List<TplData> listTplData = DictProSetAndTplDatas[allProTab.Text];
                        // Rows 0 to 3 hold the title, property names, data type and key flag, and
                        // data starts at row 4. Example: a grid of 10 rows and 5 columns gives a
                        // 14 by 5 array with data in rows 4 to 13. Every column of this tab is
                        // written as text with the key flag off.
                        cells = new string[dgv.Rows.Count + 4, dgv.Columns.Count];
                        objKeys = new List<string>();

                        cells[0, 0] = fileTitle + "：" + allProTab.Text;
                        for (int i = 0; i < listTplData.Count; i++)
                        {
                            cells[1, i] = listTplData[i].ProName;
                            cells[2, i] = TplData.GetStrDataType(TplData.DATA_TYPE.Text);
                            cells[3, i] = TplData.GetStrKeyFlag(false);
                        }

                        for (int i = 0; i < dgv.Rows.Count; i++)
                        {
                            for (int c = 0; c < dgv.Columns.Count; c++)
                            {
                                // Empty values stay null in the array.
                                if (dgv[c, i].Value != null && !Common.IsNullOrEmpty(dgv[c, i].Value))
                                {
                                    cells[i + 4, c] = dgv[c, i].Value.ToString();
                                }
                            }
                            // objKeys collects the non-blank keys in grid order, for merging with
                            // the other tabs.
                            if (!string.IsNullOrWhiteSpace(cells[i + 4, 0]))
                            {
                                objKeys.Add(cells[i + 4, 0]);
                            }
                        }
                        dict.Add(allProTab.Text, cells);
                    }
                    frm.UpdatePrgVal();

                    foreach (TabPage tbp in this.tbc_Main.TabPages)
                    {
                        if (tbp != allProTab)//全属性情報一覧タブじゃない場合
                        {
                            if (!this.DictTbpTxtAndCtrlName.ContainsKey(tbp.Text))
                            {
                                frm.UpdatePrgVal();
                                continue;
                            }

                            DataGridView_Ex dgv = GetDgv(tbp);
                            List<string> strSabObjKeys = null;
                            List<string> dgvObjKeys = new List<string>();
                            // The row order starts from the all-properties keys. A key found only
                            // in this tab is inserted after the key of this tab's previous row.
                            // For the first row, it goes before the first later key already in the
                            // list, or at the end. Example: objKeys [A,B,C] and tab rows [X,B,Y]
                            // give [A,X,B,Y,C].
                            if (objKeys != null && objKeys.Count > 0)
                            {
                                strSabObjKeys = new List<string>(objKeys);
                                for (int i = 0; i < dgv.Rows.Count; i++)
                                {
                                    string objKey = dgv[0, i].Value.ToString();

                                    dgvObjKeys.Add(objKey);
                                    if (!strSabObjKeys.Contains(objKey))
                                    {
                                        if (i < 1)
                                        {
                                            if (dgv.Rows.Count > 1)
                                            {
                                                bool bInsert = false;
                                                for (int di = 1; di < dgv.Rows.Count; di++)
                                                {
                                                    int index = strSabObjKeys.IndexOf(dgv[0, di].Value.ToString());
                                                    if (index > -1)
                                                    {
                                                        strSabObjKeys.Insert(index, objKey);
                                                        bInsert = true;
                                                        break;
                                                    }
                                                }
                                                if (!bInsert) strSabObjKeys.Add(objKey);
                                            }
                                            else
                                            {
                                                strSabObjKeys.Add(objKey);
                                            }
                                        }
                                        else
                                        {
                                            // The previous row's key is always in the list at this
                                            // point, because each earlier key was either already
                                            // present or inserted on an earlier pass.
                                            strSabObjKeys.Insert(strSabObjKeys.IndexOf(dgv[0, i - 1].Value.ToString()) + 1, objKey);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without all-properties keys, the tab's own row order is used as
                                // it is.
                                strSabObjKeys = new List<string>();
                                for (int i = 0; i < dgv.Rows.Count; i++)
                                {
                                    dgvObjKeys.Add(dgv[0, i].Value.ToString());
                                    strSabObjKeys.Add(dgv[0, i].Value.ToString());
                                }
                            }

                            // The array has one column more than the grid. Column 0 holds the key,
                            // column 1 holds the value taken from the all-properties tab, and
                            // columns 2 and above hold grid columns 1 and above. In the header
                            // loop, column 1 gets SecondItemName and every other column consumes
                            // the next listTplData entry.
                            string[,] rows = new string[strSabObjKeys.Count + 4, dgv.Columns.Count + 1];
                            rows[0, 0] = fileTitle + "：" + tbp.Text;
                            List<TplData> listTplData = DictProSetAndTplDatas[tbp.Text];
                            for (int i = 0, j = 0; i < rows.GetLength(1); i++)//項目名は選択しない・固定値を追加する
                            {
                                if (i == 1)
                                {
                                    rows[1, i] = xmlData.CheckItemName.SecondItemName;
                                    rows[2, i] = TplData.GetStrDataType(TplData.DATA_TYPE.Text);
                                    rows[3, i] = TplData.GetStrKeyFlag(false);
                                }
                                else
                                {
                                    rows[1, i] = listTplData[j].ProName;
                                    rows[2, i] = listTplData[j].GetStrDataType();
                                    rows[3, i] = listTplData[j].GetStrKeyFlag();
                                    j++;
                                }
                            }

                            // iCell is the all-properties column whose header equals this tab's
                            // list property name. Searching starts at 1, so 0 means no match, and
                            // column 1 then stays empty.
                            int iCell = 0;
                            if (cells != null)
                            {
                                string strProName = Common.GetLstProName(xmlData, tbp.Text, this.TargetGrp);
                                for (int i = 1; i < cells.GetLength(1); i++)
                                {
                                    if (cells[1, i] == strProName)
                                    {
                                        iCell = i;
                                        break;
                                    }
                                }
                            }

                            for (int i = 0; i < strSabObjKeys.Count; i++)
                            {
                                string strSabObjKey = strSabObjKeys[i];
                                rows[i + 4, 0] = strSabObjKey;

                                if (iCell > 0)
                                {
                                    if (objKeys != null)
                                    {
                                        if (objKeys.Contains(strSabObjKey))
                                        {
                                            // All data rows of the all-properties array are
                                            // scanned, so when a key appears twice the later row's
                                            // value wins.
                                            for (int ci = 4; ci < cells.GetLength(0); ci++)
                                            {
                                                if (cells[ci, 0] == strSabObjKey) rows[i + 4, 1] = cells[ci, iCell];
                                            }
                                        }
                                    }
                                }

                                // The key's index in dgvObjKeys is its row in this tab's grid.
                                // Grid column ri-1 fills array column ri, and empty values stay
                                // null.
                                if (dgvObjKeys.Contains(strSabObjKey))
                                {
                                    for (int ri = 2; ri < rows.GetLength(1); ri++)
                                    {
                                        if (dgv[ri - 1, dgvObjKeys.IndexOf(strSabObjKey)].Value != null && !Common.IsNullOrEmpty(dgv[ri - 1, dgvObjKeys.IndexOf(strSabObjKey)].Value))
                                        {
                                            rows[i + 4, ri] = dgv[ri - 1, dgvObjKeys.IndexOf(strSabObjKey)].Value.ToString();
                                        }
                                    }
                                }
                            }
                            // Removing before adding lets a later tab with the same text replace
                            // the earlier entry instead of making Add throw.
                            dict.Remove(tbp.Text);
                            dict.Add(tbp.Text, rows);
                            frm.UpdatePrgVal();
                        }
                    }

                    // The success message appears only when bShowSuccessMsg is true; a failed
                    // write returns false after showing the error.
                    if (FileIO.ExportCheckExcel(frm, strPath, dict, out strErrMsg))
                    {
                        if (bShowSuccessMsg)
                            Common.ShowSuccessMsg(this, "確認ファイルの出力が完了しました。", "完了");
                    }
                    else
                    {
                        Common.ShowErrMsg(strErrMsg, this, "エラー");
                        return false;
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                return false;
            }
            finally
            {
                SetDefaultCursor(true);
                if (frm != null) frm.CloseForm(true);
                Common.ChangeEnabledOfAllForms(true, true);
            }
            // Reached only when no earlier return or exception happened, meaning the workbook was
            // written.
            return true;
        }
        /// <summary>
        /// Gathers every tab's values for the selected rows and shows them in FormSelectObjInfoLst.
        /// For each distinct key, each tab named in DictTbpTxtAndCtrlName gives a list of (TplData,
        /// value) pairs for grid columns 1 and above. The form opens modeless with this form as its
        /// owner.
        /// </summary>
        void btn_SelectObjInfo_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetWaitCursor();
                if (!Common.HasLoadedModel(this.Doc))
                    return;

                if (this.Dgv.Rows.Count < 1)
                {
                    Common.ShowErrMsg("属性情報一覧にデータがありません。", this, "エラー");
                    return;
                }
                else if (this.Dgv.SelectedCells.Count < 1)
                {
                    Common.ShowErrMsg("セルが選択されていません。", this, "エラー");
                    return;
                }
                else
                {
                    XmlData xmlData;
                    string strErrMsg;
                    if (!FileIO.ReadXml(out xmlData, out strErrMsg))
                    {
                        Common.ShowErrMsg(strErrMsg, this, "エラー");
                        return;
                    }

                    Dictionary<string, Dictionary<string, List<(TplData, string)>>> dict = new Dictionary<string, Dictionary<string, List<(TplData, string)>>>();

                    foreach (DataGridViewCell cell in this.Dgv.SelectedCells)
                    {
                        string strObjKey = this.Dgv[0, cell.RowIndex].Value.ToString();
                        // Several selected cells in one row share a key, so the key is gathered
                        // only once.
                        if (!dict.ContainsKey(strObjKey))
                        {
                            Dictionary<string, List<(TplData, string)>> dict2 = new Dictionary<string, List<(TplData, string)>>();
                            foreach (TabPage tbp in this.tbc_Main.TabPages)
                            {
                                if (DictTbpTxtAndCtrlName.ContainsKey(tbp.Text))
                                {
                                    DataGridView_Ex tabDgv = GetDgv(tbp);
                                    List<(TplData, string)> list = new List<(TplData, string)>();
                                    DataGridViewRow findRow =
                                        tabDgv.Rows.Cast<DataGridViewRow>()
                                        .FirstOrDefault(r =>
                                        r.Cells[0].Value.ToString().Equals(strObjKey));
                                    if (findRow == null)//タブ内にないオブジェクトキーの場合、空白でデータを用意する
                                    {
                                        // When the key has no row in a tab, one blank pair is
                                        // still added per column, so each tab's list has the same
                                        // length whether the key is found or not.
                                        for (int column = 1; column < tabDgv.Columns.Count; column++)//項目名は選択しない・固定値を追加する
                                        {
                                            list.Add((DictProSetAndTplDatas[tbp.Text][column], ""));
                                        }
                                    }
                                    else
                                    {
                                        for (int column = 1; column < tabDgv.Columns.Count; column++)//項目名は選択しない・固定値を追加する
                                        {
                                            if (findRow.Cells[column].Value != null && !Common.IsNullOrEmpty(findRow.Cells[column].Value))
                                            {
                                                list.Add((DictProSetAndTplDatas[tbp.Text][column], findRow.Cells[column].Value.ToString()));
                                            }
                                            else
                                            {
                                                list.Add((DictProSetAndTplDatas[tbp.Text][column], ""));
                                            }
                                        }
                                    }
                                    // A tab whose grid has only the key column gives an empty list
                                    // and is left out.
                                    if (!dict2.ContainsKey(tbp.Text) && list.Count > 0)
                                    {
                                        dict2.Remove(tbp.Text);
                                        dict2.Add(tbp.Text, list);
                                    }
                                }
                            }
                            // A key is added only when at least one tab gave data for it.
                            if (dict2.Count > 0)
                            {
                                dict.Remove(strObjKey);
                                dict.Add(strObjKey, dict2);
                            }
                        }
                    }
                    // The all-properties name is the first tab's text up to the first ProSetDef
                    // delimiter. If the delimiter is missing, IndexOf returns -1, Substring
                    // throws, and the catch shows the generic error.
                    String allProName = tbc_Main.TabPages[0].Text.Substring(0,tbc_Main.TabPages[0].Text.IndexOf(xmlData.Delimiter.ProSetDef));
                    FormSelectObjInfoLst frm = new FormSelectObjInfoLst(xmlData, this.CurDir, allProName, dict, 0);
                    frm.Owner = this;
                    frm.Show(this);
                    // Right after the form is shown, this form's tab-to-control map is replaced
                    // with the map the new form exposes.
                    this.DictTbpTxtAndCtrlName = frm.SabDictTbpTxtAndCtrlName;
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                SetDefaultCursor(true);
            }
        }

    }
}
