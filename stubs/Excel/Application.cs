// A stand-in for Excel's COM interop (Microsoft.Office.Interop.Excel), handing the work to ClosedXML:
// the application and its workbook collection. No Excel process is started; a workbook is a ClosedXML
// XLWorkbook read from and written to a real .xlsx file. Showing a workbook (Visible = true with a sheet
// activated) prints the file and the sheet that would be shown, and leaves the file as it is.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>Excelアプリケーション</summary>
    public class Application
    {
        private bool bIsVisible;

        /// <summary>開いているブック</summary>
        internal readonly List<Workbook> lstOpenBooks = new List<Workbook>();

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        /// <summary>Excelを表示するかどうか（表示する時は、シートを選択したブックのファイルとシートを出力）</summary>
        public bool Visible
        {
            get { return bIsVisible; }
            set
            {
                bIsVisible = value;
                if (value) lstOpenBooks.ForEach(wb => wb.Show());
            }
        }

        /// <summary>確認のダイアログを表示するかどうか（ダイアログは表示しない）</summary>
        public bool DisplayAlerts { get; set; }

        /// <summary>ブックのコレクション</summary>
        public Workbooks Workbooks { get; }

        /// <summary>保存せずに全てのブックを閉じて終了</summary>
        public void Quit()
        {
            foreach (Workbook wb in lstOpenBooks.ToArray()) wb.Close();
        }
    }

    /// <summary>ブックのコレクション</summary>
    public class Workbooks
    {
        private readonly Application app;

        internal Workbooks(Application app)
        {
            this.app = app;
        }

        /// <summary>シートを1つ持つ新しいブックを作成</summary>
        public Workbook Add(object Template = null)
        {
            var xlWb = new XLWorkbook();
            xlWb.AddWorksheet("Sheet1");
            return new Workbook(app, xlWb, null, null);
        }

        /// <summary>
        /// .xlsxファイルをブックで開く。パスワード付きで保存されたブックは、同じパスワードでなければ開けない
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null,
            object CorruptLoad = null)
        {
            var xlWb = new XLWorkbook(Filename);
            string strPass = null;
            if (xlWb.IsPasswordProtected)
            {
                strPass = Password as string;
                try
                {
                    xlWb.Unprotect(strPass);
                }
                catch (Exception ex)
                {
                    xlWb.Dispose();
                    throw new COMException(Filename + "のパスワードが正しくありません。", ex);
                }
            }
            return new Workbook(app, xlWb, System.IO.Path.GetFullPath(Filename), strPass);
        }
    }
}
