#nullable disable
namespace AttributeInfoViewer;

partial class FormMsg_CheckFile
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
    label1 = new System.Windows.Forms.Label();
    btn_Try = new System.Windows.Forms.Button();
    btn_Cancel = new System.Windows.Forms.Button();
    SuspendLayout();
    // 
    // label1
    // 
    label1.AutoSize = true;
    label1.Location = new System.Drawing.Point(17, 9);
    label1.Name = "label1";
    label1.Size = new System.Drawing.Size(218, 24);
    label1.TabIndex = 4;
    label1.Text = "選択されたグループは確認ファイルがあります。\r\n図面からの読み込みを実行しますか？";
    // 
    // btn_Try
    // 
    btn_Try.DialogResult = System.Windows.Forms.DialogResult.Yes;
    btn_Try.Location = new System.Drawing.Point(12, 48);
    btn_Try.Name = "btn_Try";
    btn_Try.Size = new System.Drawing.Size(113, 26);
    btn_Try.TabIndex = 5;
    btn_Try.Text = "実行";
    btn_Try.UseVisualStyleBackColor = true;
    // 
    // btn_Cancel
    // 
    btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    btn_Cancel.Location = new System.Drawing.Point(131, 48);
    btn_Cancel.Name = "btn_Cancel";
    btn_Cancel.Size = new System.Drawing.Size(113, 26);
    btn_Cancel.TabIndex = 6;
    btn_Cancel.Text = "中止";
    btn_Cancel.UseVisualStyleBackColor = true;
    // 
    // FormMsg_CheckFile
    // 
    AcceptButton = btn_Cancel;
    AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    CancelButton = btn_Cancel;
    ClientSize = new System.Drawing.Size(256, 84);
    Controls.Add(btn_Cancel);
    Controls.Add(btn_Try);
    Controls.Add(label1);
    MaximizeBox = false;
    MinimizeBox = false;
    Name = "FormMsg_CheckFile";
    ShowIcon = false;
    ShowInTaskbar = false;
    StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
    Text = "確認";
    ResumeLayout(false);
    PerformLayout();
  }

  #endregion
}
