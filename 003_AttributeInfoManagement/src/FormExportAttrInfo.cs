/*
 * Shows a dialog where the user picks which property set definitions to export and names the
 * output Excel file. The caller passes in the document folder and the definition names. When the
 * user confirms, btn_Export_Click validates the input, builds the full path inside that folder and
 * publishes the result through ExportPath and SelProSetDefNames. The helper buttons only change
 * the check marks in the list. The caller should read the results only after the dialog returns
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AttributeInfoManagement
{
    public partial class FormExportAttrInfo : Form
    {
        /// <summary>
        /// Folder that the output file name is joined to. It is set once in the constructor and
        /// read again in btn_Export_Click.
        /// </summary>
        readonly string DocDir = null;

        /// <summary>
        /// Stays null until an export is confirmed, so a cancelled or failed dialog leaves it null.
        /// </summary>
        public List<string>? SelProSetDefNames { get; private set; } = null;
        public string ExportPath { get; private set; } = "";

        /// <summary>
        /// 重複データをまとめるか
        /// </summary>
        public bool Deduplication
        { get { return chk_Deduplication.Checked; } }
        /// <summary>
        /// 定義の順序を使用する
        /// </summary>
        public bool UseDisplayOrder
        {
            // The option group is hidden in the designer, so this keeps its designer default
            // (checked) unless code changes it.
            get
            {
                return chk_UseDisplayOrder.Checked;
            }
        }

        public FormExportAttrInfo(string strDocDir, string[] strProSetDefNames)
        {
            InitializeComponent();
            DocDir = strDocDir;

            foreach (var item in strProSetDefNames)
            {
                // Every definition starts unchecked, so the user must pick at least one before
                // export succeeds.
                ckl_Defs.Items.Add(item, false);
            }
            // Appends the shared title suffix to the designer's title text.
            this.Text += Common.PubDefine.C3DVer_FormTitle;
        }

        private void btn_Export_Click(object sender, EventArgs e)
        {
            try
            {
                // The finally block resets the cursor on every early return and on exceptions.
                Cursor.Current = Cursors.WaitCursor;

                string strMsg = "";

                // Stops here while nothing is checked. No output properties have been set yet.
                if (ckl_Defs.CheckedItems.Count < 1)
                {
                    Common.ShowErrMsg("出力対象のプロパティセット定義を1つ以上選択してください。", this, Common.PubDefine.C3DMessageBoxTitle);
                    return;
                }

                var proSetDefNames = new List<string>();
                foreach (var item in ckl_Defs.CheckedItems)
                {
                    // Items were added as strings in the constructor, so the cast gives each name
                    // back in list order.
                    proSetDefNames.Add(item as string);
                }

                var inputFileName = txt_FileName.Text;
                if (string.IsNullOrEmpty(inputFileName))
                {
                    Common.ShowErrMsg("出力ファイル名が空欄です。", this, Common.PubDefine.C3DMessageBoxTitle);
                    return;
                }

                if (!Common.CheckPathChar(inputFileName, out strMsg))
                {
                    Common.ShowErrMsg(strMsg, this, Common.PubDefine.C3DMessageBoxTitle);
                    return;
                }

                // Adds .xlsx when there is no extension or IsExcel rejects it. For example,
                // "report" becomes "report.xlsx", and a rejected "report.txt" becomes
                // "report.txt.xlsx".
                if (string.IsNullOrEmpty(System.IO.Path.GetExtension(inputFileName))
                    || !Common.IsExcel(inputFileName))
                {
                    inputFileName += ".xlsx";
                }

                // Only the return codes -1 and 0 abort with an error. Any other value lets
                // exportPath go on to the checks below.
                int nRtn = Common.TryCombine(DocDir, inputFileName, out string exportPath, false);

                switch (nRtn)
                {
                    case -1:
                        Common.ShowErrMsg("出力ファイルパスの作成に失敗しました。\r\n出力ファイル名を変更してください。", this, Common.PubDefine.C3DMessageBoxTitle);
                        return;
                    case 0:
                        Common.ShowErrMsg($"出力ファイルパス[{exportPath}]の文字数が制限値を超えています。\r\n出力ファイル名を変更してください。", this, Common.PubDefine.C3DMessageBoxTitle);
                        return;
                    default:
                        break;
                }

                // The two checks run in order and share strMsg, so the message shown is the one
                // from whichever check failed first.
                if (!Common.CheckExcelPathLength(exportPath, out strMsg)
                    || !Common.IsValidFileNameOnOneDrive(exportPath, out strMsg))
                {
                    Common.ShowErrMsg($"{strMsg}\r\n出力ファイル名を変更してください。", this, Common.PubDefine.C3DMessageBoxTitle);
                    return;
                }

                // A folder with the target name would block writing the file, so the user is asked
                // for another name.
                if (System.IO.Directory.Exists(exportPath))
                {
                    Common.ShowErrMsg($"同名のフォルダーが存在します。\r\n出力ファイル名を変更してください。", this, Common.PubDefine.C3DMessageBoxTitle);
                    return;
                }

                if (System.IO.File.Exists(exportPath))
                {
                    // The default button is No, so pressing Enter does not overwrite an existing
                    // file.
                    if (DialogResult.Yes != MessageBox.Show(this, "[" + exportPath + "]は既に存在します。上書きしますか？",
                    "確認", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2))
                    {
                        return;
                    }

                    //ファイルをロックされていないか確認
                    if (!ExcelIO.CheckFileOpen(exportPath, out strMsg))
                    {
                        Common.ShowErrMsg(strMsg, this, Common.PubDefine.C3DMessageBoxTitle);
                        return;
                    }
                }

                // The results are assigned only after every check has passed. Setting DialogResult
                // then closes the modal dialog with OK.
                ExportPath = exportPath;
                SelProSetDefNames = proSetDefNames;
                DialogResult = DialogResult.OK;
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, Common.PubDefine.C3DMessageBoxTitle);
                // An unexpected error closes the dialog as cancelled, leaving ExportPath empty and
                // SelProSetDefNames null.
                DialogResult = DialogResult.Cancel;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void btn_CheckAll_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Indexes from 0 to Items.Count - 1. An empty list does nothing.
                for (int i = 0; i < ckl_Defs.Items.Count; i++)
                {
                    ckl_Defs.SetItemChecked(i, true);
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, Common.PubDefine.C3DMessageBoxTitle);
                DialogResult = DialogResult.Cancel;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void btn_UncheckAll_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                for (int i = 0; i < ckl_Defs.Items.Count; i++)
                {
                    ckl_Defs.SetItemChecked(i, false);
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, Common.PubDefine.C3DMessageBoxTitle);
                DialogResult = DialogResult.Cancel;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void btn_Invert_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                for (int i = 0; i < ckl_Defs.Items.Count; i++)
                {
                    // Flips each item's state separately, so checked and unchecked items swap.
                    if (ckl_Defs.GetItemChecked(i))
                    {
                        ckl_Defs.SetItemChecked(i, false);
                    }
                    else
                    {
                        ckl_Defs.SetItemChecked(i, true);
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, Common.PubDefine.C3DMessageBoxTitle);
                DialogResult = DialogResult.Cancel;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// サイズ固定
        /// 封じ込み固定
        /// </summary>
        private void FormExportAttrInfo_Load(object sender, EventArgs e)
        {
            // Setting the minimum and maximum size to the current size, together with a fixed
            // border, stops the user from resizing the dialog.
            this.MaximumSize = this.Size;
            this.MinimumSize = this.Size;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }
    }
}
