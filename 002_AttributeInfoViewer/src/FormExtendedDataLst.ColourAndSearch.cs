/*
 * Handles the colour-index and column-search features of the attribute list grid Dgv in a
 * Navisworks plug-in form. The colour-index handlers work out a workbook path and a sheet name.
 * The sheet name is the selected column header, mapped through an alias list when one loads. An
 * unsaved document is saved first, and then the index is created, opened or read. The analysis
 * handler matches grid values against index rows and paints the matching ModelItems, found through
 * DictObjKeyAndObjs, with permanent colour overrides. Search handlers keep SearchResultRows and
 * SearchStr_Now between clicks so Previous and Next can step through hits.
 */
using Autodesk.Navisworks.Api;
using AttributeInfoViewer.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Color = System.Drawing.Color;

namespace AttributeInfoViewer
{
    public partial class FormExtendedDataLst : Form
    {
        /// <summary>
        /// Saves the current document as an .nwd file built from DocPath.Item1 and a default base
        /// name, picking a free numbered name when the plain one exists; returns false with a
        /// message in strErrMsg on any failure.
        /// </summary>
        private  bool SaveNWD(out string strErrMsg)
        {
            strErrMsg = "";

            // Saving changes the document's file name, so the handler is detached while saving and
            // attached again only after TrySaveFile succeeds.
            Doc.FileNameChanged -= Doc_FileNameChanged;

            string strDefNWDPath = "";

            // TryCombine writes the combined path without extension into strDefNWDPath; -1 and 0
            // are both treated as failures and get different messages.
            int nTryCombine1 = Common.TryCombine(DocPath.Item1, "無題", out strDefNWDPath, false);
            if (nTryCombine1 == -1 || nTryCombine1 == 0)
            {
                if (nTryCombine1 == -1)
                {
                    strErrMsg = $"現在の図面の保存ファイル名の作成に失敗しました。";
                    return false;
                }

                // For a 0 result the message includes the built path, so strDefNWDPath must
                // already hold it here.
                strErrMsg = $"現在の図面の保存ファイル名[{strDefNWDPath}.nwd]の文字数が制限値を超えています。"; ;
                return false;
            }

            // Collision handling: with X.nwd and X(1).nwd present, the loop stops at nCount 2 and
            // the file is saved as X(2).nwd.
            if (File.Exists($"{strDefNWDPath}.nwd"))
            {
                int nCount = 1;

                // The search is capped at suffix 100; if every name through X(100).nwd exists,
                // nCount leaves the loop as 101.
                while (nCount <= 100)
                {
                    if (!File.Exists($"{strDefNWDPath}({nCount}).nwd")) break;

                    nCount++;
                }

                strDefNWDPath = $"{strDefNWDPath}({nCount})";
            }

            if (!Doc.TrySaveFile($"{strDefNWDPath}.nwd"))
            {
                strErrMsg = $"{strDefNWDPath}.nwdの保存に失敗しました。";
                return false;
            }

            Doc.FileNameChanged += Doc_FileNameChanged;

            return true;
        }

