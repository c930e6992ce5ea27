/*
 * AutoCAD helpers for the active drawing: they get its file path, detect when its database is
 * backed by another file such as an autosave, and list, unlock and relock layers. Failures are
 * reported through a bool return plus a message or log list rather than exceptions. UnlockLyr and
 * LockLyr work as a pair: the names UnlockLyr returns are passed back to LockLyr to restore the
 * locks. Each layer operation uses its own transaction and commits only after its whole loop
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace AttributeInfoManagement
{
    /// <summary>
    /// 共通処理クラス（図面・レイヤの操作）
    /// </summary>
    public static partial class Common
    {
        #region 図面
        /// <summary>
        /// 図面ファイルパスを取得する
        /// </summary>
        /// <param name="doc">図面</param>
        /// <param name="strDocPath">図面ファイルの絶対パス</param>
        /// <param name="strErrMsg">失敗した場合のエラーメッセージ</param>
        public static bool GetDocPath(Document doc, out string strDocPath, out string strErrMsg)
        {
            strDocPath = "";
            strErrMsg = "";
            try
            {
                // Only a saved drawing with a rooted name yields a path. An unnamed new drawing or
                // a relative name falls through to the error message.
                if (doc != null && doc.IsNamedDrawing && Path.IsPathRooted(doc.Name))
                {
                    strDocPath = Path.GetFullPath(doc.Name);
                    return true;
                }
            }
            catch
            {
                // Any exception from GetFullPath is treated the same as an unsaved drawing.
                strDocPath = "";
            }
            strErrMsg = "図面ファイルパスの取得に失敗しました。";
            return false;
        }

        /// <summary>
        /// 自動保存で図面のデータベースのファイルが図面ファイルから自動保存ファイルに替わっていないかチェックし、
        /// 替わっている場合はメッセージを表示する
        /// </summary>
        /// <param name="owner">メッセージの親ウィンドウ</param>
        /// <returns>true：図面ファイルのまま、false：替わっている（図面を保存してから実行する）</returns>
        public static bool CheckAutoSave(IWin32Window owner)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            // Fails when the drawing path cannot be resolved, when the database has no file name,
            // or when the database file differs from the drawing file (compared ignoring case).
            if (GetDocPath(doc, out string strDocPath, out _) && !string.IsNullOrEmpty(doc.Database.Filename)
                && string.Equals(strDocPath, Path.GetFullPath(doc.Database.Filename), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            ShowErrMsg("図面の自動保存により、図面データのファイルが図面ファイルと異なっています。\r\n図面を上書き保存してから、再度コマンドを実行してください。", owner);
            return false;
        }
        #endregion

        #region レイヤ
        /// <summary>
        /// 図面のレイヤ名をすべて取得する
        /// </summary>
        public static bool GetLyrNames(Document doc, out List<string> lstLyrNames, out string strErrMsg)
        {
            lstLyrNames = new List<string>();
            strErrMsg = "";
            try
            {
                // The transaction only opens records for reading. The using block disposes it even
                // when an exception is thrown.
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    LayerTable lt = (LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead);
                    foreach (ObjectId id in lt)
                    {
                        lstLyrNames.Add(((LayerTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name);
                    }
                    tr.Commit();
                }
                return true;
            }
            catch
            {
                // The list is reset so that a caller never receives a partial list of names on
                // failure.
                lstLyrNames = new List<string>();
                strErrMsg = "図面のレイヤ名の取得に失敗しました。";
                return false;
            }
        }

        /// <summary>
        /// ロックされているレイヤをすべてロック解除する
        /// </summary>
        /// <param name="db">図面のデータベース</param>
        /// <param name="lstUnlockedLyrNames">ロック解除したレイヤ名（後でLockLyrに渡す）</param>
        /// <param name="strErrMsg">失敗した場合のエラーメッセージ（その場合ロックは変わらない）</param>
        public static bool UnlockLyr(Database db, out List<string> lstUnlockedLyrNames, out string strErrMsg)
        {
            lstUnlockedLyrNames = new List<string>();
            strErrMsg = "";
            // Names are collected locally and published only on success. After a failure the out
            // list stays empty and the caller relocks nothing. The uncommitted transaction is
            // discarded, so no layer stays unlocked.
            List<string> lstNames = new List<string>();
            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                    foreach (ObjectId id in lt)
                    {
                        LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(id, OpenMode.ForRead);
                        if (!ltr.IsLocked) continue;
                        // Only locked layers are upgraded to write mode. All other records stay
                        // open read-only.
                        ltr.UpgradeOpen();
                        ltr.IsLocked = false;
                        lstNames.Add(ltr.Name);
                    }
                    tr.Commit();
                }
                lstUnlockedLyrNames = lstNames;
                return true;
            }
            catch
            {
                strErrMsg = "レイヤのロック解除に失敗しました。";
                return false;
            }
        }

        /// <summary>
        /// 指定したレイヤをロックする（UnlockLyrでロック解除したレイヤを元に戻す）
        /// </summary>
        /// <param name="db">図面のデータベース</param>
        /// <param name="lstLyrNames">ロックするレイヤ名</param>
        /// <param name="logs">ロックできなかったレイヤのログ</param>
        /// <returns>true：すべてロックした、false：ロックできないレイヤがあった</returns>
        public static bool LockLyr(Database db, List<string> lstLyrNames, out List<Log> logs)
        {
            logs = new List<Log>();
            // A case-insensitive set is used so that each matched name can be removed. Whatever
            // remains afterwards was not found in the drawing.
            HashSet<string> setNames = new HashSet<string>(lstLyrNames, StringComparer.OrdinalIgnoreCase);
            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                    foreach (ObjectId id in lt)
                    {
                        LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(id, OpenMode.ForRead);
                        // Remove runs first, so a layer that is already locked still leaves the
                        // set and is not reported as missing.
                        if (!setNames.Remove(ltr.Name) || ltr.IsLocked) continue;
                        ltr.UpgradeOpen();
                        ltr.IsLocked = true;
                    }
                    tr.Commit();
                }
                // Each name left over, for example a layer renamed or purged between unlock and
                // lock, adds one log entry.
                foreach (string strName in setNames)
                {
                    logs.Add(new Log() { ErrMsg = $"レイヤ[{strName}]が図面にないため、ロックを元に戻せませんでした。" });
                }
            }
            catch
            {
                // On any exception a single entry lists every requested name. The transaction was
                // not committed, so this call changes no locks.
                logs.Add(new Log() { ErrMsg = $"レイヤ[{string.Join(", ", lstLyrNames)}]のロックを元に戻せませんでした。" });
            }
            // Returns true only when nothing was logged, so an empty name list returns true.
            return logs.Count < 1;
        }
        #endregion
    }
}
