/*
 * Shows a modal dialog that lists property set definition names in a checked list and lets the
 * user pick one of three actions: delete the definitions, delete objects' property sets, or clear
 * their values. The constructor fills the list, and the Load handler fixes the window size. The OK
 * handler checks that at least one name is checked. It then publishes the choice through
 * SelProSetDefNames and SelTargetToClear and closes the dialog with OK. The caller should read
 * those properties only after an OK result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace AttributeInfoManagement
{
    /// <summary>
    /// プロパティセット定義の削除、クリアフォーム表示クラスです。
    /// </summary>
    public class FormMngAttrInfo : Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btn_CheckAll;
        private System.Windows.Forms.Button btn_UncheckAll;
        private System.Windows.Forms.Button btn_Invert;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rdo_ClearVal;
        private System.Windows.Forms.RadioButton rdo_DeleteProSet;
        private System.Windows.Forms.RadioButton rdo_DeleteDef;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;

        System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 選択されたプロパティセット定義名リスト
        /// </summary>
        public List<string> SelProSetDefNames { get; private set; } = null;
        private System.Windows.Forms.CheckedListBox ckl_Defs;
        /// <summary>
        /// 削除、クリア対象
        /// </summary>
        public TargetToClear SelTargetToClear { get; private set; } = TargetToClear.Defs;
        /// <summary>
        /// 削除、クリア対象
        /// </summary>
        public enum TargetToClear
        {
            /// <summary>
            /// 定義
            /// </summary>
            Defs,
            /// <summary>
            /// オブジェクトのプロパティセット
            /// </summary>
            ProSets,
            /// <summary>
            /// オブジェクトのプロパティセットの値
            /// </summary>
            ProVals
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormMngAttrInfo(List<string> strProSetDefNames)
        {
            InitializeComponent();
            // Items are added in the given order, and duplicate names become separate entries.
            foreach (string s in strProSetDefNames)
            {
                ckl_Defs.Items.Add(s);
            }
            //横スクロールバーを表示させるための設定
            int intMaxWidth = 0;
            // A CheckedListBox shows a horizontal scrollbar only when HorizontalExtent is set. The
            // widest name is measured in the list's font. For example, a 250-pixel name gives an
            // extent of 270.
            using (Graphics g = ckl_Defs.CreateGraphics())
            {
                foreach (string s in strProSetDefNames)
                {
                    int intWidth = (int)g.MeasureString(s, ckl_Defs.Font).Width;
                    if (intWidth > intMaxWidth) intMaxWidth = intWidth;
                }
            }
            // With an empty name list the extent is just 20.
            ckl_Defs.HorizontalExtent = intMaxWidth + 20;
            // Appends a shared suffix to the designer title.
            this.Text = this.Text + Common.PubDefine.C3DVer_FormTitle;
        }

        /// <summary>
        /// 削除、クリア実行
        /// </summary>
        private void btn_OK_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Returns without setting DialogResult, so the dialog stays open for another try.
                if (ckl_Defs.CheckedItems.Count < 1)
                {
                    Common.ShowErrMsg("削除・クリア対象のプロパティセット定義を1つ以上選択してください。", this, "Ark-Civil");
                    return;
                }

                //選択されたプロパティセット定義名
                SelProSetDefNames = new List<string>();
                // Each checked item is cast back to string, which holds because the constructor
                // added only strings.
                foreach (string s in ckl_Defs.CheckedItems)
                {
                    SelProSetDefNames.Add(s);
                }
                //Define, or Property Set, or Property Value
                if (rdo_DeleteDef.Checked)
                {
                    SelTargetToClear = TargetToClear.Defs;
                }
                else if (rdo_DeleteProSet.Checked)
                {
                    SelTargetToClear = TargetToClear.ProSets;
                }
                else
                {
                    // The three radio buttons share groupBox1, so only one is checked at a time.
                    // Reaching this branch means rdo_ClearVal is checked.
                    SelTargetToClear = TargetToClear.ProVals;
                }
                // Setting DialogResult on a modal form closes it and returns OK to the caller.
                this.DialogResult = DialogResult.OK;
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "Ark-Civil");
                // The caller sees Cancel, even though SelProSetDefNames may already hold a partly
                // built list.
                this.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// すべてチェック
        /// </summary>
        private void btn_CheckAll_Click(object sender, System.EventArgs e)
        {
            try
            {
                for (int i = 0; i < ckl_Defs.Items.Count; i++)
                {
                    // Sets each item by index, which also works when the list is empty.
                    ckl_Defs.SetItemChecked(i, true);
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "Ark-Civil");
                this.DialogResult = DialogResult.Cancel;
            }
        }

        private void btn_UncheckAll_Click(object sender, System.EventArgs e)
        {
            try
            {
                for (int i = 0; i < ckl_Defs.Items.Count; i++)
                {
                    ckl_Defs.SetItemChecked(i, false);
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "Ark-Civil");
                this.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Flips each item's checked state individually.
        /// </summary>
        private void btn_Invert_Click(object sender, System.EventArgs e)
        {
            try
            {
                for (int i = 0; i < ckl_Defs.Items.Count; i++)
                {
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
                Common.ShowErrMsg("想定外のエラーが発生しました。", this, "Ark-Civil");
                this.DialogResult = DialogResult.Cancel;
            }
        }

        private void FormMngAttrInfo_Load(object sender, System.EventArgs e)
        {
            //フォームの最大サイズ、最少さいずを現在サイズにして画面サイズの変更を不可にする
            this.MaximumSize = this.Size;
            this.MinimumSize = this.Size;
            // FixedSingle removes the resize border. Together with the equal minimum and maximum
            // sizes, this keeps the layout from being stretched.
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed here, and only when disposing is true.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// btn_Cancel carries DialogResult.Cancel and is the CancelButton, so Esc and Cancel close
        /// the form without a handler. AcceptButton routes Enter through btn_OK_Click's validation.
        /// rdo_DeleteDef starts checked to match the Defs default of SelTargetToClear.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.btn_CheckAll = new System.Windows.Forms.Button();
            this.btn_UncheckAll = new System.Windows.Forms.Button();
            this.btn_Invert = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rdo_ClearVal = new System.Windows.Forms.RadioButton();
            this.rdo_DeleteProSet = new System.Windows.Forms.RadioButton();
            this.rdo_DeleteDef = new System.Windows.Forms.RadioButton();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.ckl_Defs = new System.Windows.Forms.CheckedListBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            //
            //label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(159, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "対象プロパティセット定義の指定";
            //
            //btn_CheckAll
            //
            this.btn_CheckAll.Location = new System.Drawing.Point(12, 318);
            this.btn_CheckAll.Name = "btn_CheckAll";
            this.btn_CheckAll.Size = new System.Drawing.Size(90, 28);
            this.btn_CheckAll.TabIndex = 2;
            this.btn_CheckAll.Text = "すべてチェック";
            this.btn_CheckAll.UseVisualStyleBackColor = true;
            this.btn_CheckAll.Click += new System.EventHandler(this.btn_CheckAll_Click);
            //
            //btn_UncheckAll
            //
            this.btn_UncheckAll.Location = new System.Drawing.Point(108, 318);
            this.btn_UncheckAll.Name = "btn_UncheckAll";
            this.btn_UncheckAll.Size = new System.Drawing.Size(121, 28);
            this.btn_UncheckAll.TabIndex = 3;
            this.btn_UncheckAll.Text = "すべてチェックを外す";
            this.btn_UncheckAll.UseVisualStyleBackColor = true;
            this.btn_UncheckAll.Click += new System.EventHandler(this.btn_UncheckAll_Click);
            //
            //btn_Invert
            //
            this.btn_Invert.Location = new System.Drawing.Point(235, 318);
            this.btn_Invert.Name = "btn_Invert";
            this.btn_Invert.Size = new System.Drawing.Size(99, 28);
            this.btn_Invert.TabIndex = 4;
            this.btn_Invert.Text = "チェック反転";
            this.btn_Invert.UseVisualStyleBackColor = true;
            this.btn_Invert.Click += new System.EventHandler(this.btn_Invert_Click);
            //
            //groupBox1
            //
            this.groupBox1.Controls.Add(this.rdo_ClearVal);
            this.groupBox1.Controls.Add(this.rdo_DeleteProSet);
            this.groupBox1.Controls.Add(this.rdo_DeleteDef);
            this.groupBox1.Location = new System.Drawing.Point(12, 352);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(322, 96);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "削除、クリア条件の指定";
            //
            //rdo_ClearVal
            //
            this.rdo_ClearVal.AutoSize = true;
            this.rdo_ClearVal.Location = new System.Drawing.Point(6, 66);
            this.rdo_ClearVal.Name = "rdo_ClearVal";
            this.rdo_ClearVal.Size = new System.Drawing.Size(204, 19);
            this.rdo_ClearVal.TabIndex = 2;
            this.rdo_ClearVal.Text = "オブジェクトのプロパティセットの値クリア";
            this.rdo_ClearVal.UseVisualStyleBackColor = true;
            //
            //rdo_DeleteProSet
            //
            this.rdo_DeleteProSet.AutoSize = true;
            this.rdo_DeleteProSet.Location = new System.Drawing.Point(6, 42);
            this.rdo_DeleteProSet.Name = "rdo_DeleteProSet";
            this.rdo_DeleteProSet.Size = new System.Drawing.Size(190, 19);
            this.rdo_DeleteProSet.TabIndex = 1;
            this.rdo_DeleteProSet.Text = "オブジェクトのプロパティセットの削除";
            this.rdo_DeleteProSet.UseVisualStyleBackColor = true;
            //
            //rdo_DeleteDef
            //
            this.rdo_DeleteDef.AutoSize = true;
            this.rdo_DeleteDef.Checked = true;
            this.rdo_DeleteDef.Location = new System.Drawing.Point(6, 18);
            this.rdo_DeleteDef.Name = "rdo_DeleteDef";
            this.rdo_DeleteDef.Size = new System.Drawing.Size(153, 19);
            this.rdo_DeleteDef.TabIndex = 0;
            this.rdo_DeleteDef.TabStop = true;
            this.rdo_DeleteDef.Text = "プロパティセット定義の削除";
            this.rdo_DeleteDef.UseVisualStyleBackColor = true;
            //
            //btn_OK
            //
            this.btn_OK.Location = new System.Drawing.Point(57, 454);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(110, 28);
            this.btn_OK.TabIndex = 6;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            //
            //btn_Cancel
            //
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(183, 454);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(110, 28);
            this.btn_Cancel.TabIndex = 7;
            this.btn_Cancel.Text = "キャンセル";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            //
            //ckl_Defs
            //
            this.ckl_Defs.CheckOnClick = true;
            this.ckl_Defs.FormattingEnabled = true;
            this.ckl_Defs.HorizontalScrollbar = true;
            this.ckl_Defs.Location = new System.Drawing.Point(12, 28);
            this.ckl_Defs.Name = "ckl_Defs";
            this.ckl_Defs.Size = new System.Drawing.Size(322, 274);
            this.ckl_Defs.TabIndex = 1;
            //
            //FormMngAttrInfo
            //
            this.AcceptButton = this.btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(346, 490);
            this.Controls.Add(this.ckl_Defs);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btn_Invert);
            this.Controls.Add(this.btn_UncheckAll);
            this.Controls.Add(this.btn_CheckAll);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMngAttrInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "プロパティセット定義の削除、クリア";
            this.Load += new System.EventHandler(this.FormMngAttrInfo_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
