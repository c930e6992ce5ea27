// A stand-in for Excel's COM interop (Microsoft.Office.Interop.Excel), handing the work to ClosedXML:
// a workbook and its sheet collection. A password given to SaveAs is kept as the workbook's protection
// password in the file, and Workbooks.Open asks for it again.
using System;
using System.Linq;
using System.Reflection;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>ブック</summary>
    public class Workbook
    {
        private readonly Application app;
        internal readonly XLWorkbook xlWb;
        private string strPath;
        private string strPass;
        private bool bIsActivated;

        internal Workbook(Application app, XLWorkbook xlWb, string strPath, string strPass)
        {
            this.app = app;
            this.xlWb = xlWb;
            this.strPath = strPath;
            this.strPass = strPass;
            app.lstOpenBooks.Add(this);
        }

        /// <summary>シートのコレクション</summary>
        public Sheets Worksheets => new Sheets(this);

        /// <summary>保存せずに閉じる</summary>
        public void Close()
        {
            // Unlike Excel, whose Close with no arguments asks whether to save a changed workbook
            // when alerts are shown, this stub never asks and drops unsaved changes.
            app.lstOpenBooks.Remove(this);
            xlWb.Dispose();
        }

        /// <summary>開いたファイルに上書き保存</summary>
        public void Save()
        {
            Write(strPath);
        }

        /// <summary>名前を付けて保存（Passwordを渡した時は、パスワード付き）</summary>
        public void SaveAs(object Filename, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null,
            object Local = null)
        {
            // In Excel the Password argument encrypts the file so that it cannot be opened without
            // it, but here it only becomes ClosedXML workbook protection, and every argument but
            // Filename and Password is ignored.
            if (Password is string strNewPass) strPass = strNewPass;
            strPath = System.IO.Path.GetFullPath((string)Filename);
            Write(strPath);
        }

        private void Write(string strFilePath)
        {
            if (string.IsNullOrEmpty(strPass))
            {
                xlWb.SaveAs(strFilePath);
                return;
            }
            xlWb.Protect(strPass);
            try
            {
                xlWb.SaveAs(strFilePath);
            }
            finally
            {
                xlWb.Unprotect(strPass);
            }
        }

        /// <summary>Excelが表示されていれば、選択されたシートを表示（ここでは出力）</summary>
        internal void Show(bool bActivated = false)
        {
            bIsActivated |= bActivated;
            if (!app.Visible || !bIsActivated) return;
            IXLWorksheet ws = xlWb.Worksheets.FirstOrDefault(s => s.TabActive) ?? xlWb.Worksheet(1);
            Console.WriteLine("Excel表示: " + strPath + " [" + ws.Name + "]");
        }
    }

    /// <summary>シートのコレクション</summary>
    public class Sheets
    {
        private readonly Workbook wb;

        internal Sheets(Workbook wb)
        {
            this.wb = wb;
        }

        /// <summary>シート数</summary>
        public int Count => wb.xlWb.Worksheets.Count;

        /// <summary>シート（1から）</summary>
        public Worksheet this[int Index] => new Worksheet(wb, wb.xlWb.Worksheet(Index));

        /// <summary>
        /// シートを追加（Before・Afterが無い時は選択中のシートの前）し、最後に追加したシートを選択して返す
        /// </summary>
        public Worksheet Add(object Before = null, object After = null, object Count = null)
        {
            IXLWorksheets wss = wb.xlWb.Worksheets;
            int nPos;
            if (Before is Worksheet wsBefore) nPos = wsBefore.xlWs.Position;
            else if (After is Worksheet wsAfter) nPos = wsAfter.xlWs.Position + 1;
            else nPos = (wss.FirstOrDefault(s => s.TabActive) ?? wss.Worksheet(1)).Position;

            int nCount = Count == null || Count is Missing ? 1 : Convert.ToInt32(Count);
            IXLWorksheet xlWs = null;
            for (int i = 0; i < nCount; i++)
            {
                int nNum = wss.Count + 1;
                while (wss.Contains("Sheet" + nNum)) nNum++;
                xlWs = wss.Add("Sheet" + nNum, nPos++);
            }
            var ws = new Worksheet(wb, xlWs);
            ws.Select();
            return ws;
        }
    }
}
