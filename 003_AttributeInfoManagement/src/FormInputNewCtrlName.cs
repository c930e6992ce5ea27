/*
 * Asks for the name of a new control file, or for a new name when the caller passes an original
 * file name for a save-as. On OK, the name gets an extension if needed and passes several checks.
 * It must not match a reserved name or, for a save-as, the original name. It is then joined to
 * CurDir, and the result is published in NewCtrlPath with DialogResult.OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace AttributeInfoManagement
{
    public partial class FormInputNewCtrlName : Form
    {
        /// <summary>
        /// Folder that the entered file name is joined to.
        /// </summary>
        readonly string CurDir = "";

        public string NewCtrlPath { get; private set; } = "";

        /// <summary>
        /// 別名保存か
        /// </summary>
        private bool IsAnotherSave
        { get { return !string.IsNullOrEmpty(CtrlFileName_Ori); } }

        /// <summary>
        /// (別名保存時のみ値あり)元のコントロールファイル名
        /// </summary>
        private string CtrlFileName_Ori { get; } = "";

        /// <summary>
        /// Names the user may not choose. They are compared without regard to case in btn_OK_Click.
        /// </summary>
        string[] InvalidNames { get; set; } = null;

        public FormInputNewCtrlName(string strCurDir, string[] strInvalidNames, string strCtrlFileName_Ori = "")
        {
            InitializeComponent();

            this.CurDir = strCurDir;
            this.InvalidNames = strInvalidNames;
            this.CtrlFileName_Ori = strCtrlFileName_Ori;

            // A non-empty original name switches the dialog into save-as mode, which changes the
            // title and how the extension is added.
            if (IsAnotherSave)
            {
                this.Text = "別名保存時のコントロールファイル名を入力";
            }
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txt_CtrlFileName.Text))
                {
                    Common.ShowErrMsg("コントロールファイル名が空欄です。", this, Common.PubDefine.C3DMessageBoxTitle);
                    txt_CtrlFileName.Focus();
                    return;
                }
                // The extension is written back into the text box, so the user sees the final
                // name. In save-as mode the original's extension is reused: with an original of
                // "a.xlsm", an entry of "b" becomes "b.xlsm".
                if (!Common.IsExcel(txt_CtrlFileName.Text))
                {
                    if (IsAnotherSave)
                    {
                        txt_CtrlFileName.Text += System.IO.Path.GetExtension(CtrlFileName_Ori);
                    }
                    else
                    {
                        txt_CtrlFileName.Text += ".xlsx";
                    }
                }


                if (!Common.CheckFileNameChar(txt_CtrlFileName.Text, out string strMsg))
                {
                    Common.ShowErrMsg("コントロールファイル名" + strMsg, this, Common.PubDefine.C3DMessageBoxTitle);
                    txt_CtrlFileName.Focus();
                    return;
                }

                // The comparison ignores letter case, so a name that differs only in letter case is
                // treated as matching.
                if (InvalidNames.Contains(txt_CtrlFileName.Text, StringComparer.OrdinalIgnoreCase)
                    || (IsAnotherSave && string.Equals(CtrlFileName_Ori, txt_CtrlFileName.Text, StringComparison.OrdinalIgnoreCase)))
                {
                    strMsg = "下記のファイル・フォルダー名は、新規コントロールファイル名として使用できません。\r\n" +
                        "新規コントロールファイル名を変更してください。\r\n";

                    // The error lists the original name first in save-as mode, then every reserved
                    // name, so the user can see all names that are not allowed.
                    if (IsAnotherSave)
                    {
                        strMsg += "\r\n・" + CtrlFileName_Ori;
                    }

                    foreach (string temp in InvalidNames)
                    {
                        strMsg += "\r\n・" + temp;
                    }
                    Common.ShowErrMsg(strMsg, this, Common.PubDefine.C3DMessageBoxTitle);
                    return;
                }

                // Only the return codes -1 and 0 abort. Any other value continues with ctrlPath.
                int nRtn = Common.TryCombine(CurDir, txt_CtrlFileName.Text, out string ctrlPath, false);
                switch (nRtn)
                {
                    case -1:
                        Common.ShowErrMsg("新規コントロールファイルの絶対パスの取得に失敗しました。\r\n新規コントロールファイル名を変更してください。", this, Common.PubDefine.C3DMessageBoxTitle);
                        return;
                    case 0:
                        Common.ShowErrMsg($"新規コントロールファイルパス[{ctrlPath}]の文字数が制限値を超えています。\r\n新規コントロールファイル名を変更してください。", this, Common.PubDefine.C3DMessageBoxTitle);
                        return;
                    default:
                        break;
                }

                // The checks run in order and share strMsg, so the message shown is the one from
                // the first check that fails.
                if (!Common.CheckExcelPathLength(ctrlPath, out strMsg)
                    || !Common.IsValidFileNameOnOneDrive(ctrlPath, out strMsg))
                {
                    Common.ShowErrMsg($"{strMsg}\r\nコントロールファイル名を変更してください。", this, Common.PubDefine.C3DMessageBoxTitle);
                    return;
                }

                if (System.IO.Directory.Exists(ctrlPath))
                {
                    Common.ShowErrMsg($"同名のフォルダーが存在します。\r\nコントロールファイル名を変更してください。", this, Common.PubDefine.C3DMessageBoxTitle);
                    return;
                }

                // NewCtrlPath is set only here, so it stays empty unless the dialog returns OK.
                NewCtrlPath = ctrlPath;
                DialogResult = DialogResult.OK;
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, Common.PubDefine.C3DMessageBoxTitle);
                // Unexpected errors end the dialog with Abort, which the caller can tell apart
                // from a user Cancel.
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// サイズ固定
        /// 封じ込み固定
        /// </summary>
        private void FormInputNewCtrlName_Load(object sender, EventArgs e)
        {
            // Locks the dialog at the size it has when it loads.
            this.MaximumSize = this.Size;
            this.MinimumSize = this.Size;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }
    }
}
