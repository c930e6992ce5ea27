/*
 * Edits the per-column link settings for one drawing file. The constructor adds one grid row for
 * each distinct column name. It uses the saved LnkInfoData for that drawing and column when one
 * exists, and otherwise a default that turns the alternate name on. When OK is pressed,
 * btn_OK_Click reads every row back into DictUniqueNameAndLnkData and merges those entries into
 * the loaded list as LnkInfoDatas_ALL. If the dialog is cancelled, both properties stay null.
 */
using AttributeInfoViewer.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    /// <summary>
    /// リンク生成情報編集画面
    /// </summary>
    public partial class FormSetLinkInfo : Form
    {
        #region プロパティ
        /// <summary>
        /// リンク設定情報ファイルに出力する全リンク設定情報（他の図面ファイルの設定を含む。OK時のみ値あり）
        /// </summary>
        public List<LnkInfoData> LnkInfoDatas_ALL { get; private set; } = null;

        /// <summary>
        /// リンク作成対象列のユーザー列名とリンク設定情報（OK時のみ値あり）
        /// </summary>
        public Dictionary<string, LnkInfoData> DictUniqueNameAndLnkData { get; private set; } = null;

        /// <summary>
        /// 読み込んだ全リンク設定情報
        /// </summary>
        private List<LnkInfoData> LnkInfoDatas { get; }

        /// <summary>
        /// 図面ファイル名
        /// </summary>
        private string DocFileName { get; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="userColNames">リンク作成対象列のユーザー列名リスト</param>
        /// <param name="lnkInfoDatas">リンク設定情報ファイルから読み込んだリンク設定情報</param>
        /// <param name="docFileName">図面ファイル名</param>
        /// <param name="lnkInfoPath">リンク設定情報ファイルパス</param>
        public FormSetLinkInfo(List<string> userColNames, List<LnkInfoData> lnkInfoDatas, string docFileName, string lnkInfoPath)
        {
            InitializeComponent();
            this.Text += Common.PubDefine.NWVer_FormTitle;

            LnkInfoDatas = lnkInfoDatas;
            DocFileName = docFileName;
            txt_LnkInfoPath.Text = lnkInfoPath;
            // Adds the combo items in the order link, label. A row's category text must match one
            // of these strings to display.
            col_Category.Items.Add(LnkInfoData.ConvToCategory(LnkInfoData.CATEGORY.Lnk));
            col_Category.Items.Add(LnkInfoData.ConvToCategory(LnkInfoData.CATEGORY.Lbl));

            // Distinct prevents duplicate column names from producing two rows, which would make
            // the dictionary Add in btn_OK_Click throw on the repeated key.
            foreach (string strUniqueName in userColNames.Distinct())
            {
                //保存済みの設定がなければ、別名を付加する初期設定
                LnkInfoData lnkInfoData = lnkInfoDatas.FirstOrDefault(l => l.FileName == docFileName && l.UniqueName == strUniqueName) ??
                    new LnkInfoData { FileName = docFileName, UniqueName = strUniqueName, OtherName = strUniqueName, Chk_OtherName = true };

                // Cell values follow the column order: unique name, alias, the five check flags,
                // then the category text.
                dgv_LnkInfo.Rows.Add(strUniqueName, lnkInfoData.OtherName, lnkInfoData.Chk_OtherName, lnkInfoData.Chk_Path,
                    lnkInfoData.Chk_Lnk, lnkInfoData.Chk_Extension, lnkInfoData.Default, LnkInfoData.ConvToCategory(lnkInfoData.Category));
            }
        }
        #endregion

        #region イベント処理
        /// <summary>
        /// OKボタン押下処理
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            // EndEdit commits a cell that is still being edited, so an alias typed or a box ticked
            // just before pressing OK is included.
            dgv_LnkInfo.EndEdit();

            DictUniqueNameAndLnkData = new Dictionary<string, LnkInfoData>();
            foreach (DataGridViewRow row in dgv_LnkInfo.Rows)
            {
                // The unique-name column is read-only and always filled by the constructor, so it
                // is read without a null check.
                string strUniqueName = row.Cells[col_UniqueName.Index].Value.ToString();
                string strOtherName = row.Cells[col_OtherName.Index].Value?.ToString();
                // Below, true.Equals(value) turns a null or non-boolean check cell into false
                // instead of failing on a cast.
                DictUniqueNameAndLnkData.Add(strUniqueName, new LnkInfoData
                {
                    FileName = DocFileName,
                    UniqueName = strUniqueName,
                    //別名が空欄の場合は一意名
                    OtherName = string.IsNullOrEmpty(strOtherName) ? strUniqueName : strOtherName,
                    Chk_OtherName = true.Equals(row.Cells[col_ChkOtherName.Index].Value),
                    Chk_Path = true.Equals(row.Cells[col_ChkPath.Index].Value),
                    Chk_Lnk = true.Equals(row.Cells[col_ChkLnk.Index].Value),
                    Chk_Extension = true.Equals(row.Cells[col_ChkExtension.Index].Value),
                    Default = true.Equals(row.Cells[col_Default.Index].Value),
                    Category = LnkInfoData.ConvToCategory(row.Cells[col_Category.Index].Value?.ToString())
                });
            }

            //他の図面ファイル・対象外の列の設定はそのまま残し、表示している設定で更新
            LnkInfoDatas_ALL = LnkInfoDatas.Where(l => l.FileName != DocFileName || !DictUniqueNameAndLnkData.ContainsKey(l.UniqueName)).ToList();
            // This drawing's displayed columns were filtered out above, so appending them replaces
            // each one exactly once, at the end of the list. For example, saved [A.dwg:X, B.dwg:X]
            // with row X shown for A.dwg becomes [B.dwg:X, new A.dwg:X].
            LnkInfoDatas_ALL.AddRange(DictUniqueNameAndLnkData.Values);
        }
        #endregion
    }
}
