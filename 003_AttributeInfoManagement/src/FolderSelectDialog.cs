/*
 * Wraps FolderBrowserDialog so that a caller holding only a raw window handle can show a folder
 * picker owned by that window. Path serves as both input and output: it sets the starting folder
 * and is replaced only when the user confirms a choice.
 */
using System;
using System.Windows.Forms;

namespace COMInterfaceWrapper
{
    /// <summary>
    /// フォルダー選択ダイアログ
    /// </summary>
    /// <remarks>
    /// FolderBrowserDialogで選択する（COMのファイルダイアログは使用しない）。
    /// </remarks>
    public class FolderSelectDialog
    {
        /// <summary>
        /// ダイアログの説明文
        /// </summary>
        public string Title { get; set; } = "";

        /// <summary>
        /// 初期フォルダーパス、選択されたフォルダーパス
        /// </summary>
        public string Path { get; set; } = "";

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        /// <param name="owner">オーナーウィンドウのハンドル</param>
        /// <returns>true：フォルダーが選択された、false：キャンセルされた</returns>
        public bool ShowDialog(IntPtr owner)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.Description = Title;
                fbd.SelectedPath = Path;
                // On cancel, Path keeps its initial value.
                if (fbd.ShowDialog(new OwnerWindow(owner)) != DialogResult.OK) return false;

                Path = fbd.SelectedPath;
                return true;
            }
        }

        /// <summary>
        /// ハンドルをオーナーウィンドウとして渡すためのラッパー
        /// </summary>
        private class OwnerWindow : IWin32Window
        {
            public IntPtr Handle { get; }

            /// <summary>
            /// Exposes only the handle, which is all IWin32Window needs for the dialog to treat
            /// that window as its owner.
            /// </summary>
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }
        }
    }
}
