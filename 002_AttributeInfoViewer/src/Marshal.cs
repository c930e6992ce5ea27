/*
 * Hides the framework Marshal inside this namespace. Releasing an object that is not a COM object
 * then returns 0 instead of throwing.
 */
namespace AttributeInfoViewer
{
    /// <summary>
    /// Excelのオブジェクトの解放。COMオブジェクトだけを解放し、それ以外（Excelの代替のオブジェクトなど）は何もしない。
    /// この名前空間の Marshal.ReleaseComObject はここに来る
    /// </summary>
    internal static class Marshal
    {
        /// <summary>
        /// COMオブジェクトなら参照カウントを減らす
        /// </summary>
        /// <returns>残りの参照カウント（COMオブジェクトでなければ0）</returns>
        public static int ReleaseComObject(object o)
        {
            return System.Runtime.InteropServices.Marshal.IsComObject(o) ? System.Runtime.InteropServices.Marshal.ReleaseComObject(o) : 0;
        }
    }
}
