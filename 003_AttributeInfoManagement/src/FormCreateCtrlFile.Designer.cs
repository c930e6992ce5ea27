using System;
using System.Windows.Forms;

namespace AttributeInfoManagement
{
    partial class FormCreateCtrlFile
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.lst_InfoFileName = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txt_CtrlFileName = new System.Windows.Forms.TextBox();
            this.btn_SelectCtrlFile = new System.Windows.Forms.Button();
            this.btn_Add = new System.Windows.Forms.Button();
            this.btn_Delete = new System.Windows.Forms.Button();
            this.grp_DetailedInfo_InfoFile = new System.Windows.Forms.GroupBox();
            this.grp_MngAssignCond = new System.Windows.Forms.GroupBox();
            this.txt_TargetObj_Def = new System.Windows.Forms.TextBox();
            this.lbl_TargetObj_Def = new System.Windows.Forms.Label();
            this.lbl_Bar = new System.Windows.Forms.Label();
            this.txt_ProDef = new System.Windows.Forms.TextBox();
            this.txt_ProSetDef = new System.Windows.Forms.TextBox();
            this.lbl_ProSetDefAndProDef = new System.Windows.Forms.Label();
            this.rdo_ProSetDefType = new System.Windows.Forms.RadioButton();
            this.rdo_LyrType = new System.Windows.Forms.RadioButton();
            this.txt_TargetObj_Lyr = new System.Windows.Forms.TextBox();
            this.txt_TargetLyr = new System.Windows.Forms.TextBox();
            this.btn_SetConds = new System.Windows.Forms.Button();
            this.lbl_TargetObj_Lyr = new System.Windows.Forms.Label();
            this.lbl_TargetLyr = new System.Windows.Forms.Label();
            this.grp_MngDetail_AttrInfo = new System.Windows.Forms.GroupBox();
            this.dgv_AttrTypeInfo = new AttributeInfoManagement.DataGridViewEx();
            this.col_AttrName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btn_MngAttrItemInfo = new System.Windows.Forms.Button();
            this.txt_GrpName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lbl_InfoFileNameLst = new System.Windows.Forms.Label();
            this.btn_CreateKeyLstTpl = new System.Windows.Forms.Button();
            this.btn_Save = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.btn_CreateNew = new System.Windows.Forms.Button();
            this.btn_Copy = new System.Windows.Forms.Button();
            this.grp_DetailedInfo_InfoFile.SuspendLayout();
            this.grp_MngAssignCond.SuspendLayout();
            this.grp_MngDetail_AttrInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_AttrTypeInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // lst_InfoFileName
            // 
            this.lst_InfoFileName.Enabled = false;
            this.lst_InfoFileName.FormattingEnabled = true;
            this.lst_InfoFileName.HorizontalScrollbar = true;
            this.lst_InfoFileName.ItemHeight = 15;
            this.lst_InfoFileName.Location = new System.Drawing.Point(25, 106);
            this.lst_InfoFileName.Name = "lst_InfoFileName";
            this.lst_InfoFileName.Size = new System.Drawing.Size(192, 184);
            this.lst_InfoFileName.TabIndex = 6;
            this.lst_InfoFileName.SelectedIndexChanged += new System.EventHandler(this.lst_InfoFileName_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(105, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "コントロールファイル名";
            // 
            // txt_CtrlFileName
            // 
            this.txt_CtrlFileName.Location = new System.Drawing.Point(25, 28);
            this.txt_CtrlFileName.Name = "txt_CtrlFileName";
            this.txt_CtrlFileName.ReadOnly = true;
            this.txt_CtrlFileName.Size = new System.Drawing.Size(164, 23);
            this.txt_CtrlFileName.TabIndex = 1;
            this.txt_CtrlFileName.TabStop = false;
            // 
            // btn_SelectCtrlFile
            // 
            this.btn_SelectCtrlFile.Location = new System.Drawing.Point(186, 26);
            this.btn_SelectCtrlFile.Name = "btn_SelectCtrlFile";
            this.btn_SelectCtrlFile.Size = new System.Drawing.Size(31, 23);
            this.btn_SelectCtrlFile.TabIndex = 2;
            this.btn_SelectCtrlFile.Text = "…";
            this.btn_SelectCtrlFile.UseVisualStyleBackColor = true;
            this.btn_SelectCtrlFile.Click += new System.EventHandler(this.btn_SelectCtrlFile_Click);
            // 
            // btn_Add
            // 
            this.btn_Add.Enabled = false;
            this.btn_Add.Location = new System.Drawing.Point(25, 308);
            this.btn_Add.Name = "btn_Add";
            this.btn_Add.Size = new System.Drawing.Size(93, 26);
            this.btn_Add.TabIndex = 7;
            this.btn_Add.Text = "追加";
            this.btn_Add.UseVisualStyleBackColor = true;
            this.btn_Add.Click += new System.EventHandler(this.btn_Add_Click);
            // 
            // btn_Delete
            // 
            this.btn_Delete.Enabled = false;
            this.btn_Delete.Location = new System.Drawing.Point(124, 308);
            this.btn_Delete.Name = "btn_Delete";
            this.btn_Delete.Size = new System.Drawing.Size(93, 26);
            this.btn_Delete.TabIndex = 8;
            this.btn_Delete.Text = "削除";
            this.btn_Delete.UseVisualStyleBackColor = true;
            this.btn_Delete.Click += new System.EventHandler(this.btn_Delete_Click);
            // 
            // grp_DetailedInfo_InfoFile
            // 
            this.grp_DetailedInfo_InfoFile.Controls.Add(this.grp_MngAssignCond);
            this.grp_DetailedInfo_InfoFile.Controls.Add(this.grp_MngDetail_AttrInfo);
            this.grp_DetailedInfo_InfoFile.Controls.Add(this.txt_GrpName);
            this.grp_DetailedInfo_InfoFile.Controls.Add(this.label3);
            this.grp_DetailedInfo_InfoFile.Enabled = false;
            this.grp_DetailedInfo_InfoFile.Location = new System.Drawing.Point(232, 13);
            this.grp_DetailedInfo_InfoFile.Name = "grp_DetailedInfo_InfoFile";
            this.grp_DetailedInfo_InfoFile.Size = new System.Drawing.Size(338, 532);
            this.grp_DetailedInfo_InfoFile.TabIndex = 9;
            this.grp_DetailedInfo_InfoFile.TabStop = false;
            this.grp_DetailedInfo_InfoFile.Text = "選択した属性情報ファイルの詳細情報";
            // 
            // grp_MngAssignCond
            // 
            this.grp_MngAssignCond.Controls.Add(this.txt_TargetObj_Def);
            this.grp_MngAssignCond.Controls.Add(this.lbl_TargetObj_Def);
            this.grp_MngAssignCond.Controls.Add(this.lbl_Bar);
            this.grp_MngAssignCond.Controls.Add(this.txt_ProDef);
            this.grp_MngAssignCond.Controls.Add(this.txt_ProSetDef);
            this.grp_MngAssignCond.Controls.Add(this.lbl_ProSetDefAndProDef);
            this.grp_MngAssignCond.Controls.Add(this.rdo_ProSetDefType);
            this.grp_MngAssignCond.Controls.Add(this.rdo_LyrType);
            this.grp_MngAssignCond.Controls.Add(this.txt_TargetObj_Lyr);
            this.grp_MngAssignCond.Controls.Add(this.txt_TargetLyr);
            this.grp_MngAssignCond.Controls.Add(this.btn_SetConds);
            this.grp_MngAssignCond.Controls.Add(this.lbl_TargetObj_Lyr);
            this.grp_MngAssignCond.Controls.Add(this.lbl_TargetLyr);
            this.grp_MngAssignCond.Location = new System.Drawing.Point(6, 267);
            this.grp_MngAssignCond.Name = "grp_MngAssignCond";
            this.grp_MngAssignCond.Size = new System.Drawing.Size(326, 260);
            this.grp_MngAssignCond.TabIndex = 3;
            this.grp_MngAssignCond.TabStop = false;
            this.grp_MngAssignCond.Text = "属性付与対象条件";
            // 
            // txt_TargetObj_Def
            // 
            this.txt_TargetObj_Def.Enabled = false;
            this.txt_TargetObj_Def.Location = new System.Drawing.Point(30, 193);
            this.txt_TargetObj_Def.Name = "txt_TargetObj_Def";
            this.txt_TargetObj_Def.ReadOnly = true;
            this.txt_TargetObj_Def.Size = new System.Drawing.Size(283, 23);
            this.txt_TargetObj_Def.TabIndex = 11;
            this.txt_TargetObj_Def.TabStop = false;
            // 
            // lbl_TargetObj_Def
            // 
            this.lbl_TargetObj_Def.AutoSize = true;
            this.lbl_TargetObj_Def.Enabled = false;
            this.lbl_TargetObj_Def.Location = new System.Drawing.Point(28, 178);
            this.lbl_TargetObj_Def.Name = "lbl_TargetObj_Def";
            this.lbl_TargetObj_Def.Size = new System.Drawing.Size(82, 15);
            this.lbl_TargetObj_Def.TabIndex = 10;
            this.lbl_TargetObj_Def.Text = "対象オブジェクト";
            // 
            // lbl_Bar
            // 
            this.lbl_Bar.AutoSize = true;
            this.lbl_Bar.Enabled = false;
            this.lbl_Bar.Location = new System.Drawing.Point(174, 159);
            this.lbl_Bar.Name = "lbl_Bar";
            this.lbl_Bar.Size = new System.Drawing.Size(12, 15);
            this.lbl_Bar.TabIndex = 8;
            this.lbl_Bar.Text = "-";
            // 
            // txt_ProDef
            // 
            this.txt_ProDef.Enabled = false;
            this.txt_ProDef.Location = new System.Drawing.Point(191, 156);
            this.txt_ProDef.Name = "txt_ProDef";
            this.txt_ProDef.ReadOnly = true;
            this.txt_ProDef.Size = new System.Drawing.Size(122, 23);
            this.txt_ProDef.TabIndex = 9;
            // 
            // txt_ProSetDef
            // 
            this.txt_ProSetDef.Enabled = false;
            this.txt_ProSetDef.Location = new System.Drawing.Point(30, 156);
            this.txt_ProSetDef.Name = "txt_ProSetDef";
            this.txt_ProSetDef.ReadOnly = true;
            this.txt_ProSetDef.Size = new System.Drawing.Size(138, 23);
            this.txt_ProSetDef.TabIndex = 7;
            // 
            // lbl_ProSetDefAndProDef
            // 
            this.lbl_ProSetDefAndProDef.AutoSize = true;
            this.lbl_ProSetDefAndProDef.Enabled = false;
            this.lbl_ProSetDefAndProDef.Location = new System.Drawing.Point(28, 140);
            this.lbl_ProSetDefAndProDef.Name = "lbl_ProSetDefAndProDef";
            this.lbl_ProSetDefAndProDef.Size = new System.Drawing.Size(148, 15);
            this.lbl_ProSetDefAndProDef.TabIndex = 6;
            this.lbl_ProSetDefAndProDef.Text = "プロパティセット定義名 - 名前";
            // 
            // rdo_ProSetDefType
            // 
            this.rdo_ProSetDefType.AutoSize = true;
            this.rdo_ProSetDefType.Location = new System.Drawing.Point(11, 118);
            this.rdo_ProSetDefType.Name = "rdo_ProSetDefType";
            this.rdo_ProSetDefType.Size = new System.Drawing.Size(236, 19);
            this.rdo_ProSetDefType.TabIndex = 5;
            this.rdo_ProSetDefType.Text = "プロパティセット定義-オブジェクトタイプで指定";
            this.rdo_ProSetDefType.UseVisualStyleBackColor = true;
            // 
            // rdo_LyrType
            // 
            this.rdo_LyrType.AutoSize = true;
            this.rdo_LyrType.Checked = true;
            this.rdo_LyrType.Location = new System.Drawing.Point(11, 17);
            this.rdo_LyrType.Name = "rdo_LyrType";
            this.rdo_LyrType.Size = new System.Drawing.Size(166, 19);
            this.rdo_LyrType.TabIndex = 0;
            this.rdo_LyrType.TabStop = true;
            this.rdo_LyrType.Text = "画層-オブジェクトタイプで指定";
            this.rdo_LyrType.UseVisualStyleBackColor = true;
            this.rdo_LyrType.CheckedChanged += new System.EventHandler(this.rdo_LyrType_CheckedChanged);
            // 
            // txt_TargetObj_Lyr
            // 
            this.txt_TargetObj_Lyr.Location = new System.Drawing.Point(30, 89);
            this.txt_TargetObj_Lyr.Name = "txt_TargetObj_Lyr";
            this.txt_TargetObj_Lyr.ReadOnly = true;
            this.txt_TargetObj_Lyr.Size = new System.Drawing.Size(283, 23);
            this.txt_TargetObj_Lyr.TabIndex = 4;
            this.txt_TargetObj_Lyr.TabStop = false;
            // 
            // txt_TargetLyr
            // 
            this.txt_TargetLyr.Location = new System.Drawing.Point(30, 52);
            this.txt_TargetLyr.Name = "txt_TargetLyr";
            this.txt_TargetLyr.ReadOnly = true;
            this.txt_TargetLyr.Size = new System.Drawing.Size(283, 23);
            this.txt_TargetLyr.TabIndex = 2;
            this.txt_TargetLyr.TabStop = false;
            // 
            // btn_SetConds
            // 
            this.btn_SetConds.Location = new System.Drawing.Point(191, 224);
            this.btn_SetConds.Name = "btn_SetConds";
            this.btn_SetConds.Size = new System.Drawing.Size(122, 26);
            this.btn_SetConds.TabIndex = 12;
            this.btn_SetConds.Text = "条件の確認・変更";
            this.btn_SetConds.UseVisualStyleBackColor = true;
            this.btn_SetConds.Click += new System.EventHandler(this.btn_SetConds_Click);
            // 
            // lbl_TargetObj_Lyr
            // 
            this.lbl_TargetObj_Lyr.AutoSize = true;
            this.lbl_TargetObj_Lyr.Location = new System.Drawing.Point(28, 74);
            this.lbl_TargetObj_Lyr.Name = "lbl_TargetObj_Lyr";
            this.lbl_TargetObj_Lyr.Size = new System.Drawing.Size(82, 15);
            this.lbl_TargetObj_Lyr.TabIndex = 3;
            this.lbl_TargetObj_Lyr.Text = "対象オブジェクト";
            // 
            // lbl_TargetLyr
            // 
            this.lbl_TargetLyr.AutoSize = true;
            this.lbl_TargetLyr.Location = new System.Drawing.Point(28, 37);
            this.lbl_TargetLyr.Name = "lbl_TargetLyr";
            this.lbl_TargetLyr.Size = new System.Drawing.Size(59, 15);
            this.lbl_TargetLyr.TabIndex = 1;
            this.lbl_TargetLyr.Text = "対象レイヤ";
            // 
            // grp_MngDetail_AttrInfo
            // 
            this.grp_MngDetail_AttrInfo.Controls.Add(this.dgv_AttrTypeInfo);
            this.grp_MngDetail_AttrInfo.Controls.Add(this.btn_MngAttrItemInfo);
            this.grp_MngDetail_AttrInfo.Location = new System.Drawing.Point(6, 62);
            this.grp_MngDetail_AttrInfo.Name = "grp_MngDetail_AttrInfo";
            this.grp_MngDetail_AttrInfo.Size = new System.Drawing.Size(326, 199);
            this.grp_MngDetail_AttrInfo.TabIndex = 2;
            this.grp_MngDetail_AttrInfo.TabStop = false;
            this.grp_MngDetail_AttrInfo.Text = "属性情報の詳細管理";
            // 
            // dgv_AttrTypeInfo
            // 
            this.dgv_AttrTypeInfo.AllowUserToAddRows = false;
            this.dgv_AttrTypeInfo.AllowUserToDeleteRows = false;
            this.dgv_AttrTypeInfo.AllowUserToResizeRows = false;
            this.dgv_AttrTypeInfo.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            this.dgv_AttrTypeInfo.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgv_AttrTypeInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_AttrTypeInfo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_AttrName});
            this.dgv_AttrTypeInfo.Location = new System.Drawing.Point(6, 18);
            this.dgv_AttrTypeInfo.MultiSelect = false;
            this.dgv_AttrTypeInfo.Name = "dgv_AttrTypeInfo";
            this.dgv_AttrTypeInfo.ReadOnly = true;
            this.dgv_AttrTypeInfo.RowHeadersVisible = false;
            this.dgv_AttrTypeInfo.RowTemplate.Height = 21;
            this.dgv_AttrTypeInfo.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_AttrTypeInfo.Size = new System.Drawing.Size(212, 170);
            this.dgv_AttrTypeInfo.TabIndex = 0;
            this.dgv_AttrTypeInfo.SelectionChanged += new System.EventHandler(this.dgv_AttrTypeInfo_SelectionChanged);
            // 
            // col_AttrName
            // 
            this.col_AttrName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.col_AttrName.DefaultCellStyle = dataGridViewCellStyle4;
            this.col_AttrName.HeaderText = "属性種別";
            this.col_AttrName.MinimumWidth = 60;
            this.col_AttrName.Name = "col_AttrName";
            this.col_AttrName.ReadOnly = true;
            this.col_AttrName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // btn_MngAttrItemInfo
            // 
            this.btn_MngAttrItemInfo.Location = new System.Drawing.Point(224, 162);
            this.btn_MngAttrItemInfo.Name = "btn_MngAttrItemInfo";
            this.btn_MngAttrItemInfo.Size = new System.Drawing.Size(89, 26);
            this.btn_MngAttrItemInfo.TabIndex = 1;
            this.btn_MngAttrItemInfo.Text = "設定・変更";
            this.btn_MngAttrItemInfo.UseVisualStyleBackColor = true;
            this.btn_MngAttrItemInfo.Click += new System.EventHandler(this.btn_MngAttrItemInfo_Click);
            // 
            // txt_GrpName
            // 
            this.txt_GrpName.Location = new System.Drawing.Point(17, 37);
            this.txt_GrpName.Name = "txt_GrpName";
            this.txt_GrpName.Size = new System.Drawing.Size(207, 23);
            this.txt_GrpName.TabIndex = 1;
            this.txt_GrpName.TextChanged += new System.EventHandler(this.txt_GrpName_TextChanged);
            this.txt_GrpName.Enter += new System.EventHandler(this.txt_GrpName_Enter);
            this.txt_GrpName.Leave += new System.EventHandler(this.txt_GrpName_Leave);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 15);
            this.label3.TabIndex = 0;
            this.label3.Text = "グループ名";
            // 
            // lbl_InfoFileNameLst
            // 
            this.lbl_InfoFileNameLst.AutoSize = true;
            this.lbl_InfoFileNameLst.Enabled = false;
            this.lbl_InfoFileNameLst.Location = new System.Drawing.Point(13, 91);
            this.lbl_InfoFileNameLst.Name = "lbl_InfoFileNameLst";
            this.lbl_InfoFileNameLst.Size = new System.Drawing.Size(132, 15);
            this.lbl_InfoFileNameLst.TabIndex = 5;
            this.lbl_InfoFileNameLst.Text = "使用する属性情報ファイル";
            // 
            // btn_CreateKeyLstTpl
            // 
            this.btn_CreateKeyLstTpl.Enabled = false;
            this.btn_CreateKeyLstTpl.Location = new System.Drawing.Point(192, 551);
            this.btn_CreateKeyLstTpl.Name = "btn_CreateKeyLstTpl";
            this.btn_CreateKeyLstTpl.Size = new System.Drawing.Size(163, 26);
            this.btn_CreateKeyLstTpl.TabIndex = 10;
            this.btn_CreateKeyLstTpl.Text = "キーリストテンプレート作成";
            this.btn_CreateKeyLstTpl.UseVisualStyleBackColor = true;
            this.btn_CreateKeyLstTpl.Click += new System.EventHandler(this.btn_CreateKeyLstTpl_Click);
            // 
            // btn_Save
            // 
            this.btn_Save.Enabled = false;
            this.btn_Save.Location = new System.Drawing.Point(360, 551);
            this.btn_Save.Name = "btn_Save";
            this.btn_Save.Size = new System.Drawing.Size(102, 26);
            this.btn_Save.TabIndex = 11;
            this.btn_Save.Text = "保存して終了";
            this.btn_Save.UseVisualStyleBackColor = true;
            this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(468, 551);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(102, 26);
            this.btn_Cancel.TabIndex = 12;
            this.btn_Cancel.Text = "キャンセル";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // btn_CreateNew
            // 
            this.btn_CreateNew.Location = new System.Drawing.Point(124, 53);
            this.btn_CreateNew.Name = "btn_CreateNew";
            this.btn_CreateNew.Size = new System.Drawing.Size(93, 26);
            this.btn_CreateNew.TabIndex = 4;
            this.btn_CreateNew.Text = "新規作成";
            this.btn_CreateNew.UseVisualStyleBackColor = true;
            this.btn_CreateNew.Click += new System.EventHandler(this.btn_CreateNew_Click);
            // 
            // btn_Copy
            // 
            this.btn_Copy.Location = new System.Drawing.Point(25, 53);
            this.btn_Copy.Name = "btn_Copy";
            this.btn_Copy.Size = new System.Drawing.Size(93, 26);
            this.btn_Copy.TabIndex = 3;
            this.btn_Copy.Text = "別名保存";
            this.btn_Copy.UseVisualStyleBackColor = true;
            this.btn_Copy.Click += new System.EventHandler(this.btn_Copy_Click);
            // 
            // FormCreateCtrlFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(582, 589);
            this.Controls.Add(this.lst_InfoFileName);
            this.Controls.Add(this.btn_Copy);
            this.Controls.Add(this.btn_CreateNew);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_Save);
            this.Controls.Add(this.btn_CreateKeyLstTpl);
            this.Controls.Add(this.lbl_InfoFileNameLst);
            this.Controls.Add(this.grp_DetailedInfo_InfoFile);
            this.Controls.Add(this.btn_Delete);
            this.Controls.Add(this.btn_Add);
            this.Controls.Add(this.btn_SelectCtrlFile);
            this.Controls.Add(this.txt_CtrlFileName);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormCreateCtrlFile";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "コントロールファイルの作成・修正";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCreateCtrlFile_FormClosing);
            this.Load += new System.EventHandler(this.FormCreateCtrlFile_Load);
            this.grp_DetailedInfo_InfoFile.ResumeLayout(false);
            this.grp_DetailedInfo_InfoFile.PerformLayout();
            this.grp_MngAssignCond.ResumeLayout(false);
            this.grp_MngAssignCond.PerformLayout();
            this.grp_MngDetail_AttrInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_AttrTypeInfo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ListBox lst_InfoFileName;
        private Label label1;
        private TextBox txt_CtrlFileName;
        private Button btn_SelectCtrlFile;
        private Button btn_Add;
        private Button btn_Delete;
        private GroupBox grp_DetailedInfo_InfoFile;
        private GroupBox grp_MngAssignCond;
        private Button btn_SetConds;
        private Label lbl_TargetObj_Lyr;
        private Label lbl_TargetLyr;
        private GroupBox grp_MngDetail_AttrInfo;
        private Button btn_MngAttrItemInfo;
        private TextBox txt_GrpName;
        private Label label3;
        private Label lbl_InfoFileNameLst;
        private Button btn_CreateKeyLstTpl;
        private Button btn_Save;
        private Button btn_Cancel;
        private Button btn_CreateNew;
        private Button btn_Copy;
        private TextBox txt_TargetObj_Lyr;
        private TextBox txt_TargetLyr;
        private TextBox txt_TargetObj_Def;
        private Label lbl_TargetObj_Def;
        private Label lbl_Bar;
        private TextBox txt_ProDef;
        private TextBox txt_ProSetDef;
        private Label lbl_ProSetDefAndProDef;
        private RadioButton rdo_ProSetDefType;
        private RadioButton rdo_LyrType;
        private DataGridViewEx dgv_AttrTypeInfo;
        private DataGridViewTextBoxColumn col_AttrName;
    }
}
