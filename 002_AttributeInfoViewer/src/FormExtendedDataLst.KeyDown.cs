/*
 * Handles two keyboard shortcuts on the extended-data grid form. Ctrl+U undoes the last recorded
 * cell change, and Ctrl+Shift+P pastes clipboard text into the selected cells, filling every
 * locked row of a column when the target row is locked. Both paths share the Press_Z_data undo
 * stack, whose entries hold a grid, column, row and previous text, and the Renzokudet list of
 * bulk-paste groups. A bulk paste pushes a (-1, -1) marker onto the stack plus one group, and undo
 * consumes both together. After changing values, both paths rebuild per-tab attribute lists for
 * the affected object keys and push them into the owned FormSelectObjInfoLst window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AttributeInfoViewer.Data;
using Autodesk.Navisworks.Api.Interop.ComApi;

namespace AttributeInfoViewer
{
    public partial class FormExtendedDataLst : Form
    {
        //##########
        //セル移動時のコントロールキー処理
        //イベントハンドラー
        private void FormExtendedDataLst_KeyDown(object sender, KeyEventArgs e)
        {
            //元に戻す
            if (e.KeyCode == Keys.U && e.Control) //編集モードで動かさないとUそのものが処理されない。でShift+Uも処理されない。
            {
                // Ctrl+U undo. The handler unsubscribes itself for the duration and the outer
                // finally resubscribes it, so the net subscription is unchanged even on the early
                // returns below.
                try
                {
                    // KeyDownイベントハンドラを削除
                    this.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.FormExtendedDataLst_KeyDown);
                    //編集モードにしてたやつを解除する。
                    if (Dgv.IsCurrentCellDirty)
                    {
                        // A pending edit in the current cell is committed and the keystroke ends
                        // there, so during editing the first Ctrl+U only commits and a second
                        // press performs the undo.
                        Dgv.EndEdit();
                        return;
                    }

                    // Nothing is undone when the stack is missing or empty.
                    if (this.Press_Z_data == null) { return; }
                    if (this.Press_Z_data.Count < 1) { return; }
                    // Press_Z_data_Temp holds the same list object as the field, not a copy; it is
                    // written back after the single-cell restore below.
                    var Press_Z_data_Temp = this.Press_Z_data;
                    // The newest entry is the top of the stack; its column and row name the cell
                    // to restore, and Item4 holds the text the cell had before the change.
                    var TempValue = this.Press_Z_data[this.Press_Z_data.Count - 1];
                    // Dgv is switched to the grid the entry came from, so the restore and both
                    // finally blocks act on that grid rather than on whichever grid was current.
                    Dgv = TempValue.Item1;
                    // A column or row of -1 is the marker pushed by a bulk paste into locked rows;
                    // the real previous values live in the newest Renzokudet group instead of in
                    // this entry.
                    if (TempValue.Item2 == -1 || TempValue.Item3 == -1)
                    {
                        try
                        {
                            SetWaitCursor();

                            // The marker is popped first; the matching group is popped only at the
                            // end of the successful path below.
                            this.Press_Z_data.RemoveAt(this.Press_Z_data.Count - 1);

                            if (this.Renzokudet == null) { return; }
                            if (this.Renzokudet.Count < 1) { return; }
                            // Each group holds the previous text of every locked row in one
                            // column, recorded in the order the rows were overwritten.
                            var RenzokudetTemp = this.Renzokudet[this.Renzokudet.Count - 1];
                            Dgv = RenzokudetTemp[0].Item1;
                            // Selection and value-change handlers are detached while the group is
                            // written back, so restoring many cells does not raise them once per
                            // cell; they are reattached once after the loop.
                            Dgv.SelectionChanged -= Dgv_SelectionChanged;
                            Dgv.CellValueChanged -= Dgv_CellValueChanged;
                            foreach (var item in RenzokudetTemp)
                            {
                                // Press_Z_B is lowered only around each single assignment and
                                // raised again right after it.
                                this.Press_Z_B = false;
                                Dgv[item.Item2, item.Item3].Value = item.Item4;
                                this.Press_Z_B = true;
                            }
                            Dgv.SelectionChanged += Dgv_SelectionChanged;
                            Dgv.CellValueChanged += Dgv_CellValueChanged;

                            //選択オブジェクトの属性確認画面へのデータの反映
                            try
                            {
                                // An empty grid skips the sync; the finally below still clears the
                                // selection, restores the cursor and activates the form.
                                if (Dgv.Rows.Count < 1) { return; }
                                // The XML read acts as a gate here: on failure its message is
                                // shown and the sync is skipped, and xmlData is not used further
                                // in this method.
                                if (!FileIO.ReadXml(out XmlData xmlData, out string strErrMsg))
                                {
                                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                                    return;
                                }

                                // Maps object key to its per-tab attribute lists and also
                                // remembers which keys were already pushed.
                                Dictionary<string, Dictionary<string, List<(TplData tpd, string Value)>>> dictObjAndInfoDatas =
                                       new Dictionary<string, Dictionary<string, List<(TplData tpd, string Value)>>>();

                                // Each restored row is processed once per object key. Rows that
                                // share a key in column 0 are skipped after the first.
                                foreach (var item in RenzokudetTemp)
                                {
                                    // Column 0 of the restored row holds the object key used to
                                    // look the object up in the attribute window and in the other
                                    // tabs.
                                    string strObjKey = Dgv[0, item.r].Value.ToString(); ;
                                    // A key is stored only when an owned FormSelectObjInfoLst
                                    // contains it and at least one tab produced values, so
                                    // otherwise the same key is looked up again for later rows.
                                    if (dictObjAndInfoDatas.ContainsKey(strObjKey)) // すでに処理済じゃったらスキップ。
                                    {
                                        continue;
                                    }

                                    // Only open forms that are owned by this form and named
                                    // FormSelectObjInfoLst are updated; with no such window,
                                    // nothing is pushed.
                                    foreach (var frmChecker in Application.OpenForms)
                                    {
                                        SetWaitCursor();
                                        if (this == ((Form)frmChecker).Owner && ((Form)frmChecker).Name == "FormSelectObjInfoLst")
                                        {
                                            var frm = (FormSelectObjInfoLst)frmChecker;
                                            // Keys the attribute window does not already hold are
                                            // left alone, so this only refreshes objects it
                                            // already lists.
                                            if (frm.DictObjAndInfoDatas.ContainsKey(strObjKey))
                                            {
                                                Dictionary<string, List<(TplData tpd, string Value)>> dictEachObjAndInfoDatas = new Dictionary<string, List<(TplData tpd, string Value)>>();

                                                // Every tab registered in DictTbpTxtAndCtrlName is
                                                // rebuilt, not only the edited one, so the pushed
                                                // entry replaces the object's whole attribute set.
                                                foreach (TabPage tabPage in tbc_Main.TabPages)
                                                {
                                                    if (this.DictTbpTxtAndCtrlName.ContainsKey(tabPage.Text))
                                                    {
                                                        var dgv = this.GetDgv(tabPage);
                                                        List<(TplData tpd, string Value)> tplAndVal = new List<(TplData tpd, string Value)>();
                                                        // The object's row is found by matching column 0
                                                        // text in that tab's grid; the first match wins.
                                                        var selRow = dgv.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells[0].Value.ToString().Equals(strObjKey));
                                                        // With no matching row, every attribute of the tab
                                                        // is sent as an empty string, keeping one entry per
                                                        // data column.
                                                        if (selRow == null) //Nullだったら、「属性」から「プロパティ」に表示属性選択を変えてたからに他ならない
                                                        {
                                                            // Column 0 is the key, so data columns start at 1
                                                            // and DictProSetAndTplDatas is indexed by the same
                                                            // column number; a grid with 4 columns yields
                                                            // entries for columns 1, 2 and 3.
                                                            for (int columnIndex = 1; columnIndex < dgv.Columns.Count; columnIndex++)
                                                            {
                                                                tplAndVal.Add((this.DictProSetAndTplDatas[tabPage.Text][columnIndex], ""));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            for (int columnIndex = 1; columnIndex < dgv.Columns.Count; columnIndex++)
                                                            {
                                                                // Null or empty cells become empty strings, so the
                                                                // list length always equals the number of data
                                                                // columns.
                                                                if (selRow.Cells[columnIndex].Value != null && !Common.IsNullOrEmpty(selRow.Cells[columnIndex].Value))
                                                                {
                                                                    tplAndVal.Add((this.DictProSetAndTplDatas[tabPage.Text][columnIndex], selRow.Cells[columnIndex].Value.ToString()));
                                                                }
                                                                else
                                                                {
                                                                    tplAndVal.Add((this.DictProSetAndTplDatas[tabPage.Text][columnIndex], ""));
                                                                }
                                                            }
                                                        }
                                                        // A tab is added only if its grid has at least one
                                                        // data column; a grid with only the key column
                                                        // contributes nothing.
                                                        if (!dictEachObjAndInfoDatas.ContainsKey(tabPage.Text) && tplAndVal.Count > 0)
                                                        {
                                                            dictEachObjAndInfoDatas.Add(tabPage.Text, tplAndVal);
                                                        }
                                                    }
                                                }
                                                if (dictEachObjAndInfoDatas.Count > 0)
                                                {
                                                    // Remove followed by Add works as insert-or-replace,
                                                    // since Remove on a missing key does nothing.
                                                    dictObjAndInfoDatas.Remove(strObjKey);
                                                    dictObjAndInfoDatas.Add(strObjKey, dictEachObjAndInfoDatas);
                                                }


                                                // The window's entry is replaced even when no tab
                                                // produced data, leaving an empty per-tab dictionary
                                                // for that key.
                                                frm.DictObjAndInfoDatas.Remove(strObjKey);
                                                frm.DictObjAndInfoDatas.Add(strObjKey, dictEachObjAndInfoDatas);

                                                // SetChangeList runs only after the window's
                                                // dictionary entry has been replaced, receiving the
                                                // key and the window itself.
                                                frm.SetChangeList(strObjKey, frm);
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                // Any exception during the sync is reported with a generic
                                // message, and the undo still goes on to the column resize and the
                                // group pop.
                                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                            }
                            // All entries in a group share one column, because a bulk paste fills
                            // a single column, so resizing the first entry's column covers the
                            // whole group.
                            Dgv.AutoResizeColumn(RenzokudetTemp[0].Item2, DataGridViewAutoSizeColumnMode.AllCells);
                            // The group is popped only on this path; the early returns above exit
                            // before reaching it.
                            this.Renzokudet.RemoveAt(this.Renzokudet.Count - 1);
                            return;
                        }
                        finally
                        {
                            //文字編集の選択状態を解除する。
                            var temp = Dgv.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.ColumnIndex > 0).ToArray();
                            // Data-column cells are deselected so no restored cell stays
                            // highlighted; selection in column 0 is kept.
                            if (temp != null) { foreach (var t in temp) { t.Selected = false; } }
                            SetDefaultCursor(true);
                            this.Activate();
                        }
                    }

                    // Single-cell undo: the previous text is written back with Press_Z_B lowered
                    // around the assignment.
                    this.Press_Z_B = false;
                    Dgv[TempValue.Item2, TempValue.Item3].Value = TempValue.Item4;
                    this.Press_Z_B = true;
                    // Because Press_Z_data_Temp refers to the same list, this assignment changes
                    // the field only if it was pointed at another list during the assignment
                    // above.
                    this.Press_Z_data = Press_Z_data_Temp; //Dgv_CellValueChangedでリストに追加されてるので、それをなかったことにするために復元しとく

                    // The guard keeps the pop off an empty stack; the pop removes the entry just
                    // applied, leaving the next older change on top.
                    if (this.Press_Z_data.Count < 1) { return; }
                    this.Press_Z_data.RemoveAt(this.Press_Z_data.Count - 1);

                    //文字編集の選択状態を解除する。
                    var temp2 = Dgv.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.ColumnIndex > 0).ToArray();
                    if (temp2 != null) { foreach (var t in temp2) { t.Selected = false; } }
                    this.Activate();
                }
                finally
                {
                    // Commits any edit on the current Dgv and resubscribes the handler on every
                    // exit from the undo branch, including the early returns.
                    Dgv.EndEdit();
                    // KeyDownイベントハンドラを設定
                    this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormExtendedDataLst_KeyDown);
                }
            }
            //コピペ
            if (e.KeyData == (Keys.Control | Keys.Shift | Keys.P))
            {
                // Ctrl+Shift+P paste. The whole KeyData is compared, so the key only matches with
                // exactly these modifiers; the handler is detached and reattached as in the undo
                // branch.
                try
                {
                    // KeyDownイベントハンドラを削除
                    this.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.FormExtendedDataLst_KeyDown);

                    // The paste needs the lock checkbox on and at least one locked row in
                    // SelectCells_Check; otherwise the keystroke does nothing.
                    if (this.chk_lock.Checked == false || this.SelectCells_Check == null || this.SelectCells_Check.Count < 1) { return; }
                    //選択されていないセルは無視する
                    var CopyCells = Dgv.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.ColumnIndex > 0).ToArray();
                    // Targets are the selected cells outside column 0; with none selected the
                    // current cell is used, and with no current cell the paste stops.
                    if (CopyCells.Count() < 1) { if (Dgv.CurrentCell == null) { return; } CopyCells = new DataGridViewCell[] { Dgv.CurrentCell }; }
                    // The undo stack is created on first use so the bulk path can push its marker.
                    if (this.Press_Z_data == null) { this.Press_Z_data = new List<(DataGridView_Ex dgv, int Index, int RowIndex, string str)>(); }

                    if (this.SelectCells_Check == null || this.SelectCells_Check.Count < 1) { return; }

                    // Clipboard text is read as Unicode text; when the clipboard holds no such
                    // format, text stays empty and empty strings are pasted.
                    IDataObject iData = Clipboard.GetDataObject(); // 編集中のテキスト ボックスで Ctrl キーを押しながら C キーを押して、クリップボードにコピーして
                    if (iData == null) { return; }
                    string text = "";
                    if (iData.GetDataPresent(DataFormats.UnicodeText))
                    {
                        text = (string)iData.GetData(DataFormats.UnicodeText);
                    } // ※Clipboard.GetDataObject()で呼ばないと上手く行かない。
                    // bLockedRow is true when a target cell's row is one of the locked rows. Then the
                    // text is pasted into every locked row of that cell's column instead of only the
                    // cell itself.
                    foreach (var item in CopyCells)
                    {
                        // A target counts as locked when its row index equals the row of any entry
                        // in SelectCells_Check.
                        bool bLockedRow = false;
                        foreach (var selItem in this.SelectCells_Check)
                        {
                            if (item.RowIndex == selItem.RowIndex) //選択したセルの行とロックされた行が一致するか
                            {
                                bLockedRow = true;
                                break;
                            }
                        }

                        // A new progress window is created for each target cell and closed at the
                        // end of that cell's iteration.
                        FormProgress frmProgress = new FormProgress();
                        if (bLockedRow)
                        {
                            // For a column whose data type string equals the numeric label, text
                            // that parses as a double is normalized. For example, "0012.50"
                            // becomes "12.5", and a value as large as 123456789012345678901 prints
                            // with E+, so G5 shortens it to 1.2346E+20.
                            if (this.DictProSetAndTplDatas[this.tbc_Main.SelectedTab.Text][item.ColumnIndex].GetStrDataType() == "数値" && double.TryParse(text, out double doValue))
                            {
                                text = doValue.ToString();
                                if (doValue.ToString().Contains("E+"))
                                {
                                    text = string.Format("{0:G5}", doValue);
                                }
                            }
                            // The progress maximum is the number of locked rows, one step per row
                            // written.
                            frmProgress.Show(this);
                            frmProgress.InitPrgVal();
                            frmProgress.PrgAction = "ロックされた項目すべてにデータを貼付けています。";
                            frmProgress.InitPrgVal(this.SelectCells_Check.Count);
                            // The source cell is deselected before its column is filled; each
                            // written locked cell is selected again inside the loop.
                            item.Selected = false;
                            // Edit_true starts false for each bulk fill; the loop moves on to the
                            // next row only if Edit_true is true after a cell is written.
                            this.Edit_true = false; //チェックを外せと帰ってきたらでスルーする

                            // The stack is trimmed from the oldest end: at 51 entries, one is
                            // dropped before the marker is pushed, so the count stays at 51.
                            if (this.Press_Z_data.Count > 50)
                            {
                                this.Press_Z_data.RemoveAt(0);
                            }
                            // The (-1, -1) marker tells the undo branch to restore from the newest
                            // Renzokudet group, added below, rather than from this entry.
                            this.Press_Z_data.Add((Dgv, -1, -1, ""));
                            List<(DataGridView_Ex dgv, int Index, int RowIndex, string str)> RenzokuList =
                                new List<(DataGridView_Ex dgv, int Index, int RowIndex, string str)>();
                            // Each locked row gets the text in this column. Its previous value is
                            // recorded first, with null stored as an empty string.
                            foreach (var cellitem in this.SelectCells_Check)
                            {
                                string strResult = "";
                                if (Dgv[item.ColumnIndex, cellitem.RowIndex].Value != null)
                                {
                                    strResult = Dgv[item.ColumnIndex, cellitem.RowIndex].Value.ToString();
                                }
                                RenzokuList.Add((Dgv, item.ColumnIndex, cellitem.RowIndex, strResult));
                                this.Press_Z_B = false;
                                bool bodgv = false;
                                // On the first row Edit_true is still false, so the grid handlers
                                // stay attached for that write; later rows are reached only when
                                // Edit_true is true, and their writes run with the handlers
                                // detached.
                                if (this.Edit_true)
                                {
                                    Dgv.SelectionChanged -= Dgv_SelectionChanged;
                                    Dgv.CellValueChanged -= Dgv_CellValueChanged;
                                    bodgv = true;
                                }
                                // Edit_lock is raised before writing the last row in
                                // SelectCells_Check order and lowered right after that write.
                                if (cellitem == this.SelectCells_Check.LastOrDefault())
                                {
                                    this.Edit_lock = true;
                                }
                                Dgv[item.ColumnIndex, cellitem.RowIndex].Selected = false;
                                // Edit_true is set here when the write would not change the cell:
                                // either the same text, or a null cell with empty text.
                                if (Dgv[item.ColumnIndex, cellitem.RowIndex].Value != null &&
                                    Dgv[item.ColumnIndex, cellitem.RowIndex].Value.ToString() == text)
                                {
                                    this.Edit_true = true;
                                }
                                if (Dgv[item.ColumnIndex, cellitem.RowIndex].Value == null && text == "")
                                {
                                    this.Edit_true = true;
                                }
                                Dgv[item.ColumnIndex, cellitem.RowIndex].Value = text; //ドラッグ＆コピペしたのを、ドラッグコピペ状態に戻す
                                this.Edit_lock = false; //文字制限解除
                                if (bodgv)
                                {
                                    Dgv.SelectionChanged += Dgv_SelectionChanged;
                                    Dgv.CellValueChanged += Dgv_CellValueChanged;
                                }

                                // Filling stops when Edit_true is still false after the write; in
                                // that case Press_Z_B stays lowered and the row is not selected
                                // again.
                                if (this.Edit_true == false) { break; }
                                this.Press_Z_B = true;
                                cellitem.Selected = true;
                                frmProgress.UpdatePrgVal();
                            }

                            // The group is stored even when the loop stopped early, so it always
                            // pairs with the marker pushed above.
                            if (this.Renzokudet == null)
                            {
                                this.Renzokudet = new List<List<(DataGridView_Ex dgv, int Index, int RowIndex, string str)>>();
                            }
                            this.Renzokudet.Add(RenzokuList);
                        }
                        else
                        {
                            // An unlocked row gets only the single cell, with Edit_lock raised
                            // around the write; this branch pushes no marker and no group.
                            this.Edit_lock = true;
                            Dgv[item.ColumnIndex, item.RowIndex].Value = text; //ドラッグ＆コピペしたのを、ドラッグコピペ状態に戻す
                            this.Edit_lock = false; //文字制限解除
                        }
                        // A cell still in edit mode is committed, then the grid is repainted.
                        if (item.IsInEditMode)
                        {
                            Dgv.EndEdit();
                        }
                        Dgv.Refresh();
                        //選択オブジェクトの属性確認画面へのデータの反映
                        try
                        {
                            // As in the undo branch, an empty grid or a failed XML read skips the
                            // sync, and these returns leave the whole handler.
                            if (Dgv.Rows.Count < 1) { return; }
                            if (!FileIO.ReadXml(out XmlData xmlData, out string strErrMsg))
                            {
                                Common.ShowErrMsg(strErrMsg, this, "エラー");
                                return;
                            }

                            //フォーム転送用

                            Dictionary<string, Dictionary<string, List<(TplData tpd, string Value)>>> dictObjAndInfoDatas =
                                   new Dictionary<string, Dictionary<string, List<(TplData tpd, string Value)>>>();

                            // The same progress window is reused for the sync phase, counting one
                            // step per locked row.
                            frmProgress.PrgAction = "選択オブジェクトの属性確認画面へデータの反映を行います。";
                            frmProgress.InitPrgVal(this.SelectCells_Check.Count);

                            // MemF records whether the last examined key found an owned
                            // FormSelectObjInfoLst. Once a key finds none, the next row resets the
                            // progress and ends the loop.
                            bool MemF = true;
                            foreach (var chk in this.SelectCells_Check)
                            {
                                try
                                {
                                    if (!MemF)
                                    {
                                        frmProgress.InitPrgVal();
                                        break;
                                    }

                                    // The sync walks the locked rows even when the target cell was
                                    // unlocked and only that single cell changed.
                                    string strObjKey = Dgv[0, chk.RowIndex].Value.ToString();
                                    if (dictObjAndInfoDatas.ContainsKey(strObjKey)) // すでに処理済じゃったらスキップ。
                                    {
                                        continue;
                                    }
                                    MemF = false;
                                    foreach (var frmChecker in Application.OpenForms)
                                    {
                                        if (this == ((Form)frmChecker).Owner && ((Form)frmChecker).Name == "FormSelectObjInfoLst")
                                        {
                                            MemF = true;
                                            var frm = (FormSelectObjInfoLst)frmChecker;
                                            // Rebuilding works as in the undo branch: every
                                            // registered tab, columns from 1, and empty strings
                                            // for missing rows or empty cells.
                                            if (frm.DictObjAndInfoDatas.ContainsKey(strObjKey))
                                            {
                                                Dictionary<string, List<(TplData tpd, string Value)>> dictEachObjAndInfoDatas = new Dictionary<string, List<(TplData tpd, string Value)>>();

                                                foreach (TabPage tabPage in tbc_Main.TabPages)
                                                {
                                                    if (this.DictTbpTxtAndCtrlName.ContainsKey(tabPage.Text))
                                                    {
                                                        var dgv = this.GetDgv(tabPage);
                                                        List<(TplData tpd, string Value)> tplAndVal = new List<(TplData tpd, string Value)>();
                                                        var selRow = dgv.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells[0].Value.ToString().Equals(strObjKey));
                                                        if (selRow == null) //Nullだったら、「属性」から「プロパティ」に表示属性選択を変えてたからに他ならない
                                                        {
                                                            for (int columnIndex = 1; columnIndex < dgv.Columns.Count; columnIndex++)
                                                            {
                                                                tplAndVal.Add((this.DictProSetAndTplDatas[tabPage.Text][columnIndex], ""));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            for (int columnIndex = 1; columnIndex < dgv.Columns.Count; columnIndex++)
                                                            {
                                                                if (selRow.Cells[columnIndex].Value != null && !Common.IsNullOrEmpty(selRow.Cells[columnIndex].Value))
                                                                {
                                                                    tplAndVal.Add((this.DictProSetAndTplDatas[tabPage.Text][columnIndex], selRow.Cells[columnIndex].Value.ToString()));
                                                                }
                                                                else
                                                                {
                                                                    tplAndVal.Add((this.DictProSetAndTplDatas[tabPage.Text][columnIndex], ""));
                                                                }
                                                            }
                                                        }
                                                        if (!dictEachObjAndInfoDatas.ContainsKey(tabPage.Text) && tplAndVal.Count > 0)
                                                        {
                                                            dictEachObjAndInfoDatas.Add(tabPage.Text, tplAndVal);
                                                        }
                                                    }
                                                }
                                                if (dictEachObjAndInfoDatas.Count > 0)
                                                {
                                                    dictObjAndInfoDatas.Remove(strObjKey);
                                                    dictObjAndInfoDatas.Add(strObjKey, dictEachObjAndInfoDatas);
                                                }

                                                frm.DictObjAndInfoDatas.Remove(strObjKey);
                                                frm.DictObjAndInfoDatas.Add(strObjKey, dictEachObjAndInfoDatas);

                                                frm.SetChangeList(strObjKey, frm);
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    // Progress advances for every locked row, including skipped
                                    // duplicate keys, because the step is taken in finally.
                                    frmProgress.UpdatePrgVal();
                                }

                            }
                        }
                        catch
                        {
                            // Sync errors are reported generically; the finally still restores the
                            // default cursor, and the target column is resized afterwards.
                            Common.ShowErrMsg("想定外のエラーが発生しました。", this, "エラー");
                        }
                        finally
                        {
                            SetDefaultCursor(true);
                        }
                        // Only the target cell's column is resized, since a bulk fill writes into
                        // that one column.
                        Dgv.AutoResizeColumn(item.ColumnIndex, DataGridViewAutoSizeColumnMode.AllCells);
                        if (frmProgress != null)
                        {
                            frmProgress.CloseForm(true);
                        }
                    }
                }
                finally
                {
                    // KeyDownイベントハンドラを設定
                    this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormExtendedDataLst_KeyDown);
                }
            }
        }
        //##########

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only when called with disposing true, and base
            // cleanup runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