        /// <summary>
        /// Creates a colour-index sheet for the selected grid column through FormCreateClrIdx. It
        /// validates the model, grid, column and settings, saves an untitled document first and,
        /// when the user agrees, opens the new sheet in Excel.
        /// </summary>
        private void btn_CreateClrIdx_Click(object sender, EventArgs e)
        {
            // Tracks whether Excel opened successfully; the finally block passes its inverse to
            // SetDefaultCursor.
            bool nSetDefCursor = false;

            try
            {
                if (!Common.HasLoadedModel(Doc)) return;

                SetWaitCursor();

                if (Dgv.Rows.Count < 1)
                {
                    Common.ShowErrMsg($"属性情報一覧にデータがありません。", this, "エラー");
                    return;
                }

                if (SelColIndex < 0)
                {
                    Common.ShowErrMsg($"列が選択されていません。", this, "エラー");
                    return;
                }

                TplData xmlTplData = GetSelTplData();

                // Column 0 holds the object key that the analysis handler uses to find model
                // items, so it cannot have a colour index.
                if (SelColIndex == 0)
                {
                    Common.ShowErrMsg($"属性情報一覧の1列目のカラーインデックスは作成できません。", this, "エラー");
                    return;
                }

                if (!FileIO.ReadXml(out XmlData xmlData, out string strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                    return;
                }

                // Both the index path lookup and the Excel path length check must pass; either
                // failure's message is reformatted with line breaks before it is shown.
                if (!FileIO.GetClrIdxPath(xmlData, CurDir, DocPath.Item2, TargetGrp, tbc_Main.SelectedTab.Text, out string strClrIdxPath, out strErrMsg) ||
                    !Common.CheckExcelPathLength(strClrIdxPath, out strErrMsg))
                {
                    Common.ShowErrMsg(Common.InsertNewLineToMsg(strErrMsg), this, "エラー");
                    return;
                }

                // The sheet name starts as the column header and is replaced below only when an
                // alias list loads with at least one entry.
                string strClrIdxSheetName = Dgv.Columns[SelColIndex].HeaderText;

                if (FileIO.GetAliasPath(CurDir, out string strAliasPath, out strErrMsg) && FileIO.ImportAliasList(strAliasPath, out object[,] objAliasData, out strErrMsg) > 0)
                {
                    // Unlike the open and analysis handlers, a failed alias conversion here aborts
                    // the whole operation.
                    if (!DataConv.ConvAttrNameToSheetName(objAliasData, TargetGrp, Common.GetLstProName(xmlData, tbc_Main.SelectedTab.Text, TargetGrp), ref strClrIdxSheetName, out strErrMsg))
                    {
                        Common.ShowErrMsg(strErrMsg, this, "エラー");
                        return;
                    }
                }

                // Collects every non-empty value of the selected column in row order; duplicates
                // are kept as they are.
                List<string> lstPro = new List<string>();

                for (int nCount = 0; nCount < Dgv.Rows.Count; nCount++)
                {
                    if (Dgv[SelColIndex, nCount].Value != null && !Common.IsNullOrEmpty(Dgv[SelColIndex, nCount].Value))
                    {
                        lstPro.Add(Dgv[SelColIndex, nCount].Value.ToString());
                    }
                }

                if (lstPro.Count <= 0)
                {
                    Common.ShowErrMsg($"選択列にデータがありません。", this, "エラー");
                    return;
                }

                // IsSavedDoc is checked first, so SaveNWD runs only for a document that has not
                // been saved.
                if (!Common.IsSavedDoc(Doc) && !SaveNWD(out strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                    return;
                }

                // hasClrIdx is passed by reference to the dialog constructor, and the value it
                // holds afterwards is stored on the template before the dialog is shown.
                bool hasClrIdx = xmlTplData.HasClrIdx;

                using (var formCreateClrIdx = new FormCreateClrIdx(xmlData, strClrIdxPath, Dgv.Columns[SelColIndex].HeaderText, strClrIdxSheetName, lstPro, ref hasClrIdx))
                {
                    xmlTplData.HasClrIdx = hasClrIdx;

                    if (formCreateClrIdx.ShowDialog(this) == DialogResult.OK)
                    {
                        // An OK result always marks the template as having an index, whatever the
                        // constructor reported.
                        xmlTplData.HasClrIdx = true;

                        if (MessageBox.Show(this, "インデックスファイルを作成しました。\r\n確認しますか？", "インデックス作成完了", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            SetWaitCursor();

                            // OpenExcelSheet results: -1 also clears HasClrIdx, any value below 1
                            // shows the error, and 1 or more counts as success.
                            int nResult_OpenExcelSheet = FileIO.OpenExcelSheet(strClrIdxPath, strClrIdxSheetName, false, out strErrMsg);

                            if (nResult_OpenExcelSheet == -1)
                            {
                                xmlTplData.HasClrIdx = false;
                            }

                            if (nResult_OpenExcelSheet < 1)
                            {
                                Common.ShowErrMsg(strErrMsg, this, "エラー");
                            }
                            else
                            {
                                nSetDefCursor = true;
                            }
                        }
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg($"想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                SetDefaultCursor(!nSetDefCursor);
            }
        }

        /// <summary>
        /// Opens the existing colour-index sheet for the selected column in Excel, with the same
        /// path and sheet-name resolution as the create handler.
        /// </summary>
        private void btn_OpenClrIdx_Click(object sender, EventArgs e)
        {
            int nResult_OpenExcelSheet = -1;

            try
            {
                SetWaitCursor();

                if (!Common.HasLoadedModel(Doc)) return;

                if (SelColIndex < 0)
                {
                    Common.ShowErrMsg($"列が選択されていません。", this, "エラー");
                    return;
                }

                TplData xmlTplData = GetSelTplData();

                // An index counts as existing only when the template flag is set and the document
                // has been saved.
                if (!xmlTplData.HasClrIdx || !Common.IsSavedDoc(Doc))
                {
                    Common.ShowErrMsg($"カラーインデックスが未作成です。", this, "エラー");
                    return;
                }

                if (!FileIO.ReadXml(out XmlData stXmlData, out string strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                    return;
                }

                // The result of the path lookup is not checked here; strClrIdxPath goes straight
                // to OpenExcelSheet.
                FileIO.GetClrIdxPath(stXmlData, CurDir, DocPath.Item2, TargetGrp, tbc_Main.SelectedTab.Text, out string strClrIdxPath, out strErrMsg);

                string strClrIdxSheetName = Dgv.Columns[SelColIndex].HeaderText;

                if (FileIO.GetAliasPath(CurDir, out string strAliasPath, out strErrMsg) && FileIO.ImportAliasList(strAliasPath, out object[,] objAliasData, out strErrMsg) > 0)
                {
                    // A failed alias conversion is ignored, and strClrIdxSheetName keeps whatever
                    // value the ref parameter holds afterwards.
                    DataConv.ConvAttrNameToSheetName(objAliasData, TargetGrp, Common.GetLstProName(stXmlData, tbc_Main.SelectedTab.Text, TargetGrp), ref strClrIdxSheetName, out strErrMsg);
                }

                nResult_OpenExcelSheet = FileIO.OpenExcelSheet(strClrIdxPath, strClrIdxSheetName, false, out strErrMsg);

                if (nResult_OpenExcelSheet == -1)
                {
                    xmlTplData.HasClrIdx = false;
                }

                if (nResult_OpenExcelSheet < 1)
                {
                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                }
            }
            catch
            {
                Common.ShowErrMsg($"想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                // A successful open passes false to SetDefaultCursor and every other outcome
                // passes true, matching the create handler's rule.
                if (nResult_OpenExcelSheet > 0)
                {
                    SetDefaultCursor(false);
                }
                else
                {
                    SetDefaultCursor(true);
                }
            }
        }

        /// <summary>
        /// Reads each data index from the colour-index workbook and paints the model items whose
        /// grid values fall into each index row. Numeric indexes match value ranges and string
        /// indexes match exact text. It then opens the sheet in Excel if anything was coloured.
        /// </summary>
        private async void btn_AnalysisAndShow_Click(object sender, EventArgs e)
        {
            FormProgress formPrg = null;

            int nResult_OpenExcelSheet = -1;

            try
            {
                if (!Common.HasLoadedModel(Doc)) return;

                SetWaitCursor();

                // Earlier overrides from focus or visualization are removed before new colours are
                // applied, so colours never stack across runs.
                if (!Doc.IsClear)
                {
                    if (HasChangedClrAndTrans_FocusObj || HasChangedClrOfObj_Visualization)
                    {
                        Doc.Models.ResetAllPermanentMaterials();
                    }
                }

                // Both flags are cleared even when no reset was needed;
                // HasChangedClrOfObj_Visualization becomes true again only when this run colours
                // something.
                HasChangedClrAndTrans_FocusObj = false;
                HasChangedClrOfObj_Visualization = false;

                if (SelColIndex < 0)
                {
                    Common.ShowErrMsg($"列が選択されていません。", this, "エラー");
                    return;
                }

                TplData xmlTplData = GetSelTplData();

                if (!xmlTplData.HasClrIdx || !Common.IsSavedDoc(Doc))
                {
                    Common.ShowErrMsg($"カラーインデックスが未作成です。", this, "エラー");
                    return;
                }

                if (!FileIO.ReadXml(out XmlData stXmlData, out string strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                    return;
                }

                // The progress form is closed in the finally block, so every early return below
                // still closes it.
                formPrg = new FormProgress();

                formPrg.Show(this);

                formPrg.InitPrgVal();

                formPrg.PrgAction = "カラーインデックスファイルを読み込んでいます。";

                FileIO.GetClrIdxPath(stXmlData, CurDir, DocPath.Item2, TargetGrp, tbc_Main.SelectedTab.Text, out string strClrIdxPath, out strErrMsg);

                string strClrIdxSheetName = Dgv.Columns[SelColIndex].HeaderText;

                if (FileIO.GetAliasPath(CurDir, out string strAliasPath, out strErrMsg) && FileIO.ImportAliasList(strAliasPath, out object[,] objAliasData, out strErrMsg) > 0)
                {
                    DataConv.ConvAttrNameToSheetName(objAliasData, TargetGrp, Common.GetLstProName(stXmlData, tbc_Main.SelectedTab.Text, TargetGrp), ref strClrIdxSheetName, out strErrMsg);
                }

                // Returns one object[,] per data index, with a colour list for each; arrays are
                // indexed from 1 and row 1 holds the header in column 1. A result of -1 also
                // clears HasClrIdx.
                int nResult_ImportDataIndex_ClrIdx = FileIO.ImportDataIndex_ClrIdx(stXmlData, strClrIdxPath, strClrIdxSheetName, out List<object[,]> objDataIndexes, out List<List<Color>> lstLstClr, out strErrMsg);

                if (nResult_ImportDataIndex_ClrIdx == -1)
                {
                    xmlTplData.HasClrIdx = false;
                }

                if (nResult_ImportDataIndex_ClrIdx < 1)
                {
                    Common.ShowErrMsg(strErrMsg, this, "エラー");
                    return;
                }

                formPrg.UpdatePrgVal();

                int nCount = 0;

                // Each data index is handled on its own, so a missing or empty one only shows a
                // message and the loop moves on to the next.
                while (nCount < objDataIndexes.Count)
                {
                    object[,] objDataIndex = objDataIndexes[nCount];

                    List<Color> lstClr = lstLstClr[nCount];

                    // Short-circuit order matters: fewer than 2 rows means no data row exists, so
                    // the check must come before reading [2,1].
                    if (objDataIndex.GetLength(0) < 2 || objDataIndex[2, 1] == null || Common.IsNullOrEmpty(objDataIndex[2, 1]))
                    {
                        Common.ShowErrMsg($"カラーインデックスの{objDataIndex[1, 1].ToString()}にデータがありません。", this, "エラー");

                        nCount++;
                        continue;
                    }

                    int nCountRow = 0;

                    // The header in cell [1,1] decides the kind of index by comparing it with the
                    // configured numeric and string item names; a header matching neither is
                    // skipped without a message.
                    if (objDataIndex[1, 1].ToString() == stXmlData.ClrIdxItemName.NumDataIndexItemName)
                    {
                        formPrg.PrgAction = "数値データインデックスファイルを分析しています。";

                        Dictionary<string, double> dictObjKeyAndProVal = new Dictionary<string, double>();

                        // Builds a map from object key (column 0) to the numeric value of the
                        // selected column; rows with a missing key, an empty value or a value that
                        // does not parse are skipped.
                        foreach (DataGridViewRow row in Dgv.Rows)
                        {
                            if (row.Cells[0].Value == null || Common.IsNullOrEmpty(row.Cells[0].Value)) continue;

                            string strObjKey = row.Cells[0].Value.ToString();

                            if (row.Cells[SelColIndex].Value == null || Common.IsNullOrEmpty(row.Cells[SelColIndex].Value)) continue;
                            if (!double.TryParse(row.Cells[SelColIndex].Value.ToString(), out double dblProVal)) continue;
                            // The first row for a key wins and later duplicates are ignored, so
                            // the Remove call that follows never finds an entry.
                            if (dictObjKeyAndProVal.ContainsKey(strObjKey)) continue;

                            dictObjKeyAndProVal.Remove(strObjKey);
                            dictObjKeyAndProVal.Add(strObjKey, dblProVal);
                        }

                        // A single-row index whose [2,1] label is the minimum-value label colours
                        // only objects whose value equals exactly the minimum in [2,2], using the
                        // first colour.
                        if (objDataIndex[2, 1].ToString() == "最小値" && objDataIndex.GetLength(0) < 3)
                        {
                            formPrg.InitPrgVal();

                            if (objDataIndex[2, 2] != null && !Common.IsNullOrEmpty(objDataIndex[2, 2]))
                            {
                                if (double.TryParse(objDataIndex[2, 2].ToString(), out double dblMin))
                                {
                                    var lstObjs = new List<ModelItem>();

                                    foreach (var keyVal in dictObjKeyAndProVal)
                                    {
                                        if (!DictObjKeyAndObjs.ContainsKey(keyVal.Key)) continue;

                                        // Exact double equality: a grid value of 5.0 matches a
                                        // minimum of 5, but 5.0001 does not.
                                        if (keyVal.Value != dblMin) continue;

                                        // One key can map to many model items, and the same item
                                        // may appear under several keys, so duplicates are
                                        // filtered before colouring.
                                        foreach (ModelItem mItem in DictObjKeyAndObjs[keyVal.Key])
                                        {
                                            if (lstObjs.Contains(mItem)) continue;

                                            lstObjs.Add(mItem);
                                        }
                                    }

                                    if (lstObjs.Count > 0)
                                    {
                                        ChangeObjClr(lstObjs, lstClr[0]);

                                        HasChangedClrOfObj_Visualization = true;
                                    }
                                }
                            }

                            formPrg.UpdatePrgVal();
                        }
                        else
                        {
                            // The progress maximum equals the number of data rows (all rows except
                            // the header), and each row below advances it exactly once, even when
                            // skipped.
                            formPrg.InitPrgVal(objDataIndex.GetLength(0) - 1);

                            // Data rows start at 2 and run through the last row inclusive, because
                            // the array is indexed from 1.
                            nCountRow = 2;

                            while (nCountRow <= objDataIndex.GetLength(0))
                            {
                                // Rows with a missing or unparsable minimum or maximum, or with
                                // min >= max, are skipped but still advance the progress bar.
                                if (objDataIndex[nCountRow, 2] == null || Common.IsNullOrEmpty(objDataIndex[nCountRow, 2]))
                                {
                                    // Awaiting gives control back to the message loop, so the wait
                                    // cursor is set again each time the handler resumes.
                                    await formPrg.Tsk_UpdatePrgVal();

                                    SetWaitCursor();

                                    nCountRow++;
                                    continue;
                                }

                                if (objDataIndex[nCountRow, 3] == null || Common.IsNullOrEmpty(objDataIndex[nCountRow, 3]))
                                {
                                    await formPrg.Tsk_UpdatePrgVal();

                                    SetWaitCursor();

                                    nCountRow++;
                                    continue;
                                }

                                if (!double.TryParse(objDataIndex[nCountRow, 2].ToString(), out double dblMin))
                                {
                                    await formPrg.Tsk_UpdatePrgVal();

                                    SetWaitCursor();

                                    nCountRow++;
                                    continue;
                                }

                                if (!double.TryParse(objDataIndex[nCountRow, 3].ToString(), out double dblMax))
                                {
                                    await formPrg.Tsk_UpdatePrgVal();

                                    SetWaitCursor();

                                    nCountRow++;
                                    continue;
                                }

                                if (dblMin >= dblMax)
                                {
                                    await formPrg.Tsk_UpdatePrgVal();

                                    SetWaitCursor();

                                    nCountRow++;
                                    continue;
                                }

                                var lstObjs = new List<ModelItem>();

                                foreach (var keyVal in dictObjKeyAndProVal)
                                {
                                    if (!DictObjKeyAndObjs.ContainsKey(keyVal.Key)) continue;

                                    if (keyVal.Value < dblMin) continue;

                                    // Every row but the last uses [min, max) and the last uses
                                    // [min, max]. Example with rows 0–10, 10–20 and 20–30: 10 goes
                                    // to the second row, and 30 goes to the last row only because
                                    // that row's upper bound is inclusive.
                                    if (nCountRow < objDataIndex.GetLength(0) && keyVal.Value >= dblMax ||
                                        nCountRow >= objDataIndex.GetLength(0) && keyVal.Value > dblMax) continue;

                                    foreach (ModelItem mItem in DictObjKeyAndObjs[keyVal.Key])
                                    {
                                        if (lstObjs.Contains(mItem)) continue;

                                        lstObjs.Add(mItem);
                                    }
                                }

                                if (lstObjs.Count > 0)
                                {
                                    // Colours line up with data rows: row 2 uses lstClr[0], row 3
                                    // uses lstClr[1], and so on.
                                    ChangeObjClr(lstObjs, lstClr[nCountRow - 2]);

                                    HasChangedClrOfObj_Visualization = true;
                                }

                                await formPrg.Tsk_UpdatePrgVal();

                                SetWaitCursor();

                                nCountRow++;
                            }
                        }
                    }
                    else if (objDataIndex[1, 1].ToString() == stXmlData.ClrIdxItemName.StrDataIndexItemName)
                    {
                        formPrg.PrgAction = "文字データインデックスを分析しています。";

                        // Same key-to-value map as the numeric branch, but values stay strings and
                        // no parsing is done.
                        Dictionary<string, string> dictObjKeyAndProVal = new Dictionary<string, string>();

                        foreach (DataGridViewRow row in Dgv.Rows)
                        {
                            if (row.Cells[0].Value == null || Common.IsNullOrEmpty(row.Cells[0].Value)) continue;
                            if (row.Cells[SelColIndex].Value == null || Common.IsNullOrEmpty(row.Cells[SelColIndex].Value)) continue;

                            string strObjKey = row.Cells[0].Value.ToString();

                            if (dictObjKeyAndProVal.ContainsKey(strObjKey)) continue;

                            dictObjKeyAndProVal.Remove(strObjKey);
                            dictObjKeyAndProVal.Add(strObjKey, row.Cells[SelColIndex].Value.ToString());
                        }

                        formPrg.InitPrgVal(objDataIndex.GetLength(0) - 1);

                        nCountRow = 2;

                        while (nCountRow <= objDataIndex.GetLength(0))
                        {
                            // Column 1 of each data row holds the text to match; empty entries are
                            // skipped but still count for progress.
                            if (objDataIndex[nCountRow, 1] == null || Common.IsNullOrEmpty(objDataIndex[nCountRow, 1]))
                            {
                                await formPrg.Tsk_UpdatePrgVal();

                                SetWaitCursor();

                                nCountRow++;
                                continue;
                            }

                            var lstObjs = new List<ModelItem>();

                            foreach (var keyVal in dictObjKeyAndProVal)
                            {
                                if (!DictObjKeyAndObjs.ContainsKey(keyVal.Key)) continue;

                                // The match is exact and ordinal through string inequality, with
                                // no case or width folding, unlike the grid search options.
                                if (keyVal.Value != objDataIndex[nCountRow, 1].ToString()) continue;

                                foreach (ModelItem mItem in DictObjKeyAndObjs[keyVal.Key])
                                {
                                    if (lstObjs.Contains(mItem)) continue;

                                    lstObjs.Add(mItem);
                                }
                            }

                            if (lstObjs.Count > 0)
                            {
                                ChangeObjClr(lstObjs, lstClr[nCountRow - 2]);

                                HasChangedClrOfObj_Visualization = true;
                            }

                            await formPrg.Tsk_UpdatePrgVal();

                            SetWaitCursor();

                            nCountRow++;
                        }
                    }

                    nCount++;
                }

                // Excel opens only when at least one object was coloured; otherwise the user is
                // told that no colours changed.
                if (HasChangedClrOfObj_Visualization)
                {
                    nResult_OpenExcelSheet = FileIO.OpenExcelSheet(strClrIdxPath, strClrIdxSheetName, false, out strErrMsg);

                    if (nResult_OpenExcelSheet == -1)
                    {
                        xmlTplData.HasClrIdx = false;
                    }

                    if (nResult_OpenExcelSheet < 1)
                    {
                        Common.ShowErrMsg(strErrMsg, this, "エラー");
                        return;
                    }
                }
                else
                {
                    Common.ShowErrMsg($"色が変更されたオブジェクトはありません。", this, "エラー");
                }
            }
            catch
            {
                Common.ShowErrMsg($"想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                if (nResult_OpenExcelSheet > 0)
                {
                    SetDefaultCursor(false);
                }
                else
                {
                    SetDefaultCursor(true);
                }

                if (formPrg != null) formPrg.CloseForm(true);
            }
        }

        /// <summary>
        /// Resolves object keys to (file path, handle) pairs, removes duplicates with a HashSet,
        /// looks up the matching model items and applies one permanent colour. Keys that fail to
        /// resolve are skipped, and the method returns false only when the item lookup fails.
        /// </summary>
        private bool ChangeObjClr(XmlData xmlData, List<string> strObjKeys, Color clr)
        {
            HashSet<(string, string)> tObjKeys = new HashSet<(string, string)>();

            foreach (string strObjKey in strObjKeys)
            {
                if (!Common.GetFileNameAndHandle(xmlData, strObjKey, out string strFilePath, out string strHandle, out _)) continue;
                if (tObjKeys.Contains((strFilePath, strHandle))) continue;

                tObjKeys.Add((strFilePath, strHandle));
            }

            if (!Common.GetObjs(Doc, tObjKeys, out ModelItemCollection objs))
            {
                return false;
            }

            // Only the R, G and B channels are passed to the Navisworks colour, so alpha has no
            // effect.
            var color = Autodesk.Navisworks.Api.Color.FromByteRGB(clr.R, clr.G, clr.B);

            Doc.Models.OverridePermanentColor(objs, color);

            return true;
        }

        /// <summary>
        /// Same as the overload above, but starts from pairs that have already been resolved.
        /// </summary>
        private bool ChangeObjClr(XmlData xmlData, HashSet<(string, string)> tObjKeys, Color clr)
        {
            if (!Common.GetObjs(Doc, tObjKeys, out ModelItemCollection objs))
            {
                return false;
            }

            var color = Autodesk.Navisworks.Api.Color.FromByteRGB(clr.R, clr.G, clr.B);

            Doc.Models.OverridePermanentColor(objs, color);

            return true;
        }

        /// <summary>
        /// Overload used by the analysis handler; it colours the given items directly, with no
        /// lookup or failure result.
        /// </summary>
        private void ChangeObjClr(List<ModelItem> modelItems, Color clr)
        {
            var color = Autodesk.Navisworks.Api.Color.FromByteRGB(clr.R, clr.G, clr.B);

            Doc.Models.OverridePermanentColor(modelItems, color);
        }

        private void btn_ResetClr_Click(object sender, EventArgs e)
        {
            try
            {
                // Resets only overrides this form recorded as visualization changes; with the flag
                // unset the click does nothing.
                if (Doc != null && HasChangedClrOfObj_Visualization)
                {
                    Doc.Models.ResetAllPermanentMaterials();

                    HasChangedClrOfObj_Visualization = false;
                }
            }
            catch
            {
                Common.ShowErrMsg($"想定外のエラーが発生しました。", this, "エラー");
            }
        }

        /// <summary>
        /// Discards stored search hits so the next Previous or Next click runs a fresh search. The
        /// counter is reset only when results existed.
        /// </summary>
        private void InitSearchResult()
        {
            if (SearchResultRows != null)
            {
                SearchResultRows.Clear();
                SearchResultRows = null;

                SetTxt_SearchCountText = 0;
            }
        }

        /// <summary>
        /// Refills the column combo with the grid headers in column order, so
        /// cmb_ColName.SelectedIndex can be used directly as a grid column index elsewhere.
        /// </summary>
        private void SetCmb_ColName()
        {
            // Called from a non-UI thread, the method re-runs itself on the UI thread through
            // Invoke and returns.
            if (InvokeRequired)
            {
                Invoke(new Action(() => {
                    SetCmb_ColName();
                }));
                return;
            }

            try
            {
                cmb_ColName.Items.Clear();

                foreach (DataGridViewColumn col in Dgv.Columns) cmb_ColName.Items.Add(col.HeaderText);

                if (cmb_ColName.Items.Count > 0) cmb_ColName.SelectedIndex = 0;

                // Clearing the filter text also makes any stored search stale for Previous and
                // Next, because SearchStr_Now no longer matches.
                txt_Filter.Text = "";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each search option handler below discards stored hits, since results found under the old
        /// column, match mode or case settings no longer apply.
        /// </summary>
        private void cmb_ColName_SelectedIndexChanged(object sender, EventArgs e)
        {
            InitSearchResult();
        }

        private void rdo_PartialMatch_CheckedChanged(object sender, EventArgs e)
        {
            InitSearchResult();
        }

        private void rdo_PerfectMatch_CheckedChanged(object sender, EventArgs e)
        {
            InitSearchResult();
        }

        private void chk_CaseSensitive_CheckedChanged(object sender, EventArgs e)
        {
            InitSearchResult();
        }

        private void chk_DistinguishFullAndHalf_CheckedChanged(object sender, EventArgs e)
        {
            InitSearchResult();
        }

        /// <summary>
        /// Scrolls to the searched column (unless it is the first), selects the row's first cell
        /// and shows the hit's 1-based position. Previous and Next read that selected cell's row to
        /// find the neighbouring hit.
        /// </summary>
        private void SelectFoundCell(DataGridViewRow row, int nSeartchCount)
        {
            if (cmb_ColName.SelectedIndex != 0) Dgv.FirstDisplayedScrollingColumnIndex = cmb_ColName.SelectedIndex;

            Dgv.ClearSelection();

            row.Cells[0].Selected = true;

            Dgv.FirstDisplayedScrollingRowIndex = row.Index;

            SetTxt_SearchCountText = nSeartchCount;
        }

        /// <summary>
        /// Collects all rows whose cell in the chosen column matches the filter text and selects
        /// the first hit. The match is partial or exact depending on the radio buttons, with case
        /// and full/half-width sensitivity set by the check boxes.
        /// </summary>
        private void SearchColData()
        {
            InitSearchResult();

            // These checks run outside the try block, so an exception here reaches the caller's
            // catch rather than the no-match message.
            if (cmb_ColName.Items.Count < 1 || string.IsNullOrEmpty(cmb_ColName.SelectedItem.ToString()))
            {
                Common.ShowErrMsg($"列名を選択してください。", this, "エラー");
                return;
            }

            if (string.IsNullOrEmpty(txt_Filter.Text))
            {
                Common.ShowErrMsg($"検索文字列を入力してください。", this, "エラー");
                return;
            }

            if (Dgv.Rows.Count < 1)
            {
                Common.ShowErrMsg($"属性情報一覧にデータがありません。", this, "エラー");
                return;
            }

            try
            {
                SetWaitCursor();

                CompareInfo compInfo = CultureInfo.CurrentCulture.CompareInfo;

                // Option table: both boxes checked gives Ordinal, case-insensitive only gives
                // IgnoreCase, width-insensitive only gives IgnoreWidth, and both unchecked
                // combines the two ignores.
                CompareOptions compOpt = CompareOptions.Ordinal;

                if (!chk_CaseSensitive.Checked && chk_DistinguishFullAndHalf.Checked)
                {
                    compOpt = CompareOptions.IgnoreCase;
                }
                else if (chk_CaseSensitive.Checked && !chk_DistinguishFullAndHalf.Checked)
                {
                    // IgnoreWidth makes a full-width letter such as 'Ａ' equal the half-width 'A'.
                    compOpt = CompareOptions.IgnoreWidth;
                }
                else if (!chk_CaseSensitive.Checked && !chk_DistinguishFullAndHalf.Checked)
                {
                    compOpt = CompareOptions.IgnoreCase | CompareOptions.IgnoreWidth;
                }

                if (rdo_PartialMatch.Checked)
                {
                    // Where keeps grid order, so SearchResultRows is sorted by row index, which
                    // Previous and Next rely on.
                    SearchResultRows = Dgv.Rows.Cast<DataGridViewRow>().Where(x =>
                        x.Cells[cmb_ColName.SelectedIndex].Value != null &&
                        !Common.IsNullOrEmpty(x.Cells[cmb_ColName.SelectedIndex].Value) &&
                        compInfo.IndexOf(x.Cells[cmb_ColName.SelectedIndex].Value.ToString(), txt_Filter.Text, compOpt) > -1).ToList();
                }
                else if (rdo_PerfectMatch.Checked)
                {
                    SearchResultRows = Dgv.Rows.Cast<DataGridViewRow>().Where(x =>
                        x.Cells[cmb_ColName.SelectedIndex].Value != null &&
                        !Common.IsNullOrEmpty(x.Cells[cmb_ColName.SelectedIndex].Value) &&
                        compInfo.Compare(x.Cells[cmb_ColName.SelectedIndex].Value.ToString(), txt_Filter.Text, compOpt) == 0).ToList();
                }

                // With no hits, indexing [0] throws, and the catch below reports that nothing
                // matched.
                SelectFoundCell(SearchResultRows[0], 1);

                // Recorded only after a successful search; Previous and Next compare it with the
                // current text to detect a changed filter.
                SearchStr_Now = txt_Filter.Text;
            }
            catch
            {
                if (rdo_PartialMatch.Checked)
                {
                    Common.ShowErrMsg($"{cmb_ColName.SelectedItem.ToString()}の列に[{txt_Filter.Text}]と部分一致するデータがありません。", this, "エラー");
                }
                else if (rdo_PerfectMatch.Checked)
                {
                    Common.ShowErrMsg($"{cmb_ColName.SelectedItem.ToString()}の列に[{txt_Filter.Text}]と完全一致するデータがありません。", this, "エラー");
                }
            }
            finally
            {
                SetDefaultCursor(true);
            }
        }

        /// <summary>
        /// Starts a fresh search; exceptions raised before SearchColData's own try block are caught
        /// here.
        /// </summary>
        private void btn_Search_Click(object sender, EventArgs e)
        {
            try
            {
                SetWaitCursor();

                SearchColData();
            }
            catch
            {
                Common.ShowErrMsg($"想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                SetDefaultCursor(true);
            }
        }

        /// <summary>
        /// Steps to the previous hit before the selected row and wraps to the last hit. Example:
        /// with hits at rows 3, 8 and 15, row 10 selected goes to row 8 (shown as 2), and row 3
        /// selected wraps to row 15 (shown as 3).
        /// </summary>
        private void btn_Previous_Click(object sender, EventArgs e)
        {
            try
            {
                SetWaitCursor();

                // Searches again when there are no stored hits or when the filter text changed
                // since the last search.
                if (SearchResultRows == null || SearchResultRows.Count < 1 || SearchStr_Now != txt_Filter.Text)
                {
                    SearchColData();
                    return;
                }

                // With one hit or no selected cell, the first hit is selected again.
                if (SearchResultRows.Count == 1 || Dgv.SelectedCells.Count < 1)
                {
                    SelectFoundCell(SearchResultRows[0], 1);
                    return;
                }

                if (Dgv.SelectedCells[0].RowIndex <= SearchResultRows[0].Index)
                {
                    SelectFoundCell(SearchResultRows[SearchResultRows.Count - 1], SearchResultRows.Count);
                    return;
                }

                // LastOrDefault over the sorted hits finds the nearest hit above the current row.
                var result = SearchResultRows.LastOrDefault(r => r.Index < Dgv.SelectedCells[0].RowIndex);

                if (result != null) SelectFoundCell(result, SearchResultRows.IndexOf(result) + 1);
            }
            catch
            {
                Common.ShowErrMsg($"想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                SetDefaultCursor(true);
            }
        }

        /// <summary>
        /// Steps to the next hit after the selected row and wraps to the first. With hits at rows
        /// 3, 8 and 15, row 10 goes to 15 (shown as 3), and row 15 or any later row wraps to row 3
        /// (shown as 1).
        /// </summary>
        private void btn_Next_Click(object sender, EventArgs e)
        {
            try
            {
                SetWaitCursor();

                if (SearchResultRows == null || SearchResultRows.Count < 1 || SearchStr_Now != txt_Filter.Text)
                {
                    SearchColData();
                    return;
                }

                if (SearchResultRows.Count == 1 ||
                    Dgv.SelectedCells.Count < 1 ||
                    SearchResultRows[SearchResultRows.Count - 1].Index <= Dgv.SelectedCells[0].RowIndex)
                {
                    SelectFoundCell(SearchResultRows[0], 1);
                    return;
                }

                var result = SearchResultRows.FirstOrDefault(r => Dgv.SelectedCells[0].RowIndex < r.Index);

                if (result != null) SelectFoundCell(result, SearchResultRows.IndexOf(result) + 1);
            }
            catch
            {
                Common.ShowErrMsg($"想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                SetDefaultCursor(true);
            }
        }

        /// <summary>
        /// Resizes every grid column to fit its contents, with the wait cursor shown during the
        /// resize.
        /// </summary>
        private void btn_AutoResizeCols_Click(object sender, EventArgs e)
        {
            try
            {
                SetWaitCursor();

                Dgv.AutoResizeColumns();
            }
            catch
            {
                Common.ShowErrMsg($"想定外のエラーが発生しました。", this, "エラー");
            }
            finally
            {
                SetDefaultCursor(true);
            }
        }
    }
}
