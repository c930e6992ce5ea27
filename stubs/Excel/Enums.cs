// A stand-in for Excel's COM interop (Microsoft.Office.Interop.Excel), handing the work to ClosedXML:
// the enumerations that the plug-ins pass to it, with only the members they use.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>罫線の位置</summary>
    public enum XlBordersIndex { xlEdgeLeft, xlEdgeRight, xlEdgeTop, xlEdgeBottom, xlInsideVertical, xlInsideHorizontal }

    /// <summary>罫線の種類</summary>
    public enum XlLineStyle { xlContinuous }

    /// <summary>横方向の配置</summary>
    public enum XlHAlign { xlHAlignCenter }

    /// <summary>名前を付けて保存する時のアクセスモード</summary>
    public enum XlSaveAsAccessMode { xlNoChange }

    /// <summary>検索の方向</summary>
    public enum XlSearchDirection { xlNext, xlPrevious }

    /// <summary>検索の対象（数式）</summary>
    public enum XlFindLookIn { xlFormulas }

    /// <summary>検索の一致方法（完全一致）</summary>
    public enum XlLookAt { xlWhole }

    /// <summary>検索の順序</summary>
    public enum XlSearchOrder { xlByRows, xlByColumns }
}
