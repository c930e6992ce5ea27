/*
 * Builds a read-only grid in which each cell names one data type and closes with DialogResult.OK
 * once the user clicks a selectable cell, leaving the choice in SelDataType and SelDataTypeName.
 * The constructor copies Define.AryDataTypes into a DataTable bound to the grid, and GetDataType
 * maps any grid cell back to the same jagged array by row and column, so grid columns and inner
 * array positions must stay in the same order. IsReasgData, fixed at construction, switches every
 * handler into a mode where only Manual-defined types can be picked. DataBindingComplete sets the
 * initial font colours and resizes the form to fit all rows, since the grid has no scroll bars;
 * the mouse enter and leave handlers then paint and restore hover colours on top of those.
 */
using AttributeInfoManagement.Data;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static AttributeInfoManagement.Common;

namespace AttributeInfoManagement
{
    public partial class FormSelectDataType : Form
    {
        /// <summary>
        /// Holds the clicked type; stays Text when the dialog closes without a click, and Bounds
        /// values are replaced by their S3d_ or Surf_ form before the dialog closes.
        /// </summary>
        private TplSheetData.DATA_TYPE SelDataType { get; set; } = TplSheetData.DATA_TYPE.Text;
        /// <summary>
        /// Display name of SelDataType for the caller to read after the dialog returns OK.
        /// </summary>
        public string SelDataTypeName { get => TplSheetData.GetStrDataType(SelDataType); }
        /// <summary>
        /// When true, only types whose GetProDefType is Manual can be hovered or chosen; everything
        /// else is shown grey.
        /// </summary>
        private bool IsReasgData { get; } = false;
        private DataTable Dt { get; } = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormSelectDataType(bool bIsReasgData)
        {
            InitializeComponent();
            // Set after InitializeComponent but before the DataSource assignment, so
            // DataBindingComplete already sees the right mode.
            IsReasgData = bIsReasgData;

            // データグリッドビュー作成
            dgv.Size = ClientSize;
            Dt = new DataTable();
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                // DataTable columns take the grid column names, which equal each column's
                // DataPropertyName, so binding fills the designer columns instead of adding new
                // ones.
                Dt.Columns.Add(column.Name);
            }
            Dt.CaseSensitive = true;

            foreach (var lstDataType in Define.AryDataTypes)
            {
                // Sized to the grid column count; positions whose array entry is null stay null
                // and show as empty cells.
                string[] srtDataTypeNameList = new string[dgv.Columns.Count];
                // Each inner array holds six entries, one per grid column in the order Common,
                // Solid, BlockRef, SurfAndFace, Poly, Line.
                for (int i = 0; i < lstDataType.Length; i++)
                {
                    if (!lstDataType[i].HasValue)
                    {
                        continue;
                    }
                    srtDataTypeNameList[i] = TplSheetData.GetStrDataType(lstDataType[i].Value);
                }

                // One table row per Define.AryDataTypes row, so row indexes in the grid and the
                // array stay equal.
                Dt.Rows.Add(srtDataTypeNameList);
            }

            dgv.DataSource = Dt;
        }

        /// <summary>
        /// セルクリック
        /// </summary>
        private void dgv_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // データのindexが取得できないセルなら何もしない
            if (e.RowIndex < 0 || !GetDataType(e.ColumnIndex, e.RowIndex, out TplSheetData.DATA_TYPE dataType))
            {
                // Header clicks have RowIndex -1, and empty cells have no type to choose.
                return;
            }

            // 再割当画面で指定のデータ型以外なら選択 何もしない
            if (IsReasgData && TplSheetData.GetProDefType(dataType) != TplSheetData.DEF_TYPE.Manual)
            {
                return;
            }

            // Closing happens only through the OK assignment at the end; earlier returns leave the
            // dialog open.
            SelDataType = dataType;

            TplSheetData.DATA_TYPE[] aryBoundsData =
            {
                TplSheetData.DATA_TYPE.Bounds_Min_X,
                TplSheetData.DATA_TYPE.Bounds_Min_Y,
                TplSheetData.DATA_TYPE.Bounds_Min_Z,
                TplSheetData.DATA_TYPE.Bounds_Max_X,
                TplSheetData.DATA_TYPE.Bounds_Max_Y,
                TplSheetData.DATA_TYPE.Bounds_Max_Z
            };

