namespace AttributeInfoManagement
{
    /// <summary>
    /// Excelオブジェクトの解放（名前空間内で System.Runtime.InteropServices.Marshal の代わりに使われる）
    /// </summary>
    /// <remarks>
    /// COMオブジェクトだけを解放する。COMでないオブジェクト（Excelの代替実装など）とnullは何もしない。
    /// </remarks>
    internal static class Marshal
    {
        /// <summary>
        /// COMオブジェクトの参照カウントを減らす
        /// </summary>
        /// <param name="o">解放するオブジェクト</param>
        /// <returns>残りの参照カウント（COMオブジェクトでない場合は0）</returns>
        public static int ReleaseComObject(object o)
        {
            return o != null && System.Runtime.InteropServices.Marshal.IsComObject(o)
                ? System.Runtime.InteropServices.Marshal.ReleaseComObject(o) : 0;
        }
    }
}
