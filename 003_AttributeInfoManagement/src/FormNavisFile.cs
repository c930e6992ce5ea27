/*
 * Lets the user build a list of check-file paths to import. The constructor picks the folder the
 * file dialog opens in, Add appends picked files that are not yet listed, Remove drops the
 * selected rows, and OK accepts only when at least one path is listed. CfmPaths and the list box
 * hold the same paths in the same order, so an index in one refers to the same file in the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AttributeInfoManagement
{
    /// <summary>
    /// 確認ファイル選択画面
    /// </summary>
    /// <remarks>
    /// Navisworksプラグインで出力した確認ファイル（Excel）を選択する。
    /// 取り込みで不備があった場合は、選択を保持したまま再表示される。
    /// </remarks>
    public partial class FormNavisFile : Form
    {
        /// <summary>
        /// 選択された確認ファイルパス
        /// </summary>
        public List<string> CfmPaths { get; } = new List<string>();

        /// <summary>
        /// ファイル選択ダイアログの初期フォルダー（確認ファイルフォルダー、なければ図面のフォルダー）
        /// </summary>
        private string InitDir { get; } = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="xmlData">属性管理情報（確認ファイルの内容確認は取り込み時に行うため、選択では使用しない）</param>
        /// <param name="tDocInfo">図面ファイルパス、図面のフォルダーパス</param>
        /// <param name="strAbortMsg">中止メッセージ（null・空欄：継続、それ以外：メッセージを表示して中止）</param>
        public FormNavisFile(XmlData xmlData, (string docPath, string docDir) tDocInfo, out string strAbortMsg)
        {
            InitializeComponent();

            //フォームのタイトルにバージョン表示
            Text += Common.PubDefine.C3DVer_FormTitle;

            // 確認ファイルフォルダー（<図面名>確認ファイル）のパス取得
            if (!ExcelIO.GetFileFolderPath(tDocInfo.docDir, Path.GetFileName(tDocInfo.docPath), out string strCfmDir, out strAbortMsg))
            {
                // On failure the lookup's message gets one more line and the constructor returns
                // early, leaving InitDir empty; a non-empty strAbortMsg tells the caller to show
                // it and stop.
                strAbortMsg += "\r\n確認ファイルを選択できません。";
                return;
            }
            // When the check folder does not exist yet, the dialog starts in the drawing's folder
            // instead.
            InitDir = Directory.Exists(strCfmDir) ? strCfmDir : tDocInfo.docDir;
        }

        #region イベント
        /// <summary>
        /// 追加ボタンクリック
        /// </summary>
        private void btn_Add_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Common.SelectExcelFiles(this, InitDir, "確認ファイルを選択してください。", out string[] strPaths)) return;

                // 選択済みのファイルは追加しない
                foreach (string strPath in strPaths.Where(p => !CfmPaths.Contains(p)))
                {
                    // The filter runs as each path is enumerated, so a path repeated within one
                    // selection is also added only once. Paths are compared as exact strings, so
                    // paths that differ only in letter case are both kept.
                    CfmPaths.Add(strPath);
                    lst_CfmPath.Items.Add(strPath);
                }
            }
            catch
            {
                Common.ShowErrMsg("確認ファイルの選択中にエラーが発生しました。", this);
            }
        }

        /// <summary>
        /// 削除ボタンクリック
        /// </summary>
        private void btn_Remove_Click(object sender, EventArgs e)
        {
            // 後ろから削除してインデックスをずらさない
            foreach (int nIndex in lst_CfmPath.SelectedIndices.Cast<int>().OrderByDescending(i => i).ToList())
            {
                // Removing the same index from both lists keeps them aligned; with rows 1 and 3
                // selected, row 3 is removed first, then row 1.
                CfmPaths.RemoveAt(nIndex);
                lst_CfmPath.Items.RemoveAt(nIndex);
            }
        }

        /// <summary>
        /// ＯＫボタンクリック
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            if (CfmPaths.Count < 1)
            {
                Common.ShowErrMsg("確認ファイルが選択されていません。", this);
                return;
            }
            // Setting DialogResult closes the modal dialog and hands OK back to the caller.
            DialogResult = DialogResult.OK;
        }
        #endregion
    }
}