            // Bounds types appear in both the 3D solid and surface columns with one shared enum
            // value, so the clicked column picks the concrete member.
            if (aryBoundsData.Contains(SelDataType))
            {
                string strBased = Enum.GetName(typeof(TplSheetData.DATA_TYPE), SelDataType);

                // No other column holds Bounds values, so the else branch is reached only from the
                // surface column.
                if (e.ColumnIndex == GetDgvColIdx(Dt, col_Solid))
                {
                    strBased = "S3d_" + strBased;
                }
                else
                {
                    strBased = "Surf_" + strBased;
                }

                // For example Bounds_Max_Y clicked in the solid column becomes "S3d_Bounds_Max_Y"
                // and is parsed back; Enum.Parse throws if no member of that name exists.
                SelDataType = (TplSheetData.DATA_TYPE)Enum.Parse(typeof(TplSheetData.DATA_TYPE), strBased);
            }

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 選択変更された場合の処理。
        /// </summary>
        private void dgv_SelectionChanged(object sender, EventArgs e)
        {
            //選択がなくなるとResourceを使用せずに作成したセル部分にデフォルトのフォーカス色がVisualStyleRendererにより表示されるため、強制的に解除する
            dgv.ClearSelection();
        }

        /// <summary>
        /// セル内容変更後
        /// </summary>
        private void dgv_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // 非選択可能のフォントグレーに変更
            if (IsReasgData)
            {
                // 共通以外のカラムはグレー
                var nCommonIdx = GetDgvColIdx(Dt, col_Common);
                // Starts after the common column, so every type-specific column is greyed as a
                // whole in reassignment mode.
                for (int i = nCommonIdx + 1; i < dgv.Columns.Count; i++)
                {
                    for (int row = 0; row < dgv.Rows.Count; row++)
                    {
                        dgv[i, row].Style.ForeColor = Define.Clr_NotSelect;
                    }
                }

                // 行ごと対象列のデータ型を確認して、自動定義なら非選択可能色に変更する
                for (int row = 0; row < dgv.Rows.Count; row++)
                {
                    // 指定のデータ型以外はグレーに変更
                    if (!GetDataType(nCommonIdx, row, out TplSheetData.DATA_TYPE dataType) || 
                        TplSheetData.GetProDefType(dataType) != TplSheetData.DEF_TYPE.Manual)
                    {
                        // Empty common cells are greyed too, though they show no text.
                        dgv[nCommonIdx, row].Style.ForeColor = Define.Clr_NotSelect;
                    }
                }
            }
            else
            {
                // In normal mode only auto-defined common types are coloured; other cells keep the
                // default colour.
                for (int i = 0; i < Dt.Rows.Count; i++)
                {
                    ChangeFontClr_AutoDefCell(i);
                }
            }

