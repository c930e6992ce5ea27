/*
 * Shows a modal dialog that builds or rebuilds a color index for one attribute's values. The
 * constructor splits the incoming strings into sorted numbers and distinct sorted text values and
 * shows a summary of them. When an index already exists, it reloads the saved colors and
 * numeric-split settings through FileIO and DataConv. The user picks four colors and one of three
 * ways to split the numeric range, and the radio and checkbox handlers keep only the relevant
 * inputs enabled. btn_OK_Click validates the inputs, assembles a settings sheet plus optional
 * numeric-range and text-value sheets as string grids, and passes them with the colors to
 * FileIO.ExportClrIdxSheet, closing with DialogResult.OK on success. The constructor reads the
 * settings sheet back by the same cell offsets that btn_OK_Click writes, so both places must
 * change together.
 */
using static AttributeInfoViewer.FormCreateClrIdx.Define;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AttributeInfoViewer;
using AttributeInfoViewer.Data;

namespace AttributeInfoViewer
{
    public class FormCreateClrIdx : Form
    {
        /// <summary>
        /// Converts between form state and the text stored in the settings sheet, so the written
        /// form and the read-back form of each value stay in one place.
        /// </summary>
        internal static class Define
        {
            // ※XMLにON/OFFが出力されるため規定外の文字を使用してはならない
            const string strON = "ON";
            const string strOFF = "OFF";
            const string strPercent = "％";
            const string strVal = "指定値";

            /// <summary>
            /// Maps a checkbox or radio state to the ON or OFF constant that btn_OK_Click writes
            /// into the settings sheet.
            /// </summary>
            public static string ConvToStrONOrOFF(bool bCheckedChk)
            {
                if (bCheckedChk) return strON;
                return strOFF;
            }
            /// <summary>
            /// Only an exact match with the ON constant gives true; OFF, a different case, blanks
            /// or any other text all read back as false. Inside this method the parameter hides the
            /// constant of the same name.
            /// </summary>
            public static bool ConvToBoolONOrOFF(string strVal)
            {
                return (strVal == strON) ? true : false;
            }
            /// <summary>
            /// Produces the combo item text for each enum value; Per gets the percent label and
            /// every other value gets the specified-value label.
            /// </summary>
            public static string ConvToStrValType(RangeValType type)
            {
                switch (type)
                {
                    case RangeValType.Per:
                        return strPercent;
                    default:
                        return strVal;
                }
            }
            /// <summary>
            /// Inverse of ConvToStrValType: only the exact percent label gives Per, and any other
            /// stored text falls back to Val, so an unrecognised cell selects value mode.
            /// </summary>
            public static RangeValType ConvToEnumValType(string strVal)
            {
                if (strVal == strPercent) return RangeValType.Per;
                return RangeValType.Val;
            }
        }
        /// <summary>
        /// The numeric values double as combo indexes, because the constructor inserts each item at
        /// (int)item and btn_OK_Click switches on SelectedIndex against these casts; reordering the
        /// members changes which label each index means.
        /// </summary>
        internal enum RangeValType
        {
            Per,
            Val
        }
        /***********************************/
        /***** コンポーネントデザイナ生成 *****/
        /***********************************/
        System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Read-only summary box for the count of numeric values; stays "0" when there are no
        /// numbers.
        /// </summary>
        private System.Windows.Forms.TextBox txt_NumDataCount;
        /// <summary>
        /// Holds the largest number as text. btn_OK_Click and the constructor compare it with
        /// txt_Min by text to detect a single distinct value, and the sheet builders parse it back
        /// to double.
        /// </summary>
        private System.Windows.Forms.TextBox txt_Max;
        /// <summary>
        /// Color swatch: its BackColor, not its text, is the chosen numeric-upper color that gets
        /// exported.
        /// </summary>
        private System.Windows.Forms.TextBox txt_ClrNumUpper;
        /// <summary>
        /// Holds the smallest number as text; with no numeric data it keeps its "0" default, which
        /// equals txt_Max's default.
        /// </summary>
        private System.Windows.Forms.TextBox txt_Min;
        private System.Windows.Forms.TextBox txt_ClrNumLower;
        private System.Windows.Forms.TextBox txt_StrTypeCount;
        private System.Windows.Forms.TextBox txt_ClrStrUpper;
        private System.Windows.Forms.TextBox txt_ClrStrLower;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.Button btn_OK;
        /// <summary>
        /// Whether the text-value sheet is built; forced off and disabled when the data has no text
        /// values.
        /// </summary>
        private System.Windows.Forms.CheckBox chk_StrIndexing;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Button btn_SelectClrNumUpper;
        private System.Windows.Forms.Button btn_SelectClrNumLower;
        private System.Windows.Forms.Button btn_SelectClrStrUpper;
        private System.Windows.Forms.Button btn_SelectClrStrLower;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Container for the numeric options; its three radio buttons share it, so checking one
        /// automatically unchecks the others.
        /// </summary>
        private System.Windows.Forms.GroupBox grp_NumIndexing;
        private System.Windows.Forms.Label lbl_PerOrValue;
        /// <summary>
        /// Holds the two RangeValType labels in enum order, so its index is the range mode.
        /// </summary>
        private System.Windows.Forms.ComboBox cmb_PerOrVal;
        private System.Windows.Forms.RadioButton rdo_EvenDivision;
        private System.Windows.Forms.Label lbl_DivisionCount;
        private System.Windows.Forms.RadioButton rdo_RangeMaxMin;
        private System.Windows.Forms.TextBox txt_DivisionCount;
        private System.Windows.Forms.Label lbl_RangeMax;
        private System.Windows.Forms.TextBox txt_LimitLower;
        private System.Windows.Forms.Label lbl_RangeMin;
        private System.Windows.Forms.Label lbl_SelectType;
        private System.Windows.Forms.TextBox txt_LimitUpper;
        private System.Windows.Forms.TextBox txt_RangeMax;
        private System.Windows.Forms.Label lbl_LimitLower;
        private System.Windows.Forms.TextBox txt_RangeMin;
        private System.Windows.Forms.Label lbl_LimitUpper;
        private System.Windows.Forms.RadioButton rdo_LimitUpperOrLower;
        /// <summary>
        /// Lives inside grp_NumIndexing and is the one control there that
        /// DisableControlsExceptChkInGrp_NumIndexing leaves enabled.
        /// </summary>
        private System.Windows.Forms.CheckBox chk_NumIndexing;

        /// <summary>
        /// The wrapper below catches any exception from this import and returns false, so the color
        /// click handlers continue where user32 is unavailable.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "HideCaret")]
        private static extern bool HideCaret_User32(IntPtr hWnd); // 対象コントロール(TextBox)のキャレットを非表示にする
        // user32が無い環境(Mono)ではキャレットを残したまま続行する
        private static bool HideCaret(IntPtr hWnd) { try { return HideCaret_User32(hWnd); } catch (Exception) { return false; } }

