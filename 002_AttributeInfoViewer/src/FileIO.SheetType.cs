/*
 * Defines a nested enum naming the sheet kinds FileIO distinguishes.
 */
using System.Diagnostics.Eventing.Reader;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    internal partial class FileIO
    {
        /// <summary>
        /// Values run zero to six in declared order, so reordering changes them.
        /// </summary>
        public enum SHEET_TYPE { Ctrl, Cond_Reasg, Lst, Tpl, Info, Alias, LnkInfo }
    }
}
