/*
 * Confirmation dialog with a message label and two buttons that close it, returning Yes or Cancel
 * as the dialog result.
 */
namespace AttributeInfoViewer
{
  public partial class FormMsg_CheckFile : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btn_Try;
    private System.Windows.Forms.Button btn_Cancel;

    public FormMsg_CheckFile()
    {
      //
      // Windows フォーム デザイナー サポートに必要です。
      //
      InitializeComponent();
    }

    public FormMsg_CheckFile(string text)
    {
      //
      // Windows フォーム デザイナー サポートに必要です。
      //
      InitializeComponent();

      // Must follow InitializeComponent, which creates label1; this replaces its default message.
      label1.Text = text;
    }
  }
}