        /// <summary>
        /// Releases the designer component container before the base form cleanup.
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
        /// Designer layout. Both the swatch text boxes and their "…" buttons are wired to the same
        /// color handlers. Cancel carries DialogResult.Cancel and closes the dialog by itself,
        /// while OK has none and closes only when btn_OK_Click sets DialogResult. With ControlBox
        /// off, Cancel is the only exit besides a successful OK. rdo_RangeMaxMin starts checked, so
        /// its fields begin enabled while the division and limit fields begin disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.txt_NumDataCount = new System.Windows.Forms.TextBox();
            this.txt_Max = new System.Windows.Forms.TextBox();
            this.txt_ClrNumUpper = new System.Windows.Forms.TextBox();
            this.txt_Min = new System.Windows.Forms.TextBox();
            this.txt_ClrNumLower = new System.Windows.Forms.TextBox();
            this.txt_StrTypeCount = new System.Windows.Forms.TextBox();
            this.txt_ClrStrUpper = new System.Windows.Forms.TextBox();
            this.txt_ClrStrLower = new System.Windows.Forms.TextBox();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.btn_OK = new System.Windows.Forms.Button();
            this.chk_StrIndexing = new System.Windows.Forms.CheckBox();
            this.label16 = new System.Windows.Forms.Label();
            this.btn_SelectClrNumUpper = new System.Windows.Forms.Button();
            this.btn_SelectClrNumLower = new System.Windows.Forms.Button();
            this.btn_SelectClrStrUpper = new System.Windows.Forms.Button();
            this.btn_SelectClrStrLower = new System.Windows.Forms.Button();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.grp_NumIndexing = new System.Windows.Forms.GroupBox();
            this.lbl_PerOrValue = new System.Windows.Forms.Label();
            this.cmb_PerOrVal = new System.Windows.Forms.ComboBox();
            this.rdo_EvenDivision = new System.Windows.Forms.RadioButton();
            this.lbl_DivisionCount = new System.Windows.Forms.Label();
            this.rdo_RangeMaxMin = new System.Windows.Forms.RadioButton();
            this.txt_DivisionCount = new System.Windows.Forms.TextBox();
            this.lbl_RangeMax = new System.Windows.Forms.Label();
            this.txt_LimitLower = new System.Windows.Forms.TextBox();
            this.lbl_RangeMin = new System.Windows.Forms.Label();
            this.lbl_SelectType = new System.Windows.Forms.Label();
            this.txt_LimitUpper = new System.Windows.Forms.TextBox();
            this.txt_RangeMax = new System.Windows.Forms.TextBox();
            this.lbl_LimitLower = new System.Windows.Forms.Label();
            this.txt_RangeMin = new System.Windows.Forms.TextBox();
            this.lbl_LimitUpper = new System.Windows.Forms.Label();
            this.rdo_LimitUpperOrLower = new System.Windows.Forms.RadioButton();
            this.chk_NumIndexing = new System.Windows.Forms.CheckBox();
            this.grp_NumIndexing.SuspendLayout();
            this.SuspendLayout();
            // 
            // txt_NumDataCount
            // 
            this.txt_NumDataCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_NumDataCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_NumDataCount.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txt_NumDataCount.Location = new System.Drawing.Point(237, 38);
            this.txt_NumDataCount.Margin = new System.Windows.Forms.Padding(2);
            this.txt_NumDataCount.Name = "txt_NumDataCount";
            this.txt_NumDataCount.ReadOnly = true;
            this.txt_NumDataCount.Size = new System.Drawing.Size(78, 12);
            this.txt_NumDataCount.TabIndex = 2;
            this.txt_NumDataCount.TabStop = false;
            this.txt_NumDataCount.Text = "0";
            this.txt_NumDataCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txt_Max
            // 
            this.txt_Max.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_Max.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_Max.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txt_Max.Location = new System.Drawing.Point(237, 56);
            this.txt_Max.Margin = new System.Windows.Forms.Padding(2);
            this.txt_Max.Name = "txt_Max";
            this.txt_Max.ReadOnly = true;
            this.txt_Max.Size = new System.Drawing.Size(78, 12);
            this.txt_Max.TabIndex = 4;
            this.txt_Max.TabStop = false;
            this.txt_Max.Text = "0";
            this.txt_Max.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txt_ClrNumUpper
            // 
            this.txt_ClrNumUpper.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_ClrNumUpper.BackColor = System.Drawing.Color.Green;
            this.txt_ClrNumUpper.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_ClrNumUpper.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.txt_ClrNumUpper.Location = new System.Drawing.Point(237, 190);
            this.txt_ClrNumUpper.Margin = new System.Windows.Forms.Padding(2);
            this.txt_ClrNumUpper.Name = "txt_ClrNumUpper";
            this.txt_ClrNumUpper.ReadOnly = true;
            this.txt_ClrNumUpper.Size = new System.Drawing.Size(79, 19);
            this.txt_ClrNumUpper.TabIndex = 20;
            this.txt_ClrNumUpper.TabStop = false;
            this.txt_ClrNumUpper.Click += new System.EventHandler(this.SelectClrNumUpper_Click);
            // 
            // txt_Min
            // 
            this.txt_Min.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_Min.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_Min.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txt_Min.Location = new System.Drawing.Point(237, 74);
            this.txt_Min.Margin = new System.Windows.Forms.Padding(2);
            this.txt_Min.Name = "txt_Min";
            this.txt_Min.ReadOnly = true;
            this.txt_Min.Size = new System.Drawing.Size(78, 12);
            this.txt_Min.TabIndex = 6;
            this.txt_Min.TabStop = false;
            this.txt_Min.Text = "0";
            this.txt_Min.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txt_ClrNumLower
            // 
            this.txt_ClrNumLower.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_ClrNumLower.BackColor = System.Drawing.Color.LightCyan;
            this.txt_ClrNumLower.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_ClrNumLower.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.txt_ClrNumLower.Location = new System.Drawing.Point(237, 173);
            this.txt_ClrNumLower.Margin = new System.Windows.Forms.Padding(2);
            this.txt_ClrNumLower.Name = "txt_ClrNumLower";
            this.txt_ClrNumLower.ReadOnly = true;
            this.txt_ClrNumLower.Size = new System.Drawing.Size(79, 19);
            this.txt_ClrNumLower.TabIndex = 17;
            this.txt_ClrNumLower.TabStop = false;
            this.txt_ClrNumLower.Click += new System.EventHandler(this.SelectClrNumLower_Click);
            // 
            // txt_StrTypeCount
            // 
            this.txt_StrTypeCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_StrTypeCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_StrTypeCount.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txt_StrTypeCount.Location = new System.Drawing.Point(237, 92);
            this.txt_StrTypeCount.Margin = new System.Windows.Forms.Padding(2);
            this.txt_StrTypeCount.Name = "txt_StrTypeCount";
            this.txt_StrTypeCount.ReadOnly = true;
            this.txt_StrTypeCount.Size = new System.Drawing.Size(78, 12);
            this.txt_StrTypeCount.TabIndex = 8;
            this.txt_StrTypeCount.TabStop = false;
            this.txt_StrTypeCount.Text = "0";
            this.txt_StrTypeCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txt_ClrStrUpper
            // 
            this.txt_ClrStrUpper.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_ClrStrUpper.BackColor = System.Drawing.Color.DarkGoldenrod;
            this.txt_ClrStrUpper.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_ClrStrUpper.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.txt_ClrStrUpper.Location = new System.Drawing.Point(237, 155);
            this.txt_ClrStrUpper.Margin = new System.Windows.Forms.Padding(2);
            this.txt_ClrStrUpper.Name = "txt_ClrStrUpper";
            this.txt_ClrStrUpper.ReadOnly = true;
            this.txt_ClrStrUpper.Size = new System.Drawing.Size(79, 19);
            this.txt_ClrStrUpper.TabIndex = 14;
            this.txt_ClrStrUpper.TabStop = false;
            this.txt_ClrStrUpper.Click += new System.EventHandler(this.SelectClrStrUpper_Click);
            // 
            // txt_ClrStrLower
            // 
            this.txt_ClrStrLower.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_ClrStrLower.BackColor = System.Drawing.Color.PeachPuff;
            this.txt_ClrStrLower.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_ClrStrLower.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.txt_ClrStrLower.Location = new System.Drawing.Point(237, 138);
            this.txt_ClrStrLower.Margin = new System.Windows.Forms.Padding(2);
            this.txt_ClrStrLower.Name = "txt_ClrStrLower";
            this.txt_ClrStrLower.ReadOnly = true;
            this.txt_ClrStrLower.Size = new System.Drawing.Size(79, 19);
            this.txt_ClrStrLower.TabIndex = 11;
            this.txt_ClrStrLower.TabStop = false;
            this.txt_ClrStrLower.Click += new System.EventHandler(this.SelectClrStrLower_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(213, 482);
            this.btn_Cancel.Margin = new System.Windows.Forms.Padding(2);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(84, 21);
            this.btn_Cancel.TabIndex = 26;
            this.btn_Cancel.Text = "キャンセル";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // btn_OK
            // 
            this.btn_OK.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btn_OK.Location = new System.Drawing.Point(118, 482);
            this.btn_OK.Margin = new System.Windows.Forms.Padding(2);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(84, 21);
            this.btn_OK.TabIndex = 25;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // chk_StrIndexing
            // 
            this.chk_StrIndexing.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chk_StrIndexing.AutoSize = true;
            this.chk_StrIndexing.Checked = true;
            this.chk_StrIndexing.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_StrIndexing.Location = new System.Drawing.Point(62, 238);
            this.chk_StrIndexing.Margin = new System.Windows.Forms.Padding(2);
            this.chk_StrIndexing.Name = "chk_StrIndexing";
            this.chk_StrIndexing.Size = new System.Drawing.Size(122, 16);
            this.chk_StrIndexing.TabIndex = 23;
            this.chk_StrIndexing.Text = "文字のインデックス化";
            this.chk_StrIndexing.UseVisualStyleBackColor = true;
            // 
            // label16
            // 
            this.label16.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(34, 216);
            this.label16.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(93, 12);
            this.label16.TabIndex = 22;
            this.label16.Text = "インデックス化方法";
            // 
            // btn_SelectClrNumUpper
            // 
            this.btn_SelectClrNumUpper.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btn_SelectClrNumUpper.Location = new System.Drawing.Point(313, 189);
            this.btn_SelectClrNumUpper.Margin = new System.Windows.Forms.Padding(2);
            this.btn_SelectClrNumUpper.Name = "btn_SelectClrNumUpper";
            this.btn_SelectClrNumUpper.Size = new System.Drawing.Size(26, 21);
            this.btn_SelectClrNumUpper.TabIndex = 21;
            this.btn_SelectClrNumUpper.Text = "…";
            this.btn_SelectClrNumUpper.UseVisualStyleBackColor = true;
            this.btn_SelectClrNumUpper.Click += new System.EventHandler(this.SelectClrNumUpper_Click);
            this.btn_SelectClrNumUpper.Enter += new System.EventHandler(this.btn_Enter);
            //
            // btn_SelectClrNumLower
            // 
            this.btn_SelectClrNumLower.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btn_SelectClrNumLower.Location = new System.Drawing.Point(313, 171);
            this.btn_SelectClrNumLower.Margin = new System.Windows.Forms.Padding(2);
            this.btn_SelectClrNumLower.Name = "btn_SelectClrNumLower";
            this.btn_SelectClrNumLower.Size = new System.Drawing.Size(26, 21);
            this.btn_SelectClrNumLower.TabIndex = 18;
            this.btn_SelectClrNumLower.Text = "…";
            this.btn_SelectClrNumLower.UseVisualStyleBackColor = true;
            this.btn_SelectClrNumLower.Click += new System.EventHandler(this.SelectClrNumLower_Click);
            this.btn_SelectClrNumLower.Enter += new System.EventHandler(this.btn_Enter);
            // 
            // btn_SelectClrStrUpper
            // 
            this.btn_SelectClrStrUpper.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btn_SelectClrStrUpper.Location = new System.Drawing.Point(313, 154);
            this.btn_SelectClrStrUpper.Margin = new System.Windows.Forms.Padding(2);
            this.btn_SelectClrStrUpper.Name = "btn_SelectClrStrUpper";
            this.btn_SelectClrStrUpper.Size = new System.Drawing.Size(26, 21);
            this.btn_SelectClrStrUpper.TabIndex = 15;
            this.btn_SelectClrStrUpper.Text = "…";
            this.btn_SelectClrStrUpper.UseVisualStyleBackColor = true;
            this.btn_SelectClrStrUpper.Click += new System.EventHandler(this.SelectClrStrUpper_Click);
            this.btn_SelectClrStrUpper.Enter += new System.EventHandler(this.btn_Enter);
            // 
            // btn_SelectClrStrLower
            // 
            this.btn_SelectClrStrLower.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btn_SelectClrStrLower.Location = new System.Drawing.Point(313, 135);
            this.btn_SelectClrStrLower.Margin = new System.Windows.Forms.Padding(2);
            this.btn_SelectClrStrLower.Name = "btn_SelectClrStrLower";
            this.btn_SelectClrStrLower.Size = new System.Drawing.Size(26, 21);
            this.btn_SelectClrStrLower.TabIndex = 12;
            this.btn_SelectClrStrLower.Text = "…";
            this.btn_SelectClrStrLower.UseVisualStyleBackColor = true;
            this.btn_SelectClrStrLower.Click += new System.EventHandler(this.SelectClrStrLower_Click);
            this.btn_SelectClrStrLower.Enter += new System.EventHandler(this.btn_Enter);
            // 
            // label14
            // 
            this.label14.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(62, 192);
            this.label14.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(65, 12);
            this.label14.TabIndex = 19;
            this.label14.Text = "数値上限色";
            // 
            // label13
            // 
            this.label13.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(62, 174);
            this.label13.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(65, 12);
            this.label13.TabIndex = 16;
            this.label13.Text = "数値下限色";
            // 
            // label12
            // 
            this.label12.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(62, 156);
            this.label12.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(65, 12);
            this.label12.TabIndex = 13;
            this.label12.Text = "文字上限色";
            // 
            // label11
            // 
            this.label11.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(62, 138);
            this.label11.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(65, 12);
            this.label11.TabIndex = 10;
            this.label11.Text = "文字下限色";
            // 
            // label6
            // 
            this.label6.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(34, 117);
            this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 12);
            this.label6.TabIndex = 9;
            this.label6.Text = "カラー設定";
            // 
            // label5
            // 
            this.label5.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(62, 92);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(77, 12);
            this.label5.TabIndex = 7;
            this.label5.Text = "文字列種類数";
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(62, 74);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 12);
            this.label4.TabIndex = 5;
            this.label4.Text = "最小値";
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(62, 56);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 12);
            this.label3.TabIndex = 3;
            this.label3.Text = "最大値";
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(62, 38);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "数値データ数";
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(34, 18);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "属性内容の概要";
            // 
            // grp_NumIndexing
            // 
            this.grp_NumIndexing.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.grp_NumIndexing.Controls.Add(this.lbl_PerOrValue);
            this.grp_NumIndexing.Controls.Add(this.cmb_PerOrVal);
            this.grp_NumIndexing.Controls.Add(this.rdo_EvenDivision);
            this.grp_NumIndexing.Controls.Add(this.lbl_DivisionCount);
            this.grp_NumIndexing.Controls.Add(this.rdo_RangeMaxMin);
            this.grp_NumIndexing.Controls.Add(this.txt_DivisionCount);
            this.grp_NumIndexing.Controls.Add(this.lbl_RangeMax);
            this.grp_NumIndexing.Controls.Add(this.txt_LimitLower);
            this.grp_NumIndexing.Controls.Add(this.lbl_RangeMin);
            this.grp_NumIndexing.Controls.Add(this.lbl_SelectType);
            this.grp_NumIndexing.Controls.Add(this.txt_LimitUpper);
            this.grp_NumIndexing.Controls.Add(this.txt_RangeMax);
            this.grp_NumIndexing.Controls.Add(this.lbl_LimitLower);
            this.grp_NumIndexing.Controls.Add(this.txt_RangeMin);
            this.grp_NumIndexing.Controls.Add(this.lbl_LimitUpper);
            this.grp_NumIndexing.Controls.Add(this.rdo_LimitUpperOrLower);
            this.grp_NumIndexing.Controls.Add(this.chk_NumIndexing);
            this.grp_NumIndexing.Location = new System.Drawing.Point(57, 258);
            this.grp_NumIndexing.Margin = new System.Windows.Forms.Padding(2);
            this.grp_NumIndexing.Name = "grp_NumIndexing";
            this.grp_NumIndexing.Padding = new System.Windows.Forms.Padding(2);
            this.grp_NumIndexing.Size = new System.Drawing.Size(336, 208);
            this.grp_NumIndexing.TabIndex = 24;
            this.grp_NumIndexing.TabStop = false;
            // 
            // lbl_PerOrValue
            // 
            this.lbl_PerOrValue.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lbl_PerOrValue.AutoSize = true;
            this.lbl_PerOrValue.Enabled = false;
            this.lbl_PerOrValue.Location = new System.Drawing.Point(258, 115);
            this.lbl_PerOrValue.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbl_PerOrValue.Name = "lbl_PerOrValue";
            this.lbl_PerOrValue.Size = new System.Drawing.Size(57, 12);
            this.lbl_PerOrValue.TabIndex = 11;
            this.lbl_PerOrValue.Text = "%or指定値";
            // 
            // cmb_PerOrVal
            //
            this.cmb_PerOrVal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmb_PerOrVal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_PerOrVal.FormattingEnabled = true;
            this.cmb_PerOrVal.Location = new System.Drawing.Point(178, 112);
            this.cmb_PerOrVal.Margin = new System.Windows.Forms.Padding(2);
            this.cmb_PerOrVal.Name = "cmb_PerOrVal";
            this.cmb_PerOrVal.Size = new System.Drawing.Size(79, 20);
            this.cmb_PerOrVal.TabIndex = 10;
            // 
            // rdo_EvenDivision
            // 
            this.rdo_EvenDivision.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rdo_EvenDivision.AutoSize = true;
            this.rdo_EvenDivision.Location = new System.Drawing.Point(19, 22);
            this.rdo_EvenDivision.Margin = new System.Windows.Forms.Padding(2);
            this.rdo_EvenDivision.Name = "rdo_EvenDivision";
            this.rdo_EvenDivision.Size = new System.Drawing.Size(71, 16);
            this.rdo_EvenDivision.TabIndex = 1;
            this.rdo_EvenDivision.Text = "均等分割";
            this.rdo_EvenDivision.UseVisualStyleBackColor = true;
            this.rdo_EvenDivision.CheckedChanged += new System.EventHandler(this.rdo_EvenDivision_CheckedChanged);
            // 
            // lbl_DivisionCount
            // 
            this.lbl_DivisionCount.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_DivisionCount.AutoSize = true;
            this.lbl_DivisionCount.Enabled = false;
            this.lbl_DivisionCount.Location = new System.Drawing.Point(35, 41);
            this.lbl_DivisionCount.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbl_DivisionCount.Name = "lbl_DivisionCount";
            this.lbl_DivisionCount.Size = new System.Drawing.Size(41, 12);
            this.lbl_DivisionCount.TabIndex = 2;
            this.lbl_DivisionCount.Text = "分割数";
            // 
            // rdo_RangeMaxMin
            // 
            this.rdo_RangeMaxMin.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rdo_RangeMaxMin.AutoSize = true;
            this.rdo_RangeMaxMin.Checked = true;
            this.rdo_RangeMaxMin.Location = new System.Drawing.Point(19, 62);
            this.rdo_RangeMaxMin.Margin = new System.Windows.Forms.Padding(2);
            this.rdo_RangeMaxMin.Name = "rdo_RangeMaxMin";
            this.rdo_RangeMaxMin.Size = new System.Drawing.Size(232, 16);
            this.rdo_RangeMaxMin.TabIndex = 4;
            this.rdo_RangeMaxMin.TabStop = true;
            this.rdo_RangeMaxMin.Text = "最大側範囲、最小側範囲指定による3分割";
            this.rdo_RangeMaxMin.UseVisualStyleBackColor = true;
            this.rdo_RangeMaxMin.CheckedChanged += new System.EventHandler(this.rdo_RangeMaxMin_CheckedChanged);
            // 
            // txt_DivisionCount
            // 
            this.txt_DivisionCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_DivisionCount.Enabled = false;
            this.txt_DivisionCount.Location = new System.Drawing.Point(178, 38);
            this.txt_DivisionCount.Margin = new System.Windows.Forms.Padding(2);
            this.txt_DivisionCount.Name = "txt_DivisionCount";
            this.txt_DivisionCount.Size = new System.Drawing.Size(79, 19);
            this.txt_DivisionCount.TabIndex = 3;
            this.txt_DivisionCount.Text = "5";
            this.txt_DivisionCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txt_DivisionCount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Txt_KeyPress_Int);
            // 
            // lbl_RangeMax
            // 
            this.lbl_RangeMax.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_RangeMax.AutoSize = true;
            this.lbl_RangeMax.Location = new System.Drawing.Point(35, 81);
            this.lbl_RangeMax.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbl_RangeMax.Name = "lbl_RangeMax";
            this.lbl_RangeMax.Size = new System.Drawing.Size(65, 12);
            this.lbl_RangeMax.TabIndex = 5;
            this.lbl_RangeMax.Text = "最大側範囲";
            // 
            // txt_LimitLower
            // 
            this.txt_LimitLower.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_LimitLower.Enabled = false;
            this.txt_LimitLower.Location = new System.Drawing.Point(178, 170);
            this.txt_LimitLower.Margin = new System.Windows.Forms.Padding(2);
            this.txt_LimitLower.Name = "txt_LimitLower";
            this.txt_LimitLower.Size = new System.Drawing.Size(79, 19);
            this.txt_LimitLower.TabIndex = 16;
            this.txt_LimitLower.Text = "20";
            this.txt_LimitLower.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txt_LimitLower.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Txt_KeyPress_Double);
            // 
            // lbl_RangeMin
            // 
            this.lbl_RangeMin.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_RangeMin.AutoSize = true;
            this.lbl_RangeMin.Location = new System.Drawing.Point(35, 98);
            this.lbl_RangeMin.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbl_RangeMin.Name = "lbl_RangeMin";
            this.lbl_RangeMin.Size = new System.Drawing.Size(65, 12);
            this.lbl_RangeMin.TabIndex = 7;
            this.lbl_RangeMin.Text = "最小側範囲";
            // 
            // lbl_SelectType
            // 
            this.lbl_SelectType.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_SelectType.AutoSize = true;
            this.lbl_SelectType.Location = new System.Drawing.Point(35, 116);
            this.lbl_SelectType.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbl_SelectType.Name = "lbl_SelectType";
            this.lbl_SelectType.Size = new System.Drawing.Size(113, 12);
            this.lbl_SelectType.TabIndex = 9;
            this.lbl_SelectType.Text = "範囲数値のタイプ指定";
            // 
            // txt_LimitUpper
            // 
            this.txt_LimitUpper.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_LimitUpper.Enabled = false;
            this.txt_LimitUpper.Location = new System.Drawing.Point(178, 153);
            this.txt_LimitUpper.Margin = new System.Windows.Forms.Padding(2);
            this.txt_LimitUpper.Name = "txt_LimitUpper";
            this.txt_LimitUpper.Size = new System.Drawing.Size(79, 19);
            this.txt_LimitUpper.TabIndex = 14;
            this.txt_LimitUpper.Text = "25";
            this.txt_LimitUpper.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txt_LimitUpper.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Txt_KeyPress_Double);
            // 
            // txt_RangeMax
            // 
            this.txt_RangeMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_RangeMax.Location = new System.Drawing.Point(178, 78);
            this.txt_RangeMax.Margin = new System.Windows.Forms.Padding(2);
            this.txt_RangeMax.Name = "txt_RangeMax";
            this.txt_RangeMax.Size = new System.Drawing.Size(79, 19);
            this.txt_RangeMax.TabIndex = 6;
            this.txt_RangeMax.Text = "20";
            this.txt_RangeMax.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txt_RangeMax.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Txt_KeyPress_Double);
            // 
            // lbl_LimitLower
            // 
            this.lbl_LimitLower.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_LimitLower.AutoSize = true;
            this.lbl_LimitLower.Enabled = false;
            this.lbl_LimitLower.Location = new System.Drawing.Point(35, 174);
            this.lbl_LimitLower.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbl_LimitLower.Name = "lbl_LimitLower";
            this.lbl_LimitLower.Size = new System.Drawing.Size(41, 12);
            this.lbl_LimitLower.TabIndex = 15;
            this.lbl_LimitLower.Text = "下限値";
            // 
            // txt_RangeMin
            // 
            this.txt_RangeMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_RangeMin.Location = new System.Drawing.Point(178, 95);
            this.txt_RangeMin.Margin = new System.Windows.Forms.Padding(2);
            this.txt_RangeMin.Name = "txt_RangeMin";
            this.txt_RangeMin.Size = new System.Drawing.Size(79, 19);
            this.txt_RangeMin.TabIndex = 8;
            this.txt_RangeMin.Text = "20";
            this.txt_RangeMin.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txt_RangeMin.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Txt_KeyPress_Double);
            // 
            // lbl_LimitUpper
            // 
            this.lbl_LimitUpper.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_LimitUpper.AutoSize = true;
            this.lbl_LimitUpper.Enabled = false;
            this.lbl_LimitUpper.Location = new System.Drawing.Point(35, 156);
            this.lbl_LimitUpper.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbl_LimitUpper.Name = "lbl_LimitUpper";
            this.lbl_LimitUpper.Size = new System.Drawing.Size(41, 12);
            this.lbl_LimitUpper.TabIndex = 13;
            this.lbl_LimitUpper.Text = "上限値";
            // 
            // rdo_LimitUpperOrLower
            // 
            this.rdo_LimitUpperOrLower.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rdo_LimitUpperOrLower.AutoSize = true;
            this.rdo_LimitUpperOrLower.Location = new System.Drawing.Point(19, 137);
            this.rdo_LimitUpperOrLower.Margin = new System.Windows.Forms.Padding(2);
            this.rdo_LimitUpperOrLower.Name = "rdo_LimitUpperOrLower";
            this.rdo_LimitUpperOrLower.Size = new System.Drawing.Size(184, 16);
            this.rdo_LimitUpperOrLower.TabIndex = 12;
            this.rdo_LimitUpperOrLower.Text = "上限値、下限値指定による3分割";
            this.rdo_LimitUpperOrLower.UseVisualStyleBackColor = true;
            this.rdo_LimitUpperOrLower.CheckedChanged += new System.EventHandler(this.rdo_LimitUpperOrLower_CheckedChanged);
            // 
            // chk_NumIndexing
            // 
            this.chk_NumIndexing.AutoSize = true;
            this.chk_NumIndexing.Checked = true;
            this.chk_NumIndexing.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_NumIndexing.Location = new System.Drawing.Point(5, 0);
            this.chk_NumIndexing.Margin = new System.Windows.Forms.Padding(2);
            this.chk_NumIndexing.Name = "chk_NumIndexing";
            this.chk_NumIndexing.Size = new System.Drawing.Size(122, 16);
            this.chk_NumIndexing.TabIndex = 0;
            this.chk_NumIndexing.Text = "数値のインデックス化";
            this.chk_NumIndexing.UseVisualStyleBackColor = true;
            this.chk_NumIndexing.CheckedChanged += new System.EventHandler(this.chk_NumIndexing_CheckedChanged);
            // 
            // FormCreateClrIdx
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(432, 552);
            this.ControlBox = false;
            this.Controls.Add(this.txt_NumDataCount);
            this.Controls.Add(this.txt_Max);
            this.Controls.Add(this.txt_ClrNumUpper);
            this.Controls.Add(this.txt_Min);
            this.Controls.Add(this.txt_ClrNumLower);
            this.Controls.Add(this.txt_StrTypeCount);
            this.Controls.Add(this.txt_ClrStrUpper);
            this.Controls.Add(this.txt_ClrStrLower);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.chk_StrIndexing);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.btn_SelectClrNumUpper);
            this.Controls.Add(this.btn_SelectClrNumLower);
            this.Controls.Add(this.btn_SelectClrStrUpper);
            this.Controls.Add(this.btn_SelectClrStrLower);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grp_NumIndexing);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimumSize = new System.Drawing.Size(403, 568);
            this.Name = "FormCreateClrIdx";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "カラーインデックス作成・再作成";
            this.grp_NumIndexing.ResumeLayout(false);
            this.grp_NumIndexing.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /***********************************/
        /***** カラーインデックス作成主処理 *****/
        /***********************************/
        XmlData Xml { get; }
        /// <summary>
        /// Target workbook path; set only by the constructor and read when importing and exporting.
        /// </summary>
        public string ClrIdxPath { get; private set;  }
        string AttrName { get; }
        /// <summary>
        /// Sheet name used both to import an existing index and to export the new one.
        /// </summary>
        public string ClrIdxSheetName { get; private set; }
        /// <summary>
        /// Every value that parsed as a double, duplicates kept, sorted ascending once filled.
        /// </summary>
        List<double>NumDatas { get; set; }
        /// <summary>
        /// Distinct values that did not parse as a double, sorted; their order becomes the row
        /// order of the text-value sheet.
        /// </summary>
        List<string> StrTypes { get; set; }
        /// <summary>
        /// Custom palette of the color dialog, kept across the four color pickers for as long as
        /// this form lives; null until a dialog returns OK.
        /// </summary>
        int[] CustomClrs { get; set; }
        /// <summary>
        /// The caller passes in bHasClrIdx to say whether an index already exists. The flag is
        /// cleared only when the import returns -1, so the caller learns the index could not be
        /// read back in that way. Controls are filled in this order: data summary, combo items,
        /// saved settings (or computed defaults), then disabling for missing or single-valued data.
        /// Later steps rely on the earlier ones, for example the equality check on txt_Max and
        /// txt_Min.
        /// </summary>
        public FormCreateClrIdx(XmlData xmlData, string strClrIdxPath, string strAttrName, string strClrIdxSheetName, List<string> strDatas, ref bool bHasClrIdx)
        {
            InitializeComponent();

            try
            {
                // The finally block restores the default cursor even if loading throws.
                Cursor.Current = Cursors.WaitCursor;

                // パラメータで受けたデータを変数へ格納
                Xml = xmlData;
                AttrName = strAttrName;
                ClrIdxSheetName = strClrIdxSheetName;
                ClrIdxPath = strClrIdxPath;

                // double/string判定によるデータ格納
                NumDatas = new List<double>();
                StrTypes = new List<string>();
                // Each value goes to exactly one list. For example, "3","a","1.5","a","b" gives
                // NumDatas 3, 1.5 and StrTypes a, b; the duplicate "a" is dropped, but duplicate
                // numbers would be kept.
                foreach (string data in strDatas)
                {
                    double dummy;
                    if (double.TryParse(data, out dummy)) NumDatas.Add(dummy);
                    else
                    {
                        if (!StrTypes.Contains(data)) StrTypes.Add(data);
                    }
                }
                // 文字のみ処理
                if (StrTypes.Count > 0)
                {
                    // Uses the default string comparer; the resulting order is reproduced row by
                    // row in the exported text-value sheet.
                    StrTypes.Sort();
                    txt_StrTypeCount.Text = StrTypes.Count.ToString();
                }
                // 数値のみ処理
                if (NumDatas.Count > 0)
                {
                    // After sorting, the last item is the maximum and the first the minimum; for
                    // example, 3 and 1.5 become 1.5, 3, showing max "3" and min "1.5".
                    NumDatas.Sort();
                    txt_NumDataCount.Text = NumDatas.Count.ToString();
                    txt_Max.Text = NumDatas.Last().ToString();
                    txt_Min.Text = NumDatas[0].ToString();
                }

                // 初期化
                foreach (RangeValType item in Enum.GetValues(typeof(RangeValType)))
                {
                    // Inserting at the enum's integer value makes combo index 0 mean Per and index
                    // 1 mean Val.
                    cmb_PerOrVal.Items.Insert((int)item, ConvToStrValType(item));
                }
                // Index 1 is Val, so a new index starts with ranges given as plain values,
                // matching the values SetInitialNumValue computes.
                cmb_PerOrVal.SelectedIndex = 1;
                bool bSuccessAnalyze = false; // 解析に成功したかどうか
                if (bHasClrIdx)
                {
                    object[,] obj;
                    List<Color> customClrs;
                    string strErrorMsg;
                    // A return of 1 means the sheet was read. Any other value shows strErrorMsg,
                    // and -1 also clears the caller's flag below.
                    int iReturn = FileIO.ImportInputVals_ClrIdx(Xml, ClrIdxPath, ClrIdxSheetName, out obj, out customClrs, out strErrorMsg);
                    if (iReturn == 1)
                    {
                        // code is the anchor cell found by the format check; every read below is
                        // an offset from it.
                        if (!DataConv.CheckClrIdxInputValFormat(Xml, obj, out var code, out strErrorMsg)) Common.ShowErrMsg(strErrorMsg, this, "エラー");
                        else
                        {
                            // 以下でフォーム反映
                            txt_ClrStrLower.BackColor = customClrs[0];
                            txt_ClrStrUpper.BackColor = customClrs[1];
                            txt_ClrNumLower.BackColor = customClrs[2];
                            txt_ClrNumUpper.BackColor = customClrs[3];
                            // Row offsets 6 and 7 are the ON/OFF cells of rows 6 and 7 of the
                            // settings sheet written by btn_OK_Click. A null cell leaves the
                            // designer default unchanged.
                            if (obj[code.x + 6, code.y] != null) chk_StrIndexing.Checked = ConvToBoolONOrOFF(obj[code.x + 6, code.y].ToString());
                            if (obj[code.x + 7, code.y] != null) chk_NumIndexing.Checked = ConvToBoolONOrOFF(obj[code.x + 7, code.y].ToString());
                            {
                                int intTemp = 0;
                                double doubleTemp = 0.0;
                                // Row offset 8 column offsets 0 to 8 match settings-sheet cells
                                // [8,1] to [8,9] in the same order. Setting a radio to true fires
                                // its CheckedChanged handler and unchecks its siblings; setting it
                                // to false only clears that one.
                                if(obj[code.x + 8, code.y] != null) rdo_EvenDivision.Checked = ConvToBoolONOrOFF(obj[code.x + 8, code.y].ToString());
                                // The stored division count is used only if it is a positive
                                // integer; otherwise the designer default "5" stays.
                                if ((obj[code.x + 8, code.y + 1] != null) && int.TryParse(obj[code.x + 8, code.y + 1].ToString(), out intTemp) && intTemp > 0) txt_DivisionCount.Text = intTemp.ToString();
                                if (obj[code.x + 8, code.y + 2] != null) rdo_RangeMaxMin.Checked = ConvToBoolONOrOFF(obj[code.x + 8, code.y + 2].ToString());
                                // Parsing and reformatting the stored number normalises its text,
                                // for example "20.0" becomes "20"; unparsable cells keep the
                                // current box text.
                                if ((obj[code.x + 8, code.y + 3] != null) && double.TryParse(obj[code.x + 8, code.y + 3].ToString(), out doubleTemp)) txt_RangeMax.Text = doubleTemp.ToString();
                                if ((obj[code.x + 8, code.y + 4] != null) && double.TryParse(obj[code.x + 8, code.y + 4].ToString(), out doubleTemp)) txt_RangeMin.Text = doubleTemp.ToString();
                                // The stored combo label goes through ConvToEnumValType, so any
                                // text other than the percent label selects index 1 (Val).
                                if (obj[code.x + 8, code.y + 5] != null) cmb_PerOrVal.SelectedIndex = (int)ConvToEnumValType(obj[code.x + 8, code.y + 5].ToString());
                                if (obj[code.x + 8, code.y + 6] != null) rdo_LimitUpperOrLower.Checked = ConvToBoolONOrOFF(obj[code.x + 8, code.y + 6].ToString());
                                if ((obj[code.x + 8, code.y + 7] != null) && double.TryParse(obj[code.x + 8, code.y + 7].ToString(), out doubleTemp)) txt_LimitUpper.Text = doubleTemp.ToString();
                                if ((obj[code.x + 8, code.y + 8] != null) && double.TryParse(obj[code.x + 8, code.y + 8].ToString(), out doubleTemp)) txt_LimitLower.Text = doubleTemp.ToString();
                                // 数値インデックス化方法がいずれにもチェックされていなければ上限値/下限値指定へ強制変更
                                if (!rdo_EvenDivision.Checked && !rdo_RangeMaxMin.Checked && !rdo_LimitUpperOrLower.Checked) rdo_LimitUpperOrLower.Checked = true;
                            }
                            // Set only after the format check passed and all cells were applied;
                            // otherwise the computed defaults are used below.
                            bSuccessAnalyze = true;
                        }
                    }
                    else Common.ShowErrMsg(strErrorMsg, this, "エラー");
                    // -1 is the only return code that tells the caller no usable index exists.
                    if(iReturn == -1) bHasClrIdx = false;
                }
                if (!bSuccessAnalyze)
                {
                    // カラーインデックスを新規に作成する場合、もしくは作成済みだが何らかの原因で解析に失敗した場合の初期値は以下
                    SetInitialNumValue();
                }
                // 数値/文字データが存在しない場合の処理
                if (StrTypes.Count <= 0)
                {
                    // With no text values there is nothing to index, so the option is turned off
                    // and locked.
                    chk_StrIndexing.Checked = false;
                    chk_StrIndexing.Enabled = false;
                }
                if (NumDatas.Count > 0)
                {
                    // A single distinct number (equal max and min texts) leaves nothing to split.
                    // Detaching the handler keeps a later checkbox toggle from re-enabling the
                    // split inputs; removal works because delegates compare by target and method.
                    if (txt_Max.Text == txt_Min.Text)
                    {
                        DisableControlsExceptChkInGrp_NumIndexing();
                        chk_NumIndexing.CheckedChanged -= new EventHandler(this.chk_NumIndexing_CheckedChanged);
                    }
                }
                else
                {
                    // The handler is detached before unchecking so it does not run; then the whole
                    // group is disabled because there are no numbers to index.
                    chk_NumIndexing.CheckedChanged -= new EventHandler(this.chk_NumIndexing_CheckedChanged);
                    chk_NumIndexing.Checked = false;
                    grp_NumIndexing.Enabled = false;
                }
                Refresh();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /**************************/
        /***** カラーマップ設定 *****/
        /**************************/
        private void SetInitialNumValue()
        {
            // Splits the data range into thirds. For example, max 9 and min 0 give a width of 3,
            // so both range boxes get 3, the upper limit 6 and the lower limit 3. It returns early
            // with no numbers or a zero-width range, leaving the designer defaults.
            if (NumDatas.Count < 1) return;
            if (txt_Max.Text == txt_Min.Text) return;

            double dMax = double.Parse(txt_Max.Text);
            double dMin = double.Parse(txt_Min.Text);
            double tmp = (dMax - dMin) / 3;
            txt_RangeMax.Text = tmp.ToString();
            txt_RangeMin.Text = tmp.ToString();
            txt_LimitUpper.Text = (dMax - tmp).ToString();
            txt_LimitLower.Text = (dMin + tmp).ToString();
        }

        /**************************/
        /***** コントロール選択 *****/
        /**************************/
        private Color ShowClrDialog(Color clr)
        {
            // Returns the picked color on OK and the passed-in color on cancel, so callers can
            // assign the result unconditionally.
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.FullOpen = true;
                dialog.Color = clr;
                // An empty or missing palette is not assigned, so the dialog keeps its own default
                // custom colors.
                if (CustomClrs != null && CustomClrs.Length > 0) dialog.CustomColors = CustomClrs;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The palette chosen in this dialog is remembered for the next color picker.
                    if (dialog.CustomColors != null) CustomClrs = dialog.CustomColors;
                    return dialog.Color;
                }
                return clr;
            }
        }
        // カラー設定(txt_Click -> ShowClrDialog)
        private void btn_Enter(object sender, EventArgs e)
        {
            // Each "…" button starts a few pixels inside the right edge of its swatch box (box
            // from x 237, width 79; button at 313). Bringing it to front on focus keeps it fully
            // visible. Only buttons are wired here.
            Button btn = sender as Button;
            btn.BringToFront(); // 最前面に持ってくる
        }
        /// <summary>
        /// Runs both from the swatch box click and from its "…" button; the caret is hidden after
        /// the dialog because clicking the read-only box gives it focus.
        /// </summary>
        private void SelectClrStrLower_Click(object sender, EventArgs e)
        {
            txt_ClrStrLower.BackColor = ShowClrDialog(txt_ClrStrLower.BackColor);
            HideCaret(txt_ClrStrLower.Handle);
        }
        private void SelectClrStrUpper_Click(object sender, EventArgs e)
        {
            txt_ClrStrUpper.BackColor = ShowClrDialog(txt_ClrStrUpper.BackColor);
            HideCaret(txt_ClrStrUpper.Handle);
        }
        private void SelectClrNumLower_Click(object sender, EventArgs e)
        {
            txt_ClrNumLower.BackColor = ShowClrDialog(txt_ClrNumLower.BackColor);
            HideCaret(txt_ClrNumLower.Handle);
        }
        private void SelectClrNumUpper_Click(object sender, EventArgs e)
        {
            txt_ClrNumUpper.BackColor = ShowClrDialog(txt_ClrNumUpper.BackColor);
            HideCaret(txt_ClrNumUpper.Handle);
        }

        // 数値インデックス化
        //   チェックボックスチェック
        //   均等分割と(最大側/最小側/上限値/下限値)範囲指定ラジオボタンは親和性が低いので同時にチェックできないようRadioButtoDのGroup分けは不要、かつ単純
        private void chk_NumIndexing_CheckedChanged(object sender, EventArgs e)
        {
            // Checking enables every child control of the group; unchecking disables all but the
            // checkbox so indexing can be switched back on. Any exception is shown as a message
            // rather than thrown.
            try
            {
                if (this.chk_NumIndexing.Checked)
                {
                    foreach (Control ctl in this.grp_NumIndexing.Controls)
                    {
                        ctl.Enabled = true;
                    }
                }
                else
                {
                    DisableControlsExceptChkInGrp_NumIndexing();
                }
            }
            catch (Exception ex)
            {
                Common.ShowErrMsg(ex.Message, this, "エラー");
            }
        }
        /// <summary>
        /// CheckBox controls are skipped, which leaves chk_NumIndexing usable inside the
        /// disabled-looking group.
        /// </summary>
        private void DisableControlsExceptChkInGrp_NumIndexing()
        {
            foreach (Control ctl in this.grp_NumIndexing.Controls)
            {
                if (ctl is CheckBox) continue;
                ctl.Enabled = false;
            }
        }
        // rdo_EvenDivision_CheckedChanged -> lbl_DivisionCount//txt_DivisionCount
        private void rdo_EvenDivision_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on both check and uncheck, so the fields follow the radio state each time the
            // selection moves.
            bool bCheck = rdo_EvenDivision.Checked;
            lbl_DivisionCount.Enabled = bCheck;
            txt_DivisionCount.Enabled = bCheck;
        }
        // rdo_RangeMaxMin_CheckedChanged -> lbl_RangeMax//lbl_RangeMin//lbl_SelectType//lbl_PerOrValue//cmb_PerOrVal//txt_RangeMax//txt_RangeMin
        private void rdo_RangeMaxMin_CheckedChanged(object sender, EventArgs e)
        {
            // Enables or disables the range inputs and the percent/value selector together with
            // this radio button.
            bool bCheck = rdo_RangeMaxMin.Checked;
            lbl_RangeMax.Enabled = bCheck;
            txt_RangeMax.Enabled = bCheck;
            lbl_RangeMin.Enabled = bCheck;
            txt_RangeMin.Enabled = bCheck;
            lbl_SelectType.Enabled = bCheck;
            lbl_PerOrValue.Enabled = bCheck;
            cmb_PerOrVal.Enabled = bCheck;
        }
        // rdo_LimitUpperOrLower_CheckedChanged -> lbl_LimitUpper//lbl_LimitLower/txt_LimitUpper/txt_LimitLower
        private void rdo_LimitUpperOrLower_CheckedChanged(object sender, EventArgs e)
        {
            // Toggles the upper and lower limit inputs with this radio button.
            bool bCheck = rdo_LimitUpperOrLower.Checked;
            lbl_LimitUpper.Enabled = bCheck;
            txt_LimitUpper.Enabled = bCheck;
            lbl_LimitLower.Enabled = bCheck;
            txt_LimitLower.Enabled = bCheck;
        }

        /******************************/
        /**** イベント(入力規制,OK) ****/
        /******************************/
        // テキストボックス入力規制(数値のみ)
        private void Txt_KeyPress_Int(object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace are accepted from the keyboard, so a minus sign or decimal
            // point cannot be typed into the division count.
            if ((e.KeyChar < '0' || '9' < e.KeyChar) && e.KeyChar != '\b') e.Handled = true;
        }
        // テキストボックス入力規制(ドットと整数、マイナスを含む数値のみ)(最大側/最小側/上限値/下限値範囲指定入力項目用。分割数入力なら使えない)
        private void Txt_KeyPress_Double(object sender, KeyPressEventArgs e)
        {
            // Characters are checked one at a time, so text such as "1-.2" can still be entered;
            // double.Parse in btn_OK_Click then throws, and its catch block shows the message.
            if ((e.KeyChar < '0' || '9' < e.KeyChar) && e.KeyChar != '.' && e.KeyChar != '-' && e.KeyChar != '\b') e.Handled = true;
        }
        // txt Select All
        private void Txt_SelectAll(TextBox txt)
        {
            // Focusing first and then selecting the whole text lets the user retype a rejected
            // value at once.
            txt.Focus();
            txt.Select(0, txt.Text.Length);
        }
        // 出力
        private void btn_OK_Click(object sender, EventArgs e)
        {
            // Stays null until validation passes, so the finally block closes the progress form
            // only if it was shown.
            FormProgress formPrg = null;
            try
            {
                string strErrorMsg;
                // 出力操作に関わる内部的なチェック
                if(!FileIO.CheckFileOpen(ClrIdxPath, out strErrorMsg))
                {
                    Common.ShowErrMsg(strErrorMsg, this, "エラー");
                    return;
                }

                // 入力値チェック
                if (!chk_StrIndexing.Checked && !chk_NumIndexing.Checked)
                {
                    Common.ShowErrMsg("インデックス化方法を1つ以上チェックしてください。", this, "エラー");
                    return;
                }
                if (chk_StrIndexing.Checked && (txt_ClrStrLower.BackColor == txt_ClrStrUpper.BackColor))
                {
                    Common.ShowErrMsg("文字下限色と文字上限色が同じです。", this, "エラー");
                    return;
                }
                if (chk_NumIndexing.Checked)
                {
                    if (txt_ClrNumLower.BackColor == txt_ClrNumUpper.BackColor)
                    {
                        Common.ShowErrMsg("数値下限色と数値上限色が同じです。", this, "エラー");
                        return;
                    }

                    // When max and min texts are equal, including the no-numbers case where both
                    // stay "0", range inputs are not checked because a single-row sheet is written
                    // instead.
                    if (txt_Max.Text != txt_Min.Text)
                    {
                        // 均等分割による数値インデックス化の場合
                        if (rdo_EvenDivision.Checked)
                        {
                            if (string.IsNullOrWhiteSpace(txt_DivisionCount.Text))
                            {
                                Common.ShowErrMsg("分割数が空欄です。", this, "エラー");
                                txt_DivisionCount.Focus();
                                return;
                            }
                            // Values below 2 are rejected, since one division would make the loop
                            // below write no boundaries. A number too large for int throws and
                            // ends up in the catch block.
                            if (int.Parse(txt_DivisionCount.Text) < 2)
                            {
                                Common.ShowErrMsg("分割数は2以上にしてください。", this, "エラー");
                                Txt_SelectAll(txt_DivisionCount);
                                return;
                            }
                        }
                        // 最大側範囲/最小側範囲指定による数値インデックス化の場合
                        else if (rdo_RangeMaxMin.Checked)
                        {
                            if (string.IsNullOrWhiteSpace(txt_RangeMax.Text))
                            {
                                Common.ShowErrMsg("最大側範囲が空欄です。", this, "エラー");
                                txt_RangeMax.Focus();
                                return;
                            }
                            if (string.IsNullOrWhiteSpace(txt_RangeMin.Text))
                            {
                                Common.ShowErrMsg("最小側範囲が空欄です。", this, "エラー");
                                txt_RangeMin.Focus();
                                return;
                            }
                            double maxVal = double.Parse(txt_Max.Text);
                            double minVal = double.Parse(txt_Min.Text);
                            double maxRange = double.Parse(txt_RangeMax.Text);
                            double minRange = double.Parse(txt_RangeMin.Text);
                            // The combo index is compared with the enum casts, matching how the
                            // constructor filled the items.
                            switch (cmb_PerOrVal.SelectedIndex)
                            {
                                case (int)RangeValType.Per:
                                    // In percent mode each side must be above 0 and below 100, and
                                    // their sum below 100 so a middle band remains; for example 30
                                    // and 70 (sum 100) are rejected, while 30 and 60 are accepted.
                                    if (minRange <= 0.0 || minRange >= 100.0)
                                    {
                                        Common.ShowErrMsg("最小側範囲は0より大きい、かつ100未満に設定してください。", this, "エラー");
                                        Txt_SelectAll(txt_RangeMin);
                                        return;
                                    }
                                    if (maxRange <= 0.0 || maxRange >= 100.0)
                                    {
                                        Common.ShowErrMsg("最大側範囲は0より大きい、かつ100未満に設定してください。", this, "エラー");
                                        Txt_SelectAll(txt_RangeMax);
                                        return;
                                    }
                                    if (minRange + maxRange >= 100.0)
                                    {
                                        Common.ShowErrMsg("最大側範囲と最小側範囲の合計は100未満に設定してください。", this, "エラー");
                                        Txt_SelectAll(txt_RangeMin);
                                        return;
                                    }
                                    break;
                                case (int)RangeValType.Val:
                                    if (minRange <= 0.0)
                                    {
                                        Common.ShowErrMsg("最小側範囲は0より大きい値を入力してください。", this, "エラー");
                                        Txt_SelectAll(txt_RangeMin);
                                        return;
                                    }
                                    if (maxRange <= 0.0)
                                    {
                                        Common.ShowErrMsg("最大側範囲は0より大きい値を入力してください。", this, "エラー");
                                        Txt_SelectAll(txt_RangeMax);
                                        return;
                                    }
                                    // In value mode the two bands must not meet. For example, with
                                    // min 0 and max 9, ranges 3 and 3 give 3 < 6 and are accepted,
                                    // while min range 5 and max range 4 give 5 >= 5 and are
                                    // rejected.
                                    if (minRange + minVal >= maxVal - maxRange)
                                    {
                                        Common.ShowErrMsg("最小側範囲が最大側範囲未満になるように設定してください。", this, "エラー");
                                        Txt_SelectAll(txt_RangeMin);
                                        return;
                                    }
                                    break;
                            }
                        }
                        // 上限値/下限値指定による数値インデックス化の場合(均等分割/最大側or最小側に対して、本ラジオボタンは用途としては上限or下限の限界を指定したいと言った趣旨)
                        else if (rdo_LimitUpperOrLower.Checked)
                        {
                            if (string.IsNullOrWhiteSpace(txt_LimitUpper.Text))
                            {
                                Common.ShowErrMsg("上限値が空欄です。", this, "エラー");
                                txt_LimitUpper.Focus();
                                return;
                            }
                            if (string.IsNullOrWhiteSpace(txt_LimitLower.Text))
                            {
                                Common.ShowErrMsg("下限値が空欄です。", this, "エラー");
                                txt_LimitLower.Focus();
                                return;
                            }
                            // Together these three checks require min < lower < upper < max
                            // strictly; for example, with min 0 and max 9, lower 3 and upper 6 are
                            // accepted.
                            if (double.Parse(txt_Min.Text) >= double.Parse(txt_LimitLower.Text))
                            {
                                Common.ShowErrMsg("下限値は最小値より大きい数値にしてください。", this, "エラー");
                                Txt_SelectAll(txt_LimitLower);
                                return;
                            }
                            if (double.Parse(txt_LimitLower.Text) >= double.Parse(txt_LimitUpper.Text))
                            {
                                Common.ShowErrMsg("下限値は上限値未満にしてください。", this, "エラー");
                                Txt_SelectAll(txt_LimitLower);
                                return;
                            }
                            if (double.Parse(txt_LimitUpper.Text) >= double.Parse(txt_Max.Text))
                            {
                                Common.ShowErrMsg("上限値は最大値未満にしてください。", this, "エラー");
                                Txt_SelectAll(txt_LimitUpper);
                                return;
                            }
                        }
                    }
                }

                // From here on, failures can only come from exceptions or from the folder and
                // export calls below.
                Cursor.Current = Cursors.WaitCursor;
                formPrg = new FormProgress();
                formPrg.Show(this);
                formPrg.InitPrgVal();

                formPrg.PrgAction = "カラーインデックスのデータをまとめています。";
                // カラーリストを1枚目のデータを格納する。
                List<Color> customClrs = new List<Color>() { txt_ClrStrLower.BackColor, txt_ClrStrUpper.BackColor, txt_ClrNumLower.BackColor, txt_ClrNumUpper.BackColor };

                // シートデータ作成(数値インデックス化方法)
                //   範囲区別用文字列、共通定義文字列は文字列を加工してインポート処理いずれのタイミングでも速度アドバンテージを得るべく使用しないことにした
                string[,] arrNumDataSheet = new string[10, 10];
                // A 10 by 10 grid with column 0 as labels. Rows 0 to 9 follow the layout the
                // constructor reads by offset: rows 6 and 7 hold the ON/OFF flags, row 8 the saved
                // inputs in columns 1 to 9, and row 5 stays empty. The colors themselves are
                // passed separately in customClrs.
                arrNumDataSheet[0, 0] = Xml.ClrIdxItemName.FirstItemName;
                arrNumDataSheet[0, 1] = txt_NumDataCount.Text;
                arrNumDataSheet[1, 0] = Xml.ClrIdxItemName.SecondItemName;
                arrNumDataSheet[1, 1] = txt_Max.Text;
                arrNumDataSheet[2, 0] = Xml.ClrIdxItemName.ThirdItemName;
                arrNumDataSheet[2, 1] = txt_Min.Text;
                arrNumDataSheet[3, 0] = "文字列種類数"; arrNumDataSheet[3, 1] = txt_StrTypeCount.Text;
                arrNumDataSheet[4, 0] = "カラー設定";
                arrNumDataSheet[4, 1] = "文字下限";
                arrNumDataSheet[4, 2] = "文字上限";
                arrNumDataSheet[4, 3] = "数値下限";
                arrNumDataSheet[4, 4] = "数値上限";
                arrNumDataSheet[6, 0] = "文字インデックス化"; arrNumDataSheet[6, 1] = ConvToStrONOrOFF(chk_StrIndexing.Checked);
                arrNumDataSheet[7, 0] = "数値インデックス化"; arrNumDataSheet[7, 1] = ConvToStrONOrOFF(chk_NumIndexing.Checked);
                arrNumDataSheet[8, 0] = "入力値の保管";
                arrNumDataSheet[8, 1] = ConvToStrONOrOFF(rdo_EvenDivision.Checked);
                arrNumDataSheet[8, 2] = txt_DivisionCount.Text;
                arrNumDataSheet[8, 3] = ConvToStrONOrOFF(rdo_RangeMaxMin.Checked);
                arrNumDataSheet[8, 4] = txt_RangeMax.Text;
                arrNumDataSheet[8, 5] = txt_RangeMin.Text;
                // The combo's label text is stored, not its index; ConvToEnumValType turns it back
                // into an index on reload.
                arrNumDataSheet[8, 6] = cmb_PerOrVal.SelectedItem.ToString();
                arrNumDataSheet[8, 7] = ConvToStrONOrOFF(rdo_LimitUpperOrLower.Checked);
                arrNumDataSheet[8, 8] = txt_LimitUpper.Text;
                arrNumDataSheet[8, 9] = txt_LimitLower.Text;
                // The attribute name is stored with a prefix in a single cell of row 9.
                arrNumDataSheet[9, 0] = "属性名称=" + AttrName;
                // The settings sheet is always first; the numeric-range sheet and then the
                // text-value sheet are appended only when built.
                List<string[,]> arrAllDataSheet = new List<string[,]>() { arrNumDataSheet };

                // シートデータ作成(数値インデックス化)
                string[,] arrNumIndSht = null;
                if (chk_NumIndexing.Checked)
                {
                    // 数値データの最大値と最小値が同じ場合
                    if (txt_Max.Text == txt_Min.Text)
                    {
                        // With one distinct value, a header plus one row holding only the lower
                        // bound is written; the upper bound and color cells stay null.
                        arrNumIndSht = new string[2, 4];
                        arrNumIndSht[0, 0] = Xml.ClrIdxItemName.NumDataIndexItemName;
                        arrNumIndSht[0, 1] = "範囲1(≧)";
                        arrNumIndSht[0, 2] = "範囲2(＞)";
                        arrNumIndSht[0, 3] = "カラー";
                        arrNumIndSht[1, 0] = "最小値";
                        arrNumIndSht[1, 1] = txt_Min.Text;
                    }
                    // 均等分割による数値インデックス化の場合
                    else if (rdo_EvenDivision.Checked)
                    {
                        // Makes iDiv rows whose upper bound is reused as the next row's lower
                        // bound. For example, min 0, max 10 and 5 divisions give a width of 2 and
                        // rows 0-2, 2-4, 4-6, 6-8 and 8-10. The first lower bound and the last
                        // upper bound are the exact min and max texts, and the color column is
                        // left null.
                        int iDiv = int.Parse(txt_DivisionCount.Text);
                        arrNumIndSht = new string[iDiv + 1, 4];
                        arrNumIndSht[0, 0] = Xml.ClrIdxItemName.NumDataIndexItemName;
                        arrNumIndSht[0, 1] = "範囲1(≧)";
                        arrNumIndSht[0, 2] = "範囲2(＞)";
                        arrNumIndSht[0, 3] = "カラー";
                        arrNumIndSht[1, 0] = "最小値";
                        arrNumIndSht[1, 1] = txt_Min.Text;
                        arrNumIndSht[iDiv, 0] = "最大値";
                        arrNumIndSht[iDiv, 2] = txt_Max.Text;
                        double dMin = double.Parse(txt_Min.Text);
                        double dDif = (double.Parse(txt_Max.Text) - dMin) / iDiv;
                        for (int i = 1; i + 1 <= iDiv; i++)
                        {
                            // 範囲1(≧), 範囲2(＞)
                            arrNumIndSht[i, 2] = (dMin + dDif * i).ToString();
                            arrNumIndSht[i + 1, 1] = arrNumIndSht[i, 2];
                        }
                    }
                    // 最大側範囲/最小側範囲指定による数値インデックス化の場合
                    else if (rdo_RangeMaxMin.Checked)
                    {
                        // 3分割範囲データ作成
                        arrNumIndSht = new string[4, 4];
                        arrNumIndSht[0, 0] = Xml.ClrIdxItemName.NumDataIndexItemName;
                        arrNumIndSht[0, 1] = "範囲1(≧)";
                        arrNumIndSht[0, 2] = "範囲2(＞)";
                        arrNumIndSht[0, 3] = "カラー";
                        arrNumIndSht[1, 0] = "最小値-最小側範囲";
                        arrNumIndSht[1, 1] = txt_Min.Text;
                        arrNumIndSht[2, 0] = "最小側範囲-最大側範囲";
                        arrNumIndSht[3, 0] = "最大側範囲-最大値";
                        arrNumIndSht[3, 2] = txt_Max.Text;
                        double dMax = double.Parse(txt_Max.Text);
                        double dMin = double.Parse(txt_Min.Text);
                        double dRangeMax = double.Parse(txt_RangeMax.Text); // %orValue
                        double dRangeMin = double.Parse(txt_RangeMin.Text); // %orValue
                        switch (cmb_PerOrVal.SelectedIndex)
                        {
                            case (int)RangeValType.Per:
                                // In percent mode the cut points are fractions of the span. For
                                // example, min 0, max 10, min range 20 and max range 30 give bands
                                // 0-2, 2-7 and 7-10.
                                arrNumIndSht[1, 2] = (dMin + (dMax - dMin) * dRangeMin / 100).ToString();
                                arrNumIndSht[2, 1] = (dMin + (dMax - dMin) * dRangeMin / 100).ToString();
                                arrNumIndSht[2, 2] = (dMax - (dMax - dMin) * dRangeMax / 100).ToString();
                                arrNumIndSht[3, 1] = (dMax - (dMax - dMin) * dRangeMax / 100).ToString();
                                break;
                            case (int)RangeValType.Val:
                                // In value mode the ranges are offsets from the ends. For example,
                                // min 0, max 9 and ranges of 3 each give bands 0-3, 3-6 and 6-9.
                                arrNumIndSht[1, 2] = (dMin + dRangeMin).ToString();
                                arrNumIndSht[2, 1] = (dMin + dRangeMin).ToString();
                                arrNumIndSht[2, 2] = (dMax - dRangeMax).ToString();
                                arrNumIndSht[3, 1] = (dMax - dRangeMax).ToString();
                                break;
                        }
                    }
                    // 上限値/下限値指定による数値インデックス化の場合
                    else if (rdo_LimitUpperOrLower.Checked)
                    {
                        // 3分割範囲データ作成
                        arrNumIndSht = new string[4, 4];
                        arrNumIndSht[0, 0] = Xml.ClrIdxItemName.NumDataIndexItemName;
                        arrNumIndSht[0, 1] = "範囲1(≧)";
                        arrNumIndSht[0, 2] = "範囲2(＞)";
                        arrNumIndSht[0, 3] = "カラー";
                        // The limit texts are copied as typed, without reformatting, into three
                        // bands: min to lower, lower to upper, and upper to max.
                        arrNumIndSht[1, 0] = "最小値-下限値";
                        arrNumIndSht[1, 1] = txt_Min.Text;
                        arrNumIndSht[1, 2] = txt_LimitLower.Text;
                        arrNumIndSht[2, 0] = "下限値-上限値";
                        arrNumIndSht[2, 1] = txt_LimitLower.Text;
                        arrNumIndSht[2, 2] = txt_LimitUpper.Text;
                        arrNumIndSht[3, 0] = "上限値-最大値";
                        arrNumIndSht[3, 1] = txt_LimitUpper.Text;
                        arrNumIndSht[3, 2] = txt_Max.Text;
                    }
                }
                // No numeric-range sheet is added when numeric indexing is off.
                if (arrNumIndSht != null) arrAllDataSheet.Add(arrNumIndSht);

                // シートデータ作成(文字インデックス化)
                string[,] arrStrIndSht = null;
                if (chk_StrIndexing.Checked)
                {
                    // One header cell followed by one row per distinct text value, in StrTypes'
                    // sorted order.
                    arrStrIndSht = new string[1 + StrTypes.Count(), 1];
                    arrStrIndSht[0, 0] = "$$文字データインデックス";
                    for (int iCnt = 0; iCnt < StrTypes.Count; iCnt++)
                    {
                        arrStrIndSht[1 + iCnt, 0] = StrTypes[iCnt];
                    }
                    arrAllDataSheet.Add(arrStrIndSht);
                }

                // Completes the collection step and resets the bar for the export step.
                formPrg.UpdatePrgVal();
                formPrg.InitPrgVal();
                formPrg.PrgAction = "カラーインデックスを出力しています。";
                // 出力
                // 出力先フォルダがなければ作成
                if (!Common.GetDir(ClrIdxPath, out string outputDir, out strErrorMsg))
                {
                    Common.ShowErrMsg(strErrorMsg + "\r\nカラーインデックスファイルフォルダパスの取得に失敗しました。", this, "エラー");
                    return;
                }
                if(!Common.CreateFolder(outputDir, out strErrorMsg))
                {
                    Common.ShowErrMsg(strErrorMsg, this, "エラー");
                    return;
                }
                // The export receives all sheets and the four colors together. A failure shows the
                // message and leaves the dialog open for another try.
                if (!FileIO.ExportClrIdxSheet(ClrIdxPath, ClrIdxSheetName, arrAllDataSheet, customClrs, out strErrorMsg))
                {
                    Common.ShowErrMsg(strErrorMsg, this, "エラー");
                    return;
                }
                else
                {
                    formPrg.UpdatePrgVal();
                    // Setting DialogResult closes this modal dialog and reports success to the
                    // caller.
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                // Catches any exception, including parse errors from typed numbers, shows its
                // message and keeps the dialog open.
                Common.ShowErrMsg(ex.Message, this, "エラー"); return;
            }
            finally
            {
                // Runs on every exit path once the progress form exists, including the
                // validation-free early returns above.
                if (formPrg != null) formPrg.CloseForm(true);
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
