/*
 * Filters which entities in the current space of one drawing are visible, by the value one
 * property of a chosen property set definition holds on them. The drawing is captured in Doc when
 * the control is built, and every later step reads it. Choosing a definition fills the property
 * list, and choosing a property fills the value list from GetProVals. The two buttons call
 * ChangeVisible with the chosen text or with null. ChangeVisible locks the document, unlocks
 * layers through Common, sets Entity.Visible in one transaction, relocks the layers, then queues a
 * REGEN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Acap = Autodesk.AutoCAD.ApplicationServices.Application;

namespace AttributeInfoManagement
{
    /// <summary>
    /// 属性情報による表示制御パレット
    /// </summary>
    /// <remarks>
    /// 作成時のアクティブな図面の、プロパティセット定義・プロパティ・値を選択し、
    /// 現在の空間のオブジェクトのうち、その値を持つオブジェクトのみを表示する。
    /// 図面・レイアウトが切り替わるとパレットは破棄される。
    /// </remarks>
    public partial class FormDisplayControl : UserControl
    {
        #region 定義
        private static class Define
        {
            public const string strMsg_NoProSetDef = "図面にプロパティセット定義がないため、表示制御できません。";
            public const string strMsg_NotSelected = "プロパティセット定義とプロパティを選択してください。";
            public const string strMsg_NoObj = "値[{0}]を持つオブジェクトはありません。すべてのオブジェクトを非表示にしました。";
            public const string strMsg_Filtered = "値[{0}]を持つオブジェクト{1}個を表示しました。";
            public const string strMsg_ShowAll = "すべてのオブジェクトを表示しました。";
            /// <summary>
            /// 表示変更を画面に反映するコマンド
            /// </summary>
            public const string strCmd_Regen = "_.REGEN ";
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 対象図面
        /// </summary>
        private Document Doc { get; } = null;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormDisplayControl()
        {
            InitializeComponent();

            // Taken once, so if another drawing becomes active later, every handler here still
            // acts on this one.
            Doc = Acap.DocumentManager.MdiActiveDocument;

            // プロパティセット定義一覧
            DictionaryPropertySetDefinitions dictProSetDefs = new DictionaryPropertySetDefinitions(Doc.Database);
            // With no definitions, the selectors and the filter button are disabled and the first
            // combo stays empty, so the handlers below never get a selection; the show-all button
            // is not touched here.
            if (dictProSetDefs.NamesInUse == null || dictProSetDefs.NamesInUse.Count < 1)
            {
                cmb_ProSetDef.Enabled = false;
                cmb_ProDef.Enabled = false;
                cmb_Val.Enabled = false;
                btn_Filter.Enabled = false;
                lbl_Msg.Text = Define.strMsg_NoProSetDef;
                return;
            }
            string[] strProSetDefNames = new string[dictProSetDefs.NamesInUse.Count];
            dictProSetDefs.NamesInUse.CopyTo(strProSetDefNames, 0);
            cmb_ProSetDef.Items.AddRange(strProSetDefNames.OrderBy(s => s).ToArray());
        }
        #endregion

        #region イベント
        /// <summary>
        /// プロパティセット定義選択時、プロパティ一覧を設定
        /// </summary>
        private void cmb_ProSetDef_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Dependent lists are cleared before the null check, so a changed or cleared
                // definition never leaves old property names or values behind.
                cmb_ProDef.Items.Clear();
                cmb_Val.Items.Clear();
                cmb_Val.Text = "";
                if (cmb_ProSetDef.SelectedItem == null) return;

                using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
                {
                    DictionaryPropertySetDefinitions dictProSetDefs = new DictionaryPropertySetDefinitions(Doc.Database);
                    // The definition is looked up by the name shown in the combo; if the lookup or
                    // the cast fails, the exception reaches the catch below and only a message is
                    // shown.
                    PropertySetDefinition proSetDef = tr.GetObject(dictProSetDefs.GetAt(cmb_ProSetDef.SelectedItem.ToString()), OpenMode.ForRead) as PropertySetDefinition;
                    foreach (PropertyDefinition proDef in proSetDef.Definitions)
                    {
                        cmb_ProDef.Items.Add(proDef.Name);
                    }
                    tr.Commit();
                }
            }
            catch
            {
                Common.ShowErrMsg("プロパティ一覧の取得中にエラーが発生しました。", this);
            }
        }

        /// <summary>
        /// プロパティ選択時、オブジェクトが持つ値の一覧を設定
        /// </summary>
        private void cmb_ProDef_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                cmb_Val.Items.Clear();
                cmb_Val.Text = "";
                if (cmb_ProSetDef.SelectedItem == null || cmb_ProDef.SelectedItem == null) return;

                using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
                {
                    // Several objects can share a value, so the strings are made distinct and
                    // sorted; all objects whose value is null collapse into one empty entry.
                    cmb_Val.Items.AddRange(GetProVals(tr).Select(v => v.strVal).Distinct().OrderBy(s => s).ToArray());
                    tr.Commit();
                }
            }
            catch
            {
                Common.ShowErrMsg("プロパティ値一覧の取得中にエラーが発生しました。", this);
            }
        }

        /// <summary>
        /// 表示ボタンクリック：選択した値を持つオブジェクトのみ表示
        /// </summary>
        private void btn_Filter_Click(object sender, EventArgs e)
        {
            if (cmb_ProSetDef.SelectedItem == null || cmb_ProDef.SelectedItem == null)
            {
                lbl_Msg.Text = Define.strMsg_NotSelected;
                return;
            }
            // The value is not checked against the list: cmb_Val.Text may be typed freely or left
            // empty, and an empty string matches objects whose property is empty or null.
            string strVal = cmb_Val.Text;
            int nCount = ChangeVisible(strVal);
            // -1 means ChangeVisible has already reported the error, so the label is left
            // unchanged.
            if (nCount < 0) return;
            lbl_Msg.Text = nCount == 0 ? string.Format(Define.strMsg_NoObj, strVal) : string.Format(Define.strMsg_Filtered, strVal, nCount);
        }

        /// <summary>
        /// すべて表示ボタンクリック
        /// </summary>
        private void btn_ShowAll_Click(object sender, EventArgs e)
        {
            if (ChangeVisible(null) < 0) return;
            lbl_Msg.Text = Define.strMsg_ShowAll;
        }
        #endregion

        #region 内部メソッド
        /// <summary>
        /// 選択したプロパティセット定義のプロパティセットについて、付与先オブジェクトと選択したプロパティの値を取得
        /// </summary>
        /// <returns>付与先オブジェクト、値（空の場合は空文字）</returns>
        private List<(ObjectId objId, string strVal)> GetProVals(Transaction tr)
        {
            // Yields one pair per property set of the chosen definition, whichever space its
            // object lies in; the caller's transaction keeps the opened objects valid, and both
            // combos must have a selection.
            List<(ObjectId, string)> lstVals = new List<(ObjectId, string)>();
            DictionaryPropertySetDefinitions dictProSetDefs = new DictionaryPropertySetDefinitions(Doc.Database);
            ObjectId proSetDefId = dictProSetDefs.GetAt(cmb_ProSetDef.SelectedItem.ToString());
            string strProName = cmb_ProDef.SelectedItem.ToString();
            foreach (ObjectId proSetId in PropertyDataServices.GetAllPropertySetsUsingDefinition(proSetDefId, false))
            {
                PropertySet proSet = tr.GetObject(proSetId, OpenMode.ForRead) as PropertySet;
                // The property id comes from the name in cmb_ProDef, and null becomes "" so every
                // pair has a comparable string; for example, values 10, null and "A" become "10",
                // "" and "A".
                object objVal = proSet.GetValueAndUnitAt(proSet.PropertyNameToId(strProName)).Value;
                lstVals.Add((proSet.ObjectAttachedTo, objVal?.ToString() ?? ""));
            }
            return lstVals;
        }

        /// <summary>
        /// 現在の空間のオブジェクトの表示・非表示を切り替え、図面を再作図する
        /// </summary>
        /// <param name="strVal">表示するオブジェクトのプロパティ値（null：すべて表示）</param>
        /// <returns>表示したオブジェクト数（-1：エラー）</returns>
        private int ChangeVisible(string strVal)
        {
            // nCount counts the entities left visible, not only those changed; lstLyrNames stays
            // null until Common.UnlockLyr fills it, which the finally block checks.
            int nCount = 0;
            Database db = Doc.Database;
            List<string> lstLyrNames = null; //ロック解除し、ロックをかけるレイヤ名リスト
            try
            {
                // On success the wait cursor is not reset in this method; only the error paths
                // restore it.
                Cursor.Current = Cursors.WaitCursor;
                // パレットからの図面変更のため、図面をロック
                using (Doc.LockDocument())
                {
                    // The inner try/finally relocks the layers even when the transaction throws,
                    // before the outer catch shows its message.
                    try
                    {
                        // ロックされたレイヤのオブジェクトも変更できるようロック解除
                        if (!Common.UnlockLyr(db, out lstLyrNames, out string strErrMsg))
                        {
                            Cursor.Current = Cursors.Default;
                            Common.ShowErrMsg(strErrMsg, this);
                            return -1;
                        }

                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            // A HashSet makes each membership test constant time, and null stands
                            // for show all. Example: with strVal "A" and pairs (id1,"A"),
                            // (id2,"B"), (id3,"A"), the set holds id1 and id3.
                            HashSet<ObjectId> showObjIds = strVal == null ? null
                                : new HashSet<ObjectId>(GetProVals(tr).Where(v => v.strVal == strVal).Select(v => v.objId));

                            // Only the current space is walked, so objects in other spaces keep
                            // their visibility and are not counted.
                            BlockTableRecord curSpace = tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                            foreach (ObjectId objId in curSpace)
                            {
                                Entity entity = tr.GetObject(objId, OpenMode.ForRead) as Entity;
                                if (entity == null) continue;

                                bool bVisible = showObjIds == null || showObjIds.Contains(objId);
                                // The object is reopened for write only when its flag differs.
                                // Example: three visible entities where only id2 must be hidden
                                // give one write-open and nCount 2.
                                if (entity.Visible != bVisible)
                                {
                                    entity = tr.GetObject(objId, OpenMode.ForWrite) as Entity;
                                    entity.Visible = bVisible;
                                }
                                if (bVisible) nCount++;
                            }
                            tr.Commit();
                        }
                    }
                    finally
                    {
                        // ロック解除したレイヤを元に戻す
                        if (lstLyrNames != null && lstLyrNames.Count > 0 && !Common.LockLyr(db, lstLyrNames, out List<Log> lockLyrLogs))
                        {
                            Common.ShowErrMsg(string.Join("\r\n", lockLyrLogs.Select(l => l.ErrMsg)), this);
                        }
                    }
                }

                // 再作図コマンドの終了（CommandEnded）でカーソルを戻す
                Command.PaletteControl.IsFromButtonEvent = true;
                Command.PaletteControl.SkipCommandEndedCount = 1;
                // The command is queued, not run: it executes once AutoCAD regains control, after
                // this method has returned nCount. The trailing space ends the command input, and
                // the last argument turns off echo.
                Doc.SendStringToExecute(Define.strCmd_Regen, true, false, false);
                return nCount;
            }
            catch
            {
                // Any exception from the lock, GetProVals or the entity loop lands here; the
                // cursor is reset and -1 tells the button handlers to skip their message.
                Cursor.Current = Cursors.Default;
                Common.ShowErrMsg("オブジェクトの表示切り替え中にエラーが発生しました。", this);
                return -1;
            }
        }
        #endregion
    }
}
