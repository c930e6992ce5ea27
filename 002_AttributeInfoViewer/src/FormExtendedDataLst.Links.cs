/*
 * Implements the two hyperlink buttons of the extended data form: one builds Navisworks hyperlinks
 * from grid cells whose property has the external-reference or folder data type, the other removes
 * hyperlinks by name. Adding reads the XML settings and an optional Excel link-settings file, lets
 * the user edit per-column settings in FormSetLinkInfo, and writes those settings back to the
 * file. It then turns each non-empty target cell into a link name and URL per object key and
 * applies them through the COM API inside one transaction. Skipped cells are written to a log file
 * in the finally block. Removing collects every link name in the model, lets the user pick names
 * in FormClearLink, and rewrites or deletes each item's hyperlink collection inside a transaction.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Data;
using Autodesk.Navisworks.Api.Interop.ComApi;
using AttributeInfoViewer.Data;
using ExpandableGridView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace AttributeInfoViewer
{
    public partial class FormExtendedDataLst : Form
    {
        /// <summary>
        /// リンク追加ボタンクリック
        /// </summary>
        private void btn_AddLink_Click(object sender, EventArgs e)
        {
            // Collects one entry per skipped cell, plus the abort entry when the settings export
            // is cancelled; the finally block writes these to the log file.
            List<Log> logs = new List<Log>();
            // Reused holder for the most recently built log entry; each entry is added to logs as
            // soon as it is created.
            Log log = null;
            // Set only when the settings export returns 0, so the log is written with an
            // interruption message.
            bool isAbort = false;
            // Cleared only when the settings export fails outright; while false, the finally block
            // writes no log file.
            bool isSuccess = true;
            // Declared outside the try so the finally block can close the main progress form on
            // every exit path, including early returns and exceptions.
            FormProgress formProgress = null;
            try
            {
                //待機マーク
                this.SetWaitCursor();

                //リンク設定対象のオブジェクトを非選択状態にする
                Doc.CurrentSelection.Clear();

                //xmlファイルからデータを読み込みます。
                if (!FileIO.ReadXml(out XmlData xlData, out string resultMsg))
                {
                    //失敗した場合は、エラーを表示し処理を終了します。
                    Common.ShowErrMsg(resultMsg, this);
                    // Each early return still runs the finally block, which resets the cursor and
                    // deletes any previous log file; logs is empty at this point, so no new log is
                    // written.
                    return;
                }

                //リンク設定情報ファイルパスを取得
                if (!FileIO.GetLnkInfoPath(this.CurDir, out string lnkInfoPath, out resultMsg))
                {
                    //失敗した場合は、エラーを表示し処理を終了します。
                    Common.ShowErrMsg(resultMsg, this);
                    // The link-settings path is derived from CurDir; the checks that follow apply
                    // to that path whether or not the file exists yet.
                    return;
                }

                //パス文字数もチェック
                if (!Common.CheckExcelPathLength(lnkInfoPath, out resultMsg))
                {
                    //失敗した場合は、エラーを表示し処理を終了します。
                    Common.ShowErrMsg(resultMsg, this);
                    // The path must pass the Excel path-length rule here, before any reading or
                    // writing, because the same path is exported later.
                    return;
                }

                //ファイルを開いていないかチェック
                if (!FileIO.CheckFileOpen(lnkInfoPath, out resultMsg))
                {
                    //失敗した場合は、エラーを表示し処理を終了します。
                    Common.ShowErrMsg(resultMsg, this);
                    // Stops when the settings file is reported as open, so the export later in
                    // this method is not attempted against a locked file.
                    return;
                }

                //プロパティセットとリンク作成対象列情報
                Dictionary<string, List<(int idx, string val)>> dictProSetAndLinkColVal = new Dictionary<string, List<(int idx, string val)>>();

                //リンク設定ファイルのユーザー列名リスト
                List<string> lstUserColNames = new List<string>();

                //プロパティセットごとにループ
                foreach (KeyValuePair<string, List<int>> kvp in DictProSetAndLinkCol)
                {
                    //プロパティセット名
                    string proSetName = kvp.Key;

                    //データグリッドビューに表示されている行データ
                    List<TplData> tplDatas = DictProSetAndTplDatas[proSetName];

                    //リンク作成対象列情報
                    List<(int idx, string val)> linkColVal = new List<(int idx, string val)>();

                    //リンク作成対象列ごとに
                    foreach (int i in kvp.Value)
                    {
                        //リンク作成対象列のユーザー列名
                        string userColName = proSetName + xlData.Delimiter.LnkUniqueName + tplDatas[i].ProName;
                        // The user column name is the property-set name, the configured delimiter
                        // and the property name joined together. For example, set "A" and property
                        // "B" with delimiter D give "A" + D + "B". The column index i is used both
                        // as an index into tplDatas and later as a grid cell index, so the grid
                        // columns and tplDatas must stay aligned.
                        linkColVal.Add((i, userColName));

                        //ユーザー列名候補にセット
                        lstUserColNames.Add(userColName);
                    }
                    //1件以上ある場合は、自動リンク生成情報に保持
                    if (linkColVal.Count > 0)
                    {
                        // Removing before adding keeps Add from throwing if the same property-set
                        // name were already present; property sets with no target columns are
                        // never stored.
                        dictProSetAndLinkColVal.Remove(proSetName);
                        dictProSetAndLinkColVal.Add(proSetName, linkColVal);
                    }
                }
                // Stops when no property set has a column of the link-creating data types, before
                // any file is read or the dialog is shown.
                if (dictProSetAndLinkColVal.Count < 1)
                {
                    //1件もない場合は、エラーにして処理を終了します。
                    Common.ShowErrMsg("リンク作成対象(データタイプが外部参照、またはフォルダー)のプロパティがありません。", this);
                    return;
                }

                // Stays empty when the settings file is missing or has no rows, so the edit dialog
                // opens with no saved settings.
                List<LnkInfoData> lnkInfoDatas = new List<LnkInfoData>();

                //リンク設定ファイルがある場合は
                if (File.Exists(lnkInfoPath))
                {
                    // A separate progress form is used only while the existing settings file is
                    // read, so it can be closed before the modal edit dialog opens.
                    FormProgress formProgress2 = null;

                    // The inner finally resets the cursor and closes this progress form even on
                    // the early return below, so the edit dialog later opens with a normal cursor.
                    try
                    {
                        // Creating and showing the form is inside the try, so a failed
                        // construction still reaches the finally that checks for null.
                        formProgress2 = new FormProgress();
                        formProgress2.Show(this);
                        formProgress2.InitPrgVal();
                        formProgress2.PrgAction = "リンク設定情報ファイルを読み込んでいます。";

                        //リンク設定ファイルを読み込み
                        if (!FileIO.ImportExcel(lnkInfoPath, out object[,] objExcel, out resultMsg) ||
                            !DataConv.ConvToLnkInfoDatas(xlData, lnkInfoPath, objExcel, out List<LnkInfoData> convLnkInfoDatas, out resultMsg))
                        {
                            //失敗した場合は、エラーを表示し処理を終了します。
                            Common.ShowErrMsg(resultMsg, this);
                            // Both a failed Excel import and a failed conversion end here, and the
                            // message comes from whichever step failed. The return passes through
                            // the inner finally and then the outer one.
                            return;
                        }
                        else if (convLnkInfoDatas != null && convLnkInfoDatas.Count > 0)
                        {
                            // A successful conversion that yields null or an empty list leaves
                            // lnkInfoDatas as the empty list created above.
                            lnkInfoDatas = convLnkInfoDatas;
                        }

                        // Advances the progress bar once after the whole file has been read and
                        // converted.
                        formProgress2.UpdatePrgVal();
                    }
                    finally
                    {
                        //待機マーク
                        SetDefaultCursor();

                        // formProgress2 is null only when the FormProgress constructor threw,
                        // because assignment is the first statement in the try.
                        if (formProgress2 != null)
                        {
                            // Closing here is separate from the outer formProgress, which is
                            // created only after the edit dialog.
                            formProgress2.CloseForm();
                        }
                    }
                }

                //リンク生成情報編集画面表示
                Dictionary<string, LnkInfoData> dictUserColNameAndLnkData = null;
                // The dialog receives the candidate user column names, the saved settings,
                // DocPath.Item2 and the settings path. It returns the full edited settings list
                // and a lookup from user column name to setting.
                using (FormSetLinkInfo frm = new FormSetLinkInfo(lstUserColNames, lnkInfoDatas, DocPath.Item2, lnkInfoPath))
                {
                    // Shown modally, so link generation waits until the user confirms or cancels.
                    DialogResult ret = frm.ShowDialog(this);
                    // Any result other than OK leaves without writing files or links; the finally
                    // block still deletes the previous log file.
                    if (ret != DialogResult.OK)
                    {
                        //キャンセルの場合
                        return;
                    }
                    //リンク設定情報に表示している全件で更新(指定ユーザー列名のプロパティがない場合はスキップするようにした。)
                    lnkInfoDatas = frm.LnkInfoDatas_ALL;


                    // Link generation looks up each target column's setting in this dictionary by
                    // its user column name. Every user column name built above must be a key, or
                    // the lookup in the row loop throws and is reported through the outer catch.
                    dictUserColNameAndLnkData = frm.DictUniqueNameAndLnkData;
                }

                // Becomes true only when at least one new link is added to an item's URL
                // collection; it decides between the success message and the no-links message.
                bool isCreateLnk = false;

                {
                    // Maps each object key to the links built for it across all property sets. It
                    // stays null if the export ends the run early.
                    Dictionary<string, List<LnkInfoData.LnkPro>> dictObjAndLnkPros = null;

                    // Assigned to the outer variable so the outer finally closes it with
                    // CloseForm(true).
                    formProgress = new FormProgress();
                    formProgress.Show(this);

                    //待機マーク
                    this.SetWaitCursor();
                    // The cursor was reset before the dialog, so the wait cursor is set again for
                    // the export and link generation.
                    formProgress.InitPrgVal();
                    // The first progress stage covers building and exporting the settings array;
                    // later stages re-initialise the bar per property set and for the transaction.
                    formProgress.PrgAction = "出力するリンク設定情報ファイルのデータをまとめています。";

                    //リンク設定情報ファイルに登録するリンク設定情報をまとめます。
                    {
                        //リンク設定情報ファイルのデータ用配列を作成
                        string[,] AryLnkInfo = new string[lnkInfoDatas.Count + 1, 9];

                        //項目
                        AryLnkInfo[0, 0] = xlData.LnkInfoItemName.FirstItemName;
                        // Row 0 holds the header row: three item names taken from the XML
                        // settings, then six fixed column titles. For two saved settings the array
                        // is 3 rows by 9 columns.
                        AryLnkInfo[0, 1] = xlData.LnkInfoItemName.SecondItemName;
                        AryLnkInfo[0, 2] = xlData.LnkInfoItemName.ThirdItemName;
                        AryLnkInfo[0, 3] = "別名チェック";
                        AryLnkInfo[0, 4] = "パスチェック";
                        AryLnkInfo[0, 5] = "リンク先チェック";
                        AryLnkInfo[0, 6] = "拡張子チェック";
                        AryLnkInfo[0, 7] = "既定フラグ";
                        AryLnkInfo[0, 8] = "ハイパーリンク/ラベル";

                        //値
                        for (int i = 0; i < lnkInfoDatas.Count; i++)
                        {
                            // Settings rows start at array row 1 because row 0 is the header.
                            LnkInfoData lnkInfoData = lnkInfoDatas[i];

                            AryLnkInfo[i + 1, 0] = lnkInfoData.FileName;
                            AryLnkInfo[i + 1, 1] = lnkInfoData.UniqueName;
                            AryLnkInfo[i + 1, 2] = lnkInfoData.OtherName;
                            // Flag and category values are converted to their file text by
                            // LnkInfoData helpers, so the file format stays defined in one place.
                            AryLnkInfo[i + 1, 3] = LnkInfoData.ConvToChkVal(lnkInfoData.Chk_OtherName);
                            AryLnkInfo[i + 1, 4] = LnkInfoData.ConvToChkVal(lnkInfoData.Chk_Path);
                            AryLnkInfo[i + 1, 5] = LnkInfoData.ConvToChkVal(lnkInfoData.Chk_Lnk);
                            AryLnkInfo[i + 1, 6] = LnkInfoData.ConvToChkVal(lnkInfoData.Chk_Extension);
                            AryLnkInfo[i + 1, 7] = LnkInfoData.ConvToDefault(lnkInfoData.Default);
                            AryLnkInfo[i + 1, 8] = LnkInfoData.ConvToCategory(lnkInfoData.Category);
                        }

                        // Progress for the array build is advanced once in total, not once per
                        // row.
                        formProgress.UpdatePrgVal();

                        // A single sheet keyed "lnkInfo" with the LnkInfo sheet type is exported;
                        // the dictionary shape allows several sheets per file.
                        var dictSheetInfo =
                            new Dictionary<string, (string[,] ary, FileIO.SHEET_TYPE SheetType)>
                            {
                                { "lnkInfo", ( AryLnkInfo, FileIO.SHEET_TYPE.LnkInfo ) },
                            };

                        //ファイル出力
                        int PATTERN = FileIO.ExportExcelFile(lnkInfoPath, dictSheetInfo, true, out resultMsg, formProgress);
                        // The export result is checked before any link is built, so the settings
                        // file is written even if no link is created later. -1 is an error, 0 is a
                        // cancelled export, and any other value continues.
                        switch (PATTERN)
                        {
                            // An export error shows its message and clears isSuccess, so the
                            // finally block writes no log.
                            case -1:
                                //エラーの場合
                                Common.ShowErrMsg(resultMsg, this);
                                // Clearing isSuccess here also suppresses any log entries, but
                                // logs is still empty at this point.
                                isSuccess = false;
                                return;

                            // A result of 0 ends the run without generating links. The reason is
                            // recorded as a log entry for the settings file.
                            case 0:
                                //リンク設定ファイルを開かれているなど、リンク設定ファイルの出力を中止して、ログへの出力で処理を終了します。
                                log = new Log
                                {
                                    FileType = Log.FILE_TYPE.LnkInfo,
                                    FileName = Path.GetFileName(lnkInfoPath),
                                    ErrMsg = resultMsg
                                };
                                // This log entry carries the file type and file name, while
                                // per-cell entries built later carry only a message.
                                logs.Add(log);
                                isAbort = true;
                                // isAbort makes the finally block add the interruption message
                                // when it writes the log.
                                return;
                        }

                        //オブジェクトごとの新規生成するリンク情報Dic
                        dictObjAndLnkPros = new Dictionary<string, List<LnkInfoData.LnkPro>>();

                        //リンク作成対象列ごとに
                        foreach (KeyValuePair<string, List<(int idx, string val)>> kvp in dictProSetAndLinkColVal)
                        {
                            //プロパティセット名
                            string proSetName = kvp.Key;

                            //リンク作成対象外のプロパティセットの場合はスキップ
                            if (!DictTbpTxtAndCtrlName.ContainsKey(proSetName))
                            {
                                // Property sets without an entry in DictTbpTxtAndCtrlName are
                                // skipped before their grid is fetched.
                                continue;
                            }

                            //データグリッドビュー
                            DataGridView_Ex dgv = GetDgv(kvp.Key);

                            //プログレスバーに列数をセット
                            formProgress.InitPrgVal(dgv.Rows.Count);

                            //プログレスバーにアクションをセット
                            formProgress.PrgAction = "プロパティセット[" + proSetName + "]の属性情報一覧から新規生成するリンク情報を取得しています。";

                            //データグリッドビューに表示されている行データ
                            List<TplData> tplDatas = DictProSetAndTplDatas[kvp.Key];

                            //行ごとに
                            foreach (DataGridViewRow dgv_row in dgv.Rows)
                            {
                                try
                                {

                                    // Cell 0 holds the object key; rows are matched to model items
                                    // through it.
                                    string objKey = dgv_row.Cells[0].Value.ToString();

                                    //表示用Objectに対象オブジェクトキーがあるかをチェックします。
                                    if (!DictObjKeyAndObjs.ContainsKey(objKey))
                                    {
                                        //除外対象データの場合はスキップ
                                        continue;
                                    }

                                    //新規生成するリンク情報
                                    List<LnkInfoData.LnkPro> newLnkInfo = null;

                                    // Tells whether links gathered from earlier property sets for
                                    // this object already include a default link, so that a later
                                    // setting does not add a second default.
                                    bool isSetDefault = false;
                                    //オブジェクトキーで既に保持しているかをチェック
                                    if (dictObjAndLnkPros.ContainsKey(objKey))
                                    {
                                        // The existing list is extended in place, so its
                                        // dictionary entry needs no update after this row.
                                        newLnkInfo = dictObjAndLnkPros[objKey];

                                        //既に既定リンクが登録されているかをチェック
                                        isSetDefault = newLnkInfo.Any(l => l.IsDefault);
                                    }
                                    else
                                    {
                                        // A new list is added to the dictionary after the column
                                        // loop, and only if it received at least one link.
                                        newLnkInfo = new List<LnkInfoData.LnkPro>();
                                    }

                                    //リンク作成対象列ごとにループ
                                    foreach ((int idx, string val) in kvp.Value)
                                    {
                                        //列番号
                                        int colNo = idx;

                                        //列名
                                        string uniquName = val;


                                        //指定列の値をチェックします。
                                        object cellVal = dgv_row.Cells[colNo].Value;

                                        // Null and empty cells produce no link and no log entry.
                                        if (cellVal == null || Common.IsNullOrEmpty(cellVal))
                                        {
                                            //空の場合は、何もしません。
                                        }
                                        else
                                        {
                                            string c_cellValue = cellVal.ToString();
                                            // The grid column number indexes tplDatas directly,
                                            // giving the data type of the property in that column.
                                            TplData tplData = tplDatas[colNo];

                                            //リンク設定情報ファイルから登録するセルの値をセットします。
                                            string targetVal = "";

                                            // The user column name built earlier selects the
                                            // edited setting for this column.
                                            LnkInfoData lnkInfoData = dictUserColNameAndLnkData[uniquName];

                                            //別名チェックがある場合は、別名を付加します。
                                            if (lnkInfoData.Chk_OtherName)
                                            {
                                                // The alias, when its flag is set, becomes a prefix
                                                // of the link name; the remaining text is appended
                                                // after it.
                                                targetVal += lnkInfoData.OtherName;
                                            }

                                            // This suffix names the object and the user column, so
                                            // a log reader can find the skipped link.
                                            string pmsg = "オブジェクト[" + objKey + "]への、グループ/属性種別/属性名称[" + uniquName + "]のリンク生成がスキップされました。";


                                            // Only external-reference and folder properties
                                            // produce links. Any other data type leaves the column
                                            // through the default branch.
                                            switch (tplData.DataType)
                                            {
                                                // For a URL value, the text appended depends only on
                                                // the link flag. For a path value, it depends on the
                                                // path, link and extension flags, as the worked
                                                // cases below show.
                                                case TplData.DATA_TYPE.ExternalRef:

                                                    //DisplayNameの値が、経路、URLのどちらであるかチェック
                                                    if (Common.IsURL(c_cellValue))
                                                    {
                                                        //URLとして扱い、文言はセルの値とする
                                                        if (lnkInfoData.Chk_Lnk)
                                                        {
                                                            //「リンク先を示す文言」は「セルの値」に登録する。
                                                            targetVal += c_cellValue;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //ディレクトリ/ファイルパスに使用可能な文字かチェック
                                                        if (!Common.CheckPathChar(c_cellValue, out resultMsg, false, false))
                                                        {
                                                            // A value with characters not allowed in paths is
                                                            // logged and skipped. The continue moves on to the
                                                            // next column of the same row.
                                                            log = new Log
                                                            {
                                                                ErrMsg = resultMsg + pmsg
                                                            };
                                                            logs.Add(log);
                                                            continue;
                                                        }


                                                        // Worked cases for "C:\docs\plan.pdf" with the path
                                                        // flag set: link and extension give
                                                        // "C:\docs\plan.pdf"; link only gives
                                                        // "C:\docs\plan"; extension only gives
                                                        // "C:\docs\.pdf"; neither gives "C:\docs". Without
                                                        // the path flag: link and extension give "plan.pdf";
                                                        // link only gives "plan"; extension only gives
                                                        // ".pdf"; neither adds nothing.
                                                        if (lnkInfoData.Chk_Path == true)
                                                        {
                                                            //「リンク先のPathまたはURLを含める」にチェックが入っているので…

                                                            //フルパスとして取得

                                                            if (lnkInfoData.Chk_Lnk == true && lnkInfoData.Chk_Extension == true)
                                                            {
                                                                //「リンク先を示す文言」と「ファイルの拡張子を含める」に、チェックが入っているので…
                                                                targetVal += c_cellValue;
                                                            }
                                                            else if (lnkInfoData.Chk_Lnk == true)
                                                            {
                                                                //「リンク先を示す文言」だけにチェックが入っているので…
                                                                targetVal += c_cellValue.Substring(0, c_cellValue.Length - Path.GetExtension(c_cellValue).Length); //パスから、拡張子を除いたものを文言とする
                                                            }
                                                            else if (lnkInfoData.Chk_Extension == true)
                                                            {
                                                                //「ファイルの拡張子を含める」だけにチェックが入っているので…
                                                                targetVal += c_cellValue.Remove(c_cellValue.Length - Path.GetFileName(c_cellValue).Length) + Path.GetExtension(c_cellValue); //パスから、ファイル名を除き拡張子を付けたものを文言とする
                                                            }
                                                            else
                                                            {
                                                                //どちらのチェックボックスにも、チェックが入っていないので
                                                                targetVal += Path.GetDirectoryName(c_cellValue);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            //「リンク先のPathまたはURLを含める」にチェックが入っていない(リストに表示されているセルの値 = ファイル名)なので…
                                                            if (lnkInfoData.Chk_Lnk == true && lnkInfoData.Chk_Extension == true)
                                                            {
                                                                //「リンク先を示す文言」と「ファイルの拡張子を含める」に、チェックが入っているので…
                                                                targetVal += Path.GetFileName(c_cellValue); //ファイル名とする。
                                                            }
                                                            else if (lnkInfoData.Chk_Lnk == true)
                                                            {
                                                                //「リンク先を示す文言」だけにチェックが入っているので…
                                                                targetVal += Path.GetFileNameWithoutExtension(c_cellValue); //ファイル名から、拡張子を除いたものを文言とする
                                                            }
                                                            else if (lnkInfoData.Chk_Extension == true)
                                                            {
                                                                //「ファイルの拡張子を含める」だけにチェックが入っているので…
                                                                targetVal += Path.GetExtension(c_cellValue); //拡張子を文言とする
                                                            }
                                                        }
                                                    }
                                                    // The break goes on to the empty-name check. Only
                                                    // the continue statements above skip the column
                                                    // entirely.
                                                    break;

                                                // Folder values use the same character check. The
                                                // extension flag is ignored because a folder path
                                                // has no extension to include.
                                                case TplData.DATA_TYPE.Folder:

                                                    //ディレクトリ/ファイルパスに使用可能な文字かチェック
                                                    if (!Common.CheckPathChar(c_cellValue, out resultMsg, false, false))
                                                    {
                                                        // As in the external-reference branch, the message
                                                        // from the character check is prefixed to the object
                                                        // and column description.
                                                        log = new Log
                                                        {
                                                            ErrMsg = resultMsg + pmsg
                                                        };
                                                        logs.Add(log);
                                                        continue;
                                                    }

                                                    //ファイルの拡張子は含まないので「ファイルの拡張子を含める」は使用しない

                                                    if (lnkInfoData.Chk_Path == true)
                                                    {
                                                        //「リンク先のPathまたはURLを含める」にチェックが入っているので…

                                                        //フルパスとして取得

                                                        if (lnkInfoData.Chk_Lnk == true)
                                                        {
                                                            //「リンク先を示す文言」にチェックが入っているので…
                                                            targetVal += c_cellValue;
                                                        }
                                                        else
                                                        {
                                                            //「リンク先を示す文言」にチェックが入っていないので…
                                                            targetVal += Path.GetDirectoryName(c_cellValue);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //「リンク先のPathまたはURLを含める」にチェックが入っていない(リストに表示されているセルの値 = ファイル名)なので…
                                                        if (lnkInfoData.Chk_Lnk == true)
                                                        {
                                                            //「リンク先を示す文言」にチェックが入っているので…
                                                            targetVal += Path.GetFileName(c_cellValue); //ファイル名とする。
                                                        }
                                                    }
                                                    // With the path flag set, the link flag chooses
                                                    // between the full value and its parent directory.
                                                    // Without the path flag, only the link flag adds
                                                    // text: the last path segment.
                                                    break;

                                                // Inside the switch, continue applies to the column
                                                // loop, so other data types produce neither a link
                                                // nor a log entry.
                                                default:
                                                    //上記のデータタイプでなければスキップ
                                                    continue;
                                            }

                                            // When no alias and no flag added any text, for
                                            // example a folder without the path or link flag, the
                                            // cell yields no link.
                                            if (string.IsNullOrEmpty(targetVal))
                                            {
                                                continue;
                                            }

                                            // The built text becomes the link name, the raw cell
                                            // value becomes the URL, and the category comes from
                                            // the column's setting.
                                            LnkInfoData.LnkPro lnkPro = new LnkInfoData.LnkPro(targetVal, c_cellValue
                                                , lnkInfoData.Category);

                                            // A default link goes to index 0 because the
                                            // transaction loop checks only the first entry for the
                                            // default flag.
                                            if (!isSetDefault && lnkInfoData.Default)
                                            {
                                                lnkPro.IsDefault = true;
                                                newLnkInfo.Insert(0, lnkPro);
                                            }
                                            else
                                            {
                                                // Non-default links keep their column order after
                                                // any default link.
                                                newLnkInfo.Add(lnkPro);
                                            }
                                        }
                                    }

                                    // Only newly created lists need adding; a list already in the
                                    // dictionary was extended in place above.
                                    if (newLnkInfo.Count > 0 && !dictObjAndLnkPros.ContainsKey(objKey))
                                    {
                                        // The key is absent at this point, so this Remove only
                                        // guards the following Add.
                                        dictObjAndLnkPros.Remove(objKey);
                                        dictObjAndLnkPros.Add(objKey, newLnkInfo);
                                    }
                                }
                                finally
                                {
                                    //プログレスバーを進める
                                    formProgress.UpdatePrgVal();
                                }
                            }
                        }
                    }

                    //リンク設定情報が1件もない場合
                    if (dictObjAndLnkPros == null || dictObjAndLnkPros.Count < 1)
                    {
                        //ログが1件もない場合は、
                        if (logs.Count < 1)
                        {
                            //処理対象ファイルは1件もありませんでした。のログを出力します。
                            Common.ShowErrMsg("設定できるリンクがありません。", this);
                        }
                        //ここで処理を終了
                        return;
                    }

                    //トランザクションを開始
                    using (NavisworksTransaction transactionManager = Doc.Database.BeginTransaction(DatabaseChangedAction.Reset))
                    {
                        // Inside the transaction, progress counts object keys, not model items.
                        formProgress.InitPrgVal(dictObjAndLnkPros.Count);

                        formProgress.PrgAction = "リンクを生成しています。";

                        // The COM state is taken from the .NET bridge so URL overrides can be read
                        // and written per item.
                        InwOpState10 state = ComApiBridge.State;



                        // Each object key may map to several model items; all of them receive the
                        // same link list.
                        foreach (var kvp in dictObjAndLnkPros)
                        {
                            try
                            {
                                //オブジェクトキー
                                string objKey = kvp.Key;

                                //検索済みオブジェクトにオブジェクトキーのキーが存在するかをチェック
                                if (!DictObjKeyAndObjs.ContainsKey(objKey))
                                {
                                    // A key that has no entry among the searched objects is
                                    // skipped without a log entry.
                                    continue;
                                }

                                // Every link list here has at least one entry, because only
                                // non-empty lists are stored.
                                foreach (ModelItem item in DictObjKeyAndObjs[objKey])
                                {
                                    //指定アイテムを作成します。
                                    List<LnkInfoData.LnkPro> newLnkInfo = kvp.Value;

                                    // These names decide which existing links are kept: an
                                    // existing link whose name matches a new one is dropped and
                                    // replaced.
                                    List<string> newLnkNames = newLnkInfo.Select(l => l.LnkName).ToList();

                                    //新規ハイパーリンクと同名ではない既存ハイパーリンクのリスト
                                    List<LnkInfoData.LnkPro> otherLst = new List<LnkInfoData.LnkPro>();

                                    // Stays null when reading the item's current override fails,
                                    // and the item is then treated as having no existing links.
                                    InwURLOverride oURLOverride = null;


                                    // Any exception while reading the override is ignored, so one
                                    // unreadable item does not stop the whole run.
                                    try
                                    {
                                        oURLOverride = state.GetOverrideURL(ComApiBridge.ToInwOaPath(item), Type.Missing);
                                    }
                                    catch { }

                                    //既に登録されているハイパーリンクのうち、新規ハイパーリンクと同名でないものを残します。
                                    if (oURLOverride != null)
                                    {
                                        // Existing links are copied into LnkPro values so they can
                                        // be re-created on the fresh override below.
                                        foreach (InwURL2 URL in oURLOverride.URLs())
                                        {
                                            if (!newLnkNames.Contains(URL.name))
                                            {
                                                // Each kept link keeps its name and URL, and its
                                                // internal category name is converted back to the
                                                // category value.
                                                otherLst.Add(new LnkInfoData.LnkPro(URL.name, URL.URL, LnkInfoData.ConvToCategoryInternalName(URL.CategoryInternalName)));
                                            }
                                        }
                                    }

                                    //プロパティを組成(プロパティは圧縮したり、取得したデータを編集できないため、総入れ替えするのが、ベター)
                                    oURLOverride = (InwURLOverride)state.ObjectFactory((nwEObjectType)Common.OaObjectType.eObjectType_nwOaURLOverride, Type.Missing, Type.Missing);
                                    // A new empty override is filled in full and replaces the
                                    // item's whole URL set in one call.
                                    InwURLColl URLColl = oURLOverride.URLs();



                                    //既定ハイパーリンク、他リンク→新規ハイパーリンクの順で登録
                                    int inti = 0;
                                    // Order example: new links [D default, N1] and existing [E1,
                                    // E2, N1 old] give D, E1, E2, N1. The old N1 was dropped by
                                    // the name filter. inti skips index 0 once the default has
                                    // been added.
                                    if (newLnkInfo[0].IsDefault)
                                    {
                                        //既定ハイパーリンクの追加処理を行う
                                        URLColl.Add(CreateNewLnk(state, newLnkInfo[0]));
                                        // Advancing inti stops the new-link loop below from adding
                                        // the default link a second time.
                                        inti++;
                                        isCreateLnk = true;
                                    }

                                    //既存ハイパーリンクのプロパティ生成を行う
                                    for (int i = 0; i < otherLst.Count; i++)
                                    {
                                        // Kept existing links do not set isCreateLnk; only new
                                        // links count as created.
                                        URLColl.Add(CreateNewLnk(state, otherLst[i]));
                                    }

                                    //新規ハイパーリンクのプロパティ生成を行う
                                    for (; inti < newLnkInfo.Count; inti++)
                                    {
                                        // When there is no default link, inti is still 0, so every
                                        // new link is added after the existing ones.
                                        URLColl.Add(CreateNewLnk(state, newLnkInfo[inti]));
                                        isCreateLnk = true;
                                    }

                                    // The override is applied to a one-item selection, so each
                                    // model item gets its own URL set.
                                    InwOpSelection selection = ComApiBridge.ToInwOpSelection(new ModelItemCollection { item });
                                    state.SetOverrideURL(selection, oURLOverride);
                                    // Enabling URLs after each override keeps the new links
                                    // visible in the viewer.
                                    state.URLsEnabled = true;
                                }

                            }
                            finally
                            {
                                //プログレスバーを進める
                                formProgress.UpdatePrgVal();
                            }
                        }

                        // Nothing is committed if an exception leaves the loop early; the outer
                        // catch then shows the unexpected-error message.
                        transactionManager.Commit();
                    }



                    // When logs exist, no message is shown here; the finally block writes the log
                    // file and reports it instead.
                    if (logs.Count < 1)
                    {
                        // isCreateLnk can be false even with a non-empty link dictionary, for
                        // example when every target object key lacks model items.
                        if (isCreateLnk == true)
                        {
                            // Reached only when no cell was skipped and at least one link was
                            // applied.
                            Common.ShowSuccessMsg(this, "リンクの生成が完了しました。");
                        }
                        else
                        {
                            //処理対象ファイルは1件もありませんでした。のログを出力します。
                            Common.ShowErrMsg("設定できるリンクがありません。", this);
                        }
                    }
                }
            }
            catch
            {
                // Any exception not handled above, including a failed setting lookup or a failed
                // COM call, ends here with a generic message; the finally still runs.
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
            }
            finally
            {
                //待機マーク
                SetDefaultCursor();

                // The main progress form exists only after the edit dialog is confirmed, so
                // earlier exits find it null.
                if (formProgress != null)
                {
                    // This form is closed with CloseForm(true), unlike the reading progress form,
                    // which uses the parameterless overload.
                    formProgress.CloseForm(true);
                }

                //ログ出力
                if (!LogMethod.GetLogPath(DocPath.Item1, "自動リンク生成ログ.txt", out string logFilePath, out string resultMsg_logFilePath))
                {
                    // A failure to resolve the log path is reported, but any collected log entries
                    // are then not written.
                    Common.ShowErrMsg(resultMsg_logFilePath, this);
                }
                else
                {
                    //まずは、ログファイルがあれば削除
                    Common.DeleteFile(logFilePath);

                    // A log is written only when the export did not fail and at least one entry
                    // was collected.
                    if (isSuccess && logs.Count > 0)
                    {
                        //中断処理が行われた場合のログ一覧を新規作成
                        List<List<Log>> lstLogs = LogMethod.GetLstLogs(logs, isAbort, "処理を中断しました。");

                        //ログファイル出力
                        if (LogMethod.OutputLog(logFilePath, lstLogs, true, out int logCnt, out string resultMsgLog))
                        {
                            // The message reports the number of entries written and the log file
                            // path.
                            LogMethod.ShowLogExportMsg(this, LogMethod.GetLogExportMsg(logCnt), logFilePath);
                        }
                        else
                        {
                            // A failure to write the log is reported with the message returned by
                            // OutputLog.
                            Common.ShowErrMsg(resultMsgLog, this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ハイパーリンク新規作成
        /// </summary>
        private InwURL2 CreateNewLnk(InwOpState10 state, LnkInfoData.LnkPro lnkPro)
        {
            // Builds a fresh COM URL object from a LnkPro; used for both new links and re-created
            // existing links.
            InwURL2 oURL = (InwURL2)state.ObjectFactory((nwEObjectType)Common.OaObjectType.eObjectType_nwOaURL, Type.Missing, Type.Missing);
            // The link name is what the name filter in the add loop compares against.
            oURL.name = lnkPro.LnkName;
            oURL.URL = lnkPro.URL;
            // The category is converted into a display name and an internal name, and SetCategory
            // takes both.
            LnkInfoData.ConvToCategoryInternalName(lnkPro.Category, out string cat, out string internalCatName);
            oURL.SetCategory(cat, internalCatName);

            // The caller adds the object to an override's URL collection; this method does not
            // attach it to any item.
            return oURL;
        }

        /// <summary>
        /// リンク削除ボタンクリック
        /// </summary>
        private void btn_ClearLink_Click(object sender, EventArgs e)
        {
            // FormProgress2 is a different progress form type from the one used when adding links;
            // its counter advances with UpdatePrg.
            FormProgress2 formProgress = null;
            // The outer finally resets the cursor and closes the progress form on every exit,
            // including the early returns.
            try
            {
                //待機マーク
                this.SetWaitCursor();

                //オブジェクト選択をクリア
                Doc.CurrentSelection.Clear();

                // Collects each hyperlink name in the model once; the list is sorted and offered
                // in the removal dialog.
                List<string> allLinkNames = new List<string>();

                //リンクを持つオブジェクトを検索
                Search sea = new Search();

                // The search starts from everything in the document and keeps items that have the
                // category named "LcOaExURLAttribute".
                sea.Selection.SelectAll();
                sea.SearchConditions.Add(SearchCondition.HasCategoryByName("LcOaExURLAttribute"));
                // This collection is reused for the removal pass, so items are not searched a
                // second time after the dialog.
                ModelItemCollection mics = sea.FindAll(Doc, false);
                // Names are read through the .NET hyperlink API, not through the COM override used
                // when adding.
                foreach (ModelItem mi in mics)
                {
                    //リンクをチェックします。
                    HyperlinkCollection oHyperLinkColl = Doc.Hyperlinks.GetHyperlinks(mi);

                    foreach (Hyperlink oHyperLink in oHyperLinkColl)
                    {
                        //ハイパーリンクの名前
                        if (!allLinkNames.Contains(oHyperLink.Name))
                        {
                            // Contains keeps duplicates out, so a name shared by many items
                            // appears once in the dialog.
                            allLinkNames.Add(oHyperLink.Name);
                        }
                    }
                }

                // Stops before the dialog when no item carries a named hyperlink.
                if (allLinkNames.Count < 1)
                {
                    Common.ShowErrMsg("リンクを持つオブジェクトがありません。", this);
                    return;
                }

                // Sorting orders the names in the dialog and has no effect on which links are
                // removed.
                allLinkNames.Sort();

                // Filled with the names the user selects, and only when the dialog returns OK.
                List<string> selLinkNames = null;

                //待機マーク
                SetDefaultCursor();

                //リンク情報選択画面表示
                using (FormClearLink frm = new FormClearLink(allLinkNames))
                {
                    // The normal cursor was restored just before this call so the user can work in
                    // the modal dialog.
                    DialogResult ret = frm.ShowDialog(this);
                    // Cancelling leaves every hyperlink unchanged.
                    if (ret != DialogResult.OK)
                    {
                        //キャンセルの場合
                        return;
                    }

                    // The selected names are copied out before the dialog is disposed.
                    selLinkNames = frm.SelLinkNames;
                }

                //待機マーク
                SetWaitCursor();

                // Shown only after the user confirms; its null check in finally covers the earlier
                // exits.
                formProgress = new FormProgress2();
                formProgress.Show(this);

                //トランザクションを開始
                using (NavisworksTransaction transactionManager = Doc.Database.BeginTransaction(DatabaseChangedAction.Reset))
                {
                    formProgress.PrgAction = "ハイパーリンクを削除しています。";
                    // Progress counts every item found by the search, including items that are
                    // skipped.
                    formProgress.InitPrgVal(mics.Count);

                    // Each item's links are read again inside the transaction, not taken from the
                    // first pass.
                    foreach (ModelItem mi in mics)
                    {
                        try
                        {
                            //リンクをチェックします。
                            HyperlinkCollection oHyperLinkColl = Doc.Hyperlinks.GetHyperlinks(mi);

                            // Items with no hyperlinks are skipped without any change.
                            if (oHyperLinkColl.Count < 1)
                            {
                                continue;
                            }

                            // Links whose names were not selected are collected here to become the
                            // item's new hyperlink set.
                            HyperlinkCollection newOHyperLinkColl = new HyperlinkCollection();

                            // Records whether any link on this item was selected for removal.
                            bool isExist = false;
                            foreach (Hyperlink oHyperLink in oHyperLinkColl)
                            {
                                if (!selLinkNames.Contains(oHyperLink.Name))
                                {
                                    // Kept links are added to the new collection in their original
                                    // order.
                                    newOHyperLinkColl.Add(oHyperLink);
                                }
                                else
                                {
                                    isExist = true;
                                }
                            }

                            // An item with none of the selected names is not rewritten.
                            if (!isExist)
                            {
                                continue;
                            }

                            // Remaining links replace the item's set; when none remain, the item's
                            // hyperlinks are deleted instead of being set to an empty collection.
                            if (newOHyperLinkColl.Count > 0)
                            {
                                Doc.Hyperlinks.SetHyperlinks(mi, newOHyperLinkColl);
                            }
                            else
                            {
                                Doc.Hyperlinks.DeleteHyperlinks(mi);
                            }
                        }
                        finally
                        {
                            //プログレスバーを進める
                            formProgress.UpdatePrg();
                        }
                    }

                    // Commits all removals together after every item has been processed.
                    transactionManager.Commit();
                }

                // The success message is shown once the transaction commits, whatever number of
                // items were changed.
                Common.ShowSuccessMsg(this, "リンクの削除が完了しました。");
            }
            catch
            {
                // Any exception, including one from the search or the transaction, shows the
                // generic message; the finally still closes the progress form.
                Common.ShowErrMsg("想定外のエラーが発生しました。", this);
            }
            finally
            {
                //待機マーク
                SetDefaultCursor();

                if (formProgress != null)
                {
                    // This overload takes no argument, unlike the CloseForm(true) call in the add
                    // handler.
                    formProgress.CloseForm();
                }
            }
        }
    }
}
