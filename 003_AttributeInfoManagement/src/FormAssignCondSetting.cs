/*
 * Dialog that lets the user choose, for one attribute control entry, which drawing layers and
 * which object types receive attributes; it writes the result into the shared control list and
 * exports an assignment-condition workbook. The constructor reads the AutoCAD layer table into
 * Dt_Lyr and DictLyrAndSelObjType and can reload saved conditions. Two selection flows keep the
 * object-type check lists in step with the selected wildcard row (Wildcards) or layer row
 * (DictLyrAndSelObjType): each saves the old row's state before showing the new one.
 * GetAssignCondDatas flushes those stores into AssignCondData items. The check button validates
 * them; the OK button merges and stores them, checks every group, and passes them to
 * CreateAssignCondFileDatas and the Excel export before writing a log. SelRowIndex_Wild and
 * SelRowIndex_Lyr record which row the check lists belong to, so any code that changes a selection
 * must first run the matching SelectionChanged method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using DataTable = System.Data.DataTable;

using AttributeInfoManagement.Data;

namespace AttributeInfoManagement
{
    public class FormAssignCondSetting : Form
    {
        private Document Doc { get; } = null;
        private string DocDir { get; } = "";
        private XmlData XmlData { get; } = null;
        public List<CtrlData_CreateCtrl> CtrlDatas { get; } = null;
        private int TargetCtrlIndex { get; } = -1;
        private string AssignCondPath { get; } = "";
        /// <summary>
        /// Re-reads CtrlDatas on each access, so writes through it go to the shared list item;
        /// TargetCtrlIndex must lie inside CtrlDatas or every use throws.
        /// </summary>
        private CtrlData_CreateCtrl TargetCtrl { get { return CtrlDatas[TargetCtrlIndex]; } }

        //① レイヤ・対象オブジェクトタイプ
        // ＜チェック状態保持用＞
        // タプル→キー：ワイルドカード, 値：DictionaryObjTypeAndSel（キー：オブジェクトタイプ, 値：選択状態）
        private List<(string, Dictionary<string, bool>)> Wildcards { get; set; } = null;

        // DictionaryLyrAndSelObjTypeからレイヤを除いたものをDataTable化し、
        // DataGridViewに格納して表示。
        // ＜チェック状態保持用＞
        // キー：レイヤ名, 値：DictionaryObjTypeAndSel（キー：オブジェクトタイプ, 値：選択状態）
        private Dictionary<string, Dictionary<string, bool>> DictLyrAndSelObjType { get; set; } = null;
        /// <summary>
        /// Template holding every object type from the check list set to false; each new per-layer
        /// or per-wildcard map is copied from it, so all maps share the check lists' key set.
        /// </summary>
        private Dictionary<string, bool> DictObjTypeAndSel_Default { get; } = null;

        // A42マージ時の挙動調整
        public DataGridViewSelectedRowCollection DgvLyrSelRow { get; set; } = null;


        /// <summary>
        /// Progress message window shown during construction and closed once the form is shown or
        /// closed.
        /// </summary>
        private FormMsg_ShowFormSetConds FormMsg_ShowFormSetConds = null;

        /// <summary>
        /// Row of dgv_Wildcard whose object-type choices are currently shown in ckl_ObjType_Wild,
        /// or -1 when none; that row's state is saved back into Wildcards before the selection
        /// moves.
        /// </summary>
        private int SelRowIndex_Wild { get; set; } = -1;
        /// <summary>
        /// Index into Dt_Lyr.Rows, not into the filtered view, of the layer whose choices are shown
        /// in ckl_ObjType_Indiv, or -1 when none; because it indexes the underlying table, a row
        /// filter does not shift it.
        /// </summary>
        private int SelRowIndex_Lyr { get; set; } = -1;
        /// <summary>
        /// Two-column table (check state, layer name) bound to dgv_Lyr; it is built and sorted in
        /// the constructor and then used for filtering and row lookups.
        /// </summary>
        private DataTable Dt_Lyr { get; } = null;
        /// <summary>
        /// Set while a check-list click applies to more than one selected layer and cleared
        /// afterwards.
        /// </summary>
        private bool MouseClickB { get; set; } = false;
        private ContextMenuStrip contextMenuStripOnPanel;//パネル用右クリックメニュー
        /// <summary>
        /// Mouse position in dgv_Lyr client coordinates, captured when the context menu opens.
        /// </summary>
        private Point cp;//メニュー用座標

        /// <summary>
        /// Designer container, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lbl_InfoFileName;
        private System.Windows.Forms.GroupBox btn_Delete;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox txt_Filter;
        private System.Windows.Forms.Button btn_Invert;
        private System.Windows.Forms.Button btn_UncheckAll;
        private System.Windows.Forms.Button btn_CheckAll;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label lbl_ObjType_Indiv;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label lbl_ObjType_Wild;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btn_CheckSetting;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.CheckedListBox ckl_ObjType_Indiv;
        private System.Windows.Forms.Button btn_Filter;
        private System.Windows.Forms.CheckedListBox ckl_ObjType_Wild;
        private DataGridViewEx dgv_Wildcard;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btn_Remove;
        private DataGridViewEx dgv_Lyr;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Wildcard;
        private System.Windows.Forms.CheckBox chk_Lock;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_Chk;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Lyr;

        /// <summary>
        /// Builds the layer list from the document's layer table and restores saved conditions. If
        /// the layer table cannot be read, it sets strErrMsg and returns early with Dt_Lyr unset,
        /// so callers must check strErrMsg before showing the form.
        /// </summary>
        public FormAssignCondSetting(
            Document doc, string strDocdir, XmlData xmlData, List<CtrlData_CreateCtrl> ctrlDatas,
            int nTargetCtrlIndex, string strAssignCondPath,
            Point pOwnerLocation, Size ownerSize, out string strErrMsg)
        {
            strErrMsg = "";
            // Must run first, because every later step fills controls it creates.
            InitializeComponent();

            // The message window is placed from the owner's location and size, so the user sees
            // progress while the layer list is built.
            FormMsg_ShowFormSetConds = new FormMsg_ShowFormSetConds(pOwnerLocation, ownerSize);
            FormMsg_ShowFormSetConds.Show(Owner);
            // The wait cursor covers the layer table read and the reload of saved conditions.
            Cursor.Current = Cursors.WaitCursor;

            // 変数初期化
            Doc = doc;
            DocDir = strDocdir;
            XmlData = xmlData;
            CtrlDatas = ctrlDatas;
            TargetCtrlIndex = nTargetCtrlIndex;
            AssignCondPath = strAssignCondPath;

            // Each PrgAction assignment updates the message window's text for the stage that
            // follows.
            FormMsg_ShowFormSetConds.PrgAction = "属性付与条件設定画面を作成しています。";

            // 属性情報ファイル名
            lbl_InfoFileName.Text = TargetCtrl.InfoFileName;

            // チェックリストボックス
            SetCkl_ObjType(ckl_ObjType_Wild);
            // Both lists get the same items in the same order, so one default map fits both the
            // wildcard state and the per-layer state.
            SetCkl_ObjType(ckl_ObjType_Indiv);

            // The stores are created after the check lists are filled, because the defaults take
            // their keys from the list items.
            Wildcards = new List<(string, Dictionary<string, bool>)>();
            DictLyrAndSelObjType = new Dictionary<string, Dictionary<string, bool>>();
            DictObjTypeAndSel_Default = new Dictionary<string, bool>();

            // Keys come from the individual list; duplicate item text would make Add throw.
            foreach (string strObjType in ckl_ObjType_Indiv.Items)
            {
                DictObjTypeAndSel_Default.Add(strObjType, false);
            }

            // The transaction only opens the layer table and its records for reading, and is
            // disposed without a commit.
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                LayerTable lyrTable = tr.GetObject(Doc.Database.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (lyrTable == null)
                {
                    // Returning here leaves the grids empty and Dt_Lyr null; the caller sees the
                    // message in strErrMsg.
                    strErrMsg = "図面のレイヤ一覧の取得に失敗しました。";
                    return;
                }

                // 図面レイヤ一覧データテーブル初期化
                Dt_Lyr = new DataTable();
                // Table columns are named after the grid columns, so col_Chk.Name and col_Lyr.Name
                // address both the table and the grid.
                foreach (DataGridViewColumn col in dgv_Lyr.Columns)
                {
                    Dt_Lyr.Columns.Add(col.Name);
                }
                // Case-sensitive, so Select and RowFilter distinguish layer names that differ only
                // in case, just as the dictionary keys do.
                Dt_Lyr.CaseSensitive = true;

                // 図面書込
                foreach (ObjectId objId in lyrTable)
                {
                    LayerTableRecord lyr = tr.GetObject(objId, OpenMode.ForRead) as LayerTableRecord;
                    // Empty names and repeats are skipped, so each layer name appears once in both
                    // Dt_Lyr and DictLyrAndSelObjType, and each layer starts with all object types
                    // unchecked.
                    if (!string.IsNullOrEmpty(lyr.Name) && !DictLyrAndSelObjType.ContainsKey(lyr.Name))
                    {
                        DataRow dr = Dt_Lyr.NewRow();
                        dr[col_Chk.Name] = false;
                        dr[col_Lyr.Name] = lyr.Name;
                        Dt_Lyr.Rows.Add(dr);

                        // Each layer gets its own copy of the defaults, so changing one layer's
                        // choices leaves the others alone.
                        DictLyrAndSelObjType.Add(lyr.Name, new Dictionary<string, bool>(DictObjTypeAndSel_Default));
                    }
                }

                // データがある場合、レイヤ名にてソートして表示する
                if (Dt_Lyr.Rows.Count > 0)
                {
                    // リスト表示
                    DataView dv = new DataView(Dt_Lyr);
                    // Sorting through a DataView and ToTable yields a new table in layer-name
                    // order. Dt_Lyr is replaced with it, so row indexes used later follow the
                    // sorted order. With no layers the empty table stays and the grid is not
                    // bound.
                    dv.Sort = (col_Lyr.Name);
                    Dt_Lyr = dv.ToTable();
                    // DataMember is cleared before DataSource is set, so the grid binds to the
                    // table itself.
                    dgv_Lyr.DataMember = null;
                    dgv_Lyr.DataSource = Dt_Lyr;
                    dgv_Lyr.AutoGenerateColumns = false;
                }
            }

            // Only the first attribute type's list is loaded, since the OK button stores the same
            // list under every attribute type of the control.
            if (TargetCtrl.DictAttrTypeAndCondDatas != null && TargetCtrl.DictAttrTypeAndCondDatas.Count > 0)
            {
                FormMsg_ShowFormSetConds.PrgAction = "既存の属性付与条件データを読み込んでいます。";
                // 属性付与条件データ設定（1個目は代表して設定）
                SetAssignCondDatas(TargetCtrl.DictAttrTypeAndCondDatas.First().Value);
            }

            FormMsg_ShowFormSetConds.PrgAction = "属性付与条件設定画面の表示準備をしています。";

            // 右クリックメニュー
            this.contextMenuStripOnPanel = new ContextMenuStrip();
            // The menu items are rebuilt on each opening in cms_Opening, so only the Opening
            // handler is attached here.
            this.contextMenuStripOnPanel.Opening += new System.ComponentModel.CancelEventHandler(cms_Opening);
            this.dgv_Lyr.ContextMenuStrip = this.contextMenuStripOnPanel;
        }
        /// <summary>
        /// 右クリックメニューOpening時点
        /// </summary>
        /// <param name="_s"></param>
        /// <param name="_e"></param>
        private void cms_Opening(object _s, System.ComponentModel.CancelEventArgs _e)
        {
            //パネルのContextMenuStripはPanelであることが保障されているのでキャスト
            ContextMenuStrip _owner = (ContextMenuStrip)_s;

            //座標。スクリーン座標で持たれているのでパネルの座標に直す
            Point sp = System.Windows.Forms.Control.MousePosition;
            // SourceControl is the control the menu was opened on, here dgv_Lyr; MousePosition is
            // in screen coordinates.
            cp = _owner.SourceControl.PointToClient(sp);
            System.Console.WriteLine(cp);

            //Itemを消して新規に作る
            this.contextMenuStripOnPanel.Items.Clear();
            // Items are recreated on every opening, so their Click handlers attach to new items
            // and never pile up on old ones. Index 0 is the check action and index 1 the uncheck
            // action.
            this.contextMenuStripOnPanel.Items.Add("チェックを付ける");
            this.contextMenuStripOnPanel.Items.Add("チェックを外す");

            //Item*にイベントハンドラを直書きしている。
            this.contextMenuStripOnPanel.Items[0].Click += new System.EventHandler(this.PanelMenuItems0_Click);
            this.contextMenuStripOnPanel.Items[1].Click += new System.EventHandler(this.PanelMenuItems1_Click);
            // Cancel is left false, so the menu always opens.
            _e.Cancel = false;
        }

        /// <summary>
        /// チェックを外すが押下された時の処理
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント</param>
        private void PanelMenuItems1_Click(System.Object sender, System.EventArgs e)
        {
            // Uncheck action. It writes false into every selected check-box cell, and through the
            // binding into Dt_Lyr. Per-layer object-type maps are replaced only when checking with
            // the lock on.
            bool b_Chk = false;
            DataGridViewSelectedCellCollection d_Cell = this.dgv_Lyr.SelectedCells;
            DataGridViewSelectedColumnCollection d_Column = this.dgv_Lyr.SelectedColumns;

            Cursor.Current = Cursors.WaitCursor;

            // データがない場合スルー
            if (Dt_Lyr.DefaultView.Count < 1)
            {
                return;
            }
            // Grid auto-sizing is paused for the bulk change and restored by EndDgvLyrValsChange
            // at the end.
            BeginDgvLyrValsChange();

            // 先においてからチェック外すの判断した方が速い
            Dictionary<string, bool> dictObjTypeAndSel = null;
            // With the lock on, the current individual check-list state is read once here and
            // copied to each layer that gets checked.
            if (b_Chk && this.chk_Lock.Checked)
            {
                dictObjTypeAndSel = GetChkStatusOnCklObjType(ckl_ObjType_Indiv);
            }

            string strSelectedTrgLyr = null;
            bool singleLyrFl = false;
            foreach (DataRowView c_items in d_Column)
            {
                strSelectedTrgLyr = c_items[(col_Lyr.Name)].ToString();
            }

            // A check-box cell sets singleLyrFl, and the next text cell visited supplies the layer
            // name that receives the copied object-type map; the pairing depends on the order of
            // SelectedCells.
            foreach (DataGridViewCell targetCell in d_Cell)
            {
                if (targetCell is DataGridViewCheckBoxCell)
                {
                    DataGridViewCheckBoxCell checkBoxCell = targetCell as DataGridViewCheckBoxCell;
                    checkBoxCell.Value = b_Chk;
                    if (b_Chk && this.chk_Lock.Checked)
                    {
                        singleLyrFl = true;
                    }
                }
                else if (targetCell is DataGridViewTextBoxCell)
                {
                    if (singleLyrFl)
                    {
                        singleLyrFl = false;
                        strSelectedTrgLyr = targetCell.Value.ToString();
                        // タグの状態を一括変更
                        if (DictLyrAndSelObjType.ContainsKey(strSelectedTrgLyr))
                        {
                            // A new copy per layer keeps layers from sharing one dictionary, so
                            // later edits to one layer leave the others alone.
                            DictLyrAndSelObjType[strSelectedTrgLyr] = new Dictionary<string, bool>(dictObjTypeAndSel);
                        }
                        else
                        {
                            DictLyrAndSelObjType.Add(strSelectedTrgLyr, new Dictionary<string, bool>(dictObjTypeAndSel));
                        }
                    }
                }
            }

            EndDgvLyrValsChange();
        }
        /// <summary>
        /// チェックを付けるが押下された時の処理
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント</param>
        private void PanelMenuItems0_Click(System.Object sender, System.EventArgs e)
        {
            // Check action. It follows the same steps as the uncheck action but writes true, and
            // with chk_Lock on it also gives each checked layer a copy of the current individual
            // object-type choices.
            bool b_Chk = true;
            DataGridViewSelectedCellCollection d_Cell = this.dgv_Lyr.SelectedCells;
            DataGridViewSelectedColumnCollection d_Column = this.dgv_Lyr.SelectedColumns;

            Cursor.Current = Cursors.WaitCursor;

            // データがない場合スルー
            if (Dt_Lyr.DefaultView.Count < 1)
            {
                return;
            }
            BeginDgvLyrValsChange();

            // 先においてからチェック外すの判断した方が速い
            Dictionary<string, bool> dictObjTypeAndSel = null;
            if (b_Chk && this.chk_Lock.Checked)
            {
                dictObjTypeAndSel = GetChkStatusOnCklObjType(ckl_ObjType_Indiv);
            }

            string strSelectedTrgLyr = null;
            bool singleLyrFl = false;
            foreach (DataRowView c_items in d_Column)
            {
                strSelectedTrgLyr = c_items[(col_Lyr.Name)].ToString();
            }

            foreach (DataGridViewCell targetCell in d_Cell)
            {
                if (targetCell is DataGridViewCheckBoxCell)
                {
                    DataGridViewCheckBoxCell checkBoxCell = targetCell as DataGridViewCheckBoxCell;
                    // Setting the cell value writes through the binding into the layer's col_Chk
                    // field in Dt_Lyr.
                    checkBoxCell.Value = b_Chk;
                    if (b_Chk && this.chk_Lock.Checked)
                    {
                        singleLyrFl = true;
                    }
                }
                else if (targetCell is DataGridViewTextBoxCell)
                {
                    if (singleLyrFl)
                    {
                        singleLyrFl = false;
                        strSelectedTrgLyr = targetCell.Value.ToString();
                        // タグの状態を一括変更
                        if (DictLyrAndSelObjType.ContainsKey(strSelectedTrgLyr))
                        {
                            // The whole map is replaced rather than merged, so the layer ends with
                            // exactly the choices in the check list.
                            DictLyrAndSelObjType[strSelectedTrgLyr] = new Dictionary<string, bool>(dictObjTypeAndSel);
                        }
                        else
                        {
                            DictLyrAndSelObjType.Add(strSelectedTrgLyr, new Dictionary<string, bool>(dictObjTypeAndSel));
                        }
                    }
                }
            }

            EndDgvLyrValsChange();
        }

        /// <summary>
        /// 属性情報ファイルに記載のオブジェクト名をリスト設定
        /// </summary>
        /// <param name="ckl"></param>
        private void SetCkl_ObjType(CheckedListBox ckl)
        {
            // Each public property of XmlData.TargetObjName supplies one item, its value, in the
            // order reflection returns the properties. The item texts are the object-type names
            // used as dictionary keys throughout this form.
            foreach (System.Reflection.PropertyInfo pi in XmlData.TargetObjName.GetType().GetProperties())
            {
                ckl.Items.Add(pi.GetValue(XmlData.TargetObjName));
            }
        }
        /// <summary>
        /// Runs the same data gathering as OK without saving or exporting. GetAssignCondDatas also
        /// removes wildcard rows that match no layer, so this check edits the wildcard list.
        /// </summary>
        private void btn_CheckSetting_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // 属性付与条件データ取得
                string strErrMsg = "";

                if (!GetAssignCondDatas
                    (out List<AssignCondData> assignCondDatas,
                    out List<string> wildcards_notLyr))
                {
                    // Unmatched wildcards are collected into one message, together with the
                    // zero-count message below, and shown at once.
                    strErrMsg = $"下記のワイルドカードに該当するレイヤがありません。\r\n";
                    foreach (string s in wildcards_notLyr)
                    {
                        strErrMsg += "・" + s + "\r\n";
                    }
                }

                // assignCondDatas holds the wildcard rows plus the checked layers, so zero means
                // nothing is specified at all.
                if (assignCondDatas.Count < 1)
                {
                    strErrMsg += "\r\n指定のレイヤ数が0です。";
                }

                if (!string.IsNullOrEmpty(strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg.Trim(), this);
                    return;
                }

                // レイヤ数チェック
                foreach (var v in assignCondDatas)
                {
                    // The setting passes as soon as any condition has at least one object type; if
                    // every condition is empty, the combination-count error follows.
                    if (v.TargetObjs.Count > 0)
                    {
                        MessageBox.Show(this, "設定チェック：エラーなし");
                        return;
                    }
                }
                Common.ShowErrMsg($"レイヤ名と対象オブジェクトタイプの組み合わせ数が0です。", this);
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                // Setting DialogResult to Abort ends the dialog when it is shown modally, so an
                // unexpected error closes the form.
                DialogResult = DialogResult.Abort;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// 画面より属性付与条件データを取得する
        /// </summary>
        /// <param name="assignCondDatas"></param>
        /// <returns>属性付与条件データ処理成功判断
        /// true: 正常，false: 失敗</returns>
        private bool GetAssignCondDatas(out List<AssignCondData> assignCondDatas,
            out List<string> strWildcards_NotLyr)
        {
            // Both lists are always created, so callers can read them even when false is returned.
            assignCondDatas = new List<AssignCondData>();
            strWildcards_NotLyr = new List<string>();

            // Clearing the selection and then running both selection methods saves the check lists
            // into Wildcards and DictLyrAndSelObjType for the rows last shown, leaving both
            // SelRowIndex values at -1.
            dgv_Wildcard.ClearSelection();
            dgv_Lyr.ClearSelection();

            // 現在選択しているワイルドカードの設定情報及びレイヤ個別指定の情報を一時保管
            SelectionChanged_Wild();
            SelectionChanged_Lyr();

            // ワイルドカード処理
            for (int nIdx = 0; nIdx < dgv_Wildcard.Rows.Count; nIdx++)
            {
                // Column 0 holds the wildcard text; empty cells, including the grid's new-row
                // placeholder, are skipped.
                object objCell = dgv_Wildcard[0, nIdx].Value;
                if (objCell == null || Common.IsNullOrEmpty(objCell))
                {
                    continue;
                }

                // The wildcard is tested against every layer name in the drawing; lyrs receives
                // the matches, but only success or failure is used here.
                string strWildcard = objCell.ToString();

                // ワイルドカードチェック
                if (!DataCheck.CheckWildcard(new List<string>(DictLyrAndSelObjType.Keys), strWildcard, out List<string> lyrs))
                {
                    // Unmatched wildcards are reported and taken out of both the grid and
                    // Wildcards, so the two stay aligned by row index.
                    strWildcards_NotLyr.Add(strWildcard);

                    // 3行以上なら行削除、それ以外は全消去
                    if (dgv_Wildcard.Rows.Count > 2)
                    {
                        // 行削除
                        RemoveDgvRow_Wildcard(nIdx);
                        // After RemoveAt, the next row moves into nIdx, so the index is stepped
                        // back to visit it. Example: with rows A, B, C and the placeholder,
                        // removing B at index 1 makes C row 1, and the loop revisits 1.
                        nIdx--;
                        continue;
                    }
                    else
                    {
                        // With only one entered row plus the placeholder, the whole grid and
                        // Wildcards are cleared and the loop stops.
                        dgv_Wildcard.Rows.Clear();
                        Wildcards.Clear();
                        break;
                    }
                }

                // Relies on Wildcards[nIdx] belonging to grid row nIdx, which the selection and
                // removal code keep in step.
                var selObjTypeAndSelWild = Wildcards[nIdx].Item2;

                List<AssignCondData.OBJ_TYPE> targetObjTypes = GetTargetObjs(selObjTypeAndSelWild);

                AssignCondData assignCondData = new AssignCondData()
                {
                    IsWildcard = true,
                    Lyr = strWildcard,
                    TargetObjs = targetObjTypes
                };

                assignCondDatas.Add(assignCondData);
            }

            // レイヤ個別指定処理
            foreach (DataRow dr in Dt_Lyr.Rows)
            {
                // Iterates all rows of Dt_Lyr, not only those passing the filter, so checked
                // layers hidden by the filter are still included.
                bool boolCheck;
                // チェック外れている場合、SKIP
                if (!bool.TryParse(dr[col_Chk.Name].ToString(), out boolCheck) || !boolCheck)
                {
                    continue;
                }

                // The constructor added every layer in Dt_Lyr to DictLyrAndSelObjType, so this
                // lookup finds an entry.
                var selObjTypeAndSel = DictLyrAndSelObjType[dr[col_Lyr.Name].ToString()];

                List<AssignCondData.OBJ_TYPE> targetObjTypes = GetTargetObjs(selObjTypeAndSel);

                AssignCondData assignCondData = new AssignCondData()
                {
                    IsWildcard = false,
                    Lyr = dr[col_Lyr.Name].ToString(),
                    TargetObjs = targetObjTypes
                };

                assignCondDatas.Add(assignCondData);
            }

            // False only for unmatched wildcards; the condition list is still complete for the
            // rows that remain.
            if (strWildcards_NotLyr.Count > 0)
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// OK handler. A return inside try still runs finally, which writes or reports the log, and
        /// then leaves the form open. DialogResult becomes OK only when try finishes without
        /// returning and logAdd stays false.
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            Log lg = null;

            FormProgress fp = null;
            List<Log> logs = new List<Log>();
            // Receives the logs of each group check and of sheet creation, which are then appended
            // to logs.
            List<Log> chkLogs = null;
            // Set when processing stops partway; it keeps the form open and is passed on to
            // GetLstLogs.
            bool logAdd = false;
            // When false, finally writes no log file and shows no message.
            bool isSuccess = true;
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // ファイルチェック
                if (!ExcelIO.CheckFileOpen(AssignCondPath, out string strErrMsg))
                {
                    // When CheckFileOpen fails, nothing is gathered or changed, and its message is
                    // shown as returned.
                    Common.ShowErrMsg(strErrMsg, this);
                    isSuccess = false;
                    return;
                }

                // Progress window shown over this form and closed in finally.
                fp = new FormProgress(false);
                fp.Show(this);
                fp.InitPrgValue();

                fp.PrgAction = "属性付与条件設定画面上のデータを取得しています";



                // 属性付与条件データ取得
                if (!GetAssignCondDatas
                    (out List<AssignCondData> assignCondDatas,
                    out List<string> strWildcards_NotLyr))
                {
                    // Unmatched wildcards do not stop processing: each becomes a log entry naming
                    // the wildcard, and the rest continue.
                    foreach (string s in strWildcards_NotLyr)
                    {
                        lg = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                            FileType = Log.FILE_TYPE.AssignCond,
                            SheetName = TargetCtrl.GrpName,
                            ErrMsg = $"ワイルドカード[{s}]に該当するレイヤがありません。" +
                                $"ワイルドカード一覧から削除しました。"
                        };
                        logs.Add(lg);
                    }
                }

                // Merges conditions that have the same layer text and the same kind, so a wildcard
                // and an individual layer with identical text stay apart. Example: wildcard rows
                // "A*" with [X] and "A*" with [X, Y] become one "A*" entry with [X, Y].
                List<AssignCondData> reEditAssignCondDatas = new List<AssignCondData>();

                foreach (AssignCondData assignCondData_T in assignCondDatas)
                {
                    AssignCondData assignCondData_DT = null;
                    if (assignCondData_T.IsWildcard)
                    {
                        assignCondData_DT = reEditAssignCondDatas.
                        FirstOrDefault(c => c.IsWildcard && c.Lyr == assignCondData_T.Lyr);
                    }
                    else
                    {
                        assignCondData_DT = reEditAssignCondDatas.
                        FirstOrDefault(c => !c.IsWildcard && c.Lyr == assignCondData_T.Lyr);
                    }

                    if (assignCondData_DT != null)
                    {
                        // The first entry's TargetObjs list is extended in place; it keeps its
                        // order and gains only the types it lacks.
                        foreach (AssignCondData.OBJ_TYPE objType in assignCondData_T.TargetObjs)
                        {
                            if (!assignCondData_DT.TargetObjs.Contains(objType))
                            {
                                assignCondData_DT.TargetObjs.Add(objType);
                            }
                        }
                    }
                    else
                    {
                        reEditAssignCondDatas.Add(assignCondData_T);
                    }
                }

                // The target control's previous conditions are discarded. Every attribute type
                // from LstSheetDatas then maps to the same merged list instance, which is why the
                // constructor reloads only the first entry.
                if (TargetCtrl.DictAttrTypeAndCondDatas == null)
                {
                    TargetCtrl.DictAttrTypeAndCondDatas = new Dictionary<string, List<AssignCondData>>();
                }
                else
                {
                    TargetCtrl.DictAttrTypeAndCondDatas.Clear();
                }

                if (TargetCtrl.LstSheetDatas != null)
                {
                    foreach (LstSheetData lstSheetData in TargetCtrl.LstSheetDatas)
                    {
                        // Add throws if two sheet entries share an AttrType, and that exception
                        // ends in the catch below.
                        TargetCtrl.DictAttrTypeAndCondDatas.Add(lstSheetData.AttrType, reEditAssignCondDatas);
                    }
                }

                // Saving from this form always makes the control layer-based and clears any
                // property-set definition pair.
                TargetCtrl.AssignCondType = CtrlData.ASSIGN_COND_TYPE.Lyr;
                TargetCtrl.AssignCondDefInfo = ("", "");

                fp.UpdatePrgValue();
                fp.InitPrgValue();

                fp.PrgAction = "画層指定である属性付与条件ファイルデータ数をチェックしています";

                // カレントの図面のエクセルシート数をチェック
                bool isFlError = false;

                // Layer names of the current drawing, against which every group's layer conditions
                // are checked.
                List<String> layerList = new List<String>(DictLyrAndSelObjType.Keys);

                // Every control is checked, not only the target, since the exported file contains
                // the sheet of each group.
                foreach (CtrlData_CreateCtrl ctrlData in CtrlDatas)
                {
                    bool isCurrentGrp = false;

                    // 画層指定かつ対象グループの場合、カレントグループとして扱う
                    if (ctrlData.AssignCondType == CtrlData.ASSIGN_COND_TYPE.Lyr && ctrlData.GrpName == TargetCtrl.GrpName)
                    {
                        // Only the target group, now layer-based, is treated as the current group
                        // in the check.
                        isCurrentGrp = true;
                    }

                    // The return value decides whether the check's logs are kept; isError
                    // separately decides whether the confirmation dialog is shown.
                    if (!DataCheck.CheckAssignCondSheetData(ctrlData, layerList, isCurrentGrp, false, false,
                        out bool isError, out chkLogs))
                    {
                        // エラーあり
                        logs.AddRange(chkLogs);
                    }

                    // A group with an error skips the confirmation dialog, but the export below
                    // still runs.
                    if (isError)
                    {
                        isFlError = true;
                    }
                }
                fp.UpdatePrgValue();

                // エラーなしなら、かつ、プロパティセット定義タイプ指定のシートがない場合、
                // エクセルデータ出力処理の一番はじめに「代表チェックとデータチェックを行いましたか？」
                // 属性付与条件ファイルがプロパティセット定義タイプ指定の場合、そのシートがない旨を伝えるポップアップを出す。
                // 「＜このエクセル＞では、プロパティセットタイプ指定で属性付与条件の設定をしておらず、
                // プロパティセットのオートマチック設定を行わないため」
                if (!isFlError)
                {
                    // ポップアップダイアログ
                    DialogResult dlRtn = DialogResult.None;

                    // Asked only when no group reported an error. OK continues; any other answer
                    // stops without writing the log, and Abort from the message form also closes
                    // this form with Cancel.
                    using (FormMsg_ExportAssignCond frmMsgEaxpAssignCond = new FormMsg_ExportAssignCond())
                    {
                        dlRtn = frmMsgEaxpAssignCond.ShowDialog(this);
                    }

                    if (dlRtn != DialogResult.OK)
                    {
                        isSuccess = false;

                        if (dlRtn == DialogResult.Abort)
                            DialogResult = DialogResult.Cancel;

                        return;
                    }
                }

                // Builds sheet data for all groups; its logs are kept, but a false result does not
                // stop the export.
                if (!CreateAssignCondFileDatas(fp, XmlData, CtrlDatas,
                    TargetCtrl.GrpName,AssignCondPath, out Dictionary<string, (string[,], ExcelIO.SHEET_TYPE)> dictSheetAndDatas, out chkLogs))
                {
                    logs.AddRange(chkLogs);
                }

                // 出力先情報格納のフォルダーを作成する時、
                // 出力先は末端の場所とする。
                // 指定されたパスの１つ上のパスを取得する。
                if (!Common.GetDir(AssignCondPath, out string folderPath, out strErrMsg))
                {
                    // If the output folder cannot be found or created, processing stops before the
                    // export, keeps the form open and records the message in the log.
                    logs.Add(new Log() { ErrMsg = strErrMsg + "関連ファイルフォルダーパスの取得に失敗しました。" });
                    logAdd = true;
                    return;
                }
                if (!Common.CreateFolder(folderPath, out strErrMsg))
                {
                    logs.Add(new Log() { ErrMsg = strErrMsg });
                    logAdd = true;
                    return;
                }
                // データシート（セルデータ、キーワードの表示形式等を設定）を作成して保存、ファイルを閉じる。
                switch (ExcelIO.ExportExcelFile(fp, AssignCondPath, dictSheetAndDatas,
                    true, out strErrMsg))
                {
                    // A result of -1 from ExportExcelFile is shown at once and closes the form
                    // with Abort; 0 is logged and keeps the form open; any other value falls
                    // through as success.
                    case -1:
                        Common.ShowErrMsg(strErrMsg, this);
                        isSuccess = false;
                        DialogResult = DialogResult.Abort;
                        return;
                    case 0:
                        logs.Add(new Log() { ErrMsg = strErrMsg });
                        logAdd = true;
                        return;
                }
            }
            catch
            {
                // Any exception in the steps above, including one from sheet creation, ends here;
                // no log is written because isSuccess is false.
                Common.ShowErrMsg("属性付与条件ファイルのデータチェック・出力時にエラーが発生しました。", this);
                isSuccess = false;
                DialogResult = DialogResult.Abort;
                return;
            }
            finally
            {
                if (fp != null)
                {
                    // The progress window is closed first, on every exit path.
                    fp.CloseForm();
                }

                // ログ書込
                if (!LogMethod.GetLogPath(DocDir,
                    "属性付与条件ファイルデータチェックログ.txt", out string logFilePath, out string strErrMsg))
                {
                    // When the log path cannot be found, the form is kept open.
                    Common.ShowErrMsg(strErrMsg, this);
                    logAdd = true;
                }
                else
                {
                    // The previous log file is removed on every run that finds the path, so no
                    // earlier log remains, even when this run writes none.
                    Common.DeleteFile(logFilePath);
                    if (isSuccess)
                    {
                        if (logs.Count > 0)
                        {
                            // 種類の総括は後で
                            LogMethod.ChangeAll(logs, Log.CORRECT_FORM.None,
                                System.IO.Path.GetFileName(AssignCondPath),
                                Log.FILE_TYPE.AssignCond);

                            List<List<Log>> lstLogs = LogMethod.GetLstLogs(logs, logAdd,
                                "処理を中断しました。", false, "", AssignCondPath);

                            // A result of -1 from OutputLog closes the form with Abort, 0 only
                            // shows the message, and any other value reports the error count and
                            // the log path.
                            switch (LogMethod.OutputLog(logFilePath, lstLogs, out int nLogErrCnt, out strErrMsg))
                            {
                                case -1:
                                    Common.ShowErrMsg(strErrMsg, this);
                                    DialogResult = DialogResult.Abort;
                                    logAdd = true;
                                    break;
                                case 0:
                                    Common.ShowErrMsg(strErrMsg, this);
                                    break;
                                default:
                                    LogMethod.ShowLogExportMsg(this, LogMethod.GetLogExportMsg(
                                        LogMethod.ACTION.DataCheck_Assign, nLogErrCnt), logFilePath);
                                    break;
                            }
                        }
                        else
                        {
                            // With no logs at all, the success message is shown instead of a log.
                            Common.ShowSuccessMsg(this, "属性付与条件ファイルの出力が完了しました。");
                        }
                    }
                }

                Cursor.Current = Cursors.Default;
            }

            // Reached only when try completed without returning; a logAdd set in finally still
            // keeps the form open.
            if (logAdd)
            {
                return;
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 設定内容から属性付与条件ファイルのシートデータを作成する
        /// </summary>
        /// <param name="formPrg">プログレスバーフォームのインスタンス</param>
        /// <param name="xmlData">グループシートの属性名・比較演算子・入力値名のセル参照を取得するために使用。
        /// データシートで使用することもある。</param>
        /// <param name="strTargetGrpName">対象のグループ名</param>
        /// <param name="dictSheetAndDatas"></param>
        /// <returns>シートデータ生成処理の成功判断
        /// true: 正常，false: 失敗</returns>
        public static bool CreateAssignCondFileDatas(FormProgress formPrg, XmlData xmlData, List<CtrlData_CreateCtrl> ctrlDatas,
            string strTargetGrpName, string strAssignCondPath, out Dictionary<string, (string[,], ExcelIO.SHEET_TYPE)> dictSheetAndDatas,
            out List<Log> logs)
        {
            // Needs no form instance: it works on its parameters and writes CondSheetName back
            // into each exported control. It returns one sheet per group, keyed by group name, and
            // returns false when any log was produced, while the sheet data already built is still
            // passed out.
            logs = new List<Log>();

            dictSheetAndDatas = new Dictionary<string, (string[,], ExcelIO.SHEET_TYPE)>();

            Log lg = null;

            // Property-set definition and property definition pairs already used, to detect two
            // groups that point at the same pair.
            HashSet<(string, string)> proSetDefNames = new HashSet<(string, string)>();

            // Progress advances once per control, in finally, whether the control is exported,
            // skipped or throws.
            formPrg.InitPrgValue(ctrlDatas.Count);
            formPrg.PrgAction = "属性付与条件ファイルの出力データを作成しています。";
            foreach (CtrlData_CreateCtrl ctrlData in ctrlDatas)
            {
                // 対象グループシートが空あるいは対象外のシートで属性付与条件データがない場合は、リターン
                try
                {
                    string[,] strDatas = null;

                    // The target group is always processed. Other groups are skipped when they
                    // have no condition data, and are logged and skipped when their group name is
                    // empty.
                    if (ctrlData.GrpName != strTargetGrpName)
                    {
                        if (ctrlData.DictAttrTypeAndCondDatas == null)
                        {
                            continue;
                        }

                        // 対象グループ名が空の場合、対象から除外する
                        if (String.IsNullOrEmpty(ctrlData.GrpName))
                        {
                            // ログ格納用データ作成
                            lg = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                FileName = System.IO.Path.GetFileName(strAssignCondPath),
                                FileType = Log.FILE_TYPE.AssignCond,
                                InfoFileName = ctrlData.InfoFileName,
                                ErrMsg = $"グループ名が空欄のため、属性付与条件ファイルへのシートの出力をスキップしました。"
                            };

                            // ログ追加
                            logs.Add(lg);

                            continue;
                        }
                    }

                    int intRow = 0;
                    switch (ctrlData.AssignCondType)
                    {
                        // 画層指定
                        case CtrlData.ASSIGN_COND_TYPE.Lyr:
                            // Layer sheet: one header row, plus one row per condition for every
                            // attribute type, in 13 columns (three item columns, then ten object
                            // columns). The row count assumes every attribute type has as many
                            // conditions as the first, which holds when they share one list.
                            // Example: 2 attribute types with 3 conditions each give 2*3+1 = 7
                            // rows.
                            strDatas = new string[
                                ((ctrlData.DictAttrTypeAndCondDatas.FirstOrDefault().Value?.Count ?? 0) *
                                ctrlData.DictAttrTypeAndCondDatas.Count) + 1, 13];

                            strDatas[intRow, 0] = xmlData.AssignCondItemName.FirstItemName;
                            strDatas[intRow, 1] = xmlData.AssignCondItemName.SecondItemName;
                            strDatas[intRow, 2] = xmlData.AssignCondItemName.ThirdItemName;
                            // Object header columns 3 to 12 are numbered 1 to 10.
                            for (int i = 1; i < 11; i++)
                            {
                                strDatas[intRow, i + 2] = "オブジェクト" + i.ToString();
                            }

                            intRow = 1;
                            // シート内容作成
                            foreach (KeyValuePair<string, List<AssignCondData>> keyValuePair in ctrlData.DictAttrTypeAndCondDatas)
                            {
                                var assignCondDatas = keyValuePair.Value;
                                for (int i = 0; i < assignCondDatas.Count; i++)
                                {
                                    var data = assignCondDatas[i];
                                    // 対象データの属性名の場合
                                    if (i == 0)
                                    {
                                        // The attribute type name is written only on the first row
                                        // of its block; later rows leave column 0 empty.
                                        strDatas[intRow, 0] = keyValuePair.Key;
                                    }

                                    // Column 1 holds the wildcard flag as text from
                                    // GetStrIsWildcard, and column 2 the layer or wildcard text.
                                    strDatas[intRow, 1] = data.GetStrIsWildcard();
                                    strDatas[intRow, 2] = data.Lyr;

                                    // Object types fill the columns from 3 onward, one per type in
                                    // list order; the array has room for ten.
                                    for (int j = 0; j < data.TargetObjs.Count; j++)
                                    {
                                        strDatas[intRow, j + 3] = AssignCondData.ConvertObjType(xmlData, data.TargetObjs[j]);
                                    }

                                    intRow++;
                                }
                            }

                            //結果返し
                            dictSheetAndDatas.Add(ctrlData.GrpName, (strDatas, ExcelIO.SHEET_TYPE.AssignCond_Lyr));
                            break;
                        // プロパティセット定義タイプ
                        case CtrlData.ASSIGN_COND_TYPE.ProSetDef:
                            // プロパティセット定義情報が存在する場合、少なくともペアがあるいずれかのペアが重複したら、
                            // 指定が重ならないようエラーを発生させる。
                            if (ctrlData.AssignCondType == CtrlData.ASSIGN_COND_TYPE.ProSetDef &&
                                !ctrlData.AssignCondDefInfo.Equals(("", "")))
                            {
                                // A repeated non-empty pair is logged, but the sheet is still
                                // produced; the false result comes from the log.
                                if (proSetDefNames.Contains(ctrlData.AssignCondDefInfo))
                                {
                                    // ログ格納用データ作成
                                    lg = new Log()
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                        FileType = Log.FILE_TYPE.AssignCond,
                                        SheetName = ctrlData.GrpName,
                                        ErrMsg = $"属性付与条件がプロパティセット定義指定であるグループ間で、" +
                                        $"プロパティセット定義[{ctrlData.AssignCondDefInfo.Item1}]・" +
                                        $"プロパティ定義[{ctrlData.AssignCondDefInfo.Item2}]の組み合わせの指定が" +
                                        $"重複しています。"
                                    };

                                    // ログ追加
                                    logs.Add(lg);
                                }
                                else
                                {
                                    proSetDefNames.Add(ctrlData.AssignCondDefInfo);
                                }
                            }

                            // 指定の組み合わせが重複しない場合、行数（プロパティセット定義とプロパティ定義・プロパティ定義タイプの合計 +4）
                            strDatas = new string[ctrlData.DictAttrTypeAndCondDatas.Count + 4, 11];

                            // Property-set sheet: rows 0 to 2 hold the notation prefixes joined
                            // with the key list type and the definition pair, row 3 the item
                            // header, then one row per attribute type, in 11 columns. Example: 3
                            // attribute types give 3+4 = 7 rows.
                            strDatas[0, 0] = xmlData.AssignCondItemName.ProSetDefTypeNotation.KeyLstType + ctrlData.KeyLstType;
                            strDatas[1, 0] = xmlData.AssignCondItemName.ProSetDefTypeNotation.ProSetDefName + ctrlData.AssignCondDefInfo.Item1;
                            strDatas[2, 0] = xmlData.AssignCondItemName.ProSetDefTypeNotation.ProDefName + ctrlData.AssignCondDefInfo.Item2;
                            strDatas[3, 0] = xmlData.AssignCondItemName.FirstItemName;
                            for (int i = 1; i < 11; i++)
                            {
                                strDatas[3, i] = "オブジェクト" + i.ToString();
                            }

                            intRow = 4;
                            // シート内容作成
                            foreach (KeyValuePair<string, List<AssignCondData>> keyValuePair in ctrlData.DictAttrTypeAndCondDatas)
                            {
                                strDatas[intRow, 0] = keyValuePair.Key;
                                // Only the first condition of each attribute type supplies the
                                // object types; an empty list leaves the row with only the name.
                                if (keyValuePair.Value.Count > 0)
                                {
                                    // 先頭を取りあえず対象に取ってみます。
                                    List<AssignCondData.OBJ_TYPE> trgObjList = keyValuePair.Value.FirstOrDefault().TargetObjs;

                                    for (int i = 0; i < trgObjList.Count; i++)
                                    {
                                        strDatas[intRow, i + 1] = AssignCondData.ConvertObjType(xmlData, trgObjList[i]);
                                    }
                                }
                                intRow++;
                            }

                            dictSheetAndDatas.Add(ctrlData.GrpName,
                                (strDatas, ExcelIO.SHEET_TYPE.AssignCond_ProSetDef));
                            break;
                        default:
                            // Any other assignment type gets no sheet and
                            // no CondSheetName change. The progress count still advances in
                            // finally.
                            continue;
                    }
                    // ファイル出力に成功した場合、条件シート名を格納し、
                    // 条件シート名についてはプロパティセットオートマチック設定にて
                    // すでに代表とデータチェックを行い、正常である諸を考慮し、
                    // 改めて変更はしない。
                    ctrlData.CondSheetName = ctrlData.GrpName;
                }
                finally
                {
                    formPrg.UpdatePrgValue();
                }
            }

            // ログが1つでもあったら、falseで終了
            if (logs.Count > 0)
            {
                // Any log, including those for skipped groups and duplicate pairs, makes the
                // result false.
                return false;
            }
            return true;

        }
        /// <summary>
        /// 指定されたオブジェクト名をオブジェクトタイプに変換する
        /// </summary>
        /// <param name="dictObjTypeAndSel"></param>
        /// <returns></returns>
        private List<AssignCondData.OBJ_TYPE> GetTargetObjs(Dictionary<string, bool> dictObjTypeAndSel)
        {
            // Only entries whose value is true are converted with ConvertObjType; an all-false map
            // yields an empty list.
            List<AssignCondData.OBJ_TYPE> targetObjTypes = new List<AssignCondData.OBJ_TYPE>();

            foreach (KeyValuePair<string, bool> kv in dictObjTypeAndSel)
            {
                // 選択チェックオンのオブジェクトタイプのみ対象
                if (kv.Value)
                {
                    targetObjTypes.Add(AssignCondData.ConvertObjType(XmlData, kv.Key));
                }
            }

            return targetObjTypes;
        }
        private void SetCheckedStateOnCkl(CheckedListBox ckl, string strItem, bool bState)
        {
            // If strItem is not an item, FindStringExact returns -1 and SetItemChecked throws.
            ckl.SetItemChecked(GetIndexOnCkl(ckl, strItem), bState);
        }
        private int GetIndexOnCkl(CheckedListBox ckl, string strItem)
        {
            return ckl.FindStringExact(strItem);
        }

        /// <summary>
        /// Wraps SelectionChanged_Wild; any exception ends the dialog with Abort. It is attached in
        /// Load, not in the designer.
        /// </summary>
        private void dgv_Wildcard_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                SelectionChanged_Wild();
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                DialogResult = DialogResult.Abort;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

        }

        /// <summary>
        /// Saves the check list into the entry of the previous wildcard row, then shows the entry
        /// of the newly selected row. An empty previous row is removed instead of saved.
        /// </summary>
        private void SelectionChanged_Wild()
        {
            // 現在選択中の行のワイルドカード内容及びチェック状態を保持
            if (SelRowIndex_Wild > -1)
            {
                if (dgv_Wildcard[0, SelRowIndex_Wild].Value == null ||
                    Common.IsNullOrEmpty(dgv_Wildcard[0, SelRowIndex_Wild].Value))
                {
                    // Drops the empty row and its Wildcards entry, unless the row is the
                    // placeholder.
                    RemoveDgvRow_Wildcard(SelRowIndex_Wild);
                }
                else
                {
                    Dictionary<string, bool> dictObjTypeAndSel = null;

                    // 新規の場合
                    if (SelRowIndex_Wild == Wildcards.Count)
                    {
                        // A row index equal to Wildcards.Count means the row was just typed into
                        // the placeholder, so a fresh entry built from the defaults is appended
                        // and then filled from the check list.
                        dictObjTypeAndSel = new Dictionary<string, bool>(DictObjTypeAndSel_Default);
                        Wildcards.Add((dgv_Wildcard[0, SelRowIndex_Wild].Value.ToString(), dictObjTypeAndSel));
                    }
                    else
                    {
                        // For an existing row, the stored map is updated in place.
                        dictObjTypeAndSel = Wildcards[SelRowIndex_Wild].Item2;
                    }

                    GetChkStatusOnCklObjType(ckl_ObjType_Wild, dictObjTypeAndSel);
                }
                // Reset before the new selection is read, so a return below leaves no row attached
                // to the check list.
                SelRowIndex_Wild = -1;
            }

            // チェックをおく前に全チェックをオフにする
            ChangeAllCheckOnCkl(ckl_ObjType_Wild, false);

            // The check list has just been cleared, so when nothing usable is selected it shows no
            // choices.
            if (dgv_Wildcard.SelectedRows == null || dgv_Wildcard.SelectedRows.Count < 1)
            {
                // Monoでは選択された追加用の行がSelectedRowsに入らないため、選択されている現在の行を使う
                if (dgv_Wildcard.CurrentRow == null || !dgv_Wildcard.CurrentRow.Selected)
                {
                    return;
                }
                // CurrentRow is used when SelectedRows is empty but the current row is selected.
                SelRowIndex_Wild = dgv_Wildcard.CurrentRow.Index;
            }
            else
            {
                SelRowIndex_Wild = dgv_Wildcard.SelectedRows[0].Index;
            }

            // 選択したセルが空欄の場合はチェックボックスに変更を加えない
            if (dgv_Wildcard.SelectedCells[0].Value == null || Common.IsNullOrEmpty(dgv_Wildcard.SelectedCells[0].Value))
            {
                // An empty selected row keeps SelRowIndex_Wild set, so the next change can add it
                // once text is entered; meanwhile all types show unchecked.
                return;
            }

            // チェックを付ける
            SetChkStatusToCklObjType(ckl_ObjType_Wild, Wildcards[SelRowIndex_Wild].Item2);

        }

        /// <summary>
        /// dgv_Lyrの選択行が変わった時の呼び出し
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_Lyr_SelectionChanged(object sender, EventArgs e)
        {
            // Holding Ctrl re-selects the rows that MouseDown saved in DgvLyrSelRow before the
            // shared selection logic runs.
            try
            {
                // CTRLキー押下状態であるか、Merge-A42
                if ((Control.ModifierKeys & Keys.Control) == Keys.Control) // CTRLキー どちらのキーでも
                {
                    if (DgvLyrSelRow != null)
                    {
                        foreach (DataGridViewRow row in DgvLyrSelRow)
                        {
                            row.Selected = true;
                        }
                    }
                }

                Cursor.Current = Cursors.WaitCursor;

                SelectionChanged_Lyr();
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                DialogResult = DialogResult.Abort;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Same save-then-load cycle as the wildcard side, but for layers, keyed by layer name in
        /// DictLyrAndSelObjType. With chk_Lock on, the check list is neither cleared nor reloaded,
        /// so its current choices carry over to the next layer selected.
        /// </summary>
        private void SelectionChanged_Lyr()
        {
            // 現在選択中の行のチェック状態を保持
            if (SelRowIndex_Lyr > -1)
            {
                // The previous row is looked up in the underlying table, so it still resolves when
                // the filter hides it.
                string strPrevLyr = Dt_Lyr.Rows[SelRowIndex_Lyr][col_Lyr.Name].ToString();
                Dictionary<string, bool> dictObjTypeAndSelLyr = null;
                if (DictLyrAndSelObjType.ContainsKey(strPrevLyr))
                {
                    dictObjTypeAndSelLyr = DictLyrAndSelObjType[strPrevLyr];
                }
                else
                {
                    // Creates a map starting from the defaults for a layer not yet in the
                    // dictionary.
                    dictObjTypeAndSelLyr = new Dictionary<string, bool>(DictObjTypeAndSel_Default);
                    DictLyrAndSelObjType.Add(strPrevLyr, dictObjTypeAndSelLyr);
                }

                GetChkStatusOnCklObjType(ckl_ObjType_Indiv, dictObjTypeAndSelLyr);

                SelRowIndex_Lyr = -1;

                if (!chk_Lock.Checked)
                {
                    if (dgv_Lyr.SelectedRows.Count >= 1)
                    {
                        ChangeAllCheckOnCkl(ckl_ObjType_Indiv, false);
                    }
                }
            }

            if (dgv_Lyr.SelectedRows == null || dgv_Lyr.SelectedRows.Count < 1)
            {
                return;
            }

            // Only the first selected row is loaded into the check list.
            string strLyr = dgv_Lyr.SelectedRows[0].Cells[(col_Lyr.Name)].Value.ToString();

            // Single quotes are doubled for the DataTable filter expression; for a layer named A'B
            // the expression becomes col_Lyr='A''B'.
            string two_Replace = strLyr.Replace("'", "''");

            // Select runs on the whole table, ignoring the row filter, and its first match gives
            // the table index.
            SelRowIndex_Lyr = Dt_Lyr.Rows.IndexOf(Dt_Lyr.Select(col_Lyr.Name + "='" + two_Replace + "'")[0]);

            // チェックを付ける
            if (!chk_Lock.Checked)
            {
                SetChkStatusToCklObjType(ckl_ObjType_Indiv, DictLyrAndSelObjType[strLyr]);
            }
        }

        /// <summary>
        /// ハッシュテーブルのレイヤをキーに見つけてきて、内容書き込み
        /// Key（オブジェクトタイプ名）、Value（チェック状態）
        /// </summary>
        /// <param name="ckl_ObjType"></param>
        /// <param name="dictObjTypeAndSel"></param>
        private void GetChkStatusOnCklObjType(CheckedListBox ckl_ObjType, Dictionary<string, bool> dictObjTypeAndSel)
        {
            // Writes the checked state of every item into the map under the item text, adding any
            // missing keys.
            for (int i = 0; i < ckl_ObjType.Items.Count; i++)
            {
                dictObjTypeAndSel[ckl_ObjType.Items[i].ToString()] = ckl_ObjType.GetItemChecked(i);
            }
        }
        /// <summary>
        /// Returns a new map: a copy of the defaults filled from the individual-layer check list.
        /// </summary>
        private Dictionary<string, bool> GetChkStatusOnCklObjType(CheckedListBox ckl_ObjType)
        {
            Dictionary<string, bool> dict = new Dictionary<string, bool>(DictObjTypeAndSel_Default);
            GetChkStatusOnCklObjType(ckl_ObjType_Indiv, dict);

            return dict;
        }

        /// <summary>
        /// Every item text must be a key in the map, or the indexer throws KeyNotFoundException;
        /// maps copied from the defaults hold all items.
        /// </summary>
        private void SetChkStatusToCklObjType(CheckedListBox ckl_ObjType, Dictionary<string, bool> dictObjTypeAndSel)
        {
            for (int i = 0; i < ckl_ObjType.Items.Count; i++)
            {
                ckl_ObjType.SetItemChecked(i, dictObjTypeAndSel[ckl_ObjType.Items[i].ToString()]);
            }
        }
        private void btn_CheckAll_Click(object sender, EventArgs e)
        {
            ChangeAllCheckOnDgv_Lyr(true);
        }

        private void btn_UncheckAll_Click(object sender, EventArgs e)
        {
            ChangeAllCheckOnDgv_Lyr(false);
        }

        /// <summary>
        /// Inverts only the rows visible through the filter; a check value that is not a boolean,
        /// such as DBNull, becomes true.
        /// </summary>
        private void btn_Invert_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // データがない場合スルー
                if (Dt_Lyr.DefaultView.Count < 1)
                {
                    return;
                }

                BeginDgvLyrValsChange();

                Dictionary<string, bool> dictObjTypeAndSel = null;
                if (chk_Lock.Checked)
                {
                    dictObjTypeAndSel = GetChkStatusOnCklObjType(ckl_ObjType_Indiv);
                }

                foreach (DataRowView rowView in Dt_Lyr.DefaultView)
                {
                    bool isChecked;

                    if (bool.TryParse(rowView.Row[col_Chk.Name].ToString(), out isChecked))
                    {
                        rowView.Row[col_Chk.Name] = !isChecked;
                        // With the lock on, each row that goes from unchecked to checked receives
                        // a copy of the current individual choices.
                        if (!isChecked && chk_Lock.Checked)
                        {
                            string lyr = rowView.Row[col_Lyr.Name].ToString();
                            // 未作成なら追加
                            if (DictLyrAndSelObjType.ContainsKey(lyr))
                            {
                                DictLyrAndSelObjType[lyr] = new Dictionary<string, bool>(dictObjTypeAndSel);
                            }
                            else
                            {
                                DictLyrAndSelObjType.Add(lyr, new Dictionary<string, bool>(dictObjTypeAndSel));
                            }
                        }
                    }
                    else
                    {
                        rowView.Row[col_Chk.Name] = true;
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                DialogResult = DialogResult.Abort;
            }
            finally
            {
                // Runs on every exit, including the early return for an empty view, so auto-sizing
                // is always restored.
                EndDgvLyrValsChange();

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Sets every visible row to bState; when checking with the lock on, each row also gets a
        /// copy of the current individual choices. Unchecking leaves stored choices as they are.
        /// </summary>
        private void ChangeAllCheckOnDgv_Lyr(bool bState)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // データがない場合スルー
                if (Dt_Lyr.DefaultView.Count < 1)
                {
                    return;
                }

                BeginDgvLyrValsChange();

                Dictionary<string, bool> dictObjTypeAndSel = null;
                if (bState && chk_Lock.Checked)
                {
                    dictObjTypeAndSel = GetChkStatusOnCklObjType(ckl_ObjType_Indiv);
                }

                foreach (DataRowView v in Dt_Lyr.DefaultView)
                {
                    v.Row[col_Chk.Name] = bState;
                    if (bState && chk_Lock.Checked)
                    {
                        string lyr = v.Row[col_Lyr.Name].ToString();
                        // 未作成なら追加
                        if (DictLyrAndSelObjType.ContainsKey(lyr))
                        {
                            DictLyrAndSelObjType[lyr] = new Dictionary<string, bool>(dictObjTypeAndSel);
                        }
                        else
                        {
                            DictLyrAndSelObjType.Add(lyr, new Dictionary<string, bool>(dictObjTypeAndSel));
                        }
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                DialogResult = DialogResult.Abort;
            }
            finally
            {
                EndDgvLyrValsChange();

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Sets every item of ckl to bState.
        /// </summary>
        private void ChangeAllCheckOnCkl(CheckedListBox ckl, bool bState)
        {
            for (int i = 0; i < ckl.Items.Count; i++)
            {
                ckl.SetItemChecked(i, bState);
            }
        }

        /// <summary>
        /// 実行ボタン押下時
        /// dgv_Lyrを入力した文字でフィルターをかける（対象：レイヤ列）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Filter_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Clearing the selection and running SelectionChanged_Lyr saves the shown layer's
                // choices before any rows are hidden.
                dgv_Lyr.ClearSelection();

                SelectionChanged_Lyr();

                if (string.IsNullOrEmpty(txt_Filter.Text))
                {
                    // Empty text removes the filter.
                    Dt_Lyr.DefaultView.RowFilter = "";
                    return;
                }

                // Single quotes are doubled, and *, %, [ and ] are bracketed so they match
                // literally in a LIKE pattern; a trailing % makes it a prefix match. Example:
                // input A*1 gives col_Lyr like 'A[*]1%'.
                string strFilter = string.Concat(txt_Filter.Text.Replace("'", "''").Select(
                    c => (c == '*' || c == '%' || c == '[' || c == ']') ? "[" + c + "]" : c.ToString()));
                string strClmn = col_Lyr.Name.Replace("'", "''");

                Dt_Lyr.DefaultView.RowFilter = strClmn + " like '" + strFilter + "%'";
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                DialogResult = DialogResult.Abort;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Loads saved conditions into the form. Wildcard entries become grid rows with matching
        /// Wildcards entries in the same order; individual entries check their layer and mark its
        /// object types. Individual layers absent from the drawing are skipped.
        /// </summary>
        private void SetAssignCondDatas(List<AssignCondData> assignCondDatas)
        {
            try
            {
                BeginDgvLyrValsChange();

                foreach (AssignCondData v in assignCondDatas)
                {
                    // ワイルドカード
                    if (v.IsWildcard)
                    {
                        dgv_Wildcard.Rows.Add(v.Lyr);

                        Dictionary<string, bool> dictObjTypeAndSel
                            = new Dictionary<string, bool>(DictObjTypeAndSel_Default);

                        foreach (AssignCondData.OBJ_TYPE objType in v.TargetObjs)
                        {
                            string key = AssignCondData.ConvertObjType(XmlData, objType);

                            // Object types that are not items of the check lists are ignored.
                            if (dictObjTypeAndSel.ContainsKey(key))
                            {
                                dictObjTypeAndSel[key] = true;
                            }
                        }

                        Wildcards.Add((v.Lyr, dictObjTypeAndSel));
                    }
                    // 個別
                    else
                    {
                        if (!DictLyrAndSelObjType.ContainsKey(v.Lyr))
                        {
                            continue;
                        }

                        string two_Replace = v.Lyr.Replace("'", "''");

                        var dr = Dt_Lyr.Select(col_Lyr.Name + " = '" + two_Replace + "'");
                        if (dr.Count() < 1)
                        {
                            continue;
                        }

                        // Writes to Dt_Lyr directly, since dr comes from the table, not the grid.
                        dr[0][col_Chk.Name] = true;

                        // Types are only set to true; the map starts from the constructor's
                        // all-false defaults.
                        Dictionary<string, bool> dictObjTypeAndSelLyr = DictLyrAndSelObjType[v.Lyr];
                        foreach (AssignCondData.OBJ_TYPE objType in v.TargetObjs)
                        {
                            string key = AssignCondData.ConvertObjType(XmlData, objType);

                            if (dictObjTypeAndSelLyr.ContainsKey(key))
                            {
                                dictObjTypeAndSelLyr[key] = true;
                            }
                        }
                    }
                }
            }
            finally
            {
                EndDgvLyrValsChange();

                // Called in finally, so the grid layout is restored whatever happens.
                dgv_Wildcard.ChangeLastColWidth();
            }
        }

        /// <summary>
        /// Toggles the item under the pointer only when the click lands in the check-box strip at
        /// the left; both the strip width and the row height are taken as the item height. Example:
        /// with item height 12, a click at X=5, Y=30 toggles item 30/12 = 2.
        /// </summary>
        private void ckl_ObjType_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.X > ckl_ObjType_Wild.GetItemHeight(0))
                {
                    return;
                }

                int nRowClick = e.Y / ckl_ObjType_Wild.GetItemHeight(0);

                CheckedListBox clb = sender as CheckedListBox;

                // Clicks below the last item are ignored.
                if (!(clb.Items.Count > nRowClick))
                {
                    return;
                }

                clb.SetItemChecked(nRowClick, !clb.GetItemChecked(nRowClick));

                // The new state is then pushed into every selected layer: SelRowIndex_Lyr points
                // at each row in turn and SelectionChanged_Lyr saves the check list into that
                // layer's map.
                var selRow = dgv_Lyr.SelectedRows;
                if (selRow.Count > 1)
                {
                    // 1個ずつ処理すると時間がかかるので、読み込みのための動作完了時に
                    // 一括で処理するようとする
                    // よって、MularSelect以外、つまりクリックでSelRowIdex_Lyrを代入して
                    // 個々に処理を行う。
                    MouseClickB = true;
                }
                if (selRow.Count > 0)
                {
                    foreach (DataGridViewRow row in selRow)
                    {
                        // 最初以外はSelectionChangedが発生しない模様なので、代行で実行してみる
                        var idx = Dt_Lyr.Rows.IndexOf(((DataRowView)row.DataBoundItem).Row);

                        // The index is in Dt_Lyr.Rows, taken through the row's bound DataRowView.
                        SelRowIndex_Lyr = idx;
                        SelectionChanged_Lyr();
                    }
                }
                MouseClickB = false;
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// Pairs with EndDgvLyrValsChange. It turns off auto-sizing of the check column and the
        /// rows, so bulk value changes do not re-measure each cell.
        /// </summary>
        private void BeginDgvLyrValsChange()
        {
            dgv_Lyr.SuspendLayout();

            DgvLyrCol(col_Chk).AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
            dgv_Lyr.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
        }

        /// <summary>
        /// Restores auto-sizing and layout; callers run it after each Begin, usually from finally.
        /// </summary>
        private void EndDgvLyrValsChange()
        {
            // 編集
            DgvLyrCol(col_Chk).AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            dgv_Lyr.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            dgv_Lyr.ResumeLayout();
        }

        private void btn_Remove_Click(object sender, EventArgs e)
        {
            // Does nothing when no row is selected or the selected row is the placeholder at index
            // RowCount-1.
            if (dgv_Wildcard.SelectedRows == null
                || dgv_Wildcard.SelectedRows.Count < 1
                || SelRowIndex_Wild >= dgv_Wildcard.RowCount - 1)
                return;

            int nSelRowIndex = SelRowIndex_Wild;
            // Cleared before removal, so SelectionChanged_Wild does not save the check list into
            // an index that now belongs to another row.
            SelRowIndex_Wild = -1;

            // 新規行以外の場合
            if (dgv_Wildcard.Rows.Count > 2)
            {
                RemoveDgvRow_Wildcard(nSelRowIndex);
            }
            else
            {
                // With one entered row plus the placeholder, everything is cleared instead of one
                // row being removed.
                dgv_Wildcard.Rows.Clear();
                Wildcards.Clear();
            }
            // Refreshes the check list for whichever row is selected after the removal.
            SelectionChanged_Wild();
        }

        /// <summary>
        /// Removes a grid row and its Wildcards entry together, keeping them aligned. The
        /// placeholder row is never removed, and the Wildcards entry is removed only when one
        /// exists for that row.
        /// </summary>
        private void RemoveDgvRow_Wildcard(int nRowIndex)
        {
            if (nRowIndex < dgv_Wildcard.RowCount - 1)
            {
                dgv_Wildcard.Rows.RemoveAt(nRowIndex);
                if (nRowIndex < Wildcards.Count)
                {
                    Wildcards.RemoveAt(nRowIndex);
                }
            }
        }

        /// <summary>
        /// The selection handlers are attached here, after the constructor has filled both grids,
        /// so the setup does not fire them.
        /// </summary>
        private void FormAssignCondSetting_Load(object sender, EventArgs e)
        {
            // 対象オブジェクトが先頭行にセレクトされたままになっているのを修正
            dgv_Wildcard.ClearSelection();
            dgv_Lyr.ClearSelection();

            // 行合わせ
            dgv_Wildcard.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dgv_Lyr.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            // ロード段階では一部の修正で不具合が起きるため、イベントをここで追加
            dgv_Lyr.ChangeLastColWidth();
            // The layer column's current width becomes its minimum before its auto-size is turned
            // off.
            DgvLyrCol(col_Lyr).MinimumWidth = DgvLyrCol(col_Lyr).Width;
            DgvLyrCol(col_Lyr).AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
            dgv_Wildcard.SelectionChanged += new EventHandler(dgv_Wildcard_SelectionChanged);
            dgv_Lyr.SelectionChanged += new EventHandler(dgv_Lyr_SelectionChanged);

            // Locking the maximum and minimum to the current size, with a fixed border, makes the
            // form non-resizable.
            MaximumSize = Size;
            MinimumSize = Size;

            FormBorderStyle = FormBorderStyle.FixedSingle;
        }

        private void FormAssignCondSetting_Shown(object sender, EventArgs e)
        {
            // The message window from the constructor is closed once the form is visible;
            // FormClosed closes it too, in case Shown never ran.
            FormMsg_ShowFormSetConds?.Close();
        }

        private void FormAssignCondSetting_FormClosed(object sender, FormClosedEventArgs e)
        {
            FormMsg_ShowFormSetConds?.Close();
        }

        /// <summary>
        /// Returns the grid column at the index that Common.GetDgvColIdx gives for col and Dt_Lyr.
        /// </summary>
        private DataGridViewColumn DgvLyrCol(DataGridViewColumn col)
        {
            return dgv_Lyr.Columns[Common.GetDgvColIdx(
                Dt_Lyr, col)];
        }

        /// <summary>
        /// Mouse counterpart of SelectionChanged_Lyr: it saves the previous layer's choices and
        /// loads the clicked layer's. It clears and reloads the check list only when exactly one
        /// row is selected, so a multi-selection keeps the list as it is.
        /// </summary>
        private void dgv_Lyr_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // ②現在選択中の行のチェック状態を保持
            if (SelRowIndex_Lyr > -1)
            {
                string strPrevLyr = Dt_Lyr.Rows[SelRowIndex_Lyr][col_Lyr.Name].ToString();
                Dictionary<string, bool> dictObjTypeAndSelLyr = null;
                if (DictLyrAndSelObjType.ContainsKey(strPrevLyr))
                {
                    dictObjTypeAndSelLyr = DictLyrAndSelObjType[strPrevLyr];
                }
                else
                {
                    dictObjTypeAndSelLyr = new Dictionary<string, bool>(DictObjTypeAndSel_Default);
                    DictLyrAndSelObjType.Add(strPrevLyr, dictObjTypeAndSelLyr);
                }

                GetChkStatusOnCklObjType(ckl_ObjType_Indiv, dictObjTypeAndSelLyr);

                SelRowIndex_Lyr = -1;

                if (!chk_Lock.Checked)
                {
                    if (dgv_Lyr.SelectedRows.Count == 1)
                    {
                        ChangeAllCheckOnCkl(ckl_ObjType_Indiv, false);
                    }
                }
            }

            // ③新規にセレクトした行のチェック状態を反映させる
            if (dgv_Lyr.SelectedRows == null || dgv_Lyr.SelectedRows.Count < 1)
            {
                return;
            }

            string strLyr = dgv_Lyr.SelectedRows[0].Cells[(col_Lyr.Name)].Value.ToString();

            string two_Replace = strLyr.Replace("'", "''");

            SelRowIndex_Lyr = Dt_Lyr.Rows.IndexOf(Dt_Lyr.Select(col_Lyr.Name + "='" + two_Replace + "'")[0]);

            // チェックを付ける（複数セレクトの場合は変更しない）
            if (!chk_Lock.Checked)
            {
                if (dgv_Lyr.SelectedRows.Count == 1)
                {
                    SetChkStatusToCklObjType(ckl_ObjType_Indiv, DictLyrAndSelObjType[strLyr]);
                }
                
            }

        }
        /// <summary>
        /// Remembers the selection collection as it is at mouse down, for the Ctrl handling in
        /// dgv_Lyr_SelectionChanged.
        /// </summary>
        private void dgv_Lyr_MouseDown(object sender, MouseEventArgs e)
        {
            // Mergeの名残り
            // 挙動に違いなし
            var selRow = dgv_Lyr.SelectedRows;
            if (selRow == DgvLyrSelRow) return;

            DgvLyrSelRow = selRow;
        }

        /// <summary>
        /// Disposes the designer components, then the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. dgv_Lyr binds col_Chk and col_Lyr by DataPropertyName to the Dt_Lyr
        /// columns and does not allow user-added rows. dgv_Wildcard does, which gives it the
        /// placeholder row the index checks rely on. Both grids select whole rows.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_InfoFileName = new System.Windows.Forms.Label();
            this.btn_Delete = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.chk_Lock = new System.Windows.Forms.CheckBox();
            this.dgv_Lyr = new DataGridViewEx();
            this.col_Chk = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_Lyr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ckl_ObjType_Indiv = new System.Windows.Forms.CheckedListBox();
            this.btn_Filter = new System.Windows.Forms.Button();
            this.txt_Filter = new System.Windows.Forms.TextBox();
            this.btn_Invert = new System.Windows.Forms.Button();
            this.btn_UncheckAll = new System.Windows.Forms.Button();
            this.btn_CheckAll = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.lbl_ObjType_Indiv = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btn_Remove = new System.Windows.Forms.Button();
            this.ckl_ObjType_Wild = new System.Windows.Forms.CheckedListBox();
            this.dgv_Wildcard = new DataGridViewEx();
            this.col_Wildcard = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lbl_ObjType_Wild = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btn_CheckSetting = new System.Windows.Forms.Button();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_Delete.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Lyr)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Wildcard)).BeginInit();
            this.SuspendLayout();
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
            // btn_Delete
            // 
            this.btn_Delete.Controls.Add(this.groupBox3);
            this.btn_Delete.Controls.Add(this.groupBox2);
            this.btn_Delete.Location = new System.Drawing.Point(17, 61);
            this.btn_Delete.Name = "btn_Delete";
            this.btn_Delete.Size = new System.Drawing.Size(666, 379);
            this.btn_Delete.TabIndex = 2;
            this.btn_Delete.TabStop = false;
            this.btn_Delete.Text = "割付けるオブジェクトの指定";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.chk_Lock);
            this.groupBox3.Controls.Add(this.dgv_Lyr);
            this.groupBox3.Controls.Add(this.ckl_ObjType_Indiv);
            this.groupBox3.Controls.Add(this.btn_Filter);
            this.groupBox3.Controls.Add(this.txt_Filter);
            this.groupBox3.Controls.Add(this.btn_Invert);
            this.groupBox3.Controls.Add(this.btn_UncheckAll);
            this.groupBox3.Controls.Add(this.btn_CheckAll);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.lbl_ObjType_Indiv);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Location = new System.Drawing.Point(336, 18);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(324, 349);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "レイヤ個別指定";
            // 
            // chk_Lock
            // 
            this.chk_Lock.AutoSize = true;
            this.chk_Lock.Location = new System.Drawing.Point(180, 211);
            this.chk_Lock.Name = "chk_Lock";
            this.chk_Lock.Size = new System.Drawing.Size(81, 16);
            this.chk_Lock.TabIndex = 10;
            this.chk_Lock.Text = "選択をロック";
            this.chk_Lock.UseVisualStyleBackColor = true;
            // 
            // dgv_Lyr
            // 
            this.dgv_Lyr.AllowUserToAddRows = false;
            this.dgv_Lyr.AllowUserToDeleteRows = false;
            this.dgv_Lyr.AllowUserToResizeColumns = false;
            this.dgv_Lyr.AllowUserToResizeRows = false;
            this.dgv_Lyr.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_Lyr.ColumnHeadersVisible = false;
            this.dgv_Lyr.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_Chk,
            this.col_Lyr});
            this.dgv_Lyr.Location = new System.Drawing.Point(6, 34);
            this.dgv_Lyr.Name = "dgv_Lyr";
            this.dgv_Lyr.RowHeadersVisible = false;
            this.dgv_Lyr.RowTemplate.Height = 21;
            this.dgv_Lyr.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_Lyr.Size = new System.Drawing.Size(168, 172);
            this.dgv_Lyr.TabIndex = 1;
            this.dgv_Lyr.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_Lyr_CellMouseClick);
            this.dgv_Lyr.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgv_Lyr_MouseDown);
            // 
            // col_Chk
            // 
            this.col_Chk.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.col_Chk.DataPropertyName = "col_Chk";
            this.col_Chk.HeaderText = "";
            this.col_Chk.Name = "col_Chk";
            this.col_Chk.Width = 5;
            // 
            // col_Lyr
            // 
            this.col_Lyr.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Lyr.DataPropertyName = "col_Lyr";
            this.col_Lyr.HeaderText = "";
            this.col_Lyr.Name = "col_Lyr";
            this.col_Lyr.ReadOnly = true;
            // 
            // ckl_ObjType_Indiv
            // 
            this.ckl_ObjType_Indiv.CheckOnClick = true;
            this.ckl_ObjType_Indiv.FormattingEnabled = true;
            this.ckl_ObjType_Indiv.HorizontalScrollbar = true;
            this.ckl_ObjType_Indiv.Location = new System.Drawing.Point(180, 34);
            this.ckl_ObjType_Indiv.Name = "ckl_ObjType_Indiv";
            this.ckl_ObjType_Indiv.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.ckl_ObjType_Indiv.Size = new System.Drawing.Size(138, 172);
            this.ckl_ObjType_Indiv.TabIndex = 9;
            this.ckl_ObjType_Indiv.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ckl_ObjType_MouseClick);
            // 
            // btn_Filter
            // 
            this.btn_Filter.Location = new System.Drawing.Point(114, 224);
            this.btn_Filter.Name = "btn_Filter";
            this.btn_Filter.Size = new System.Drawing.Size(60, 25);
            this.btn_Filter.TabIndex = 4;
            this.btn_Filter.Text = "実行";
            this.btn_Filter.UseVisualStyleBackColor = true;
            this.btn_Filter.Click += new System.EventHandler(this.btn_Filter_Click);
            // 
            // txt_Filter
            // 
            this.txt_Filter.Location = new System.Drawing.Point(6, 227);
            this.txt_Filter.Name = "txt_Filter";
            this.txt_Filter.Size = new System.Drawing.Size(105, 19);
            this.txt_Filter.TabIndex = 3;
            // 
            // btn_Invert
            // 
            this.btn_Invert.Location = new System.Drawing.Point(6, 314);
            this.btn_Invert.Name = "btn_Invert";
            this.btn_Invert.Size = new System.Drawing.Size(168, 25);
            this.btn_Invert.TabIndex = 7;
            this.btn_Invert.Text = "チェック反転";
            this.btn_Invert.UseVisualStyleBackColor = true;
            this.btn_Invert.Click += new System.EventHandler(this.btn_Invert_Click);
            // 
            // btn_UncheckAll
            // 
            this.btn_UncheckAll.Location = new System.Drawing.Point(6, 283);
            this.btn_UncheckAll.Name = "btn_UncheckAll";
            this.btn_UncheckAll.Size = new System.Drawing.Size(168, 25);
            this.btn_UncheckAll.TabIndex = 6;
            this.btn_UncheckAll.Text = "チェックを外す";
            this.btn_UncheckAll.UseVisualStyleBackColor = true;
            this.btn_UncheckAll.Click += new System.EventHandler(this.btn_UncheckAll_Click);
            // 
            // btn_CheckAll
            // 
            this.btn_CheckAll.Location = new System.Drawing.Point(6, 252);
            this.btn_CheckAll.Name = "btn_CheckAll";
            this.btn_CheckAll.Size = new System.Drawing.Size(168, 25);
            this.btn_CheckAll.TabIndex = 5;
            this.btn_CheckAll.Text = "すべてチェック";
            this.btn_CheckAll.UseVisualStyleBackColor = true;
            this.btn_CheckAll.Click += new System.EventHandler(this.btn_CheckAll_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(4, 212);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(100, 12);
            this.label7.TabIndex = 2;
            this.label7.Text = "レイヤ表示フィルター";
            // 
            // lbl_ObjType_Indiv
            // 
            this.lbl_ObjType_Indiv.AutoSize = true;
            this.lbl_ObjType_Indiv.Location = new System.Drawing.Point(178, 19);
            this.lbl_ObjType_Indiv.Name = "lbl_ObjType_Indiv";
            this.lbl_ObjType_Indiv.Size = new System.Drawing.Size(82, 12);
            this.lbl_ObjType_Indiv.TabIndex = 8;
            this.lbl_ObjType_Indiv.Text = "オブジェクトタイプ";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(4, 19);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(33, 12);
            this.label5.TabIndex = 0;
            this.label5.Text = "レイヤ";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btn_Remove);
            this.groupBox2.Controls.Add(this.ckl_ObjType_Wild);
            this.groupBox2.Controls.Add(this.dgv_Wildcard);
            this.groupBox2.Controls.Add(this.lbl_ObjType_Wild);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Location = new System.Drawing.Point(6, 18);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(324, 249);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "レイヤワイルドカード指定";
            // 
            // btn_Remove
            // 
            this.btn_Remove.Location = new System.Drawing.Point(99, 212);
            this.btn_Remove.Name = "btn_Remove";
            this.btn_Remove.Size = new System.Drawing.Size(75, 25);
            this.btn_Remove.TabIndex = 2;
            this.btn_Remove.Text = "削除";
            this.btn_Remove.UseVisualStyleBackColor = true;
            this.btn_Remove.Click += new System.EventHandler(this.btn_Remove_Click);
            // 
            // ckl_ObjType_Wild
            // 
            this.ckl_ObjType_Wild.CheckOnClick = true;
            this.ckl_ObjType_Wild.FormattingEnabled = true;
            this.ckl_ObjType_Wild.HorizontalScrollbar = true;
            this.ckl_ObjType_Wild.Location = new System.Drawing.Point(180, 34);
            this.ckl_ObjType_Wild.Name = "ckl_ObjType_Wild";
            this.ckl_ObjType_Wild.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.ckl_ObjType_Wild.Size = new System.Drawing.Size(138, 172);
            this.ckl_ObjType_Wild.TabIndex = 4;
            this.ckl_ObjType_Wild.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ckl_ObjType_MouseClick);
            // 
            // dgv_Wildcard
            // 
            this.dgv_Wildcard.AllowUserToDeleteRows = false;
            this.dgv_Wildcard.AllowUserToResizeColumns = false;
            this.dgv_Wildcard.AllowUserToResizeRows = false;
            this.dgv_Wildcard.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_Wildcard.ColumnHeadersVisible = false;
            this.dgv_Wildcard.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_Wildcard});
            this.dgv_Wildcard.Location = new System.Drawing.Point(6, 34);
            this.dgv_Wildcard.MultiSelect = false;
            this.dgv_Wildcard.Name = "dgv_Wildcard";
            this.dgv_Wildcard.RowHeadersVisible = false;
            this.dgv_Wildcard.RowTemplate.Height = 21;
            this.dgv_Wildcard.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_Wildcard.Size = new System.Drawing.Size(168, 172);
            this.dgv_Wildcard.TabIndex = 1;
            // 
            // col_Wildcard
            // 
            this.col_Wildcard.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Wildcard.HeaderText = "Column1";
            this.col_Wildcard.Name = "col_Wildcard";
            // 
            // lbl_ObjType_Wild
            // 
            this.lbl_ObjType_Wild.AutoSize = true;
            this.lbl_ObjType_Wild.Location = new System.Drawing.Point(178, 19);
            this.lbl_ObjType_Wild.Name = "lbl_ObjType_Wild";
            this.lbl_ObjType_Wild.Size = new System.Drawing.Size(82, 12);
            this.lbl_ObjType_Wild.TabIndex = 3;
            this.lbl_ObjType_Wild.Text = "オブジェクトタイプ";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 19);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "ワイルドカード";
            // 
            // btn_CheckSetting
            // 
            this.btn_CheckSetting.Location = new System.Drawing.Point(350, 446);
            this.btn_CheckSetting.Name = "btn_CheckSetting";
            this.btn_CheckSetting.Size = new System.Drawing.Size(106, 25);
            this.btn_CheckSetting.TabIndex = 3;
            this.btn_CheckSetting.Text = "設定チェック";
            this.btn_CheckSetting.UseVisualStyleBackColor = true;
            this.btn_CheckSetting.Click += new System.EventHandler(this.btn_CheckSetting_Click);
            // 
            // btn_OK
            // 
            this.btn_OK.Location = new System.Drawing.Point(462, 446);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(106, 25);
            this.btn_OK.TabIndex = 4;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(574, 446);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(106, 25);
            this.btn_Cancel.TabIndex = 5;
            this.btn_Cancel.Text = "キャンセル";
            this.btn_Cancel.UseVisualStyleBackColor = true;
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
            // FormAssignCondSetting
            // 
            this.AcceptButton = this.btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(699, 487);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_CheckSetting);
            this.Controls.Add(this.btn_Delete);
            this.Controls.Add(this.lbl_InfoFileName);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAssignCondSetting";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "属性付与条件設定";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormAssignCondSetting_FormClosed);
            this.Load += new System.EventHandler(this.FormAssignCondSetting_Load);
            this.Shown += new System.EventHandler(this.FormAssignCondSetting_Shown);
            this.btn_Delete.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Lyr)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Wildcard)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
