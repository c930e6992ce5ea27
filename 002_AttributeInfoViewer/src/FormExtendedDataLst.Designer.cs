using System;
using System.Drawing;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    public partial class FormExtendedDataLst : Form
    {
        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// コントロールの初期化
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_CtrlFile = new System.Windows.Forms.Label();
            this.txt_CtrlPath = new System.Windows.Forms.TextBox();
            this.btn_SelectCtrl = new System.Windows.Forms.Button();
            this.cmb_Grp = new System.Windows.Forms.ComboBox();
            this.lbl_Grp = new System.Windows.Forms.Label();
            this.btn_ShowList = new System.Windows.Forms.Button();
            this.tbc_Main = new System.Windows.Forms.TabControl();
            this.btn_FocusObj = new System.Windows.Forms.Button();
            this.btn_FocusList = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rdo_Model = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btn_SelectCheck = new System.Windows.Forms.Button();
            this.txt_CheckPath = new System.Windows.Forms.TextBox();
            this.lbl_CheckFile = new System.Windows.Forms.Label();
            this.rdo_CheckFile = new System.Windows.Forms.RadioButton();
            this.btn_ExportCheck = new System.Windows.Forms.Button();
            this.grp_Visualization = new System.Windows.Forms.GroupBox();
            this.btn_OpenClrIdx = new System.Windows.Forms.Button();
            this.btn_ResetClr = new System.Windows.Forms.Button();
            this.btn_AnalysisAndShow = new System.Windows.Forms.Button();
            this.btn_CreateClrIdx = new System.Windows.Forms.Button();
            this.chk_Zoom = new System.Windows.Forms.CheckBox();
            this.cmb_ColName = new System.Windows.Forms.ComboBox();
            this.txt_Filter = new System.Windows.Forms.TextBox();
            this.btn_Previous = new System.Windows.Forms.Button();
            this.btn_Next = new System.Windows.Forms.Button();
            this.btn_Search = new System.Windows.Forms.Button();
            this.rdo_PartialMatch = new System.Windows.Forms.RadioButton();
            this.rdo_PerfectMatch = new System.Windows.Forms.RadioButton();
            this.btn_AutoResizeCols = new System.Windows.Forms.Button();
            this.grp_Search = new System.Windows.Forms.GroupBox();
            this.lbl_SearchCount = new System.Windows.Forms.Label();
            this.chk_DistinguishFullAndHalf = new System.Windows.Forms.CheckBox();
            this.chk_CaseSensitive = new System.Windows.Forms.CheckBox();
            this.lbl_Search = new System.Windows.Forms.Label();
            this.btn_SelectObjInfo = new System.Windows.Forms.Button();
            this.btn_AddLink = new System.Windows.Forms.Button();
            this.grp_CreateNwData = new System.Windows.Forms.GroupBox();
            this.btn_CreateTL = new System.Windows.Forms.Button();
            this.grp_MngNwData = new System.Windows.Forms.GroupBox();
            this.btn_ClearTL = new System.Windows.Forms.Button();
            this.btn_ClearLink = new System.Windows.Forms.Button();
            this.chk_lock = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.grp_Visualization.SuspendLayout();
            this.grp_Search.SuspendLayout();
            this.grp_CreateNwData.SuspendLayout();
            this.grp_MngNwData.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbl_CtrlFile
            // 
            this.lbl_CtrlFile.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_CtrlFile.AutoSize = true;
            this.lbl_CtrlFile.Location = new System.Drawing.Point(16, 32);
            this.lbl_CtrlFile.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbl_CtrlFile.Name = "lbl_CtrlFile";
            this.lbl_CtrlFile.Size = new System.Drawing.Size(93, 12);
            this.lbl_CtrlFile.TabIndex = 1;
            this.lbl_CtrlFile.Text = "コントロールファイル";
            // 
            // txt_CtrlPath
            // 
            this.txt_CtrlPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_CtrlPath.Location = new System.Drawing.Point(118, 30);
            this.txt_CtrlPath.Margin = new System.Windows.Forms.Padding(2);
            this.txt_CtrlPath.Name = "txt_CtrlPath";
            this.txt_CtrlPath.ReadOnly = true;
            this.txt_CtrlPath.Size = new System.Drawing.Size(276, 19);
            this.txt_CtrlPath.TabIndex = 2;
            // 
            // btn_SelectCtrl
            // 
            this.btn_SelectCtrl.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btn_SelectCtrl.Location = new System.Drawing.Point(389, 28);
            this.btn_SelectCtrl.Margin = new System.Windows.Forms.Padding(2);
            this.btn_SelectCtrl.Name = "btn_SelectCtrl";
            this.btn_SelectCtrl.Size = new System.Drawing.Size(23, 22);
            this.btn_SelectCtrl.TabIndex = 3;
            this.btn_SelectCtrl.Text = "…";
            this.btn_SelectCtrl.UseVisualStyleBackColor = true;
            this.btn_SelectCtrl.Click += new System.EventHandler(this.btn_SelectCtrl_Click);
            // 
            // cmb_Grp
            // 
            this.cmb_Grp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmb_Grp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_Grp.FormattingEnabled = true;
            this.cmb_Grp.Location = new System.Drawing.Point(118, 54);
            this.cmb_Grp.Margin = new System.Windows.Forms.Padding(2);
            this.cmb_Grp.Name = "cmb_Grp";
            this.cmb_Grp.Size = new System.Drawing.Size(295, 20);
            this.cmb_Grp.TabIndex = 5;
            // 
            // lbl_Grp
            // 
            this.lbl_Grp.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_Grp.AutoSize = true;
            this.lbl_Grp.Location = new System.Drawing.Point(16, 56);
            this.lbl_Grp.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbl_Grp.Name = "lbl_Grp";
            this.lbl_Grp.Size = new System.Drawing.Size(79, 12);
            this.lbl_Grp.TabIndex = 4;
            this.lbl_Grp.Text = "対象グループ名";
            // 
            // btn_ShowList
            // 
            this.btn_ShowList.Location = new System.Drawing.Point(763, 92);
            this.btn_ShowList.Margin = new System.Windows.Forms.Padding(2);
            this.btn_ShowList.Name = "btn_ShowList";
            this.btn_ShowList.Size = new System.Drawing.Size(124, 22);
            this.btn_ShowList.TabIndex = 2;
            this.btn_ShowList.Text = "読込";
            this.btn_ShowList.UseVisualStyleBackColor = true;
            this.btn_ShowList.Click += new System.EventHandler(this.btn_ShowList_Click);
            // 
            // tbc_Main
            // 
            this.tbc_Main.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbc_Main.Location = new System.Drawing.Point(26, 202);
            this.tbc_Main.Margin = new System.Windows.Forms.Padding(2);
            this.tbc_Main.Multiline = true;
            this.tbc_Main.Name = "tbc_Main";
            this.tbc_Main.SelectedIndex = 0;
            this.tbc_Main.Size = new System.Drawing.Size(1135, 360);
            this.tbc_Main.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
            this.tbc_Main.TabIndex = 5;
            // 
            // btn_FocusObj
            // 
            this.btn_FocusObj.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_FocusObj.Enabled = false;
            this.btn_FocusObj.Location = new System.Drawing.Point(26, 587);
            this.btn_FocusObj.Margin = new System.Windows.Forms.Padding(2);
            this.btn_FocusObj.Name = "btn_FocusObj";
            this.btn_FocusObj.Size = new System.Drawing.Size(169, 22);
            this.btn_FocusObj.TabIndex = 7;
            this.btn_FocusObj.Text = "オブジェクト確認";
            this.btn_FocusObj.UseVisualStyleBackColor = true;
            this.btn_FocusObj.Click += new System.EventHandler(this.btn_FocusObj_Click);
            // 
            // btn_FocusList
            // 
            this.btn_FocusList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_FocusList.Enabled = false;
            this.btn_FocusList.Location = new System.Drawing.Point(199, 587);
            this.btn_FocusList.Margin = new System.Windows.Forms.Padding(2);
            this.btn_FocusList.Name = "btn_FocusList";
            this.btn_FocusList.Size = new System.Drawing.Size(121, 22);
            this.btn_FocusList.TabIndex = 8;
            this.btn_FocusList.Text = "リスト確認";
            this.btn_FocusList.UseVisualStyleBackColor = true;
            this.btn_FocusList.Click += new System.EventHandler(this.btn_FocusList_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(1037, 625);
            this.btn_Cancel.Margin = new System.Windows.Forms.Padding(2);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(124, 22);
            this.btn_Cancel.TabIndex = 13;
            this.btn_Cancel.Text = "終了";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btn_SelectCtrl);
            this.groupBox1.Controls.Add(this.rdo_Model);
            this.groupBox1.Controls.Add(this.cmb_Grp);
            this.groupBox1.Controls.Add(this.lbl_CtrlFile);
            this.groupBox1.Controls.Add(this.txt_CtrlPath);
            this.groupBox1.Controls.Add(this.lbl_Grp);
            this.groupBox1.Location = new System.Drawing.Point(26, 21);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox1.Size = new System.Drawing.Size(428, 93);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // rdo_Model
            // 
            this.rdo_Model.AutoSize = true;
            this.rdo_Model.Checked = true;
            this.rdo_Model.Location = new System.Drawing.Point(6, 0);
            this.rdo_Model.Margin = new System.Windows.Forms.Padding(2);
            this.rdo_Model.Name = "rdo_Model";
            this.rdo_Model.Size = new System.Drawing.Size(110, 16);
            this.rdo_Model.TabIndex = 0;
            this.rdo_Model.TabStop = true;
            this.rdo_Model.Text = "図面から読み込む";
            this.rdo_Model.UseVisualStyleBackColor = true;
            this.rdo_Model.CheckedChanged += new System.EventHandler(this.rdo_Model_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btn_SelectCheck);
            this.groupBox2.Controls.Add(this.txt_CheckPath);
            this.groupBox2.Controls.Add(this.lbl_CheckFile);
            this.groupBox2.Controls.Add(this.rdo_CheckFile);
            this.groupBox2.Location = new System.Drawing.Point(459, 21);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox2.Size = new System.Drawing.Size(428, 67);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            // 
            // btn_SelectCheck
            // 
            this.btn_SelectCheck.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btn_SelectCheck.Enabled = false;
            this.btn_SelectCheck.Location = new System.Drawing.Point(387, 28);
            this.btn_SelectCheck.Margin = new System.Windows.Forms.Padding(2);
            this.btn_SelectCheck.Name = "btn_SelectCheck";
            this.btn_SelectCheck.Size = new System.Drawing.Size(23, 22);
            this.btn_SelectCheck.TabIndex = 3;
            this.btn_SelectCheck.Text = "…";
            this.btn_SelectCheck.UseVisualStyleBackColor = true;
            this.btn_SelectCheck.Click += new System.EventHandler(this.btn_SelectCheck_Click);
            // 
            // txt_CheckPath
            // 
            this.txt_CheckPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_CheckPath.Enabled = false;
            this.txt_CheckPath.Location = new System.Drawing.Point(118, 30);
            this.txt_CheckPath.Margin = new System.Windows.Forms.Padding(2);
            this.txt_CheckPath.Name = "txt_CheckPath";
            this.txt_CheckPath.ReadOnly = true;
            this.txt_CheckPath.Size = new System.Drawing.Size(276, 19);
            this.txt_CheckPath.TabIndex = 2;
            // 
            // lbl_CheckFile
            // 
            this.lbl_CheckFile.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_CheckFile.AutoSize = true;
            this.lbl_CheckFile.Enabled = false;
            this.lbl_CheckFile.Location = new System.Drawing.Point(16, 32);
            this.lbl_CheckFile.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbl_CheckFile.Name = "lbl_CheckFile";
            this.lbl_CheckFile.Size = new System.Drawing.Size(63, 12);
            this.lbl_CheckFile.TabIndex = 1;
            this.lbl_CheckFile.Text = "確認ファイル";
            // 
            // rdo_CheckFile
            // 
            this.rdo_CheckFile.AutoSize = true;
            this.rdo_CheckFile.Location = new System.Drawing.Point(6, 0);
            this.rdo_CheckFile.Margin = new System.Windows.Forms.Padding(2);
            this.rdo_CheckFile.Name = "rdo_CheckFile";
            this.rdo_CheckFile.Size = new System.Drawing.Size(144, 16);
            this.rdo_CheckFile.TabIndex = 0;
            this.rdo_CheckFile.TabStop = true;
            this.rdo_CheckFile.Text = "確認ファイルから読み込む";
            this.rdo_CheckFile.UseVisualStyleBackColor = true;
            this.rdo_CheckFile.CheckedChanged += new System.EventHandler(this.rdo_CheckFile_CheckedChanged);
            // 
            // btn_ExportCheck
            // 
            this.btn_ExportCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_ExportCheck.Enabled = false;
            this.btn_ExportCheck.Location = new System.Drawing.Point(199, 613);
            this.btn_ExportCheck.Margin = new System.Windows.Forms.Padding(2);
            this.btn_ExportCheck.Name = "btn_ExportCheck";
            this.btn_ExportCheck.Size = new System.Drawing.Size(121, 22);
            this.btn_ExportCheck.TabIndex = 11;
            this.btn_ExportCheck.Text = "確認ファイルへ出力";
            this.btn_ExportCheck.UseVisualStyleBackColor = true;
            this.btn_ExportCheck.Click += new System.EventHandler(this.btn_ExportCheck_Click);
            // 
            // grp_Visualization
            // 
            this.grp_Visualization.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.grp_Visualization.Controls.Add(this.btn_OpenClrIdx);
            this.grp_Visualization.Controls.Add(this.btn_ResetClr);
            this.grp_Visualization.Controls.Add(this.btn_AnalysisAndShow);
            this.grp_Visualization.Controls.Add(this.btn_CreateClrIdx);
            this.grp_Visualization.Enabled = false;
            this.grp_Visualization.Location = new System.Drawing.Point(324, 566);
            this.grp_Visualization.Margin = new System.Windows.Forms.Padding(2);
            this.grp_Visualization.Name = "grp_Visualization";
            this.grp_Visualization.Padding = new System.Windows.Forms.Padding(2);
            this.grp_Visualization.Size = new System.Drawing.Size(308, 81);
            this.grp_Visualization.TabIndex = 12;
            this.grp_Visualization.TabStop = false;
            this.grp_Visualization.Text = "属性情報の見える化";
            // 
            // btn_OpenClrIdx
            // 
            this.btn_OpenClrIdx.Location = new System.Drawing.Point(17, 47);
            this.btn_OpenClrIdx.Margin = new System.Windows.Forms.Padding(2);
            this.btn_OpenClrIdx.Name = "btn_OpenClrIdx";
            this.btn_OpenClrIdx.Size = new System.Drawing.Size(167, 22);
            this.btn_OpenClrIdx.TabIndex = 1;
            this.btn_OpenClrIdx.Text = "インデックスファイルの確認";
            this.btn_OpenClrIdx.UseVisualStyleBackColor = true;
            this.btn_OpenClrIdx.Click += new System.EventHandler(this.btn_OpenClrIdx_Click);
            // 
            // btn_ResetClr
            // 
            this.btn_ResetClr.Location = new System.Drawing.Point(189, 47);
            this.btn_ResetClr.Margin = new System.Windows.Forms.Padding(2);
            this.btn_ResetClr.Name = "btn_ResetClr";
            this.btn_ResetClr.Size = new System.Drawing.Size(102, 22);
            this.btn_ResetClr.TabIndex = 3;
            this.btn_ResetClr.Text = "表示復帰";
            this.btn_ResetClr.UseVisualStyleBackColor = true;
            this.btn_ResetClr.Click += new System.EventHandler(this.btn_ResetClr_Click);
            // 
            // btn_AnalysisAndShow
            // 
            this.btn_AnalysisAndShow.Location = new System.Drawing.Point(189, 21);
            this.btn_AnalysisAndShow.Margin = new System.Windows.Forms.Padding(2);
            this.btn_AnalysisAndShow.Name = "btn_AnalysisAndShow";
            this.btn_AnalysisAndShow.Size = new System.Drawing.Size(102, 22);
            this.btn_AnalysisAndShow.TabIndex = 2;
            this.btn_AnalysisAndShow.Text = "分析および表示";
            this.btn_AnalysisAndShow.UseVisualStyleBackColor = true;
            this.btn_AnalysisAndShow.Click += new System.EventHandler(this.btn_AnalysisAndShow_Click);
            // 
            // btn_CreateClrIdx
            // 
            this.btn_CreateClrIdx.Cursor = System.Windows.Forms.Cursors.Default;
            this.btn_CreateClrIdx.Location = new System.Drawing.Point(17, 21);
            this.btn_CreateClrIdx.Margin = new System.Windows.Forms.Padding(2);
            this.btn_CreateClrIdx.Name = "btn_CreateClrIdx";
            this.btn_CreateClrIdx.Size = new System.Drawing.Size(167, 22);
            this.btn_CreateClrIdx.TabIndex = 0;
            this.btn_CreateClrIdx.Text = "カラーインデックス作成・再作成";
            this.btn_CreateClrIdx.UseVisualStyleBackColor = true;
            this.btn_CreateClrIdx.Click += new System.EventHandler(this.btn_CreateClrIdx_Click);
            // 
            // chk_Zoom
            // 
            this.chk_Zoom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chk_Zoom.AutoSize = true;
            this.chk_Zoom.Checked = true;
            this.chk_Zoom.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_Zoom.Enabled = false;
            this.chk_Zoom.Location = new System.Drawing.Point(26, 566);
            this.chk_Zoom.Margin = new System.Windows.Forms.Padding(2);
            this.chk_Zoom.Name = "chk_Zoom";
            this.chk_Zoom.Size = new System.Drawing.Size(169, 16);
            this.chk_Zoom.TabIndex = 6;
            this.chk_Zoom.Text = "オブジェクト確認時にズームする";
            this.chk_Zoom.UseVisualStyleBackColor = true;
            // 
            // cmb_ColName
            // 
            this.cmb_ColName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_ColName.FormattingEnabled = true;
            this.cmb_ColName.Location = new System.Drawing.Point(124, 21);
            this.cmb_ColName.Margin = new System.Windows.Forms.Padding(2);
            this.cmb_ColName.Name = "cmb_ColName";
            this.cmb_ColName.Size = new System.Drawing.Size(231, 20);
            this.cmb_ColName.TabIndex = 1;
            this.cmb_ColName.SelectedIndexChanged += new System.EventHandler(this.cmb_ColName_SelectedIndexChanged);
            // 
            // txt_Filter
            // 
            this.txt_Filter.Location = new System.Drawing.Point(359, 21);
            this.txt_Filter.Margin = new System.Windows.Forms.Padding(2);
            this.txt_Filter.Name = "txt_Filter";
            this.txt_Filter.Size = new System.Drawing.Size(262, 19);
            this.txt_Filter.TabIndex = 2;
            // 
            // btn_Previous
            // 
            this.btn_Previous.Location = new System.Drawing.Point(571, 44);
            this.btn_Previous.Margin = new System.Windows.Forms.Padding(2);
            this.btn_Previous.Name = "btn_Previous";
            this.btn_Previous.Size = new System.Drawing.Size(23, 22);
            this.btn_Previous.TabIndex = 8;
            this.btn_Previous.Text = "前";
            this.btn_Previous.UseVisualStyleBackColor = true;
            this.btn_Previous.Click += new System.EventHandler(this.btn_Previous_Click);
            // 
            // btn_Next
            // 
            this.btn_Next.Location = new System.Drawing.Point(598, 44);
            this.btn_Next.Margin = new System.Windows.Forms.Padding(2);
            this.btn_Next.Name = "btn_Next";
            this.btn_Next.Size = new System.Drawing.Size(23, 22);
            this.btn_Next.TabIndex = 9;
            this.btn_Next.Text = "次";
            this.btn_Next.UseVisualStyleBackColor = true;
            this.btn_Next.Click += new System.EventHandler(this.btn_Next_Click);
            // 
            // btn_Search
            // 
            this.btn_Search.Location = new System.Drawing.Point(459, 44);
            this.btn_Search.Margin = new System.Windows.Forms.Padding(2);
            this.btn_Search.Name = "btn_Search";
            this.btn_Search.Size = new System.Drawing.Size(108, 22);
            this.btn_Search.TabIndex = 7;
            this.btn_Search.Text = "検索";
            this.btn_Search.UseVisualStyleBackColor = true;
            this.btn_Search.Click += new System.EventHandler(this.btn_Search_Click);
            // 
            // rdo_PartialMatch
            // 
            this.rdo_PartialMatch.AutoSize = true;
            this.rdo_PartialMatch.Checked = true;
            this.rdo_PartialMatch.Location = new System.Drawing.Point(18, 47);
            this.rdo_PartialMatch.Margin = new System.Windows.Forms.Padding(2);
            this.rdo_PartialMatch.Name = "rdo_PartialMatch";
            this.rdo_PartialMatch.Size = new System.Drawing.Size(71, 16);
            this.rdo_PartialMatch.TabIndex = 3;
            this.rdo_PartialMatch.TabStop = true;
            this.rdo_PartialMatch.Text = "部分一致";
            this.rdo_PartialMatch.UseVisualStyleBackColor = true;
            this.rdo_PartialMatch.CheckedChanged += new System.EventHandler(this.rdo_PartialMatch_CheckedChanged);
            // 
            // rdo_PerfectMatch
            // 
            this.rdo_PerfectMatch.AutoSize = true;
            this.rdo_PerfectMatch.Location = new System.Drawing.Point(93, 47);
            this.rdo_PerfectMatch.Margin = new System.Windows.Forms.Padding(2);
            this.rdo_PerfectMatch.Name = "rdo_PerfectMatch";
            this.rdo_PerfectMatch.Size = new System.Drawing.Size(71, 16);
            this.rdo_PerfectMatch.TabIndex = 4;
            this.rdo_PerfectMatch.Text = "完全一致";
            this.rdo_PerfectMatch.UseVisualStyleBackColor = true;
            this.rdo_PerfectMatch.CheckedChanged += new System.EventHandler(this.rdo_PerfectMatch_CheckedChanged);
            // 
            // btn_AutoResizeCols
            // 
            this.btn_AutoResizeCols.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_AutoResizeCols.Enabled = false;
            this.btn_AutoResizeCols.Location = new System.Drawing.Point(1056, 566);
            this.btn_AutoResizeCols.Margin = new System.Windows.Forms.Padding(2);
            this.btn_AutoResizeCols.Name = "btn_AutoResizeCols";
            this.btn_AutoResizeCols.Size = new System.Drawing.Size(105, 22);
            this.btn_AutoResizeCols.TabIndex = 4;
            this.btn_AutoResizeCols.Text = "列幅自動調整";
            this.btn_AutoResizeCols.UseVisualStyleBackColor = true;
            this.btn_AutoResizeCols.Click += new System.EventHandler(this.btn_AutoResizeCols_Click);
            // 
            // grp_Search
            // 
            this.grp_Search.Controls.Add(this.lbl_SearchCount);
            this.grp_Search.Controls.Add(this.chk_DistinguishFullAndHalf);
            this.grp_Search.Controls.Add(this.chk_CaseSensitive);
            this.grp_Search.Controls.Add(this.lbl_Search);
            this.grp_Search.Controls.Add(this.cmb_ColName);
            this.grp_Search.Controls.Add(this.rdo_PerfectMatch);
            this.grp_Search.Controls.Add(this.txt_Filter);
            this.grp_Search.Controls.Add(this.rdo_PartialMatch);
            this.grp_Search.Controls.Add(this.btn_Previous);
            this.grp_Search.Controls.Add(this.btn_Next);
            this.grp_Search.Controls.Add(this.btn_Search);
            this.grp_Search.Enabled = false;
            this.grp_Search.Location = new System.Drawing.Point(26, 119);
            this.grp_Search.Name = "grp_Search";
            this.grp_Search.Size = new System.Drawing.Size(861, 78);
            this.grp_Search.TabIndex = 3;
            this.grp_Search.TabStop = false;
            this.grp_Search.Text = "検索";
            // 
            // lbl_SearchCount
            // 
            this.lbl_SearchCount.AutoSize = true;
            this.lbl_SearchCount.Location = new System.Drawing.Point(626, 49);
            this.lbl_SearchCount.Name = "lbl_SearchCount";
            this.lbl_SearchCount.Size = new System.Drawing.Size(23, 12);
            this.lbl_SearchCount.TabIndex = 10;
            this.lbl_SearchCount.Text = "0/0";
            // 
            // chk_DistinguishFullAndHalf
            // 
            this.chk_DistinguishFullAndHalf.AutoSize = true;
            this.chk_DistinguishFullAndHalf.Checked = true;
            this.chk_DistinguishFullAndHalf.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_DistinguishFullAndHalf.Location = new System.Drawing.Point(329, 48);
            this.chk_DistinguishFullAndHalf.Name = "chk_DistinguishFullAndHalf";
            this.chk_DistinguishFullAndHalf.Size = new System.Drawing.Size(130, 16);
            this.chk_DistinguishFullAndHalf.TabIndex = 6;
            this.chk_DistinguishFullAndHalf.Text = "全角/半角を区別する";
            this.chk_DistinguishFullAndHalf.UseVisualStyleBackColor = true;
            this.chk_DistinguishFullAndHalf.CheckedChanged += new System.EventHandler(this.chk_DistinguishFullAndHalf_CheckedChanged);
            // 
            // chk_CaseSensitive
            // 
            this.chk_CaseSensitive.AutoSize = true;
            this.chk_CaseSensitive.Checked = true;
            this.chk_CaseSensitive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_CaseSensitive.Location = new System.Drawing.Point(169, 48);
            this.chk_CaseSensitive.Name = "chk_CaseSensitive";
            this.chk_CaseSensitive.Size = new System.Drawing.Size(154, 16);
            this.chk_CaseSensitive.TabIndex = 5;
            this.chk_CaseSensitive.Text = "大文字/小文字を区別する";
            this.chk_CaseSensitive.UseVisualStyleBackColor = true;
            this.chk_CaseSensitive.CheckedChanged += new System.EventHandler(this.chk_CaseSensitive_CheckedChanged);
            // 
            // lbl_Search
            // 
            this.lbl_Search.AutoSize = true;
            this.lbl_Search.Location = new System.Drawing.Point(16, 24);
            this.lbl_Search.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbl_Search.Name = "lbl_Search";
            this.lbl_Search.Size = new System.Drawing.Size(107, 12);
            this.lbl_Search.TabIndex = 0;
            this.lbl_Search.Text = "検索対象属性種別：";
            // 
            // btn_SelectObjInfo
            // 
            this.btn_SelectObjInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_SelectObjInfo.Enabled = false;
            this.btn_SelectObjInfo.Location = new System.Drawing.Point(26, 613);
            this.btn_SelectObjInfo.Margin = new System.Windows.Forms.Padding(2);
            this.btn_SelectObjInfo.Name = "btn_SelectObjInfo";
            this.btn_SelectObjInfo.Size = new System.Drawing.Size(169, 22);
            this.btn_SelectObjInfo.TabIndex = 10;
            this.btn_SelectObjInfo.Text = "選択オブジェクトの属性確認";
            this.btn_SelectObjInfo.UseVisualStyleBackColor = true;
            this.btn_SelectObjInfo.Click += new System.EventHandler(this.btn_SelectObjInfo_Click);
            // 
            // btn_AddLink
            // 
            this.btn_AddLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_AddLink.Location = new System.Drawing.Point(17, 21);
            this.btn_AddLink.Name = "btn_AddLink";
            this.btn_AddLink.Size = new System.Drawing.Size(149, 22);
            this.btn_AddLink.TabIndex = 9;
            this.btn_AddLink.Text = "リンクの生成";
            this.btn_AddLink.UseVisualStyleBackColor = true;
            this.btn_AddLink.Click += new System.EventHandler(this.btn_AddLink_Click);
            // 
            // grp_CreateNwData
            // 
            this.grp_CreateNwData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.grp_CreateNwData.Controls.Add(this.btn_CreateTL);
            this.grp_CreateNwData.Controls.Add(this.btn_AddLink);
            this.grp_CreateNwData.Enabled = false;
            this.grp_CreateNwData.Location = new System.Drawing.Point(637, 566);
            this.grp_CreateNwData.Name = "grp_CreateNwData";
            this.grp_CreateNwData.Size = new System.Drawing.Size(183, 81);
            this.grp_CreateNwData.TabIndex = 14;
            this.grp_CreateNwData.TabStop = false;
            this.grp_CreateNwData.Text = "Navisworks内部データの生成";
            // 
            // btn_CreateTL
            // 
            this.btn_CreateTL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_CreateTL.Location = new System.Drawing.Point(17, 47);
            this.btn_CreateTL.Name = "btn_CreateTL";
            this.btn_CreateTL.Size = new System.Drawing.Size(149, 22);
            this.btn_CreateTL.TabIndex = 10;
            this.btn_CreateTL.Text = "TimeLinerデータの生成";
            this.btn_CreateTL.UseVisualStyleBackColor = true;
            this.btn_CreateTL.Click += new System.EventHandler(this.btn_CreateTL_Click);
            // 
            // grp_MngNwData
            // 
            this.grp_MngNwData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.grp_MngNwData.Controls.Add(this.btn_ClearTL);
            this.grp_MngNwData.Controls.Add(this.btn_ClearLink);
            this.grp_MngNwData.Enabled = false;
            this.grp_MngNwData.Location = new System.Drawing.Point(826, 566);
            this.grp_MngNwData.Name = "grp_MngNwData";
            this.grp_MngNwData.Size = new System.Drawing.Size(206, 81);
            this.grp_MngNwData.TabIndex = 15;
            this.grp_MngNwData.TabStop = false;
            this.grp_MngNwData.Text = "Navisworks内部データの管理";
            // 
            // btn_ClearTL
            // 
            this.btn_ClearTL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_ClearTL.Location = new System.Drawing.Point(17, 47);
            this.btn_ClearTL.Name = "btn_ClearTL";
            this.btn_ClearTL.Size = new System.Drawing.Size(172, 22);
            this.btn_ClearTL.TabIndex = 10;
            this.btn_ClearTL.Text = "TimeLinerデータの確認・削除";
            this.btn_ClearTL.UseVisualStyleBackColor = true;
            this.btn_ClearTL.Click += new System.EventHandler(this.btn_ClearTL_Click);
            // 
            // btn_ClearLink
            // 
            this.btn_ClearLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_ClearLink.Location = new System.Drawing.Point(17, 21);
            this.btn_ClearLink.Name = "btn_ClearLink";
            this.btn_ClearLink.Size = new System.Drawing.Size(172, 22);
            this.btn_ClearLink.TabIndex = 9;
            this.btn_ClearLink.Text = "リンクデータの確認・削除";
            this.btn_ClearLink.UseVisualStyleBackColor = true;
            this.btn_ClearLink.Click += new System.EventHandler(this.btn_ClearLink_Click);
            // 
            // chk_lock
            // 
            this.chk_lock.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chk_lock.AutoSize = true;
            this.chk_lock.Enabled = false;
            this.chk_lock.Location = new System.Drawing.Point(199, 566);
            this.chk_lock.Margin = new System.Windows.Forms.Padding(2);
            this.chk_lock.Name = "chk_lock";
            this.chk_lock.Size = new System.Drawing.Size(106, 16);
            this.chk_lock.TabIndex = 16;
            this.chk_lock.Text = "リスト確認のロック";
            this.chk_lock.UseVisualStyleBackColor = true;
            this.chk_lock.CheckedChanged += new System.EventHandler(this.chk_lock_CheckedChanged);
            // 
            // FormExtendedDataLst
            // 
            this.AcceptButton = this.btn_ShowList;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1186, 665);
            this.Controls.Add(this.chk_lock);
            this.Controls.Add(this.grp_MngNwData);
            this.Controls.Add(this.grp_CreateNwData);
            this.Controls.Add(this.btn_SelectObjInfo);
            this.Controls.Add(this.grp_Search);
            this.Controls.Add(this.btn_AutoResizeCols);
            this.Controls.Add(this.chk_Zoom);
            this.Controls.Add(this.grp_Visualization);
            this.Controls.Add(this.btn_ExportCheck);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_FocusList);
            this.Controls.Add(this.btn_FocusObj);
            this.Controls.Add(this.tbc_Main);
            this.Controls.Add(this.btn_ShowList);
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "FormExtendedDataLst";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "拡張データの確認・エクスポート";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormExtendedDataLst_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormExtendedDataLst_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.grp_Visualization.ResumeLayout(false);
            this.grp_Search.ResumeLayout(false);
            this.grp_Search.PerformLayout();
            this.grp_CreateNwData.ResumeLayout(false);
            this.grp_MngNwData.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
