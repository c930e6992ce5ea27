/*
 * Holds the cursor helpers, the owner-drawn group combo, the lock toggle and the TimeLiner
 * handlers of the attribute list form. Generation walks each row of every eligible property set's
 * grid and reads the task name, task type and planned or actual dates from the row. For each valid
 * row it adds one task attached to the row's model items, creating missing task types as it goes.
 * Rows that are skipped become log entries, which are written to a log file that is deleted first
 * on each completed run. Clearing offers the distinct task names in FormClearLink and removes
 * every task whose name was checked.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Timeliner;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    public partial class FormExtendedDataLst : Form
    {
        #region カーソル
        /// <summary>
        /// 待機カーソルにする
        /// </summary>
        private void SetWaitCursor()
        {
            // This pairs with SetDefaultCursor, which the handlers call in their finally blocks so
            // that the wait cursor ends on every exit path.
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// 待機カーソルを終了する
        /// </summary>
        /// <param name="reset">true：既定のカーソルに戻す、false：カーソルはそのまま（Excelなど外部アプリケーションを開いた場合）</param>
        private void SetDefaultCursor(bool reset = true)
        {
            // With reset false the current cursor is left unchanged.
            if (reset)
            {
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion

        #region イベント処理
        /// <summary>
        /// 対象グループ名コンボボックスの描画処理（確認ファイルがあるグループは青字で表示）
        /// </summary>
        private void cmb_Grp_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            // Index is -1 when there is no item to draw, and then only the background and the
            // focus rectangle are painted.
            if (e.Index > -1)
            {
                string strGrpName = cmb_Grp.Items[e.Index].ToString();
                System.Drawing.Color clr = e.ForeColor;
                // Only unselected items turn blue; a selected item keeps e.ForeColor against the
                // highlight background. A null StrGrpNames leaves every item in the default color.
                if ((e.State & DrawItemState.Selected) != DrawItemState.Selected && StrGrpNames != null && StrGrpNames.Contains(strGrpName))
                {
                    clr = System.Drawing.Color.Blue;
                }
                TextRenderer.DrawText(e.Graphics, strGrpName, e.Font, e.Bounds, clr, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// リスト確認のロックの切替処理
        /// </summary>
        private void chk_lock_CheckedChanged(object sender, EventArgs e)
        {
            if (chk_lock.Checked)
            {
                //図面で選択中のオブジェクトのキーセルを選択状態にする
                CurrentSelectionChanged(sender, e);
            }
            else
            {
                //ロック解除時は保持している選択セルを破棄
                SelectCells_Check = null;
            }
        }

        /// <summary>
        /// TimeLinerデータの生成ボタンクリック
        /// </summary>
        private void btn_CreateTL_Click(object sender, EventArgs e)
        {
            // Skip reasons accumulate here across all property sets and rows; a non-empty list
            // replaces the completion message with the log export message.
            List<Log> logs = new List<Log>();
            // The finally block writes the log only when this is true; it becomes false only for
            // the no-property-set case and for an unexpected exception.
            bool isSuccess = true;
            FormProgress formProgress = null;
            try
            {
                //待機マーク
                SetWaitCursor();

                // This return happens inside try, so the finally block still restores the cursor
                // but skips logging because isSuccess is false.
                if (TLProSetNames == null || TLProSetNames.Count < 1)
                {
                    Common.ShowErrMsg("TimeLinerデータ生成対象(" + Define.TLColName.strTskName + "・" + Define.TLColName.strTskType + "・開始日・終了日を持つ)のプロパティセットがありません。", this);
                    isSuccess = false;
                    return;
                }

                DocumentTimeliner tl = Doc.GetTimeliner();
                // Counts the tasks actually added; with no logs and a zero count the user is told
                // there is nothing to generate.
                int nCreateCount = 0;

                formProgress = new FormProgress();
                formProgress.Show(this);

                foreach (string strProSetName in TLProSetNames)
                {
                    // Property sets without an entry in DictTbpTxtAndCtrlName are skipped with no
                    // log entry and no progress update.
                    if (!DictTbpTxtAndCtrlName.ContainsKey(strProSetName))
                    {
                        continue;
                    }

                    DataGridView_Ex dgv = GetDgv(strProSetName);
                    // Property names in template order. A name's index in this list is used
                    // directly as the cell index, so the lookup relies on the grid's columns
                    // following this order.
                    List<string> lstProNames = DictProSetAndTplDatas[strProSetName].Select(t => t.ProName).ToList();

                    // The bar is reset to each grid's row count, and the finally block around each
                    // row advances it once per row, skipped rows included.
                    formProgress.InitPrgVal(dgv.Rows.Count);
                    formProgress.PrgAction = "プロパティセット[" + strProSetName + "]の属性情報一覧からTimeLinerデータを生成しています。";

                    foreach (DataGridViewRow row in dgv.Rows)
                    {
                        try
                        {
                            // Cell 0 holds the object key, and keys with no model items are
                            // skipped without a log entry. Exceptions are not caught per row, so
                            // any exception ends the whole run in the outer catch.
                            string strObjKey = row.Cells[0].Value.ToString();
                            if (!DictObjKeyAndObjs.ContainsKey(strObjKey))
                            {
                                continue;
                            }

                            //プロパティ名の列の値（列がない場合は空欄）
                            string GetVal(string strProName)
                            {
                                int nCol = lstProNames.IndexOf(strProName);
                                // Returns empty for a property missing from the template or for a
                                // null cell, so missing and blank values are treated alike below.
                                return nCol < 0 ? "" : (row.Cells[nCol].Value?.ToString() ?? "");
                            }
                            string strSkipMsg = "オブジェクト[" + strObjKey + "]への、プロパティセット[" + strProSetName + "]のTimeLinerデータ生成がスキップされました。";

                            string strTskName = GetVal(Define.TLColName.strTskName);
                            string strTskType = GetVal(Define.TLColName.strTskType);
                            if (string.IsNullOrEmpty(strTskName) || string.IsNullOrEmpty(strTskType))
                            {
                                logs.Add(new Log { ErrMsg = Define.TLColName.strTskName + "または" + Define.TLColName.strTskType + "が空欄です。" + strSkipMsg });
                                continue;
                            }

                            string strPlannedStart = GetVal(Define.TLColName.strPlannedStart);
                            string strPlannedEnd = GetVal(Define.TLColName.strPlannedEnd);
                            string strActualStart = GetVal(Define.TLColName.strActualStart);
                            string strActualEnd = GetVal(Define.TLColName.strActualEnd);
                            // A pair counts as present if either of its cells is filled. For
                            // example, with the planned start filled and the planned end blank,
                            // the planned branch runs, the blank end fails to parse, and the row
                            // is skipped.
                            bool bHasPlanned = !string.IsNullOrEmpty(strPlannedStart) || !string.IsNullOrEmpty(strPlannedEnd);
                            bool bHasActual = !string.IsNullOrEmpty(strActualStart) || !string.IsNullOrEmpty(strActualEnd);
                            if (!bHasPlanned && !bHasActual)
                            {
                                logs.Add(new Log { ErrMsg = "開始日・終了日が空欄です。" + strSkipMsg });
                                continue;
                            }

                            TimelinerTask task = new TimelinerTask
                            {
                                DisplayName = strTskName,
                                SimulationTaskTypeName = strTskType
                            };
                            string strErrMsg = "";
                            if (bHasPlanned)
                            {
                                // The || short-circuits, so when the start fails the end is not
                                // parsed and strErrMsg keeps the start's message; when both parse,
                                // both out values are assigned and can be used after the if.
                                if (!TryParseTLDate(strPlannedStart, Define.TLColName.strPlannedStart, out DateTime dtStart, out strErrMsg) ||
                                    !TryParseTLDate(strPlannedEnd, Define.TLColName.strPlannedEnd, out DateTime dtEnd, out strErrMsg))
                                {
                                    logs.Add(new Log { ErrMsg = strErrMsg + strSkipMsg });
                                    continue;
                                }
                                task.PlannedStartDate = dtStart;
                                task.PlannedEndDate = dtEnd;
                            }
                            if (bHasActual)
                            {
                                // The actual pair follows the same rule. A row whose planned dates
                                // parsed is still skipped entirely if its actual dates fail,
                                // because the task is added only at the end.
                                if (!TryParseTLDate(strActualStart, Define.TLColName.strActualStart, out DateTime dtStart, out strErrMsg) ||
                                    !TryParseTLDate(strActualEnd, Define.TLColName.strActualEnd, out DateTime dtEnd, out strErrMsg))
                                {
                                    logs.Add(new Log { ErrMsg = strErrMsg + strSkipMsg });
                                    continue;
                                }
                                task.ActualStartDate = dtStart;
                                task.ActualEndDate = dtEnd;
                            }

                            //タスクをオブジェクトにアタッチ
                            ModelItemCollection modelItems = new ModelItemCollection();
                            // All model items stored for the key become the task's selection.
                            modelItems.AddRange(DictObjKeyAndObjs[strObjKey]);
                            task.Selection.CopyFrom(modelItems);

                            // The type is created before the task is added, so the type name set
                            // on the task already exists in the TimeLiner.
                            AddTLTaskType(tl, strTskType);
                            tl.TaskAddCopy(task);
                            nCreateCount++;
                        }
                        finally
                        {
                            //プログレスバーを進める
                            formProgress.UpdatePrgVal();
                        }
                    }
                }

                // When logs exist neither message is shown here; the finally block reports the log
                // file instead.
                if (logs.Count < 1)
                {
                    if (nCreateCount > 0)
                    {
                        Common.ShowSuccessMsg(this, "TimeLinerデータの生成が完了しました。");
                    }
                    else
                    {
                        Common.ShowErrMsg("生成できるTimeLinerデータがありません。", this);
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
                isSuccess = false;
            }
            finally
            {
                //待機マーク
                SetDefaultCursor();

                if (formProgress != null)
                {
                    // Closing in finally removes the progress form after an exception as well.
                    formProgress.CloseForm(true);
                }

                //ログ出力
                if (isSuccess)
                {
                    if (!LogMethod.GetLogPath(DocPath.Item1, LogMethod.LogFileName.strCreateTL, out string strLogPath, out string strErrMsg_log))
                    {
                        Common.ShowErrMsg(strErrMsg_log, this);
                    }
                    else
                    {
                        // The previous log file is deleted first, even when this run produced no
                        // entries.
                        Common.DeleteFile(strLogPath);
                        if (logs.Count > 0)
                        {
                            if (LogMethod.OutputLog(strLogPath, LogMethod.GetLstLogs(logs), true, out int nLogCount, out strErrMsg_log))
                            {
                                LogMethod.ShowLogExportMsg(this, LogMethod.GetLogExportMsg(nLogCount), strLogPath);
                            }
                            else
                            {
                                Common.ShowErrMsg(strErrMsg_log, this);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// TimeLinerデータの確認・削除ボタンクリック
        /// </summary>
        private void btn_ClearTL_Click(object sender, EventArgs e)
        {
            try
            {
                //待機マーク
                SetWaitCursor();

                DocumentTimeliner tl = Doc.GetTimeliner();
                // Distinct is used because several tasks can share a display name; the sorted list
                // is what the user chooses from.
                List<string> allTskNames = tl.Tasks.Select(t => t.DisplayName).Distinct().ToList();
                if (allTskNames.Count < 1)
                {
                    Common.ShowErrMsg("TimeLinerデータがありません。", this);
                    return;
                }
                allTskNames.Sort();

                List<string> selTskNames = null;

                //待機マーク
                SetDefaultCursor();

                //タスク名選択画面表示
                using (FormClearLink frm = new FormClearLink(allTskNames))
                {
                    // This replaces the title built by FormClearLink's constructor with one based
                    // on this button's text.
                    frm.Text = btn_ClearTL.Text + Common.PubDefine.NWVer_FormTitle;
                    // Cancelling returns through finally, which resets the cursor; FormClearLink
                    // guarantees at least one checked name on OK.
                    if (frm.ShowDialog(this) != DialogResult.OK)
                    {
                        //キャンセルの場合
                        return;
                    }
                    // The list is taken before the using block disposes the dialog.
                    selTskNames = frm.SelLinkNames;
                }

                //待機マーク
                SetWaitCursor();

                //選択されたタスク名のタスクを削除
                for (int i = tl.Tasks.Count - 1; i >= 0; i--)
                {
                    // Walking backwards keeps the indices of unvisited tasks valid after RemoveAt;
                    // every task with a checked name is removed, so tasks sharing a name go
                    // together.
                    if (selTskNames.Contains(tl.Tasks[i].DisplayName))
                    {
                        tl.TaskRemoveAt(i);
                    }
                }

                Common.ShowSuccessMsg(this, "TimeLinerデータの削除が完了しました。");
            }
            catch
            {
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
            }
            finally
            {
                //待機マーク
                SetDefaultCursor();
            }
        }
        #endregion

        #region TimeLiner
        /// <summary>
        /// TimeLinerの日付の値を変換
        /// </summary>
        /// <param name="strVal">属性情報一覧の値</param>
        /// <param name="strProName">プロパティ名</param>
        /// <param name="dt">日付</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true：変換成功、false：空欄または日付ではない</returns>
        private static bool TryParseTLDate(string strVal, string strProName, out DateTime dt, out string strErrMsg)
        {
            // strErrMsg is cleared first so that it is assigned on every path; dt is MinValue for
            // a blank value.
            strErrMsg = "";
            if (string.IsNullOrEmpty(strVal))
            {
                dt = DateTime.MinValue;
                strErrMsg = strProName + "が空欄です。";
                return false;
            }
            // DateTime.TryParse uses the current culture, so the accepted date formats follow the
            // machine's regional settings.
            if (!DateTime.TryParse(strVal, out dt))
            {
                strErrMsg = strProName + "[" + strVal + "]が日付ではありません。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// タスクタイプがない場合は、開始時に既定のアピアランスで表示するタスクタイプを追加
        /// </summary>
        /// <param name="tl">TimeLiner</param>
        /// <param name="strTskType">タスクタイプ名</param>
        private static void AddTLTaskType(DocumentTimeliner tl, string strTskType)
        {
            // An existing task type with the same display name is reused unchanged.
            if (tl.SimulationTaskTypes.Any(t => t.DisplayName == strTskType))
            {
                return;
            }
            // The shared appearance is added only when none of that name exists, and every task
            // type created here then reuses it.
            if (!tl.SimulationAppearances.Any(a => a.DisplayName == Define.strAppearanceName))
            {
                tl.SimulationAppearanceAddCopy(new SimulationAppearance
                {
                    DisplayName = Define.strAppearanceName,
                    Color = Define.AppearanceClr,
                    Transparency = Define.dTrans
                });
            }
            // New types show the shared appearance at task start, while the end status only takes
            // its mode from Define.DefaultAppearanceMode and gets no appearance name.
            SimulationTaskType taskType = new SimulationTaskType { DisplayName = strTskType };
            taskType.StartStatus.AppearanceMode = SimulationAppearanceMode.UserAppearance;
            taskType.StartStatus.SimulationAppearanceName = Define.strAppearanceName;
            taskType.EndStatus.AppearanceMode = Define.DefaultAppearanceMode;
            tl.SimulationTaskTypeAddCopy(taskType);
        }
        #endregion
    }
}
