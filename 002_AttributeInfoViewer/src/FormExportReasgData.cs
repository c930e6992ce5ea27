/*
 * Collects the export settings: a control file name, which defaults to the drawing's file name,
 * and a list of check workbooks picked by the user. The add and delete buttons edit that list. The
 * export button validates the input, builds the output folder, the control path and a map from
 * each check file to its output path, and only then publishes them through the read-only
 * properties and sets OK. Each validation failure shows a message and leaves the dialog open with
 * nothing published.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    /// <summary>
    /// 再付与データ出力設定画面
    /// </summary>
    public partial class FormExportReasgData : Form
    {
        #region プロパティ
        /// <summary>
        /// 再付与データ出力先フォルダーパス（OK時のみ値あり。出力時に既存のフォルダーは削除される）
        /// </summary>
        public string ExportDir { get; private set; } = "";

        /// <summary>
        /// 出力するコントロールファイルパス（OK時のみ値あり）
        /// </summary>
        public string CtrlPath { get; private set; } = "";

        /// <summary>
        /// 確認ファイルパスと出力する属性情報ファイルパス（OK時のみ値あり）
        /// </summary>
        public Dictionary<string, string> DictCheckAndInfoPath { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// 図面ファイルのディレクトリパス
        /// </summary>
        private string DocDir { get; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="docPath">図面ファイルパス</param>
        /// <param name="initialReasgDir">再付与用データセットフォルダーパス</param>
        public FormExportReasgData(string docPath, string initialReasgDir)
        {
            InitializeComponent();
            this.Text += Common.PubDefine.NWVer_FormTitle;
            // DocDir is used only as the starting folder of the check-file picker; the drawing's
            // name without extension becomes the default control name, e.g. Plan.nwd gives Plan.
            DocDir = Path.GetDirectoryName(docPath);
            txt_ReasgDir.Text = initialReasgDir;
            txt_CtrlName.Text = Path.GetFileNameWithoutExtension(docPath);
        }
        #endregion

        #region イベント処理
        /// <summary>
        /// 確認ファイル追加ボタン押下処理
        /// </summary>
        private void btn_AddCheck_Click(object sender, EventArgs e)
        {
            // A cancelled picker returns without changing the list.
            if (!Common.SelectExcelFile(this, DocDir, "確認ファイルを選択してください。", out string strCheckPath))
            {
                return;
            }
            // The path characters and the Excel path length of the source file are checked before
            // it is listed, and the first failing check supplies the message.
            if (!Common.CheckPathChar(strCheckPath, out string strErrMsg, false, true) || !Common.CheckExcelPathLength(strCheckPath, out strErrMsg))
            {
                Common.ShowErrMsg(strErrMsg, this, "エラー");
                return;
            }
            //属性情報ファイル名は確認ファイル名とするため、同名の確認ファイルは追加できない
            if (lst_Check.Items.Cast<string>().Any(p => Path.GetFileName(p) == Path.GetFileName(strCheckPath)))
            {
                Common.ShowErrMsg("同名の確認ファイル[" + Path.GetFileName(strCheckPath) + "]が追加されています。", this, "エラー");
                return;
            }
            // Because same-named files are rejected above, the list never holds two paths with the
            // same file name, so the export's dictionary keys and output paths stay distinct.
            lst_Check.Items.Add(strCheckPath);
        }

        /// <summary>
        /// 確認ファイル削除ボタン押下処理
        /// </summary>
        private void btn_DeleteCheck_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and the button then does nothing.
            if (lst_Check.SelectedIndex > -1)
            {
                lst_Check.Items.RemoveAt(lst_Check.SelectedIndex);
            }
        }

        /// <summary>
        /// 出力ボタン押下処理
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            //入力不備の場合は画面を閉じない
            this.DialogResult = DialogResult.None;

            // The checks run in order (empty name, invalid file-name characters, empty check
            // list), and the first failure ends the click.
            string strCtrlName = txt_CtrlName.Text;
            string strErrMsg;
            if (string.IsNullOrEmpty(strCtrlName))
            {
                Common.ShowErrMsg("コントロールファイル名が空欄です。", this, "エラー");
                return;
            }
            if (!Common.CheckFileNameChar(strCtrlName, out strErrMsg, false, false))
            {
                Common.ShowErrMsg("コントロールファイル名" + strErrMsg, this, "エラー");
                return;
            }
            if (lst_Check.Items.Count < 1)
            {
                Common.ShowErrMsg("確認ファイルが追加されていません。", this, "エラー");
                return;
            }

            //コントロールファイル・属性情報ファイルは、コントロールファイル名のフォルダーに出力
            string strExportDir = Path.Combine(txt_ReasgDir.Text, strCtrlName);
            string strCtrlPath = Path.Combine(strExportDir, strCtrlName + ".xlsx");
            // Each check file maps to a file of the same name inside the export folder; e.g. with
            // folder D:\Out and control name Ctrl, C:\x\Check1.xlsx maps to
            // D:\Out\Ctrl\Check1.xlsx.
            Dictionary<string, string> dictCheckAndInfoPath = lst_Check.Items.Cast<string>().ToDictionary(p => p, p => Path.Combine(strExportDir, Path.GetFileName(p)));
            // A check file named like the control file, such as Ctrl.xlsx in that example, would
            // map to the control file's own path, so it is refused.
            if (dictCheckAndInfoPath.ContainsValue(strCtrlPath))
            {
                Common.ShowErrMsg("コントロールファイル名と同名の確認ファイルは出力できません。", this, "エラー");
                return;
            }
            // Prepend puts the control path first, so its length is checked before the output
            // files.
            foreach (string strPath in dictCheckAndInfoPath.Values.Prepend(strCtrlPath))
            {
                if (!Common.CheckExcelPathLength(strPath, out strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg + "\r\n再付与データを出力できません。", this, "エラー");
                    return;
                }
            }
            // An existing folder needs a Yes to go on, and No leaves the dialog open. The folder
            // is not deleted here; it is only reported through ExportDir.
            if (Directory.Exists(strExportDir) &&
                MessageBox.Show(this, "出力先フォルダー[" + strExportDir + "]は既に存在します。\r\nフォルダーを削除して出力しますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            // The properties are assigned only after every check has passed, so they hold values
            // only when the result is OK.
            ExportDir = strExportDir;
            CtrlPath = strCtrlPath;
            DictCheckAndInfoPath = dictCheckAndInfoPath;
            this.DialogResult = DialogResult.OK;
        }
        #endregion
    }
}
