/*
 * Reads and writes two on/off settings as 4-byte binary registry values, reads an older text
 * settings file, and starts and releases the Excel COM application. Each public Get/Set pair
 * passes its fixed value name to GetRegVal and SetRegVal, which store true/false as the Int32
 * values 1/0 and return -1 when a value is missing or unreadable. The ConvTo methods turn every
 * nonzero value into true, so -1 must be checked before conversion to tell whether a setting is
 * absent.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Excel = Microsoft.Office.Interop.Excel;

namespace AttributeInfoViewer
{
    /// <summary>
    /// 共通処理クラス（ライセンス自動取得・拡張機能の制御の設定とExcelアプリケーション）。
    /// レジストリの読み書きはAutoCAD版（AttributeInfoManagementのCommand）と同じ形式。
    /// </summary>
    public static partial class Common
    {
        /// <summary>
        /// レジストリの値の名前
        /// </summary>
        private static class RegDefine
        {
            /// <summary>レジストリプロパティ名(ライセンス自動取得)</summary>
            public const string strRegValName_AutoCheckIn = "aci";
            /// <summary>編集設定キー：編集レジストリプロパティ名</summary>
            public const string strEditValName_AutoCheckIn = "aec";
        }

        #region レジストリ
        /// <summary>
        /// レジストリから自動取得の有効設定を取得
        /// </summary>
        /// <returns>値（Binary 4バイト）。無いか読めなければ -1</returns>
        public static int GetRegVal_AutoCheckIn(RegistryKey regKey)
        {
            return GetRegVal(regKey, RegDefine.strRegValName_AutoCheckIn);
        }

        /// <summary>
        /// レジストリに自動取得の有効設定を保存
        /// </summary>
        /// <returns>成功した場合は true</returns>
        public static bool SetRegVal_AutoCheckIn(RegistryKey regKey, bool bAutoCheckIn)
        {
            return SetRegVal(regKey, RegDefine.strRegValName_AutoCheckIn, bAutoCheckIn);
        }

        /// <summary>
        /// 0以外をtrue、0をfalseに変換
        /// </summary>
        public static bool ConvToAutoCheckIn(int nRegVal)
        {
            // -1, the "missing" result, also converts to true.
            return nRegVal != 0;
        }

        /// <summary>
        /// レジストリから拡張機能の制御（編集）の有効設定を取得
        /// </summary>
        /// <returns>値（Binary 4バイト）。無いか読めなければ -1</returns>
        public static int GetEditVal_AutoCheckIn(RegistryKey regKey)
        {
            return GetRegVal(regKey, RegDefine.strEditValName_AutoCheckIn);
        }

        /// <summary>
        /// レジストリに拡張機能の制御（編集）の有効設定を保存
        /// </summary>
        /// <returns>成功した場合は true</returns>
        public static bool SetEditVal_AutoCheckIn(RegistryKey regKey, bool bIsON)
        {
            return SetRegVal(regKey, RegDefine.strEditValName_AutoCheckIn, bIsON);
        }

        /// <summary>
        /// 0以外をtrue、0をfalseに変換
        /// </summary>
        public static bool ConvToAutoCheckInEdit(int nRegVal)
        {
            // As in ConvToAutoCheckIn, -1 also converts to true.
            return nRegVal != 0;
        }

        private static int GetRegVal(RegistryKey regKey, string strValName)
        {
            try
            {
                // The default is the byte form of -1, so a missing value decodes to -1. A value
                // stored as a non-binary kind also returns -1, and a byte array shorter than 4
                // makes ToInt32 throw, which also returns -1.
                object regVal = regKey.GetValue(strValName, BitConverter.GetBytes(-1));
                if (regVal == null || !(regVal is byte[]))
                {
                    return -1;
                }
                return BitConverter.ToInt32((byte[])regVal, 0);
            }
            catch
            {
                return -1;
            }
        }

        private static bool SetRegVal(RegistryKey regKey, string strValName, bool bVal)
        {
            try
            {
                // The value is written as the 4 bytes of 1 or 0 in machine byte order, which
                // matches what GetRegVal decodes. Failures, such as a key opened without write
                // access, return false.
                regKey.SetValue(strValName, BitConverter.GetBytes(bVal ? 1 : 0), RegistryValueKind.Binary);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 以前のライセンス自動取得設定ファイル
        /// <summary>
        /// 以前のライセンス自動取得設定ファイル（DLLと同じフォルダー）のパス
        /// </summary>
        public static string GetAutoLicCheckInPath()
        {
            return GetFilePathInExeDir(Command.Define.strAutoLicCheckInFileName);
        }

        /// <summary>
        /// 以前のライセンス自動取得設定ファイルの設定がONか。ファイルが無ければ初期設定値
        /// </summary>
        /// <param name="strPath">設定ファイルパス（空なら GetAutoLicCheckInPath）</param>
        public static bool IsON_AutoLicCheckIn(string strPath)
        {
            if (string.IsNullOrEmpty(strPath)) strPath = GetAutoLicCheckInPath();
            try
            {
                // A missing file or a read error falls back to the initial value in
                // Command.Define.
                if (!File.Exists(strPath)) return Command.Define.bInitVal_AutoCheckIn;
                string strVal = File.ReadAllText(strPath).Trim();
                // Only "0" or "OFF" (any case, after trimming) mean off. Any other content,
                // including an empty file, means on.
                return !(strVal == "0" || string.Equals(strVal, "OFF", StringComparison.OrdinalIgnoreCase));
            }
            catch
            {
                return Command.Define.bInitVal_AutoCheckIn;
            }
        }
        #endregion

        #region Excel
        /// <summary>
        /// Excelアプリケーションを起動する
        /// </summary>
        public static Excel.Application CreateExcelObj()
        {
            // Each call starts a separate Excel instance through COM, and the caller owns it.
            return new Excel.Application();
        }

        /// <summary>
        /// Excelのオブジェクトを解放する（nullやCOMでないオブジェクトは何もしない）
        /// </summary>
        public static void ReleaseObject(object obj)
        {
            // Each call decrements the COM wrapper's reference count once. Objects obtained from
            // this object need their own release.
            if (obj != null) Marshal.ReleaseComObject(obj);
        }
        #endregion
    }
}
