/*
 * Holds the constants shared across the plugin through the partial Common class: version text for
 * form titles, the message box title, a screen scale factor, the data start cell of the info
 * sheet, and the names a new control file may not use. DpiScale is the only member with logic; it
 * measures the screen once and then caches the value.
 */
using System;
using System.Drawing;

namespace AttributeInfoManagement
{
    public static partial class Common
    {
        /// <summary>
        /// プラグイン全体で使用する定数
        /// </summary>
        public static class PubDefine
        {
            /// <summary>
            /// 対象Civil 3Dのバージョン（西暦の下2桁）。ライセンスのプロダクトコード（"30"+C3DVer）とレジストリキーに使用
            /// </summary>
            public const string C3DVer = "24";

            /// <summary>
            /// 画面タイトルに付加する対象Civil 3Dのバージョン表記
            /// </summary>
            public const string C3DVer_FormTitle = " (Civil 3D 20" + C3DVer + ")";

            /// <summary>
            /// メッセージボックスのタイトル
            /// </summary>
            public const string C3DMessageBoxTitle = "CIM情報付与";

            /// <summary>
            /// 画面の拡大率（画面のDPI / 96）
            /// </summary>
            public static double DpiScale
            {
                get
                {
                    // A value of 0 or less means the scale has not been measured yet. Once it is
                    // set, every later call returns the cached value, so a DPI change while the
                    // plugin is running is not picked up.
                    if (dDpiScale <= 0)
                    {
                        try
                        {
                            // A handle of zero gives a Graphics for the whole screen. For example,
                            // at 144 DPI this stores 144 / 96 = 1.5.
                            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                            {
                                dDpiScale = g.DpiX / 96.0;
                            }
                        }
                        catch
                        {
                            // If measuring fails, the scale falls back to 1.0, meaning no scaling.
                            // Because 1.0 is above 0, the measurement is not retried.
                            dDpiScale = 1.0;
                        }
                    }
                    return dDpiScale;
                }
            }
            private static double dDpiScale = 0;

            /// <summary>
            /// 属性情報ファイルシートのデータ開始位置（行、列）。見出し行はその1行上
            /// </summary>
            public static (int intRowIndexFirst, int intColIndexFirst) InfoSheetFirst { get; } = (2, 1);

            /// <summary>
            /// 新規コントロールファイル名として使用できない名前（図面フォルダーにプラグインが作成するファイル・フォルダー）
            /// </summary>
            public static string[] InvalidNames_Ctrl { get; } = { "キーリストテンプレート.xlsx", "関連ファイル", "再付与用データセット", "ログファイル" };
        }
    }
}
