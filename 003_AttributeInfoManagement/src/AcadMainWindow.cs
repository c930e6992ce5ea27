/*
 * Wraps AutoCAD's main window handle as an IWin32Window, the type Windows Forms accepts as a
 * dialog owner.
 */
namespace AttributeInfoManagement
{
  using System;
  using System.Windows.Forms;

  using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

  public class AcadMainWindow : IWin32Window
  {
    public AcadMainWindow()
    {
    }

    /// <summary>
    /// Read from AutoCAD on every access, not cached.
    /// </summary>
    public IntPtr Handle =>
      Application.MainWindow.Handle;
  }
}