            // カラム幅を自動調整
            dgv.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);

            // 行の高さを調整して、空白行をなくす
            dgv.AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCells);

            // フォームサイズを調整
            int nWidth = 0;
            foreach (DataGridViewColumn col in dgv.Columns)
            {
                nWidth += col.Width;
            }
            // Adds up column widths and row heights so that, with scroll bars off, all rows fit
            // exactly; the +2 and +1 leave room for the border, and every row is taken to be as
            // high as the first.
            dgv.Size = new Size(nWidth + 2, dgv.ColumnHeadersHeight + dgv.Rows[0].Height * dgv.Rows.Count + 1);
            ClientSize = dgv.Size;
        }

        /// <summary>
        /// 自動割当のフォント色を設定
        /// </summary>
        /// <returns>true:自動割当のセルならば</returns>
        private bool ChangeFontClr_AutoDefCell(int nRowIdx)
        {
            int nCommon = GetDgvColIdx(Dt, col_Common);

            // Only the common column is checked, whatever column the caller is handling.
            if (GetDataType(nCommon, nRowIdx, out TplSheetData.DATA_TYPE dataType) && 
                TplSheetData.GetProDefType(dataType) == TplSheetData.DEF_TYPE.Automatic)
            {
                // Compares before assigning so an unchanged colour is not written to the cell
                // style again.
                if (dgv[nCommon, nRowIdx].Style.ForeColor != Define.Clr_AutomaticDef)
                {
                    dgv[nCommon, nRowIdx].Style.ForeColor = Define.Clr_AutomaticDef;
                }

                // The true result tells dgv_CellMouseLeave that the blue colour has been restored
                // and the default colour must not be applied.
                return true;
            }
            return false;
        }

        // マウスがセルに入ってきた
        private void dgv_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            // データのindexが取得できず値も無しならば
            if (e.ColumnIndex < 0 || e.RowIndex < 0 ||
                dgv[e.ColumnIndex, e.RowIndex].Value == null || 
                !GetDataType(e.ColumnIndex, e.RowIndex, out TplSheetData.DATA_TYPE dataType))
            {
                return;
            }

            // Non-Manual cells get no hover colours in reassignment mode, so they do not look
            // clickable.
            if (IsReasgData && TplSheetData.GetProDefType(dataType) != TplSheetData.DEF_TYPE.Manual)
            {
                return;
            }

            // セルの背景色を変える
            dgv[e.ColumnIndex, e.RowIndex].Style.BackColor = dgv.DefaultCellStyle.SelectionBackColor;
            // Selection colours are borrowed as the hover highlight because real selection is
            // always cleared by dgv_SelectionChanged.
            dgv[e.ColumnIndex, e.RowIndex].Style.ForeColor = dgv.DefaultCellStyle.SelectionForeColor;

        }

        // マウスがセルの外に出て行った
        private void dgv_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // データのindexが取得できないならば
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
            {
                return;
            }

            // The background is always restored, even for empty or unselectable cells, since every
            // hover highlight is a background change.
            dgv[e.ColumnIndex, e.RowIndex].Style.BackColor = dgv.DefaultCellStyle.BackColor;

            if (IsReasgData)
            {
                // Empty cells keep their font colour unchanged.
                if (GetDataType(e.ColumnIndex, e.RowIndex, out TplSheetData.DATA_TYPE dataType))
                {
                    if (TplSheetData.GetProDefType(dataType) == TplSheetData.DEF_TYPE.Manual)
                    {
                        if (dgv[e.ColumnIndex, e.RowIndex].Style.ForeColor != dgv.DefaultCellStyle.ForeColor)
                        {
                            dgv[e.ColumnIndex, e.RowIndex].Style.ForeColor = dgv.DefaultCellStyle.ForeColor;
                        }
                    }
                    else
                    {
                        // Puts back the grey from DataBindingComplete in case the hover had
                        // changed it.
                        if (dgv[e.ColumnIndex, e.RowIndex].Style.ForeColor != Define.Clr_NotSelect)
                        {
                            dgv[e.ColumnIndex, e.RowIndex].Style.ForeColor = Define.Clr_NotSelect;
                        }
                    }
                }
            }
            else
            {
                // 共通選択肢画面の場合
                if (e.ColumnIndex != GetDgvColIdx(Dt, col_Common) || !ChangeFontClr_AutoDefCell(e.RowIndex))
                {
                    // Applies the default colour unless this is a common cell that
                    // ChangeFontClr_AutoDefCell just set to the automatic-definition blue.
                    if (dgv[e.ColumnIndex, e.RowIndex].Style.ForeColor != dgv.DefaultCellStyle.ForeColor)
                    {
                        dgv[e.ColumnIndex, e.RowIndex].Style.ForeColor = dgv.DefaultCellStyle.ForeColor;
                    }
                }
            }
        }

        /// <summary>
        /// 指定セルの割当データを取得して、指定の型に代入する
        /// </summary>
        private bool GetDataType(int nColIdx, int nRowIdx, out TplSheetData.DATA_TYPE dataType)
        {
            // Text is only a placeholder; callers must check the return value before using
            // dataType.
            dataType = TplSheetData.DATA_TYPE.Text;
            // Indexes the jagged array with row first, then column; the indexes must lie inside
            // the array, and each inner array holds six entries.
            if (Define.AryDataTypes[nRowIdx][nColIdx] != null)
            {
                dataType = (TplSheetData.DATA_TYPE)Define.AryDataTypes[nRowIdx][nColIdx];
                return true;
            }
            return false;
        }

        /// <summary>
        /// 定数クラス
        /// </summary>
        private static class Define
        {
            /// <summary>
            /// Rows are the choices shown top to bottom and columns follow the grid column order;
            /// null marks an empty cell, and the ten rows give the grid its ten lines.
            /// </summary>
            public static TplSheetData.DATA_TYPE?[][] AryDataTypes { get; } =
            {
                new TplSheetData.DATA_TYPE?[] { TplSheetData.DATA_TYPE.Text, TplSheetData.DATA_TYPE.Bounds_Min_X, TplSheetData.DATA_TYPE.BlkRef_Posi_X, TplSheetData.DATA_TYPE.Bounds_Min_X, TplSheetData.DATA_TYPE.Poly_Area, TplSheetData.DATA_TYPE.Line_StartPoint_X },
                new TplSheetData.DATA_TYPE?[] { TplSheetData.DATA_TYPE.Num, TplSheetData.DATA_TYPE.Bounds_Min_Y, TplSheetData.DATA_TYPE.BlkRef_Posi_Y, TplSheetData.DATA_TYPE.Bounds_Min_Y, TplSheetData.DATA_TYPE.Poly_Length, TplSheetData.DATA_TYPE.Line_StartPoint_Y },
                new TplSheetData.DATA_TYPE?[] { TplSheetData.DATA_TYPE.ExternalRef, TplSheetData.DATA_TYPE.Bounds_Min_Z, TplSheetData.DATA_TYPE.BlkRef_Posi_Z, TplSheetData.DATA_TYPE.Bounds_Min_Z, null, TplSheetData.DATA_TYPE.Line_StartPoint_Z },
                new TplSheetData.DATA_TYPE?[] { TplSheetData.DATA_TYPE.Folder, TplSheetData.DATA_TYPE.Bounds_Max_X, TplSheetData.DATA_TYPE.BlkRef_Name, TplSheetData.DATA_TYPE.Bounds_Max_X, null, TplSheetData.DATA_TYPE.Line_EndPoint_X },
                new TplSheetData.DATA_TYPE?[] { TplSheetData.DATA_TYPE.ObjId, TplSheetData.DATA_TYPE.Bounds_Max_Y, TplSheetData.DATA_TYPE.BlkRef_Rote, TplSheetData.DATA_TYPE.Bounds_Max_Y, null, TplSheetData.DATA_TYPE.Line_EndPoint_Y },
                new TplSheetData.DATA_TYPE?[] { TplSheetData.DATA_TYPE.ObjType, TplSheetData.DATA_TYPE.Bounds_Max_Z, null, TplSheetData.DATA_TYPE.Bounds_Max_Z, null, TplSheetData.DATA_TYPE.Line_EndPoint_Z },
                new TplSheetData.DATA_TYPE?[] { TplSheetData.DATA_TYPE.Hndl, TplSheetData.DATA_TYPE.S3d_Volume, null, TplSheetData.DATA_TYPE.Surf_Type, null, TplSheetData.DATA_TYPE.Line_Length },
                new TplSheetData.DATA_TYPE?[] { TplSheetData.DATA_TYPE.Lyr, TplSheetData.DATA_TYPE.S3d_Centroid_X, null,null,null,null },
                new TplSheetData.DATA_TYPE?[] { TplSheetData.DATA_TYPE.Clr, TplSheetData.DATA_TYPE.S3d_Centroid_Y,null,null,null,null },
                new TplSheetData.DATA_TYPE?[] { null, TplSheetData.DATA_TYPE.S3d_Centroid_Z, null,null,null,null }
            };

            /// <summary>
            /// フォント変更用の色
            /// </summary>
            public static Color Clr_AutomaticDef { get; } = Color.Blue;
            /// <summary>
            /// Grey font for cells that cannot be chosen in reassignment mode.
            /// </summary>
            public static Color Clr_NotSelect { get; } = Color.LightGray;
        }
    }
}
