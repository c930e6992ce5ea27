using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Aec.PropertyData.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AttributeInfoManagement.Data;
using SELMERA;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

[assembly: ExtensionApplication(null)]
[assembly: CommandClass(typeof(AttributeInfoManagement.Command))]
#pragma warning disable CA2255
namespace AttributeInfoManagement
{
    /// <summary>
    /// Implements IExtensionApplication, so AutoCAD calls Initialize when the assembly loads and
    /// Terminate when it unloads. The CommandClass attribute registers this class, so every static
    /// CommandMethod below becomes a command-line command. All state is static: ArkLic and
    /// InvalidLic hold the license result that every data command checks, and PaletteSet_Set holds
    /// the single display-control palette that the event handlers close.
    /// </summary>
    public class Command : IExtensionApplication
    {
        /// <summary>
        /// ライセンス情報
        /// </summary>
        private static SELMERA.QualaRa ArkLic { get; set; } = null;
        /// <summary>
        /// ライセンス認証が有効か
        /// </summary>
        private static bool InvalidLic { get; set; } = true;

        /// <summary>
        /// パレットセット
        /// </summary>
        private static PaletteSet PaletteSet_Set;

        /// <summary>
        /// 定数
        /// </summary>
        private static class Define
        {
            /// <summary>
            /// コマンド入力欄に表示メッセージ：タイトル
            /// </summary>
            public const string strCommandLineTitle = "CIM情報付与：";
            /// <summary>
            /// メッセージタイトル：ライセンス管理
            /// </summary>
            public const string strTitle_MngLic = "CIM情報付与：ライセンス管理";
            /// <summary>
            /// エラーメッセージ：ライセンス管理処理が実行できません。
            /// </summary>
            public const string strMsg_ArkLicIsNull = "ライセンス管理処理が実行できません。";
            /// <summary>
            /// エラーメッセージ：ライセンスが認証されていません。
            /// </summary>
            public const string strMsg_NotCheckIn = "ライセンスが認証されていません。";
            /// <summary>
            /// 成功メッセージ：ライセンスが認証されました。
            /// </summary>
            public const string strMsg_SuccessCheckIn = "ライセンスが認証されました。";
            /// <summary>
            /// 成功メッセージ：ライセンス認証が解除されました。
            /// </summary>
            public const string strMsg_SuccessCheckOut = "ライセンス認証が解除されました。";
            /// <summary>
            /// エラーメッセージ：図面ファイルが読み込まれていないか未保存です。
            /// </summary>
            public const string strErrMsg_DocIsNotSaved = "図面ファイルが読み込まれていないか未保存です。";
            /// <summary>
            /// 終了メッセージ：コマンドを中断しました。
            /// </summary>
            public const string strReturnCmdMsgEnd = "コマンドを中断しました。";
            /// <summary>
            /// 終了メッセージ：正常終了
            /// </summary>
            public const string strSuccessEndMsg = "正常終了しました。";
            /// <summary>
            /// エラーメッセージ：属性情報ファイルのデータと、対象プロパティセット定義ファイル・属性付与条件ファイルシートのデータに相違がある。
            /// </summary>
            public const string strErrMsg_ChangedInfoFile = "属性情報ファイルのデータと、その対象プロパティセット定義ファイル・属性付与条件ファイルシートのデータに相違があります。コントロールファイルの作成後、属性情報ファイルが変更された可能性があります。コントロールファイルの作成・修正コマンドで対象のファイルを修正してください。";
            /// <summary>
            /// レジストリプロパティ名(ライセンス自動取得)
            /// </summary>
            public const string strRegValName_AutoCheckIn = "aci";
            /// <summary>
            /// 編集設定キー：編集レジストリプロパティ名(ライセンス自動取得)
            /// </summary>
            public const string strEditValName_AutoCheckIn = "aec";
            /// <summary>
            /// 初期設定値
            /// </summary>
            public const bool bInitVal_AutoCheckIn = true;
            /// <summary>
            /// 編集設定キー：編集設定値
            /// </summary>
            public const bool EditVal_AutoCheckIn = false;
            /// <summary>
            /// 本体設定キー：レジストリのパス
            /// </summary>
            public static RegistryKey MainRegKey { get; } = Registry.CurrentUser;
            /// <summary>
            /// 本体設定キー：レジストリキーパスのヘッダ
            /// </summary>
            public static string RegKeyPath { get; } = "SOFTWARE\\alnovel\\aim\\20" + Common.PubDefine.C3DVer;
            /// <summary>
            /// 編集設定キー：レジストリキーパスのヘッダ
            /// </summary>
            public static string EditKeyPath { get; } = "SOFTWARE\\alnovel\\aec\\20" + Common.PubDefine.C3DVer;
            /// <summary>
            /// Ark-Civilプロダクトコード
            /// </summary>
            public static ushort ProductCode_Lic
            {
                // Builds the product code by text concatenation and parses it each time it is
                // read. For example, if C3DVer were "24", the text "3024" would parse to 3024. A
                // non-numeric C3DVer, or a result above 65535, makes UInt16.Parse throw inside
                // InitArkLic.
                get { return UInt16.Parse("30" + Common.PubDefine.C3DVer); }
            }
            /// <summary>
            /// 試用期間
            /// </summary>
            public static TimeSpan? TrialSpan { get => null; }
        }

        /// <summary>
        /// ライセンス認証をチェックインするか
        /// </summary>
        public async void Initialize()
        {
            // Declared outside the try so that the finally block can close whichever key was
            // opened or created, even when a dialog or the check-in throws.
            RegistryKey regKey = null;
            try
            {
                // Creates the license object with the current directory temporarily switched to
                // the assembly folder. ArkLic can still be null afterwards, which is handled in
                // the next branch.
                InitArkLic();
                if (ArkLic == null)
                {
                    // With no license object, no registry access or check-in happens and
                    // InvalidLic stays true. Execution still falls through to the event
                    // subscriptions after the try, so the palette handlers are attached either
                    // way.
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("CIM情報付与：ライセンス管理処理が実行できません。\n");
                }
                else
                {
                    // Civil3Dバージョンのレジストリを取得
                    regKey = Define.MainRegKey.OpenSubKey(Define.RegKeyPath, true);
                    /***** 1-1 レジストリ未作成時処理 ******/
                    bool bAutoCheckIn = false;
                    // OpenSubKey returns null when the key does not exist yet, which marks a first
                    // run for this version path. The user is then asked for the auto check-in
                    // setting before the key is created.
                    if (regKey == null)
                    {
                        // ユーザに設定値を確認
                        using (FormMsg_SetAutoCheckInVal formMsg = new FormMsg_SetAutoCheckInVal())
                        {
                            // The dialog blocks until the user answers, and its Result decides the
                            // value that is written to the new registry key.
                            Application.ShowModalDialog(formMsg);

                            // ON and OFF map directly to the flag. SetPreVal, and any result not
                            // listed, fall back to Common.IsON_AutoLicCheckIn with an empty
                            // argument, so the value also depends on that helper.
                            switch (formMsg.Result)
                            {
                                case FormMsg_SetAutoCheckInVal.RESULT.ON:
                                    bAutoCheckIn = true;
                                    break;
                                case FormMsg_SetAutoCheckInVal.RESULT.OFF:
                                    bAutoCheckIn = false;
                                    break;
                                case FormMsg_SetAutoCheckInVal.RESULT.SetPreVal:
                                default:
                                    // The fallback is only evaluated on this path, so a user who
                                    // picks ON or OFF never triggers that helper.
                                    bAutoCheckIn = Common.IsON_AutoLicCheckIn("");
                                    break;
                            }
                        }

                        // レジストリを作成し、ライセンス自動取得の設定を保持
                        regKey = Define.MainRegKey.CreateSubKey(Define.RegKeyPath);
                        // If the key could not be produced, the choice is not persisted. The flag
                        // chosen in the dialog is still used for this session's check-in below.
                        if (regKey == null)
                        {
                            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("CIM情報付与：ライセンス自動取得の設定作成に失敗しました。再度ライセンス自動取得設定の作成を行う場合は、Civil 3Dを再起動、またはライセンス自動取得コマンドを実行してください。\n");
                        }
                        else
                        {
                            // Stores the bool through ConvToAutoCheckIn as a 4-byte binary value,
                            // the same shape that GetRegVal_AutoCheckIn reads back.
                            SetRegVal_AutoCheckIn(regKey, bAutoCheckIn);
                        }
                    }
                    else
                    {
                        // ライセンス自動取得のレジストリ設定を取得
                        int nRegVal = GetRegVal_AutoCheckIn(regKey);

                        /***** 1-2 レジストリ設定未作成時処理 ******/
                        if (nRegVal < 0)
                        {
                            // ユーザに設定値を確認
                            using (FormMsg_SetAutoCheckInVal formMsg = new FormMsg_SetAutoCheckInVal())
                            {
                                // The key exists but the value is missing, unreadable or negative
                                // (GetRegVal_AutoCheckIn returned -1), so the same question is
                                // asked again.
                                Application.ShowModalDialog(formMsg);

                                // Same mapping as the first-run branch: ON and OFF are taken
                                // literally, and anything else defers to
                                // Common.IsON_AutoLicCheckIn.
                                switch (formMsg.Result)
                                {
                                    case FormMsg_SetAutoCheckInVal.RESULT.ON:
                                        bAutoCheckIn = true;
                                        break;
                                    case FormMsg_SetAutoCheckInVal.RESULT.OFF:
                                        bAutoCheckIn = false;
                                        break;
                                    case FormMsg_SetAutoCheckInVal.RESULT.SetPreVal:
                                    default:
                                        bAutoCheckIn = Common.IsON_AutoLicCheckIn("");
                                        break;
                                }
                            }

                            // Writes the answer into the existing key so the dialog is not shown
                            // on the next load. The bool return value is ignored here.
                            SetRegVal_AutoCheckIn(regKey, bAutoCheckIn);
                        }
                        else
                        {
                            /***** 1-4 設定保持時処理 ******/
                            bAutoCheckIn = ConvToAutoCheckIn(nRegVal);
                        }
                    }

                    /********* 2 ライセンス取得ファイルが存在した場合の処理 ************/
                    Common.DeleteFile(Common.GetAutoLicCheckInPath());

                    /***** 3 ライセンス認証 ******/
                    if (bAutoCheckIn)
                    {
                        // Because Initialize is async void, AutoCAD regains control at this await.
                        // The event subscriptions at the end of the method run only after the
                        // check-in task completes and this method resumes.
                        await CheckInLicense();
                        if (InvalidLic)
                        {
                            // The status text from the license object explains why check-in left
                            // InvalidLic true. It is echoed to the command line rather than shown
                            // in a dialog during load.
                            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("CIM情報付与：" + ArkLic.StatusMessage + "\n");
                        }
                    }
                }
            }
            catch
            {
                // Any failure in license creation, registry access, dialogs or check-in is reduced
                // to one command-line message. The event subscriptions below still run because
                // they sit after the try.
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("CIM情報付与：ライセンス認証中にエラーが発生しました。\n");
            }
            finally
            {
                if (regKey != null)
                {
                    // The key is closed on every path once the try completes, including after the
                    // awaited check-in.
                    regKey.Close();
                }
            }

            // Removing before adding keeps exactly one subscription per handler, even if
            // Initialize runs more than once in a session.
            Application.DocumentManager.DocumentActivated -= DocumentManager_DocumentActivated;
            Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;
            Application.DocumentManager.DocumentToBeDestroyed -= DocumentManager_DocumentToBeDestroyed;
            Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;

            // Only the document active at load is hooked here. Documents activated later get the
            // same two handlers from DocumentManager_DocumentActivated.
            Application.DocumentManager.MdiActiveDocument.CommandEnded -= Document_CommandEnded;
            Application.DocumentManager.MdiActiveDocument.CommandEnded += Document_CommandEnded;
            Application.DocumentManager.MdiActiveDocument.LayoutSwitched -= Document_LayoutSwitched;
            Application.DocumentManager.MdiActiveDocument.LayoutSwitched += Document_LayoutSwitched;
        }

        /// <summary>
        /// ライセンス認証をチェックアウトするか
        /// </summary>
        public void Terminate()
        {
            // Runs only when a license object exists. It checks out, drops the instance and marks
            // the license invalid, so the state matches a fresh start. The task returned by
            // CheckOut is not awaited here.
            if (ArkLic != null)
            {
                ArkLic.CheckOut();
                ArkLic = null;
                InvalidLic = true;
            }
        }

        #region S 02.プロパティセット定義作成・付与　---------------------------
        /// \remarks
        /// Civil3Dコマンド入力欄に結果を出力する
        static void WriteCmdLine(Editor ed, string strMsg)
        {
            // Surrounds the text with newlines so it starts on its own line in the command window,
            // separate from any prompt text.
            ed.WriteMessage("\n" + strMsg + "\n");
        }

        /// <summary>
        /// コントロールファイルの作成・修正 コマンド
        /// </summary>
        /// <remarks>
        /// Ark-Civilリボンの「コントロールファイルの作成・修正」ボタンから使用する場合、UIを切ってから使用して下さい。
        /// </remarks>
        [CommandMethod("CreateControlFile")]
        public static void Cmd_CreateControlFile()
        {
            // Opens the dialog that creates or edits the control file for the active drawing,
            // after the same license and saved-drawing gates used by the other data commands.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // Kept outside the try so the catch can pass it as the message owner. It stays null if
            // the AcadMainWindow constructor itself threw.
            AcadMainWindow c3dMainWin = null;
            try
            {
                // 一部クラス(FormCreateCtrlFileで使用しているFolderBrowserDialogクラス)でinvalidOperationが発生するため、
                //   カレントディレクトリは指定しない
                c3dMainWin = new AcadMainWindow();

                // InvalidLic starts true and becomes false only after a successful CheckInLicense,
                // so this command refuses to run until a check-in has succeeded in this session.
                if (InvalidLic)
                {
                    Common.ShowErrMsg("ライセンスが認証されていません。", c3dMainWin, "CIM情報付与：ライセンス管理");
                    return;
                }

                // IsNamedDrawing is false for a new drawing that has never been saved. The
                // commands need a real file path, and the path-based commands use it to place
                // their logs and other files.
                if (doc.IsNamedDrawing == false)
                {
                    Common.ShowErrMsg("図面ファイルが読み込まれていないか未保存です。", c3dMainWin, "Ark-Civil");
                    return;
                }

                using (FormCreateCtrlFile formCreateCtrl = new FormCreateCtrlFile(doc))
                {
                    // The form receives the Document and does all the work itself. The command
                    // only shows it modally over the main window and disposes it afterwards.
                    Application.ShowModalDialog(Application.MainWindow.Handle, formCreateCtrl, false);
                }
            }
            catch
            {
                // Any exception from the form is reported with a single generic message box;
                // nothing is logged.
                Common.ShowErrMsg("コントロールファイルの作成・修正コマンド実行中にエラーが発生しました。", c3dMainWin, "Ark-Civil");
            }
        }

        /// <summary>
        /// プロパティセット定義作成・付与 コマンド
        /// </summary>
        [CommandMethod("CreatePropertySetDefinitions")]
        public static void Cmd_CreatePropertySetDefs()
        {
            // Builds property set definitions from the control data and workbooks and attaches
            // them to drawing objects. The order is: gates, control XML, dialog, condition
            // workbook, info and definition workbooks, per-group validation, layer unlock, a
            // deletion transaction, then a creation transaction. Results are reported through a
            // log file whose path depends on the drawing folder.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // Shared out-parameter for most helper calls. Each helper overwrites it, so only the
            // latest failure text is shown.
            string strErrMsg = "";
            // Reassign mode, taken from the dialog. It requires a key-list sheet in each info
            // workbook and switches the final stage to the _Reasg methods, which set values from
            // existing data.
            bool bReasgData = false;
            //======================================================
            AcadMainWindow c3dMainWin = null;
            // The outer try covers the gates and path checks. The inner try below has its own
            // finally, which handles layers, progress forms and logging.
            try
            {
                c3dMainWin = new AcadMainWindow();

                // License gate, identical to the other data commands.
                if (InvalidLic)
                {
                    Common.ShowErrMsg("ライセンスが認証されていません。", c3dMainWin, "CIM情報付与：ライセンス管理");
                    return;
                }

                if (doc.IsNamedDrawing == false)
                {
                    Common.ShowErrMsg("図面ファイルが読み込まれていないか未保存です。", c3dMainWin, "Ark-Civil");
                    return;
                }

                // When the autosave check fails, the command leaves without a message of its own.
                if (!Common.CheckAutoSave(c3dMainWin)) return; // C3Dの自動保存処理が失敗していたら抜ける

                /************** コントロールファイルの読み込み ****************/
                XmlData xmlData;
                // Loads the control configuration into xmlData. It supplies sheet names,
                // delimiters and naming rules used by every later step.
                if (!XmlIO.ReadXml(out xmlData, out strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, c3dMainWin, "Ark-Civil");
                    return;
                }

                /************** プロパティセット定義作成・付与コマンド実行時のエラー用テキストの出力箇所取得 ****************/
                // 図面のあるフォルダパスを取得
                if (!Common.GetDocPath(doc, out string strDocPath, out strErrMsg)
                || !Common.GetDir(strDocPath, out string strDocDir, out strErrMsg)
                || !Common.CheckDirLength(strDocDir, out strErrMsg)
                || !Common.CheckPathChar(strDocDir, out strErrMsg, false))
                {
                    // The four checks short-circuit, so the first failing one supplies the
                    // message. This exits before the dialog, and therefore no log is written,
                    // because the log path is derived from strDocDir.
                    Common.ShowErrMsg(strErrMsg + "\r\n属性付与は実行できません。", c3dMainWin, "Ark-Civil");
                    return;
                }

                // Both progress forms are declared outside the inner try so that its finally can
                // dispose or close whichever ones were created.
                FormProgress_CreateDefs formPrg_cpsdDat = null;
                FormProgress formPrg = null;
                // Starts as Cancel. The finally writes a log or summary only once this has become
                // OK, so any exit before the dialog is confirmed stays silent.
                DialogResult selFileDialogRes = DialogResult.Cancel;
                // Collects every message from all stages. They are written in one pass in the
                // finally block.
                List<Log> logs = new List<Log>();
                Log log = null;
                string strCtrlPath = ""; // コントロールファイルパス
                string strCondPath = ""; // 属性付与条件ファイルパス
                string strKeyLstPath = ""; // キーリストファイルパス
                // Set when a stage stops the run because of data problems. GetLstLogs uses it to
                // add the "command interrupted" text to the log.
                bool bReturn = false; // 中断したか
                // Cleared when the failure has already been shown in a message box. The finally
                // then skips both the log file and the summary.
                bool bOutputLog = true; // ログを出力するか
                string strAddLogMsg = "";
                // Set when the progress form reports cancel or a MngDefs stage returns false. The
                // finally then shows "stopped" instead of writing the log.
                bool bAbort = false;
                // Filled by Common.UnlockLyr with the layers it unlocked. It stays null until that
                // call, so an earlier exit relocks nothing.
                List<string> lstLyrNames = null; //ロック解除し、ロックをかけるレイヤ名リスト

                // Everything from the dialog onwards runs here, so the finally always relocks
                // layers, closes progress forms and reports.
                try
                {
                    (int rowNum, string path) assignCond = (0, "");
                    List<CtrlData_CreateDef> ctrlDatas = null;
                    List<string> lstTgtGrp = null;
                    FormCreateProSetDefs.Action selAction = FormCreateProSetDefs.Action.All;
                    List<Log> addLogs; //追加ログ

                    using (FormCreateProSetDefs formCreateProSetDefs = new FormCreateProSetDefs(xmlData, (strDocPath, strDocDir)))
                    {
                        // The dialog gets the control data and the drawing path and folder.
                        // Leaving it with anything but OK returns straight into the finally, which
                        // writes nothing because selFileDialogRes is not OK.
                        selFileDialogRes = Application.ShowModalDialog(Application.MainWindow.Handle, formCreateProSetDefs, false);
                        if (selFileDialogRes != DialogResult.OK) return;

                        // All selections are copied out while the form is still alive, because the
                        // using block disposes it immediately afterwards.
                        strCtrlPath = formCreateProSetDefs.SelCtrlPath;
                        assignCond = formCreateProSetDefs.AssignCond;
                        ctrlDatas = formCreateProSetDefs.CtrlDatas;
                        bReasgData = formCreateProSetDefs.IsReasgData;
                        lstTgtGrp = formCreateProSetDefs.TargetGrps;
                        strKeyLstPath = formCreateProSetDefs.SelKeyLstPath;
                        selAction = formCreateProSetDefs.SelAction;
                    }

                    // Folder of the chosen control file. It is passed only to CreateInfoProSetDefs
                    // and SetInfoProSetVals.
                    string strCtrlDir = Common.GetDir(strCtrlPath);
                    strCondPath = assignCond.path;

                    // 作成対象グループ名と、属性情報ファイル・プロパティセット定義ファイルのパス
                    Dictionary<string, List<string>> dictGrpAndFilePaths = new Dictionary<string, List<string>>();
                    // Keeps only selected groups that have both an info path and a definition
                    // path. A group name repeated among these rows makes Add throw, which the
                    // inner catch reports as a general error.
                    foreach (CtrlData ctrlData in ctrlDatas)
                    {
                        // Rows with an empty info or definition path are left out of the import,
                        // and their groups are skipped later because their books are missing from
                        // dictAllBookData.
                        if (lstTgtGrp.Contains(ctrlData.GrpName) && !string.IsNullOrEmpty(ctrlData.InfoPath) && !string.IsNullOrEmpty(ctrlData.DefPath))
                        {
                            dictGrpAndFilePaths.Add(ctrlData.GrpName, new List<string>() { ctrlData.InfoPath, ctrlData.DefPath });
                        }
                    }
                    // The full group list is passed to the progress form together with the target
                    // list, so both can be shown.
                    List<string> lstAllGrp = ctrlDatas.Select(c => c.GrpName).ToList();

                    // プロパティセット定義作成・付与プログレスバー
                    formPrg_cpsdDat = new FormProgress_CreateDefs(lstAllGrp, lstTgtGrp, selAction, bReasgData, Application.MainWindow, false);
                    // Modeless, so the command keeps running while the form is shown. Cancel is
                    // detected by polling UpdatePrgValue, which returns false once the user
                    // cancels.
                    Application.ShowModelessDialog(Application.MainWindow.Handle, formPrg_cpsdDat, false);
                    Cursor.Current = Cursors.WaitCursor;
                    // A second progress object that is never shown. It is passed only to
                    // ImportExcelAllSheets and disposed in the finally.
                    formPrg = new FormProgress(false);

                    /* 属性付与条件ファイル取り込み */
                    formPrg_cpsdDat.InitPrgValue();
                    // Imports every sheet of the condition workbook. The switch treats -1 as fatal
                    // (message box, no log) and 0 as a loggable failure tied to the condition
                    // file's control row; any other value continues.
                    formPrg_cpsdDat.NowAction(FormProgress_CreateDefs.ACTION.ImportCondFile);
                    Dictionary<string, object[,]> dictCondBookData;
                    // assignCond.rowNum lets the 0 case point the log at the control row that
                    // named this workbook.
                    switch (ExcelIO.ImportExcelAllSheets(formPrg, strCondPath, out dictCondBookData, out strErrMsg))
                    {
                        case -1:
                            Common.ShowErrMsg(strErrMsg, c3dMainWin, "Ark-Civil");
                            // Set before returning; the finally resets the cursor to Default at
                            // its end.
                            Cursor.Current = Cursors.WaitCursor;
                            bOutputLog = false;
                            return;
                        case 0:
                            // The log is filed against the control file row, so the user is sent
                            // back to the entry that named the condition workbook.
                            log = new Log() { FileType = Log.FILE_TYPE.Ctrl, RowNum = assignCond.rowNum, ErrMsg = strErrMsg };
                            logs.Add(log);
                            bReturn = true;
                            return;
                    }
                    // A false return from UpdatePrgValue means cancel. The run stops before any
                    // drawing change, and bAbort selects the "stopped" message.
                    if (!formPrg_cpsdDat.UpdatePrgValue()) { bAbort = true; return; }

                    /* 属性付与条件ファイルのデータ確認 */
                    formPrg_cpsdDat.InitPrgValue();
                    formPrg_cpsdDat.NowAction("属性付与条件ファイルのデータを確認しています。");
                    // Converts the condition sheets into, per group, a map from attribute type to
                    // condition rows, a condition type and definition info. On false the logs are
                    // kept and the run is interrupted; on true any warnings are still appended.
                    if (!DataConv.GetAssignCondDatas(dictCondBookData, xmlData, bReasgData, true, out Dictionary<string, (Dictionary<string, List<AssignCondData>> dictAttrTypeAndCondDatas, CtrlData.ASSIGN_COND_TYPE assignCondType, (string, string) assignCondDefInfo)> dictGrpAndCondDatas, out addLogs))
                    {
                        logs.AddRange(addLogs);
                        bReturn = true;
                        return;
                    }
                    if (addLogs.Count > 0) logs.AddRange(addLogs);
                    if (!formPrg_cpsdDat.UpdatePrgValue()) { bAbort = true; return; }

                    /* 属性情報ファイル・プロパティセット定義ファイル取り込み */
                    formPrg_cpsdDat.NowAction(FormProgress_CreateDefs.ACTION.ImportInfoAndDefFile);
                    Dictionary<string, Dictionary<string, object[,]>> dictAllBookData;
                    Dictionary<string, string> dictErrPathAndMsg;
                    // Loads both workbooks for every group in dictGrpAndFilePaths. -2 is fatal
                    // with a message box, -1 is logged as an interruption, and 0 means some files
                    // failed, each mapped back to its control row. Any other value means all files
                    // loaded.
                    switch (ExcelIO.ImportExcelAllBooks(formPrg_cpsdDat, dictGrpAndFilePaths, out dictAllBookData, out dictErrPathAndMsg))
                    {
                        case -2:
                            // Last() takes the most recently recorded error, which is the one that
                            // caused the fatal result.
                            Common.ShowErrMsg(dictErrPathAndMsg.Last().Value, c3dMainWin, "Ark-Civil");
                            Cursor.Current = Cursors.WaitCursor;
                            bOutputLog = false;
                            return;
                        case -1:
                            logs.Add(new Log() { ErrMsg = "属性情報ファイル・プロパティセット定義ファイルの読み込み時に、" + dictErrPathAndMsg.Last().Value });
                            bReturn = true;
                            return;
                        case 0:
                            // Each failed path is matched to the first control row whose info or
                            // definition path equals it, so the log names the row the user must
                            // fix.
                            foreach (KeyValuePair<string, string> errPathAndMsg in dictErrPathAndMsg)
                            {
                                string strPath = errPathAndMsg.Key;
                                log = new Log()
                                {
                                    FileType = Log.FILE_TYPE.Ctrl,
                                    RowNum = ctrlDatas.FirstOrDefault(c => c.InfoPath == strPath || c.DefPath == strPath).RowNum,
                                    ErrMsg = errPathAndMsg.Value
                                };
                                logs.Add(log);
                            }
                            break;
                    }
                    // Even after partial failures, at least one workbook must have loaded;
                    // otherwise nothing can be converted.
                    if (dictAllBookData.Count < 1)
                    {
                        logs.Add(new Log() { ErrMsg = "すべての属性情報ファイル・プロパティセット定義ファイルが読み込めませんでした。" });
                        bReturn = true;
                        return;
                    }

                    /* データ変換 */
                    formPrg_cpsdDat.InitPrgValue(lstTgtGrp.Count);
                    formPrg_cpsdDat.NowAction(FormProgress_CreateDefs.ACTION.ConvData);
                    // Raised by any mismatch between info sheets, template sheets and condition
                    // data across all groups. It stops the run before any layer or definition is
                    // touched.
                    bool bChangedInfoFile = false;
                    // 作成対象グループ単位で処理
                    foreach (CtrlData_CreateDef ctrlData in ctrlDatas)
                    {
                        // Groups not selected in the dialog are skipped before the try, so they do
                        // not advance the progress bar.
                        if (!lstTgtGrp.Contains(ctrlData.GrpName)) continue;

                        try
                        {
                            // 進捗表示
                            formPrg_cpsdDat.NowGrp(ctrlData.GrpName);

                            // Groups whose info or definition workbook failed to load are skipped
                            // here without a new log, since the import already logged them. The
                            // finally still ticks the progress bar.
                            if (!dictAllBookData.ContainsKey(ctrlData.InfoPath) || !dictAllBookData.ContainsKey(ctrlData.DefPath)) continue;

                            // In reassign mode the info workbook must contain the key-list sheet;
                            // without it the group is logged and skipped.
                            if (bReasgData)
                            {
                                if (!dictAllBookData[ctrlData.InfoPath].ContainsKey("キーリスト"))
                                {
                                    log = new Log()
                                    {
                                        CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                                        FileName = ctrlData.InfoFileName,
                                        FileType = Log.FILE_TYPE.AttrInfo,
                                        ErrMsg = "属性情報ファイルにシート[キーリスト]がありません。"
                                    };
                                    logs.Add(log);
                                    continue;
                                }
                                // The key-list sheet is moved onto the control data and removed
                                // from the book. The sheet comparisons below then treat only the
                                // attribute sheets as info sheets.
                                ctrlData.LstInfoSheet_Reasg = dictAllBookData[ctrlData.InfoPath]["キーリスト"];
                                // This removal changes the dictionary held in dictAllBookData,
                                // which is the same object assigned to DictInfoSheetAndDatas on
                                // the next line.
                                dictAllBookData[ctrlData.InfoPath].Remove("キーリスト");
                            }
                            // The info sheets are stored on the control row by reference; the
                            // later MngDefs calls read them from there.
                            ctrlData.DictInfoSheetAndDatas = dictAllBookData[ctrlData.InfoPath];
                            // The definition workbook holds the template sheets plus the list
                            // sheet named by xmlData.ProSetDefItemName.LstSheetName.
                            Dictionary<string, object[,]> dictDefSheetDatas = dictAllBookData[ctrlData.DefPath];

                            // 属性情報ファイルシートとテンプレートシートの対応を確認
                            foreach (string infoSheetName in ctrlData.DictInfoSheetAndDatas.Keys)
                            {
                                // A missing template only marks the run as changed here. The sheet
                                // itself is skipped later because template parsing iterates the
                                // definition sheets.
                                if (!dictDefSheetDatas.ContainsKey(infoSheetName))
                                {
                                    log = new Log()
                                    {
                                        CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                        FileName = ctrlData.DefFileName,
                                        FileType = Log.FILE_TYPE.ProSetDef,
                                        ErrMsg = "属性情報ファイルシート[" + infoSheetName + "]に対応するテンプレートシートがありません。"
                                    };
                                    // Adds a correction hint to the message, and the hint depends
                                    // on bReasgData.
                                    LogMethod.AddCorrectFormToErrMsg(log, bReasgData);
                                    logs.Add(log);
                                    bChangedInfoFile = true;
                                }
                            }
                            foreach (string defSheetName in dictDefSheetDatas.Keys)
                            {
                                // The list sheet is the only definition sheet that needs no info
                                // counterpart.
                                if (defSheetName != xmlData.ProSetDefItemName.LstSheetName)
                                {
                                    if (!ctrlData.DictInfoSheetAndDatas.ContainsKey(defSheetName))
                                    {
                                        log = new Log()
                                        {
                                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                            FileName = ctrlData.DefFileName,
                                            FileType = Log.FILE_TYPE.ProSetDef,
                                            ErrMsg = "テンプレートシート[" + defSheetName + "]に対応する属性情報ファイルシートがありません。"
                                        };
                                        LogMethod.AddCorrectFormToErrMsg(log, bReasgData);
                                        logs.Add(log);
                                        bChangedInfoFile = true;
                                    }
                                }
                            }

                            // テンプレートシートのデータ取得
                            Dictionary<string, (List<TplSheetData>, (int, int))> dictTplSheetAndData = new Dictionary<string, (List<TplSheetData>, (int, int))>();
                            List<string> lstTplSheetNames = new List<string>();
                            // Parses each template sheet except the list sheet. Failures are
                            // logged per sheet, so one bad sheet does not stop the others.
                            foreach (KeyValuePair<string, object[,]> defSheet in dictDefSheetDatas)
                            {
                                if (defSheet.Key == xmlData.ProSetDefItemName.LstSheetName) continue;

                                string strTplSheetName = defSheet.Key;
                                object[,] tplCells = defSheet.Value;
                                // On success the anchor cell of the template layout comes back in
                                // firstCell. All later cell reads are offsets from it.
                                if (!DataConv.CheckTplSheetFormat(xmlData, tplCells, out (int rowNum, int colNum) firstCell, out strErrMsg))
                                {
                                    log = new Log()
                                    {
                                        CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                        FileName = ctrlData.DefFileName,
                                        FileType = Log.FILE_TYPE.ProSetDef,
                                        SheetName = strTplSheetName,
                                        ErrMsg = strErrMsg
                                    };
                                    LogMethod.AddCorrectFormToErrMsg(log, bReasgData);
                                    logs.Add(log);
                                }
                                else
                                {
                                    int nDataRow, nDataCol;
                                    // The data start row is read 6 rows below the anchor and the
                                    // data start column 7 rows below, in the anchor's column. The
                                    // row must parse as an integer of at least 2, and the column
                                    // text must convert through ConvertToColNum. For example, with
                                    // the anchor at (3,2), cell (9,2) holding "5" and cell (10,2)
                                    // converting to 4, dataStart becomes (5,4).
                                    if (!(tplCells[firstCell.rowNum + 6, firstCell.colNum] != null && !Common.IsNullOrEmpty(tplCells[firstCell.rowNum + 6, firstCell.colNum])
                                        && tplCells[firstCell.rowNum + 7, firstCell.colNum] != null && !Common.IsNullOrEmpty(tplCells[firstCell.rowNum + 7, firstCell.colNum])
                                        && int.TryParse(tplCells[firstCell.rowNum + 6, firstCell.colNum].ToString(), out nDataRow) && nDataRow >= 2)
                                        || !Common.ConvertToColNum(tplCells[firstCell.rowNum + 7, firstCell.colNum].ToString(), out nDataCol))
                                    {
                                        // Any missing or invalid start value logs against the
                                        // template sheet's anchor column, and the sheet gets no
                                        // template data.
                                        log = new Log()
                                        {
                                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                            FileName = ctrlData.DefFileName,
                                            FileType = Log.FILE_TYPE.ProSetDef,
                                            SheetName = strTplSheetName,
                                            ColNum = firstCell.colNum,
                                            ErrMsg = "データ開始行欄、またはデータ開始列の入力に不備があります。"
                                        };
                                        LogMethod.AddCorrectFormToErrMsg(log, bReasgData);
                                        logs.Add(log);
                                    }
                                    else
                                    {
                                        (int, int) dataStart = (nDataRow, nDataCol);
                                        // A template sheet without an info sheet was already
                                        // logged in the comparison above, so it is skipped here
                                        // silently.
                                        if (!ctrlData.DictInfoSheetAndDatas.ContainsKey(strTplSheetName)) continue;

                                        // 属性情報ヘッダの取得
                                        List<string> lstInfoHeaders;
                                        // Reads the attribute headers from the info sheet. -1 is
                                        // fatal (message box naming the info file, no log), and 0
                                        // logs the problems and skips this sheet; other values
                                        // continue with any warnings appended.
                                        switch (DataConv.GetInfoHeaders(xmlData, ctrlData.DictInfoSheetAndDatas[strTplSheetName], strTplSheetName, Common.PubDefine.InfoSheetFirst, bReasgData, out lstInfoHeaders, out addLogs))
                                        {
                                            case -1:
                                                Common.ShowErrMsg(System.IO.Path.GetFileName(ctrlData.InfoPath) + "：\n\r" + addLogs.Last().ErrMsg, c3dMainWin, "Ark-Civil");
                                                Cursor.Current = Cursors.WaitCursor;
                                                bOutputLog = false;
                                                return;
                                            case 0:
                                                // Stamps the info file name onto every returned log
                                                // before they are merged, so the log points at the
                                                // workbook that holds the headers.
                                                LogMethod.ChangeAll(addLogs, Log.CORRECT_FORM.None, System.IO.Path.GetFileName(ctrlData.InfoPath), Log.FILE_TYPE.None, "", 0, 0, "", false);
                                                logs.AddRange(addLogs);
                                                continue;
                                        }
                                        if (addLogs.Count > 0)
                                        {
                                            LogMethod.ChangeAll(addLogs, Log.CORRECT_FORM.None, System.IO.Path.GetFileName(ctrlData.InfoPath), Log.FILE_TYPE.None, "", 0, 0, "", false);
                                            logs.AddRange(addLogs);
                                        }
                                        // The name is recorded before template parsing, so it
                                        // still takes part in the condition comparison below even
                                        // if parsing then fails.
                                        lstTplSheetNames.Add(strTplSheetName);

                                        // Converts the template rows against the info headers. It
                                        // may also set bChangedInfoFile through the ref argument
                                        // when the headers and template disagree.
                                        if (!DataConv.GetTplSheetDatas_Def(tplCells, lstInfoHeaders, firstCell, bReasgData, out List<TplSheetData> lstTplSheetDatas, out addLogs, ref bChangedInfoFile))
                                        {
                                            LogMethod.ChangeAll(addLogs, Log.CORRECT_FORM.None, ctrlData.DefFileName, Log.FILE_TYPE.None, strTplSheetName, 0, 0, "", false);
                                            logs.AddRange(addLogs);
                                        }
                                        else
                                        {
                                            if (addLogs.Count > 0)
                                            {
                                                LogMethod.ChangeAll(addLogs, Log.CORRECT_FORM.None, ctrlData.DefFileName, Log.FILE_TYPE.None, strTplSheetName, 0, 0, "", false);
                                                logs.AddRange(addLogs);
                                            }
                                            // Only sheets that parsed successfully are stored,
                                            // each with its data start cell from above.
                                            dictTplSheetAndData.Add(strTplSheetName, (lstTplSheetDatas, dataStart));
                                        }
                                    }
                                }
                            }
                            // When no template sheet produced data, DictTplSheetAndData stays
                            // unset for this group. The data-type check further down is then
                            // skipped because of its null check.
                            if (dictTplSheetAndData.Count < 1)
                            {
                                log = new Log()
                                {
                                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                    FileName = ctrlData.DefFileName,
                                    FileType = Log.FILE_TYPE.ProSetDef,
                                    ErrMsg = "すべてのテンプレートシートのデータ取得に失敗しました。"
                                };
                                LogMethod.AddCorrectFormToErrMsg(log, bReasgData);
                                logs.Add(log);
                            }
                            else
                            {
                                ctrlData.DictTplSheetAndData = dictTplSheetAndData;
                            }

                            // 管理用プロパティセットシートのデータ取得
                            if (!DataConv.GetLstSheetDatas(xmlData, dictDefSheetDatas, out List<LstSheetData> lstLstSheetDatas, out addLogs))
                            {
                                LogMethod.ChangeAll(addLogs, Log.CORRECT_FORM.None, ctrlData.DefFileName, Log.FILE_TYPE.None, "", 0, 0, "", false);
                                LogMethod.AddCorrectFormToErrMsg(addLogs, bReasgData);
                                logs.AddRange(addLogs);
                            }
                            else
                            {
                                if (addLogs.Count > 0)
                                {
                                    LogMethod.ChangeAll(addLogs, Log.CORRECT_FORM.None, ctrlData.DefFileName, Log.FILE_TYPE.None, "", 0, 0, "", false);
                                    LogMethod.AddCorrectFormToErrMsg(addLogs, bReasgData);
                                    logs.AddRange(addLogs);
                                }
                                // Groups the list rows by the property set definition each belongs
                                // to. The result is assigned on the next step whether or not this
                                // call succeeded; its logs name the list sheet.
                                if (!DataConv.GetDictLstProDefAndLstData(lstLstSheetDatas, out Dictionary<string, LstSheetData> dictLstProDefAndLstData, out addLogs))
                                {
                                    LogMethod.ChangeAll(addLogs, Log.CORRECT_FORM.None, ctrlData.DefFileName, Log.FILE_TYPE.None, xmlData.ProSetDefItemName.LstSheetName, 0, 0, "", false);
                                    logs.AddRange(addLogs);
                                }
                                // This map's keys later decide which info property set definitions
                                // are deleted and recreated for the group.
                                ctrlData.DictLstProDefAndLstData = dictLstProDefAndLstData;
                            }

                            // 属性付与条件の設定
                            if (dictGrpAndCondDatas.ContainsKey(ctrlData.GrpName))
                            {
                                ctrlData.DictAttrTypeAndCondDatas = dictGrpAndCondDatas[ctrlData.GrpName].Item1;
                                ctrlData.AssignCondType = dictGrpAndCondDatas[ctrlData.GrpName].Item2;
                                ctrlData.AssignCondDefInfo = dictGrpAndCondDatas[ctrlData.GrpName].Item3;
                                // Compares the template sheet names with the attribute types named
                                // in the conditions. Any difference is treated as a changed info
                                // file and blocks the run.
                                if (ctrlData.DictAttrTypeAndCondDatas != null && ctrlData.DictAttrTypeAndCondDatas.Count > 0
                                    && !DataConv.CheckDiffsInfoAndAssignCond(lstTplSheetNames, new List<string>(ctrlData.DictAttrTypeAndCondDatas.Keys), out addLogs))
                                {
                                    LogMethod.ChangeAll(addLogs, Log.CORRECT_FORM.None, "", Log.FILE_TYPE.None, ctrlData.GrpName, 0, 0, "", false);
                                    LogMethod.AddCorrectFormToErrMsg(addLogs, bReasgData);
                                    logs.AddRange(addLogs);
                                    bChangedInfoFile = true;
                                }
                            }

                            // データタイプと対象オブジェクト型の確認
                            if (ctrlData.DictTplSheetAndData != null && ctrlData.DictTplSheetAndData.Count > 0
                                && ctrlData.DictAttrTypeAndCondDatas != null && ctrlData.DictAttrTypeAndCondDatas.Count > 0)
                            {
                                foreach (KeyValuePair<string, List<AssignCondData>> attrTypeAndCondDatas in ctrlData.DictAttrTypeAndCondDatas)
                                {
                                    // Attribute types with no derivable object types, or with no
                                    // parsed template sheet, are skipped rather than logged.
                                    if (!Common.GetTargetObjTypes(attrTypeAndCondDatas.Value, out List<AssignCondData.OBJ_TYPE> lstObjTypes)
                                        || !ctrlData.DictTplSheetAndData.ContainsKey(attrTypeAndCondDatas.Key)) continue;

                                    List<TplSheetData> lstTplDatas = ctrlData.DictTplSheetAndData[attrTypeAndCondDatas.Key].Item1;
                                    if (lstTplDatas != null && lstTplDatas.Count > 0)
                                    {
                                        foreach (TplSheetData tplData in lstTplDatas)
                                        {
                                            // Each template row's data type must be allowed for at
                                            // least one of the object types in the conditions. A
                                            // failure is logged but does not set bChangedInfoFile,
                                            // so it does not stop the run.
                                            if (!DataCheck.IsCorrect_TargetObjTypes_DataType(tplData, lstObjTypes))
                                            {
                                                log = new Log()
                                                {
                                                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                                    FileName = ctrlData.DefFileName,
                                                    FileType = Log.FILE_TYPE.ProSetDef,
                                                    InfoHeader = tplData.InfoHeader,
                                                    AttrType = attrTypeAndCondDatas.Key,
                                                    AttrName = tplData.AttrName,
                                                    ErrMsg = $"属性種別[{attrTypeAndCondDatas.Key}]の属性付与条件に、" + $"データタイプ[{tplData.GetStrDataType()}]の対象オブジェクト型が含まれていません。"
                                                };
                                                logs.Add(log);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // ProgressBarの更新
                            if (!formPrg_cpsdDat.UpdatePrgValue()) bAbort = true;
                        }
                        // The cancel is checked only after the tick, so the current group's logs
                        // are kept when the run stops.
                        if (bAbort) return;
                    }

                    // Any mismatch found above ends the run before layers are unlocked. The same
                    // text is kept in strAddLogMsg so the summary can say no attributes were
                    // assigned.
                    if (bChangedInfoFile)
                    {
                        strAddLogMsg = Define.strErrMsg_ChangedInfoFile;
                        log = new Log() { ErrMsg = strAddLogMsg };
                        logs.Add(log);
                        bReturn = true;
                        return;
                    }

                    // 対象レイヤロック解除
                    if (!Common.UnlockLyr(db, out lstLyrNames, out strErrMsg))
                    {
                        logs.Add(new Log() { ErrMsg = strErrMsg });
                        bReturn = true;
                        return;
                    }

                    // One dictionary wrapper serves both transactions below, for deletion and then
                    // creation.
                    DictionaryPropertySetDefinitions dictPropSetDefs = new DictionaryPropertySetDefinitions(db); // 全プロパティセット定義一覧(申請)

                    /********** プロパティセット定義 ***********/
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        // First transaction: it removes every list and info definition the
                        // selected groups will recreate, with one progress tick per group.
                        formPrg_cpsdDat.InitPrgValue(lstTgtGrp.Count);
                        formPrg_cpsdDat.NowAction(FormProgress_CreateDefs.ACTION.DeleteDefs);

                        // 作成対象グループ単位で処理
                        foreach (CtrlData_CreateDef ctrlData in ctrlDatas)
                        {
                            if (!lstTgtGrp.Contains(ctrlData.GrpName)) continue;

                            try
                            {
                                // 進捗表示
                                formPrg_cpsdDat.NowGrp(ctrlData.GrpName);

                                // 管理用プロパティセット定義を削除(申請)
                                MngDefs.DeleteProSet(tr, dictPropSetDefs, MngDefs.GetLstProSetDefName(xmlData, ctrlData.GrpName), true);

                                // 属性情報プロパティセット定義を削除(申請)
                                if (ctrlData.DictLstProDefAndLstData == null) continue;

                                // Each list definition name produces one info definition name
                                // through GetInfoProSetDefName, and that definition is deleted.
                                foreach (string lstProDefName in ctrlData.DictLstProDefAndLstData.Keys)
                                {
                                    MngDefs.DeleteProSet(tr, dictPropSetDefs, MngDefs.GetInfoProSetDefName(xmlData, ctrlData.GrpName, lstProDefName), true);
                                }
                            }
                            finally
                            {
                                // ProgressBarの更新
                                if (!formPrg_cpsdDat.UpdatePrgValue()) bAbort = true;
                            }
                            // Cancel here returns inside the using block, so the transaction is
                            // disposed without Commit and AutoCAD rolls back the deletions of this
                            // pass.
                            if (bAbort) return;
                        }

                        // ProgressBarの初期化
                        formPrg_cpsdDat.InitPrgValue();
                        // The bar is reset to a single step for the commit, which can take time on
                        // large drawings.
                        formPrg_cpsdDat.NowAction("プロパティセット定義の削除結果を図面に反映しています。");

                        // トランザクション終了(ここまででプロパティセット定義の削除申請が図面に反映される)
                        tr.Commit();
                        // A cancel detected after the commit leaves the deletions in place; only
                        // the creation stage is skipped.
                        if (!formPrg_cpsdDat.UpdatePrgValue()) { bAbort = true; return; }
                    }

                    /********** 管理用プロパティセット定義の作成、プロパティセットの追加、属性情報プロパティセット定義の作成、プロパティセットの追加 ***********/
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        // Second transaction: it creates the definitions, attaches property sets
                        // and sets values, all committed together at the end.
                        if (dictPropSetDefs == null)
                        {
                            logs.Add(new Log()
                            {
                                ErrMsg = "プロパティセット定義一覧の取得に失敗しました。"
                            });
                            bReturn = true;
                            return;
                        }

                        // 管理用プロパティセット定義を作成(申請)
                        if (!MngDefs.CreateLstProSetDefs(formPrg_cpsdDat, db, tr, xmlData, dictPropSetDefs, ctrlDatas, lstTgtGrp, bReasgData, out addLogs))
                        {
                            bAbort = true;
                            return;
                        }
                        // Warnings from a successful stage are kept and reported with the rest at
                        // the end.
                        if (addLogs.Count > 0) logs.AddRange(addLogs);

                        // 属性情報プロパティセット定義を作成(申請)
                        if (!MngDefs.CreateInfoProSetDefs(formPrg_cpsdDat, db, tr, xmlData, dictPropSetDefs, strCtrlDir, ctrlDatas, lstTgtGrp, bReasgData, out addLogs))
                        {
                            bAbort = true;
                            return;
                        }
                        if (addLogs.Count > 0) logs.AddRange(addLogs);

                        // With any action other than All, only the definitions are created and no
                        // property sets are attached or filled.
                        if (selAction == FormCreateProSetDefs.Action.All)
                        {
                            // Normal mode replaces the existing property sets. The list stage
                            // returns, per group, the object ids that received a list property
                            // set, grouped by group and object type. SetLstProSetVals needs this
                            // map to know where to write.
                            if (!bReasgData)
                            {
                                // 既存プロパティセットの消去と管理用プロパティセットの追加
                                if (!MngDefs.AddLstProSet(formPrg_cpsdDat, ed, tr, xmlData, dictPropSetDefs, ctrlDatas, lstTgtGrp, out Dictionary<string, Dictionary<(string grpName, AssignCondData.OBJ_TYPE objType), List<ObjectId>>> dictGrpAndObjTypeAndObjIds_LstProSetAdded, out addLogs))
                                {
                                    bAbort = true;
                                    return;
                                }
                                if (addLogs.Count > 0) logs.AddRange(addLogs);

                                // 既存プロパティセットの消去と属性情報プロパティセットの追加
                                if (!MngDefs.AddInfoProSet(formPrg_cpsdDat, ed, tr, xmlData, dictPropSetDefs, ctrlDatas, lstTgtGrp, out addLogs))
                                {
                                    bAbort = true;
                                    return;
                                }
                                if (addLogs.Count > 0) logs.AddRange(addLogs);

                                // キーリストファイル取り込み
                                formPrg_cpsdDat.InitPrgValue();
                                formPrg_cpsdDat.NowAction(FormProgress_CreateDefs.ACTION.ImportKeyLstFile);
                                Dictionary<string, object[,]> dictKeyLstBookData;
                                // The key-list workbook is read only in this branch, inside the
                                // open transaction. A -1 result returns with a message box, and
                                // disposing the uncommitted transaction discards everything
                                // created so far.
                                switch (ExcelIO.ImportExcelAllSheets(formPrg, strKeyLstPath, out dictKeyLstBookData, out strErrMsg))
                                {
                                    case -1:
                                        Common.ShowErrMsg(strErrMsg, c3dMainWin, "Ark-Civil");
                                        Cursor.Current = Cursors.WaitCursor;
                                        bOutputLog = false;
                                        return;
                                    case 0:
                                        logs.Add(new Log() { ErrMsg = strErrMsg });
                                        bReturn = true;
                                        return;
                                }
                                // Cancel after the key-list import also discards the uncommitted
                                // definitions.
                                if (!formPrg_cpsdDat.UpdatePrgValue()) { bAbort = true; return; }

                                // プロパティセットへの属性と属性値の登録
                                if (!MngDefs.SetLstProSetVals(formPrg_cpsdDat, ed, tr, xmlData, dictPropSetDefs, ctrlDatas, lstTgtGrp, dictKeyLstBookData, dictGrpAndObjTypeAndObjIds_LstProSetAdded, out addLogs))
                                {
                                    bAbort = true;
                                    return;
                                }
                                if (addLogs.Count > 0) logs.AddRange(addLogs);

                                // Writes the info property set values; this call also receives the
                                // control file's folder.
                                if (!MngDefs.SetInfoProSetVals(formPrg_cpsdDat, tr, xmlData, strCtrlDir, dictPropSetDefs, ctrlDatas, lstTgtGrp, out addLogs))
                                {
                                    bAbort = true;
                                    return;
                                }
                                if (addLogs.Count > 0) logs.AddRange(addLogs);
                            }
                            else
                            {
                                // プロパティセットの追加と属性値の再設定
                                if (!MngDefs.AddLstProSetAndSetVals_Reasg(formPrg_cpsdDat, db, ed, tr, xmlData, dictPropSetDefs, System.IO.Path.GetFileName(strDocPath), ctrlDatas, lstTgtGrp, out Dictionary<string, Dictionary<string, ObjectId>> dictGrpAndPropSetAndObjId_LstProSetAdded, out addLogs))
                                {
                                    bAbort = true;
                                    return;
                                }
                                if (addLogs.Count > 0) logs.AddRange(addLogs);

                                // Uses the same control folder and drawing file name as the list
                                // stage, together with the map returned above.
                                if (!MngDefs.AddInfoProSetAndSetVals_Reasg(formPrg_cpsdDat, ed, tr, xmlData, strCtrlDir, dictPropSetDefs, System.IO.Path.GetFileName(strDocPath), ctrlDatas, lstTgtGrp, dictGrpAndPropSetAndObjId_LstProSetAdded, out addLogs))
                                {
                                    bAbort = true;
                                    return;
                                }
                                if (addLogs.Count > 0) logs.AddRange(addLogs);
                            }
                        }

                        // ProgressBarの初期化
                        formPrg_cpsdDat.InitPrgValue();
                        // The bar is reset to one step for the commit that follows.
                        formPrg_cpsdDat.NowAction("プロパティセット定義の作成・属性付与結果を図面に反映しています。");

                        // キャンセルボタン無効化
                        formPrg_cpsdDat.SetEnabled_BtnCancel(false);

                        // トランザクション終了(ここまででプロパティセット定義の作成申請・プロパティセットの追加申請が図面に反映される)
                        tr.Commit();
                        if (!formPrg_cpsdDat.UpdatePrgValue()) bAbort = true;
                    }
                }
                catch
                {
                    // Any exception in the workflow is reported once by message box. bOutputLog is
                    // cleared so no partial log is written, and the finally still relocks layers.
                    Common.ShowErrMsg("プロパティセット定義の作成・付与コマンド実行中にエラーが発生しました。", c3dMainWin, "Ark-Civil");
                    Cursor.Current = Cursors.WaitCursor;
                    bOutputLog = false;
                }
                finally
                {
                    // ロック解除した対象レイヤを元に戻している
                    if (lstLyrNames != null && lstLyrNames.Count > 0 && !Common.LockLyr(db, lstLyrNames, out List<Log> LockLyrLog))
                    {
                        logs.AddRange(LockLyrLog);
                    }

                    if (formPrg != null)
                    {
                        // Disposes the hidden progress object that was used only for the condition
                        // and key-list imports.
                        formPrg.Dispose();
                    }

                    if (formPrg_cpsdDat != null)
                    {
                        // Closes the modeless progress form so it does not outlive the command.
                        formPrg_cpsdDat.Close();
                    }

                    // ダイアログキャンセル時はログ等も出力されない
                    if (selFileDialogRes == DialogResult.OK)
                    {
                        /***********ログファイルPath取得*********************/
                        if (!LogMethod.GetLogPath(strDocDir, "プロパティセット定義作成・付与コマンドログ.txt", out string strLogPath, out string strLogErrMsg))
                        {
                            // Without a log path nothing can be written, so the error is shown and
                            // the rest of the reporting is skipped.
                            Common.ShowErrMsg(strLogErrMsg, c3dMainWin, "Ark-Civil");
                        }
                        else
                        {
                            // Any earlier log is removed on every confirmed run, so a clean run
                            // never leaves an old log behind.
                            Common.DeleteFile(strLogPath);

                            // A failure already shown in a message box produces no log and no
                            // summary.
                            if (bOutputLog)
                            {
                                /***** 2 中断メッセージ ******/
                                if (bAbort)
                                {
                                    // Cancels and failed MngDefs stages are reported only as
                                    // "stopped"; the collected logs are not written.
                                    Common.ShowErrMsg("中止しました。", c3dMainWin, "Ark-Civil");
                                    WriteCmdLine(ed, "中止しました。");
                                }
                                else if (logs.Count > 0)
                                {
                                    // Arranges the logs for output. When bReturn is set it adds
                                    // the interruption text, along with the paths of the control,
                                    // condition and key-list files.
                                    List<List<Log>> lstLogs = LogMethod.GetLstLogs(logs, bReturn, "コマンドを中断しました。", bReasgData, strCtrlPath, strCondPath, strKeyLstPath);
                                    //**********ログファイル出力******************
                                    int nLogResult = LogMethod.OutputLog(strLogPath, lstLogs, out int errCount, out strLogErrMsg);
                                    // -1 and 0 mean the log could not be written, and the failure
                                    // text is shown instead of the summary.
                                    if (nLogResult == -1 || nLogResult == 0)
                                    {
                                        Common.ShowErrMsg(strLogErrMsg, c3dMainWin, "Ark-Civil");
                                        WriteCmdLine(ed, strLogErrMsg);
                                    }
                                    else
                                    {
                                        // The summary text depends on the action and on errCount,
                                        // which OutputLog returns.
                                        string strLogMsg = LogMethod.GetLogExportMsg(LogMethod.ACTION.CreateProSetDefs, errCount);
                                        if (!string.IsNullOrEmpty(strAddLogMsg))
                                        {
                                            // strAddLogMsg is set only by the mismatch path, so
                                            // this note appears only when the run stopped before
                                            // any drawing change.
                                            strLogMsg += "\r\n\r\n" + strAddLogMsg + "\r\n属性付与は行われませんでした。";
                                        }
                                        LogMethod.ShowLogExportMsg(c3dMainWin, strLogMsg, strLogPath);
                                        WriteCmdLine(ed, strLogMsg);
                                    }
                                }
                                else
                                {
                                    // No logs at all means every stage succeeded without warnings.
                                    Common.ShowSuccessMsg(c3dMainWin, "正常終了しました。");
                                    WriteCmdLine(ed, "正常終了しました。");
                                }
                            }
                        }
                    }
                    // The finally sets the default cursor after every exit from the inner try, so
                    // the WaitCursor set on earlier paths does not stay on.
                    Cursor.Current = Cursors.Default;
                }
            }
            catch
            {
                // Catches failures in the gates and path checks, and anything thrown inside the
                // inner finally itself.
                Common.ShowErrMsg("プロパティセット定義の作成・付与コマンド実行中にエラーが発生しました。", c3dMainWin, "Ark-Civil");
            }
        }
        #endregion

        #region S 14.属性情報確認・削除 ---------------------------
        /// <summary>
        /// 属性情報の削除 コマンド
        /// </summary>
        [CommandMethod("DeleteAttributeInfo")]
        public static void Cmd_DeleteAttributeInfo()
        {
            // Deletes property set definitions, their property sets, or only their values for
            // definitions the user picks, inside one transaction, and logs only on errors.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            //======================================================
            AcadMainWindow c3dMainWin = null;
            string strErrMsg = "";
            // Filled by UnlockLyr and relocked in the inner finally. It stays null if the command
            // exits before unlocking.
            List<string> lstLyrNames = null; //ロック解除し、ロックをかけるレイヤ名リスト

            try
            {
                c3dMainWin = new AcadMainWindow();

                if (InvalidLic)
                {
                    Common.ShowErrMsg("ライセンスが認証されていません。", c3dMainWin, "CIM情報付与：ライセンス管理");
                    return;
                }

                if (doc.IsNamedDrawing == false)
                {
                    Common.ShowErrMsg("図面ファイルが読み込まれていないか未保存です。", c3dMainWin, "Ark-Civil");
                    return;
                }

                if (!Common.CheckAutoSave(c3dMainWin)) return; // C3Dの自動保存処理が失敗していたら抜ける

                // Wraps the drawing's property set definition dictionary; its NamesInUse supplies
                // the list offered to the user.
                DictionaryPropertySetDefinitions dictPropSetDefs = new DictionaryPropertySetDefinitions(db); // 全プロパティセット定義一覧(申請)
                if (dictPropSetDefs == null)
                {
                    Common.ShowErrMsg("プロパティセット定義一覧の取得に失敗しました。", c3dMainWin, "Ark-Civil");
                    return;
                }

                /********** 既存プロパティセット定義*************/
                List<string> lstExistLstProSetDefNames = new List<string>();
                // Copies the names into a list so the form gets a plain collection of strings.
                foreach (String proSetDefName in dictPropSetDefs.NamesInUse)
                {
                    lstExistLstProSetDefNames.Add(proSetDefName);
                }

                // Stops before the form opens when the drawing has no definitions to choose from.
                if (lstExistLstProSetDefNames.Count() < 1)
                {
                    Common.ShowErrMsg("既存のプロパティセット定義数が0です。", c3dMainWin, "Ark-Civil");
                    return;
                }

                // ファイル選択画面開く
                List<string> lstSelProSetDefNames = null; // 加工対象のプロパティセット定義名

                // Defs is only the starting value; the form's choice replaces it once the dialog
                // returns OK.
                FormMngAttrInfo.TargetToClear selTargetToClear = FormMngAttrInfo.TargetToClear.Defs;
                using (FormMngAttrInfo licMngAttrInfo = new FormMngAttrInfo(lstExistLstProSetDefNames))
                {
                    // Cancel returns before the inner try, so no layers are touched and no log is
                    // written.
                    if (Application.ShowModalDialog(Application.MainWindow.Handle, licMngAttrInfo, false) != DialogResult.OK) return;

                    lstSelProSetDefNames = licMngAttrInfo.SelProSetDefNames;
                    selTargetToClear = licMngAttrInfo.SelTargetToClear;
                }

                // The wait cursor stays until the outer finally restores the default on every
                // path.
                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    // 対象レイヤロック解除
                    if (!Common.UnlockLyr(db, out lstLyrNames, out strErrMsg))
                    {
                        // The return leaves strErrMsg set. The inner finally then writes it to the
                        // log together with the interruption text.
                        return;
                    }

                    // All deletions or clears for every selected name share this transaction. An
                    // exception skips Commit, and disposing the transaction then rolls all of them
                    // back.
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // Defs and ProSets both go through DeleteProSets, differing only in the
                        // bool argument; the remaining choice clears values and keeps definitions
                        // and property sets.
                        if (selTargetToClear == FormMngAttrInfo.TargetToClear.Defs)
                        {
                            // プロパティセット定義(プロパティセットを含む)削除
                            MngDefs.DeleteProSets(tr, dictPropSetDefs, lstSelProSetDefNames, true);
                        }
                        else if (selTargetToClear == FormMngAttrInfo.TargetToClear.ProSets)
                        {
                            // プロパティセットのみ削除
                            MngDefs.DeleteProSets(tr, dictPropSetDefs, lstSelProSetDefNames, false);
                        }
                        else // 属性値のみ削除
                        {
                            foreach (string selProSetDefName in lstSelProSetDefNames)
                            {
                                // 対象のプロパティセット定義を使用しているプロパティセットを取得
                                ObjectId objIdSelProSetDef = dictPropSetDefs.GetAt(selProSetDefName);
                                // Collects every property set in the drawing that uses this
                                // definition.
                                ObjectIdCollection objIdCltnMnsGrpPSs = PropertyDataServices.GetAllPropertySetsUsingDefinition(objIdSelProSetDef, false);
                                // Definitions not used by any object are skipped without a
                                // message.
                                if (objIdCltnMnsGrpPSs.Count > 0)
                                {
                                    // The definition is opened once and shared by every property
                                    // set that uses it, so each value clear has its property list
                                    // available.
                                    PropertySetDefinition selProSetDef = tr.GetObject(objIdSelProSetDef, OpenMode.ForRead) as PropertySetDefinition;
                                    foreach (ObjectId objId in objIdCltnMnsGrpPSs)
                                    {
                                        // 属性値のみ削除
                                        MngDefs.ClearProVal(tr, selProSetDef, objId);
                                    }
                                }
                            }
                        }

                        // トランザクション終了
                        tr.Commit();
                    }
                }
                finally
                {
                    // ロック解除した対象レイヤを元に戻している
                    List<Log> logs = null;
                    // Relocks the unlocked layers. Any logs it returns are written out below,
                    // whatever LockLyr's return value.
                    if (lstLyrNames != null && lstLyrNames.Count > 0)
                    {
                        Common.LockLyr(db, lstLyrNames, out logs);
                    }

                    // 図面のあるフォルダパスを取得
                    if (!Common.GetDocPath(doc, out string strDocPath, out string strPathErrMsg)
                      || !Common.GetDir(strDocPath, out string strDocDir, out strPathErrMsg))
                    {
                        // This finally runs before the outer catch, so a path failure is reported
                        // here even when an exception is on its way to that catch.
                        Common.ShowErrMsg(strPathErrMsg + "\r\nログファイルパスの作成に失敗しました。", c3dMainWin, "Ark-Civil");
                    }
                    else if (!LogMethod.GetLogPath(strDocDir, "属性情報確認・削除コマンドログ.txt", out string strLogPath, out string strLogErrMsg))
                    {
                        // Without a log path nothing can be written, so the error is shown and the
                        // rest of the reporting is skipped.
                        Common.ShowErrMsg(strLogErrMsg, c3dMainWin, "Ark-Civil");
                    }
                    else
                    {
                        // Any previous log is removed first, so a clean run leaves no log file.
                        Common.DeleteFile(strLogPath);

                        // A log is written only when unlocking failed or relocking produced
                        // messages; otherwise the run counts as a success.
                        if (!(string.IsNullOrEmpty(strErrMsg)) || (logs != null && logs.Count > 0))
                        {
                            /***** 2 中断メッセージ ******/
                            List<Log> lstLog_EndPrg = new List<Log> { };
                            // ReturnErr marks this entry as the reason the command was
                            // interrupted.
                            if (!(string.IsNullOrEmpty(strErrMsg))) lstLog_EndPrg.Add(new Log() { ErrMsg = strErrMsg + "コマンドを中断しました。", ReturnErr = true });
                            if (logs != null && logs.Count > 0) lstLog_EndPrg.AddRange(logs);
                            //**********ログファイル出力******************
                            int nLogResult = LogMethod.OutputLog(strLogPath, new List<List<Log>>() { lstLog_EndPrg }, out int errCount, out strLogErrMsg);
                            // -1 and 0 mean the log could not be written, and the failure text is
                            // shown instead of the summary.
                            if (nLogResult == -1 || nLogResult == 0)
                            {
                                Common.ShowErrMsg(strLogErrMsg, c3dMainWin, "Ark-Civil");
                                WriteCmdLine(ed, strLogErrMsg);
                            }
                            else
                            {
                                // The summary uses this command's own action, together with the
                                // error count returned by OutputLog.
                                string strLogMsg = LogMethod.GetLogExportMsg(LogMethod.ACTION.MngAttrInfo, errCount);
                                LogMethod.ShowLogExportMsg(c3dMainWin, strLogMsg, strLogPath);
                                WriteCmdLine(ed, strLogMsg);
                            }
                        }
                        else
                        {
                            // Reached when there was no unlock error and relocking produced no
                            // logs.
                            Common.ShowSuccessMsg(c3dMainWin, "正常終了しました。");
                            WriteCmdLine(ed, "正常終了しました。");
                        }
                    }
                }
            }
            catch
            {
                // Reports any exception, including one raised inside the inner try after its
                // finally has already run.
                Common.ShowErrMsg("属性情報の確認・削除コマンド実行中にエラーが発生しました。", c3dMainWin, "Ark-Civil");
                Cursor.Current = Cursors.WaitCursor;
            }
            finally
            {
                // Restores the cursor on every path, including the early returns.
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion

        #region S 15.属性情報取出し　---------------------------
        /// <summary>
        /// 属性情報のExcel出力 コマンド
        /// </summary>
        [CommandMethod("ExportAttributeInfo")]
        public static void Cmd_ExportAttributeInfo()
        {
            // Writes the values of the chosen property set definitions to a workbook, one sheet
            // per definition, with a header row of property names and one row per property set
            // that has at least one value.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            //======================================================
            FormProgress formPrg = null;
            // Kept outside the try so that the catch and finally can use it whether or not
            // construction succeeded.
            AcadMainWindow c3dMainWin = null;
            try
            {
                c3dMainWin = new AcadMainWindow();

                if (InvalidLic)
                {
                    Common.ShowErrMsg("ライセンスが認証されていません。", c3dMainWin, "CIM情報付与：ライセンス管理");
                    return;
                }

                if (doc.IsNamedDrawing == false)
                {
                    Common.ShowErrMsg("図面ファイルが読み込まれていないか未保存です。", c3dMainWin, "Ark-Civil");
                    return;
                }

                // DWGファイルのPath取得
                if (!Common.GetDocPath(doc, out string strDocPath, out string strErrMsg)
                || !Common.GetDir(strDocPath, out string strDocDir, out strErrMsg)
                || !Common.CheckDirLength(strDocDir, out strErrMsg)
                || !Common.CheckPathChar(strDocDir, out strErrMsg, false))
                {
                    // Checks the drawing's folder (its length and its characters). The folder is
                    // then passed to the export form.
                    Common.ShowErrMsg(strErrMsg + "\r\n属性情報を出力できません。", c3dMainWin, "Ark-Civil");
                    return;
                }

                DictionaryPropertySetDefinitions dictPropSetDefs = new DictionaryPropertySetDefinitions(db); // プロパティセット定義一覧(申請)
                if (dictPropSetDefs == null)
                {
                    Common.ShowErrMsg("プロパティセット定義一覧の取得に失敗しました。", c3dMainWin, "Ark-Civil");
                    return;
                }

                // Handles both a null collection and an empty one before the form opens.
                if (dictPropSetDefs.NamesInUse == null || dictPropSetDefs.NamesInUse.Count < 1)
                {
                    Common.ShowErrMsg("既存のプロパティセット定義数が0です。", c3dMainWin, "Ark-Civil");
                    return;
                }
                // The names are copied into an array of exactly NamesInUse.Count entries for the
                // form.
                string[] arrExistProSetDefNames = new string[dictPropSetDefs.NamesInUse.Count];
                dictPropSetDefs.NamesInUse.CopyTo(arrExistProSetDefNames, 0);

                List<string> lstSelProSetDefNames = null; // 加工対象のプロパティセット定義名
                bool deduplication = false;
                bool displayOrder = false;
                string strExportFilePath = "";
                // The form gets the drawing folder and the names, and returns the selection, the
                // dedup and order options, and the output path.
                using (FormExportAttrInfo licExpAttInfo = new FormExportAttrInfo(strDocDir, arrExistProSetDefNames))
                {
                    // Cancel returns before the progress form exists; the finally then has nothing
                    // to close.
                    if (Application.ShowModalDialog(Application.MainWindow.Handle, licExpAttInfo, false) != DialogResult.OK) return;

                    lstSelProSetDefNames = licExpAttInfo.SelProSetDefNames;
                    deduplication = licExpAttInfo.Deduplication;
                    displayOrder = licExpAttInfo.UseDisplayOrder;
                    strExportFilePath = licExpAttInfo.ExportPath;
                }

                Cursor.Current = Cursors.WaitCursor;

                // 処理中のプログレスバー
                formPrg = new FormProgress(true);
                // プログレスバー
                Application.ShowModelessDialog(Application.MainWindow.Handle, formPrg, false);


                /*** プロパティセットの取得 ***/
                //// ProgressBarの初期化
                formPrg.InitPrgValue(lstSelProSetDefNames.Count());
                // One progress step per selected definition; the bar's initial value is set from
                // the selection count.
                formPrg.PrgAction = "出力データをまとめています。";

                // Maps each output sheet name to its cell grid and sheet type; ExportExcelFile
                // writes one sheet per entry.
                Dictionary<string, (string[,] cells, ExcelIO.SHEET_TYPE type)> dictOutputVal = new Dictionary<string, (string[,] cells, ExcelIO.SHEET_TYPE type)>();
                // 別名設定リスト
                Common.ConvertToAliasSheetName(lstSelProSetDefNames, out Dictionary<string, string> dictAliasName);

                // The transaction only reads here; it is committed once every sheet has been
                // built.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (string selProSetDefName in lstSelProSetDefNames)
                    {
                        try
                        {
                            // 別名設定リスト
                            string strSheetName = selProSetDefName;
                            // Definitions that ConvertToAliasSheetName mapped get their alias as
                            // the sheet name; all others keep the definition name.
                            if (dictAliasName.ContainsKey(selProSetDefName))
                            {
                                strSheetName = dictAliasName[selProSetDefName];
                            }

                            ObjectId objIdSelProSetDef = dictPropSetDefs.GetAt(selProSetDefName);
                            PropertySetDefinition selProSetDef = tr.GetObject(objIdSelProSetDef, OpenMode.ForRead) as PropertySetDefinition;

                            List<string> lstProNames = new List<string>();
                            // Property names come out in the definition's own order.
                            foreach (PropertyDefinition proDef in selProSetDef.Definitions)
                            {
                                lstProNames.Add(proDef.Name);
                            }
                            // Unless the display-order option is set, names are sorted with the
                            // default string comparer; for example, ["Width", "Area"] becomes
                            // ["Area", "Width"]. Row values follow the same order.
                            if (!displayOrder) lstProNames.Sort();

                            // Every property set in the drawing that uses this definition becomes
                            // a candidate row.
                            ObjectIdCollection objIdCltnPropSets = PropertyDataServices.GetAllPropertySetsUsingDefinition(objIdSelProSetDef, false);
                            List<string[]> lstLstProVal = new List<string[]>();
                            if (objIdCltnPropSets.Count > 0)
                            {
                                foreach (ObjectId objIdPropSet in objIdCltnPropSets)
                                {
                                    PropertySet propSet = tr.GetObject(objIdPropSet, OpenMode.ForRead) as PropertySet;
                                    // Each row array is aligned with lstProNames, so column i
                                    // always holds property i. Properties with no value stay null.
                                    string[] strRowDatas = new string[lstProNames.Count];
                                    bool bLstVal = false;
                                    for (int i = 0; i < lstProNames.Count; i++)
                                    {
                                        // Looks up each value by name through PropertyNameToId, so
                                        // the sorted order does not depend on how the property set
                                        // stores its properties.
                                        PropertyValueUnitPair proValAndUnit = propSet.GetValueAndUnitAt(propSet.PropertyNameToId(lstProNames[i]));
                                        // Null and empty values are skipped without setting
                                        // bLstVal, so a property set whose values are all empty
                                        // produces no row.
                                        if (proValAndUnit.Value == null || Common.IsNullOrEmpty(proValAndUnit.Value)) continue;
                                        strRowDatas[i] = proValAndUnit.Value.ToString();
                                        bLstVal = true;
                                    }
                                    // Property sets whose values are all empty are dropped instead
                                    // of becoming blank rows.
                                    if (bLstVal)
                                    {
                                        // 重複除外処理
                                        if (deduplication && lstLstProVal.Any(d => d.SequenceEqual(strRowDatas))) continue;
                                        lstLstProVal.Add(strRowDatas);
                                    }
                                }
                            }

                            // 行の作成
                            string[,] cells = new string[1 + lstLstProVal.Count, lstProNames.Count];
                            // Row 0 is the header, and its width equals the property count even
                            // when no data rows are kept.
                            for (int i = 0; i < lstProNames.Count; i++)
                            {
                                cells[0, i] = lstProNames[i];
                            }
                            if (lstLstProVal.Count > 0)
                            {
                                // Data rows start at row 1. With 2 properties and 3 kept rows the
                                // grid is 4 by 2, and cells for properties without a value stay
                                // null.
                                for (int i = 0; i < lstLstProVal.Count; i++)
                                {
                                    for (int j = 0; j < lstLstProVal[i].Count(); j++)
                                    {
                                        cells[i + 1, j] = lstLstProVal[i][j];
                                    }
                                }
                            }


                            // Each definition adds one sheet entry. Add throws if two definitions
                            // map to the same sheet name, and the outer catch then reports a
                            // generic error.
                            dictOutputVal.Add(strSheetName, (cells, ExcelIO.SHEET_TYPE.InfoExport));

                        }
                        finally
                        {
                            // ProgressBarの更新
                            formPrg.UpdatePrgValue();
                        }
                    }
                    // Checked inside the transaction; returning here disposes it uncommitted,
                    // which changes nothing because it only read.
                    if (dictOutputVal.Count < 1)
                    {
                        Common.ShowErrMsg("出力データの作成に失敗しました。", c3dMainWin, "Ark-Civil");
                        return;
                    }
                    // Committed after all reads; the workbook itself is written after the
                    // transaction ends.
                    tr.Commit();
                }

                /*** Excel出力 ***/
                int ExportExceResult = ExcelIO.ExportExcelFile(formPrg, strExportFilePath, dictOutputVal, false, out strErrMsg);
                switch (ExportExceResult)
                {
                    case -1:
                    case 0:
                        Common.ShowErrMsg(strErrMsg, c3dMainWin, "Ark-Civil");
                        return;
                }
                Common.ShowSuccessMsg(c3dMainWin, "正常終了しました。");
                WriteCmdLine(ed, "正常終了しました。");
            }
            catch
            {
                Common.ShowErrMsg("属性情報のExcel出力コマンド実行中にエラーが発生しました。", c3dMainWin, "Ark-Civil");
            }
            finally
            {
                // 開いていたプログレスバー閉じる
                if (formPrg != null) { formPrg.CloseForm(); }

                Cursor.Current = Cursors.Default;
            }
        }

        #endregion

        #region S 19.パレットによる属性情報によるフィルタ操作　---------------------------
        /// <summary>
        ///  属性情報による表示制御 コマンド
        /// </summary>
        [CommandMethod("DisplayControl")]
        public static void Cmd_DisplayControl()
        {
            // The wait cursor is set before the try; the finally restores it whether the palette
            // opens or fails.
            Cursor.Current = Cursors.WaitCursor;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            AcadMainWindow c3dMainWin = null;
            try
            {
                c3dMainWin = new AcadMainWindow();

                // License gate, identical to the other data commands.
                if (InvalidLic)
                {
                    Common.ShowErrMsg("ライセンスが認証されていません。", c3dMainWin, "CIM情報付与：ライセンス管理");
                    return;
                }

                if (doc.IsNamedDrawing == false)
                {
                    Common.ShowErrMsg("図面ファイルが読み込まれていないか未保存です。", c3dMainWin, "Ark-Civil");
                    return;
                }

                // Stops before any palette is created when the autosave check fails.
                if (!Common.CheckAutoSave(c3dMainWin)) return; // C3Dの自動保存処理が失敗していたら抜ける

                // パレットセットが無ければ作成
                if (PaletteSet_Set == null) PaletteSet_Set = new PaletteSet("属性情報による表示制御");

                // Removes all palettes from the set, so running the command again replaces the
                // control instead of adding another tab.
                while (PaletteSet_Set.Count > 0)
                {
                    PaletteSet_Set.Remove(0);
                }

                //Paletteをドッキングとフローティングを可能にする
                PaletteSet_Set.Style =
                    PaletteSetStyles.ShowPropertiesMenu
                    | PaletteSetStyles.ShowAutoHideButton
                    | PaletteSetStyles.ShowCloseButton
                    | PaletteSetStyles.Snappable
                    | PaletteSetStyles.ShowTabForSingle;

                // A new control is created on every run; the old one leaves the set through Remove
                // above.
                FormDisplayControl ctrlDispCtrl = new FormDisplayControl();
                //PaletteにPanelを追加する
                PaletteSet_Set.Add("", ctrlDispCtrl);
                // The set is made visible and docked on the right. The event handlers below
                // dispose it on activation, destruction or layout switch.
                PaletteSet_Set.Visible = true;
                PaletteSet_Set.Dock = DockSides.Right;
            }
            catch
            {
                // The message is shown with no owner window.
                Common.ShowErrMsg("パレットセットの表示中にエラーが発生しました。", null, "Ark-Civil");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Static flags consumed by Document_CommandEnded. IsFromButtonEvent marks commands started
        /// from the palette, and SkipCommandEndedCount is the number of CommandEnded events still
        /// to pass before the cursor is reset.
        /// </summary>
        public static class PaletteControl
        {
            /// <summary>
            /// ボタン操作かどうか (true=属性情報による表示制御パレット内のした操作)
            /// </summary>
            public static bool IsFromButtonEvent { get; set; }
            /// <summary>
            /// CommandEnded イベントを何回スキップするか
            /// </summary>
            public static int SkipCommandEndedCount { get; set; }
        }

        /// <summary>
        /// ドキュメントがアクティブになったときに行う処理
        /// </summary>
        private void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            // 属性情報による表示制御パレットセットを消す
            if (PaletteSet_Set != null)
            {
                // Any document activation hides and disposes the palette and clears the field. The
                // next DisplayControl run then creates a fresh set for the newly active drawing.
                PaletteSet_Set.Visible = false;
                PaletteSet_Set.Dispose();
                PaletteSet_Set = null;
            }

            // Documents opened after load get their CommandEnded and LayoutSwitched handlers here.
            // Remove-then-add keeps one subscription per document across repeated activations.
            Document doc = e.Document;
            if (doc != null)
            {
                doc.CommandEnded -= Document_CommandEnded;
                doc.LayoutSwitched -= Document_LayoutSwitched;
                doc.CommandEnded += Document_CommandEnded;
                doc.LayoutSwitched += Document_LayoutSwitched;
            }
        }

        /// <summary>
        /// ドキュメントが破棄される時に行う処理
        /// </summary>
        private void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            // 属性情報による表示制御パレットセットを消す
            if (PaletteSet_Set != null)
            {
                // Same teardown as on activation, so the palette never outlives the drawing it was
                // opened for.
                PaletteSet_Set.Visible = false;
                PaletteSet_Set.Dispose();
                PaletteSet_Set = null;
            }
        }

        /// <summary>
        /// コマンドが終わったときに行う処理
        /// </summary>
        private void Document_CommandEnded(object sender, CommandEventArgs e)
        {
            string cmdName = e.GlobalCommandName.ToUpperInvariant();

            // ボタン操作の直接コマンド実行後の CommandEnded イベント = 1回分スキップ
            if (PaletteControl.IsFromButtonEvent && PaletteControl.SkipCommandEndedCount > 0)
            {
                // Decrements on each ended command while a palette operation is pending. With a
                // count of 2, the first event leaves 1 and returns; the second reaches 0, clears
                // the flag and restores the cursor.
                PaletteControl.SkipCommandEndedCount--;
                // While events remain to be skipped, the cursor is left unchanged.
                if (PaletteControl.SkipCommandEndedCount > 0) return; // まだスキップ回数が残っている
                PaletteControl.IsFromButtonEvent = false;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            else
            {
                // Any other command end clears both flags and restores the default cursor, so a
                // stale count cannot carry into later commands.
                PaletteControl.IsFromButtonEvent = false;
                PaletteControl.SkipCommandEndedCount = 0;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// レイアウトが変更された時に行う処理
        /// </summary>
        private void Document_LayoutSwitched(object sender, LayoutSwitchedEventArgs e)
        {
            if (PaletteSet_Set != null)
            {
                // A layout switch closes the palette the same way as activation, and the user must
                // run DisplayControl again.
                PaletteSet_Set.Visible = false;
                PaletteSet_Set.Dispose();
                PaletteSet_Set = null;
            }
        }
        #endregion

        #region S ライセンス管理 ---------------------------

        /// <summary>
        /// ライセンスチェックイン
        /// </summary>
        [CommandMethod("CheckInArkLicense")]
        public static async void Cmd_CheckInArkLicense()
        {
            // Manually checks the license in and reports the outcome in a dialog and on the
            // command line.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            AcadMainWindow c3dMainWin = null;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Created before the license check so that every message below has a main-window
                // owner.
                c3dMainWin = new AcadMainWindow(); // 相対バージョンのウィンドウを表面にもってくるために必要

                // Recreates the license object when it is missing. A false return means it still
                // could not be created, and a message has already been shown.
                if (!Check_ArkLicIsNull(c3dMainWin)) return;

                // As an async void command, AutoCAD regards the command as finished at this await.
                // The messages and the cursor reset in finally run when the check-in task
                // completes.
                await CheckInLicense();
                if (InvalidLic)
                {
                    // On failure the license object's status text explains the reason, both in the
                    // dialog and on the command line.
                    Common.ShowErrMsg(ArkLic.StatusMessage, c3dMainWin, "CIM情報付与：ライセンス管理");
                    WriteCmdLine(ed, "CIM情報付与：" + ArkLic.StatusMessage);
                }
                else
                {
                    Common.ShowInfoMsg(c3dMainWin, "ライセンスが認証されました。", "CIM情報付与：ライセンス管理");
                    WriteCmdLine(ed, "CIM情報付与：ライセンスが認証されました。");
                }
            }
            catch
            {
                Common.ShowErrMsg("ライセンス取得コマンド実行中にエラーが発生しました。", c3dMainWin, "Ark-Civil");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// ライセンスチェックアウト
        /// </summary>
        [CommandMethod("CheckOutArkLicense")]
        public static async void Cmd_CheckOutArkLicense()
        {
            // Manually checks the license out. Unlike Terminate, it keeps the license object, so a
            // later check-in reuses it.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            AcadMainWindow c3dMainWin = null;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                c3dMainWin = new AcadMainWindow(); // 相対バージョンのウィンドウを表面にもってくるために必要

                if (!Check_ArkLicIsNull(c3dMainWin)) return;

                // InvalidLic becomes true once CheckOut completes without throwing, and every data
                // command is then blocked until the next successful check-in.
                await ArkLic.CheckOut();
                InvalidLic = true;
                Common.ShowInfoMsg(c3dMainWin, "ライセンス認証が解除されました。", "CIM情報付与：ライセンス管理");
                WriteCmdLine(ed, "CIM情報付与：ライセンス認証が解除されました。");
            }
            catch
            {
                Common.ShowErrMsg("ライセンス解除コマンド実行中にエラーが発生しました。", c3dMainWin, "Ark-Civil");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Holds the directory to restore in Cmd_ShowArkLicense. Because it is static, another run
        /// that starts before the first one finishes overwrites it.
        /// </summary>
        private static string SavedDir = null;
        /// <summary>
        /// ライセンスバージョン情報
        /// </summary>
        [CommandMethod("ShowArkLicense")]
        public static async void Cmd_ShowArkLicense()
        {
            AcadMainWindow c3dMainWin = null;
            try
            {
                // The current directory is switched to the assembly folder while the license
                // object is used here, the same switch InitArkLic makes.
                SavedDir = System.IO.Directory.GetCurrentDirectory();
                string newCurDir = System.IO.Path.GetDirectoryName(typeof(Command).Assembly.Location);
                // The directory comes from the assembly's Location, so it points at the folder of
                // the loaded DLL.
                System.IO.Directory.SetCurrentDirectory(newCurDir); // CurrentDirectoryを現在実行中のdllの場所に変更する
                c3dMainWin = new AcadMainWindow(); // 相対バージョンのウィンドウを表面にもってくるために必要

                if (!Check_ArkLicIsNull(c3dMainWin)) return;

                // The await returns control to AutoCAD, so the directory is restored only when the
                // returned task completes.
                await ArkLic.ShowAboutBox(Application.MainWindow.Handle);
            }
            catch
            {
                // Any failure, including a missing license object, ends the command without a
                // message.
                return;
            }
            finally
            {
                // SavedDir is empty only if reading the current directory threw, and then there is
                // nothing to restore.
                if (!string.IsNullOrEmpty(SavedDir))
                {
                    System.IO.Directory.SetCurrentDirectory(SavedDir); // CurrentDirectoryをautocadの場所に戻す
                }
            }
        }

        /// <summary>
        /// 起動時のライセンス自動取得機能ON/OFF
        /// </summary>
        [CommandMethod("ToggleAutomaticQualaRaIn")]
        public static void Cmd_ToggleAutomaticQualaRaIn()
        {
            // Shows and saves the auto check-in setting that Initialize reads at the next load; it
            // does not check the license in or out.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            AcadMainWindow c3dMainWin = null;
            RegistryKey regKey = null;
            try
            {
                c3dMainWin = new AcadMainWindow();

                // CreateSubKey opens the key if it exists or creates it, in both cases writable,
                // so the setting can be saved below.
                regKey = Define.MainRegKey.CreateSubKey(Define.RegKeyPath);
                if (regKey == null)
                {
                    Common.ShowErrMsg("ライセンス自動取得設定の取得、または作成に失敗したため、設定できません。", c3dMainWin, "Ark-Civil");
                    return;
                }

                // ライセンス自動取得のレジストリ設定を取得
                int nRegVal = GetRegVal_AutoCheckIn(regKey);

                // With no stored value, the dialog starts from the initial value of true. That
                // default is written immediately, even if the dialog is then cancelled.
                bool bAutoCheckIn = Define.bInitVal_AutoCheckIn; // 初期値=初回はON表示
                if (nRegVal < 0)
                {
                    SetRegVal_AutoCheckIn(regKey, bAutoCheckIn);
                }
                else
                {
                    // Any stored non-negative value is turned into the flag; only 0 means off.
                    bAutoCheckIn = ConvToAutoCheckIn(nRegVal);
                }

                // ダイアログでユーザに設定値を確認
                using (FormToggleAutoLicCheckIn formToggleAutoLicCheck = new FormToggleAutoLicCheckIn(bAutoCheckIn))
                {
                    // Cancel keeps the stored value unchanged; the finally still closes the key.
                    if (Application.ShowModalDialog(Application.MainWindow.Handle, formToggleAutoLicCheck, false) != DialogResult.OK) return;

                    bAutoCheckIn = formToggleAutoLicCheck.AutoLicCheckIn;
                }

                // A false return means SetValue threw, and the user is told that saving failed.
                if (!SetRegVal_AutoCheckIn(regKey, bAutoCheckIn))
                {
                    Common.ShowErrMsg("ライセンス自動取得機能の設定の保存に失敗しました。", c3dMainWin, "Ark-Civil");
                }
                else
                {
                    // The dialog and the command line both report the state that was just saved.
                    if (bAutoCheckIn)
                    {
                        Common.ShowSuccessMsg(c3dMainWin, "起動時のライセンス自動取得機能をONにしました。");
                        WriteCmdLine(ed, "ライセンス自動取得機能：ON");
                    }
                    else
                    {
                        Common.ShowSuccessMsg(c3dMainWin, "起動時のライセンス自動取得機能をOFFにしました。");
                        WriteCmdLine(ed, "ライセンス自動取得機能：OFF");
                    }
                }
            }
            catch
            {
                Common.ShowErrMsg("ライセンス自動取得コマンド実行中にエラーが発生しました。", c3dMainWin, "Ark-Civil");
            }
            finally
            {
                // The key is closed on every path once it was opened or created.
                if (regKey != null)
                {
                    regKey.Close();
                }
            }
        }
        #endregion

        #region 属性情報確認ファイル取得
        /// <summary>
        /// Rebuilds property set definitions and values from confirmation workbooks, one per group.
        /// It validates each workbook's layout and keys, then drops groups with input gaps. It
        /// deletes and recreates each remaining group's list and info definitions, attaches
        /// property sets to the objects named by file-and-handle keys, and writes the values,
        /// reporting through a log beside the drawing.
        /// </summary>
        [CommandMethod("ConfirmationFileAcquisition")]
        public static void confirmation_file_acquisition()
        {
            /*************変数定義****************/
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // The database is used to resolve handles, unlock and lock layers, and list the
            // property set definitions.
            Database db = doc.Database;
            Editor ed = doc.Editor;
            AcadMainWindow c3dMainWin = null;
            /*************変数宣言****************/
            string strErrMsg = "";
            // Always false in this command; it is passed to the progress form and to the
            // definition helpers.
            bool bReasgData = false;
            //======================================================
            try
            {
                // Filled by ReadXml below; it supplies sheet names and delimiters for every lookup
                // in this command.
                XmlData xmlData;
                c3dMainWin = new AcadMainWindow();

                if (InvalidLic)
                {
                    Common.ShowErrMsg("ライセンスが認証されていません。", c3dMainWin, "CIM情報付与：ライセンス管理");
                    return;
                }

                if (doc.IsNamedDrawing == false)
                {
                    Common.ShowErrMsg("図面ファイルが読み込まれていないか未保存です。", c3dMainWin, "Ark-Civil");
                    return;
                }

                if (!Common.CheckAutoSave(c3dMainWin)) return; // C3Dの自動保存処理が失敗していたら抜ける
                /************** コントロールファイルの読み込み ****************/
                if (!XmlIO.ReadXml(out xmlData, out strErrMsg))
                {
                    Common.ShowErrMsg(strErrMsg, c3dMainWin, "Ark-Civil");
                    return;
                }

                // 図面のあるフォルダパスを取得
                if (!Common.GetDocPath(doc, out string strDocPath, out strErrMsg)
                || !Common.GetDir(strDocPath, out string strDocDir, out strErrMsg)
                || !Common.CheckDirLength(strDocDir, out strErrMsg)
                || !Common.CheckPathChar(strDocDir, out strErrMsg, false))
                {
                    Common.ShowErrMsg(strErrMsg + "\r\n属性付与は実行できません。", c3dMainWin, "Ark-Civil");
                    return;
                }

                FormProgress_CreateDefs formPrg_cpsdDat = null;
                FormProgress formPrg = null;
                // Stays Cancel until the file dialog returns OK, so earlier exits write no log.
                DialogResult selFileDialogRes = DialogResult.Cancel;
                List<Log> logs = new List<Log>();
                List<Log> addLogs; //追加ログ
                // Set only when layer unlocking fails. GetLstLogs then adds the interruption text.
                bool bReturn = false; // 中断したか
                bool bOutputLog = true; // ログを出力するか
                string strAddLogMsg = "";
                // Set when the progress form reports cancel or a MngDefs stage fails; the finally
                // then shows "stopped".
                bool bAbort = false;
                List<string> lstLyrNames = null; //ロック解除し、ロックをかけるレイヤ名リスト
                try
                {
                    // Fixed to All here; it is used only to set up the progress form.
                    FormCreateProSetDefs.Action selAction = FormCreateProSetDefs.Action.All;

                    // ダイアログ
                    Cursor.Current = Cursors.WaitCursor;
                    // Reused by every file read in the selection loop; after the loop it points at
                    // the book of each group in turn.
                    Dictionary<string, object[,]> dictBookData = new Dictionary<string, object[,]>();
                    List<string> lstTgtGrp = null;
                    // Per group: the list sheet's cells with its fixed anchor (2,1). Row 2 holds
                    // property names, and rows 5 and later hold keys in column 1 and values from
                    // column 2.
                    Dictionary<string, (int rowNum, int colNum, object[,] cells)> dictGrpAndData = new Dictionary<string, (int rowNum, int colNum, object[,] cells)>(); //作成対象グループ名と、キーリストシートのデータ
                    // Per group: the objects the key list resolved to in this drawing, as (key
                    // text, ObjectId, class name) tuples without duplicates.
                    Dictionary<string, List<(string fileName, ObjectId objId, string objClsName)>> dictGrpAndHdlAndObjIds = new Dictionary<string, List<(string fileName, ObjectId objId, string objClsName)>>(); //作成対象グループ名で、対象ファイル名-オブジェクトハンドル-オブジェクトのリスト
                    // Per group and info sheet name: the header and data type of each fully filled
                    // column from column 3 onward.
                    Dictionary<string, Dictionary<string, List<(string infoHeader, TplSheetData.DATA_TYPE dataType)>>> dictGrpAndLstProSetAndDataTypes = new Dictionary<string, Dictionary<string, List<(string infoHeader, TplSheetData.DATA_TYPE dataType)>>>(); //作成対象グループ名で、作成プロパティセット名で、属性名-データタイプのリスト
                    // Per group and property name: each row key mapped to the values of its row.
                    Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> dictGrpAndInfoProSetAndLstProGrpAndSheetVals = new Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>(); //作成対象グループ名で、作成プロパティセット名で、属性情報ヘッダ-属性値のリスト
                    Dictionary<string, Dictionary<string, object[,]>> dictGrpAndBookDatas = new Dictionary<string, Dictionary<string, object[,]>>(); //作成対象グループ名で、確認ファイルのシートデータ
                    // Per group: the distinct object types among the resolved objects. They are
                    // passed to the definition helpers.
                    Dictionary<string, List<AssignCondData.OBJ_TYPE>> dictGrpAndObjTypes = new Dictionary<string, List<AssignCondData.OBJ_TYPE>>(); //作成対象グループ名で、モデル上の図面ファイルの型リスト
                    // Per group: the confirmation file name. It is used only to fill FileName on
                    // logs.
                    Dictionary<string, string> dictGrpAndImportFilePath = new Dictionary<string, string>();// 今回コマンドで取込をした確認ファイルのブックのファイル名
                    // The form also reports an abort message. Null and empty both mean the command
                    // continues; any other text is shown and the command ends before any file is
                    // read.
                    using (FormNavisFile licFileDialog = new FormNavisFile(xmlData, (strDocPath, strDocDir), out string strCfmPathAbortMsg))
                    {
                        if (strCfmPathAbortMsg != null)
                        {
                            if (strCfmPathAbortMsg != "")
                            {
                                Common.ShowErrMsg(strCfmPathAbortMsg, c3dMainWin, "Ark-Civil");
                                return;
                            }
                        }
                        // The dialog is shown again whenever an import or validation step fails.
                        // The loop ends on the first pass with no failure, or when the user
                        // cancels.
                        bool bReselect = true;
                        while (bReselect)
                        {
                            Cursor.Current = Cursors.Default;
                            bReselect = false;
                            // The same form instance is shown on every pass of the loop.
                            selFileDialogRes = Application.ShowModalDialog(Application.MainWindow.Handle, licFileDialog, false);
                            // Cancel at any pass leaves before any drawing change; the finally
                            // writes nothing because selFileDialogRes is not OK.
                            if (selFileDialogRes != DialogResult.OK) return; // 対象ファイル選択場面でキャンセルボタンが押された場合

                            Cursor.Current = Cursors.WaitCursor;
                            // The selected paths are read again from the form on every pass.
                            List<string> lstCfmFilePath = licFileDialog.CfmPaths;

                            /* 確認ファイル取り込み */
                            lstTgtGrp = new List<string>();
                            // Results of a previous, rejected pass are discarded so that the
                            // groups of the new selection start empty.
                            if (dictGrpAndBookDatas.Count > 0) dictGrpAndBookDatas = new Dictionary<string, Dictionary<string, object[,]>>();
                            if (dictGrpAndImportFilePath.Count > 0) dictGrpAndImportFilePath = new Dictionary<string, string>();
                            if (dictGrpAndData.Count > 0) dictGrpAndData = new Dictionary<string, (int rowNum, int colNum, object[,] cells)>();
                            // Imports all selected workbooks at once. An empty error text means
                            // success, and the list of target groups comes back alongside it.
                            ExcelIO.ImportExcelConfirmationBooks(lstCfmFilePath.ToList(), out Dictionary<string, Dictionary<string, object[,]>> dictAllBookData, out string strImportErrMsg, out List<string> lstImportTgtGrp, formPrg, strDocPath, xmlData);
                            // A failed import shows its text under the "確認" title and sends the
                            // user back to the dialog.
                            if (strImportErrMsg != "")
                            {
                                Cursor.Current = Cursors.Default;
                                Common.ShowErrMsg(strImportErrMsg, c3dMainWin, "確認");
                                bOutputLog = false;
                                bReselect = true; // ファイルダイアログ選択画面に戻る
                            }
                            // The target list is replaced only when the import found groups;
                            // otherwise it keeps the empty list created for this pass.
                            if (lstImportTgtGrp != null && lstImportTgtGrp.Count > 0) lstTgtGrp = lstImportTgtGrp;

                            if (!bReselect)
                            {
                                // Each file is read again on its own to find its group; the first
                                // invalid file ends this pass and reopens the dialog.
                                foreach (string strCfmFilePath in lstCfmFilePath)
                                {
                                    if (!ExcelIO.ImportALLSheets(strCfmFilePath, out dictBookData, out strErrMsg))
                                    {
                                        Cursor.Current = Cursors.Default;
                                        Common.ShowErrMsg("選択されたファイルの中に確認ファイルではないものがあります。", c3dMainWin, "確認");
                                        bOutputLog = false;
                                        bReselect = true; // ファイルダイアログ選択画面に戻る
                                        break;
                                    }

                                    // The name of the book's first sheet identifies the group the
                                    // file belongs to.
                                    KeyValuePair<string, object[,]> firstSheet = dictBookData.First();
                                    if (!Common.GetTargetGrpFromCheckSheet(xmlData, firstSheet.Key, out string strGrpName, out strErrMsg))
                                    {
                                        Cursor.Current = Cursors.Default;
                                        Common.ShowErrMsg("選択されたファイルの中に確認ファイルではないものがあります。", c3dMainWin, "確認");
                                        bOutputLog = false;
                                        bReselect = true; // ファイルダイアログ選択画面に戻る
                                        break;
                                    }

                                    // The book must contain the list sheet named by
                                    // GetLstProSetName for its group; a default KeyValuePair means
                                    // no sheet matched.
                                    KeyValuePair<string, object[,]> firstLstSheet = dictBookData.FirstOrDefault(p => p.Key == Common.GetLstProSetName(xmlData, strGrpName));
                                    if (firstLstSheet.Equals(default(KeyValuePair<string, object[,]>)))
                                    {
                                        Cursor.Current = Cursors.Default;
                                        Common.ShowErrMsg("選択されたファイルの中に確認ファイルではないものがあります。", c3dMainWin, "確認");
                                        bOutputLog = false;
                                        bReselect = true; // ファイルダイアログ選択画面に戻る
                                        break;
                                    }

                                    // The list sheet's layout is fixed: property names on row 2,
                                    // with the anchor column 1.
                                    object[,] cells = firstLstSheet.Value;
                                    (int rowNum, int colNum) firstData = (2, 1);

                                    /* 作成対象グループ名*/
                                    dictGrpAndBookDatas.Add(strGrpName, dictBookData);
                                    // Only the file name is kept, so logs name the workbook
                                    // without its folder.
                                    string strImportFileName = System.IO.Path.GetFileName(strCfmFilePath);
                                    // Repeating a group across two selected files makes Add throw,
                                    // which the inner catch reports as a general error.
                                    dictGrpAndImportFilePath.Add(strGrpName, strImportFileName);
                                    dictGrpAndData.Add(strGrpName, (firstData.rowNum, firstData.colNum, cells));
                                }
                            }
                        }

                        //エラーログ初期化
                        logs.Clear();
                        // Reset after the loop because rejected passes cleared it; only the final
                        // selection decides whether a log is written.
                        bOutputLog = true;
                        // The default cursor is restored before the progress form opens.
                        Cursor.Current = Cursors.Default;
                        /* プロパティセット定義作成・付与プログレスバー */
                        formPrg_cpsdDat = new FormProgress_CreateDefs(lstTgtGrp, lstTgtGrp, selAction, bReasgData, Application.MainWindow, true);
                        Application.ShowModelessDialog(Application.MainWindow.Handle, formPrg_cpsdDat, false);
                        // The conversion stage is announced before the per-group parsing starts.
                        formPrg_cpsdDat.NowAction(FormProgress_CreateDefs.ACTION.ConvData);

                        List<string> lstErrorTgtGrp = null; //不備報告対象グループ名
                        // 作成対象グループ単位で処理
                        foreach (string grp in lstTgtGrp)
                        {
                            // The bar is re-sized to the group count at the start of each group.
                            formPrg_cpsdDat.InitPrgValue(lstTgtGrp.Count);
                            formPrg_cpsdDat.NowGrp(grp);

                            // グループ単位の確認ファイル シートデータ取得
                            dictGrpAndBookDatas.TryGetValue(grp, out dictBookData);
                            // Gives the group's list sheet cells and anchor; the loop below reads
                            // property names from its anchor row.
                            dictGrpAndData.TryGetValue(grp, out (int rowNum, int colNum, object[,] cells) keySheet);

                            // プロパティセット名リスト
                            List<object> lstProName = new List<object>();
                            List<object> lstName = new List<object>();
                            // Reads the anchor row and the row below it from the anchor column
                            // onward, skipping column 1. For a row 2 of [key, "P1", "P2"],
                            // lstProName becomes ["P1", "P2"].
                            for (int col = keySheet.colNum; col <= keySheet.cells.GetLength(1); col++)
                            {
                                object objProName = keySheet.cells[keySheet.rowNum, col];
                                object objName = keySheet.cells[keySheet.rowNum + 1, col];
                                object objHandle = keySheet.cells[keySheet.rowNum + 2, col];
                                if (col != 1)
                                {
                                    lstProName.Add(objProName);
                                    lstName.Add(objName);
                                }
                            }

                            Dictionary<string, KeyValuePair<string, object[,]>> dictSheetNameAndSheets = new Dictionary<string, KeyValuePair<string, object[,]>>();
                            Dictionary<string, List<(string infoHeader, TplSheetData.DATA_TYPE dataType)>> dictLstProSetAndDataTypes = new Dictionary<string, List<(string infoHeader, TplSheetData.DATA_TYPE dataType)>>();  //作成プロパティセット名と、属性名-データタイプのリスト
                            Dictionary<string, Dictionary<string, List<string>>> dictLstProGrpAndSheetVals = new Dictionary<string, Dictionary<string, List<string>>>();  //プロパティセット名と、ファイル名-オブジェクトハンドル・属性値のリスト
                            // Takes the list sheet again from the group's book, for the layout and
                            // header checks.
                            KeyValuePair<string, object[,]> checkSheet = dictBookData.FirstOrDefault(p => p.Key == Common.GetLstProSetName(xmlData, grp));
                            // A list sheet that fails the layout check is logged as not being a
                            // confirmation file; the group stays a target, because only gap errors
                            // exclude groups.
                            if (!DataConv.CheckCheckFileFormat(xmlData, checkSheet.Value, out (int rowNum, int colNum) firstData, out strErrMsg, strDocPath))
                            {
                                dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                logs.Add(new Log()
                                {
                                    FileName = importFileName,
                                    SheetName = Common.GetLstProSetName(xmlData, grp),
                                    ErrMsg = importFileName + "は、確認ファイルの表形式ではありません。"
                                });
                            }
                            else
                            {
                                // Skips the column checks when the group's book has no list sheet.
                                if (!checkSheet.Equals(default(KeyValuePair<string, object[,]>)))
                                {
                                    // From column 3 onward, rows 2, 3 and 4 must all be filled.
                                    // Any gap is logged and puts the group on lstErrorTgtGrp,
                                    // which removes it before deletion.
                                    for (int col = 3; col <= checkSheet.Value.GetLength(1); col++)
                                    {
                                        if (checkSheet.Value[2, col] == null || Common.IsNullOrEmpty(checkSheet.Value[2, col])
                                        || checkSheet.Value[3, col] == null || Common.IsNullOrEmpty(checkSheet.Value[3, col])
                                        || checkSheet.Value[4, col] == null || Common.IsNullOrEmpty(checkSheet.Value[4, col]))
                                        {
                                            dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                            logs.Add(new Log()
                                            {
                                                ConfirmatKey = (int)Log.CONFIRMAT_KEY.ConfirmationFileChange,
                                                FileName = importFileName,
                                                SheetName = Common.GetLstProSetName(xmlData, grp),
                                                ColNum = col,
                                                ErrMsg = "入力不備があります。"
                                            });
                                            if (lstErrorTgtGrp == null) lstErrorTgtGrp = new List<string>();
                                            if (!lstErrorTgtGrp.Contains(grp)) lstErrorTgtGrp.Add(grp);
                                        }
                                        else
                                        {
                                            (string infoHeader, TplSheetData.DATA_TYPE dataType) lstDataType = (checkSheet.Value[2, col].ToString(), TplSheetData.GetDataType(checkSheet.Value[3, col].ToString(), out bool wasISO));
                                            // データ型が変換出来なかったときは注意喚起ログを出す。
                                            if (!wasISO)
                                            {
                                                // An unrecognized data type text only produces a
                                                // warning; the column still counts and the group
                                                // stays a target.
                                                dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                                logs.Add(new Log()
                                                {
                                                    ConfirmatKey = (int)Log.CONFIRMAT_KEY.ConfirmationFileChange,
                                                    FileName = importFileName,
                                                    SheetName = Common.GetLstProSetName(xmlData, grp),
                                                    ColNum = col,
                                                    ErrMsg = "データタイプの取得が出来ませんでした。文字型に属性修正して出力します。"
                                                });
                                            }
                                        }
                                    }
                                    Dictionary<string, List<string>> dictLstData = new Dictionary<string, List<string>>();
                                    // Rows from 5 onward are keyed by column 1. A repeated key is
                                    // logged and its later row is ignored, so the first occurrence
                                    // wins.
                                    for (int row = 5; row <= checkSheet.Value.GetLength(0); row++)
                                    {
                                        List<string> lstData = new List<string>();
                                        for (int col = 3; col <= checkSheet.Value.GetLength(1); col++)
                                        {
                                            // Null cells become empty strings, so each row has one
                                            // entry per column from column 3.
                                            if (checkSheet.Value[row, col] != null) lstData.Add(checkSheet.Value[row, col].ToString());
                                            else lstData.Add("");
                                        }
                                        if (!dictLstData.ContainsKey(checkSheet.Value[row, 1].ToString()))
                                        {
                                            dictLstData.Add(checkSheet.Value[row, 1].ToString(), lstData);
                                        }
                                        else
                                        {
                                            dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                            logs.Add(new Log()
                                            {
                                                ConfirmatKey = (int)Log.CONFIRMAT_KEY.ConfirmationFileChange,
                                                FileName = importFileName,
                                                SheetName = Common.GetLstProSetName(xmlData, grp),
                                                RowNum = row,
                                                ColNum = 1,
                                                ErrMsg = "ファイル名‐オブジェクトハンドル[" + checkSheet.Value[row, 1].ToString() + "]が重複しています。"
                                            });
                                        }
                                    }
                                }

                                // 属性情報プロパティセットのシート
                                foreach (string proName in lstProName)
                                {
                                    // Each info sheet is named from the group, the xmlData
                                    // property set delimiter and the property name, in that order.
                                    string strProSheetName = grp + xmlData.Delimiter.ProSetDef + proName;
                                    checkSheet = dictBookData.FirstOrDefault(p => p.Key == grp + xmlData.Delimiter.ProSetDef + proName);
                                    // A sheet that does not exist is skipped without a log. One
                                    // that exists but fails the layout check is logged and its
                                    // data is not used.
                                    if (checkSheet.Value != null && !DataConv.CheckCheckFileFormat(xmlData, checkSheet.Value, out firstData, out strErrMsg, strDocPath))
                                    {
                                        dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                        logs.Add(new Log()
                                        {
                                            FileName = importFileName,
                                            SheetName = strProSheetName,
                                            ErrMsg = importFileName + "は、確認ファイルの表形式ではありません。"
                                        });
                                    }
                                    else if (!checkSheet.Equals(default(KeyValuePair<string, object[,]>)))
                                    {
                                        // Only sheets that passed the layout check are recorded.
                                        dictSheetNameAndSheets.Add(strProSheetName, checkSheet);

                                        List<(string infoHeader, TplSheetData.DATA_TYPE dataType)> lstDataTypes = new List<(string infoHeader, TplSheetData.DATA_TYPE dataType)>();
                                        // Same rules as the list sheet: rows 2 to 4 must be filled
                                        // from column 3, and any gap excludes the group.
                                        for (int col = 3; col <= checkSheet.Value.GetLength(1); col++)
                                        {
                                            if (checkSheet.Value[2, col] == null || Common.IsNullOrEmpty(checkSheet.Value[2, col])
                                            || checkSheet.Value[3, col] == null || Common.IsNullOrEmpty(checkSheet.Value[3, col])
                                            || checkSheet.Value[4, col] == null || Common.IsNullOrEmpty(checkSheet.Value[4, col]))
                                            {
                                                dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                                logs.Add(new Log()
                                                {
                                                    FileName = importFileName,
                                                    SheetName = strProSheetName,
                                                    ColNum = col,
                                                    ErrMsg = "入力不備があります。"
                                                });
                                                if (lstErrorTgtGrp == null) lstErrorTgtGrp = new List<string>();
                                                if (!lstErrorTgtGrp.Contains(grp)) lstErrorTgtGrp.Add(grp);
                                            }
                                            else
                                            {
                                                (string infoHeader, TplSheetData.DATA_TYPE dataType) lstDataType = (checkSheet.Value[2, col].ToString(), TplSheetData.GetDataType(checkSheet.Value[3, col].ToString(), out bool wasISO));
                                                // データ型が変換出来なかったときは注意喚起ログを出す。
                                                if (!wasISO)
                                                {
                                                    dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                                    logs.Add(new Log()
                                                    {
                                                        FileName = importFileName,
                                                        SheetName = strProSheetName,
                                                        ColNum = col,
                                                        ErrMsg = "データタイプの取得が出来ませんでした。文字型に属性修正して出力します。"
                                                    });
                                                }
                                                // Only fully filled columns contribute a header and
                                                // type pair.
                                                lstDataTypes.Add(lstDataType);
                                            }
                                        }
                                        Dictionary<string, List<string>> dictLstData = new Dictionary<string, List<string>>();
                                        // Values are keyed by column 1 from row 5 onward. Repeated
                                        // keys are logged and the first row kept, and null cells
                                        // become empty strings.
                                        for (int row = 5; row <= checkSheet.Value.GetLength(0); row++)
                                        {
                                            List<string> lstData = new List<string>();
                                            for (int col = 3; col <= checkSheet.Value.GetLength(1); col++)
                                            {
                                                if (checkSheet.Value[row, col] != null) lstData.Add(checkSheet.Value[row, col].ToString());
                                                else lstData.Add("");
                                            }
                                            if (!dictLstData.ContainsKey(checkSheet.Value[row, 1].ToString()))
                                            {
                                                dictLstData.Add(checkSheet.Value[row, 1].ToString(), lstData);
                                            }
                                            else
                                            {
                                                dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                                logs.Add(new Log()
                                                {
                                                    FileName = importFileName,
                                                    SheetName = strProSheetName,
                                                    RowNum = row,
                                                    ColNum = 1,
                                                    ErrMsg = "ファイル名‐オブジェクトハンドル[" + checkSheet.Value[row, 1].ToString() + "]が重複しています。"
                                                });
                                            }
                                        }
                                        // The types are keyed by the full sheet name, while the
                                        // values on the next line are keyed by the bare property
                                        // name.
                                        dictLstProSetAndDataTypes.Add(strProSheetName, lstDataTypes);
                                        dictLstProGrpAndSheetVals.Add(proName, dictLstData);
                                    }
                                }

                                // Every parsed group is stored, including those marked for
                                // exclusion; later loops use only lstTgtGrp.
                                dictGrpAndLstProSetAndDataTypes.Add(grp, dictLstProSetAndDataTypes);
                                dictGrpAndInfoProSetAndLstProGrpAndSheetVals.Add(grp, dictLstProGrpAndSheetVals);

                                // キーリストのハンドル一覧と、モデル上にあるか検索
                                List<(string fileName, ObjectId objId, string objClsName)> lstFileNameAndObjIds = new List<(string fileName, ObjectId objId, string objClsName)>();
                                List<AssignCondData.OBJ_TYPE> lstObjType = new List<AssignCondData.OBJ_TYPE>();
                                for (int row = keySheet.rowNum + 1; row < (keySheet.cells.GetLength(0) - keySheet.colNum); row++)
                                {
                                    string strFileNameAndHdl = keySheet.cells[keySheet.rowNum + row, keySheet.colNum].ToString();
                                    // Splits a key into a file name and a handle. A key that
                                    // cannot be split is logged with the helper's message.
                                    if (MngDefs.GetFileNameAndHandle(xmlData, strFileNameAndHdl, out string strFileName, out string strObjHandle, out strErrMsg))
                                    {
                                        // Keys from another drawing are logged and skipped, so
                                        // only objects of this DWG file are resolved.
                                        if (strFileName != System.IO.Path.GetFileName(strDocPath))
                                        {
                                            dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                            logs.Add(new Log()
                                            {
                                                FileName = importFileName,
                                                SheetName = Common.GetLstProSetName(xmlData, grp),
                                                RowNum = keySheet.rowNum + row,
                                                ColNum = keySheet.colNum,
                                                ErrMsg = "ファイル名[" + strFileName + "]がDWGのファイル名と一致しません。"
                                            });
                                        }
                                        else if (MngDefs.GetObjId(db, strObjHandle, out ObjectId objId, out strErrMsg))
                                        {
                                            (string fileName, ObjectId objId, string objClsName) modelObjInfo = (strFileNameAndHdl, objId, objId.ObjectClass.Name);
                                            // Objects whose type maps to None are dropped without
                                            // a log.
                                            AssignCondData.OBJ_TYPE objType = AssignCondData.ConvToObjType_FromObjId(objId);

                                            // 対象外の型は加えない
                                            if (objType == AssignCondData.OBJ_TYPE.None)
                                            {
                                                continue;
                                            }

                                            // The tuple compares key text, ObjectId and class name
                                            // together; a repeat is logged and not added again.
                                            if (!lstFileNameAndObjIds.Contains(modelObjInfo))
                                            {
                                                lstFileNameAndObjIds.Add(modelObjInfo);
                                            }
                                            else
                                            {
                                                dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                                logs.Add(new Log()
                                                {
                                                    FileName = importFileName,
                                                    SheetName = Common.GetLstProSetName(xmlData, grp),
                                                    RowNum = keySheet.rowNum + row,
                                                    ColNum = keySheet.colNum,
                                                    ErrMsg = "ファイル名‐オブジェクトハンドル[" + strFileNameAndHdl + "]が重複しています。"
                                                });
                                                continue;
                                            }
                                            // Each object type is recorded once per group.
                                            if (!lstObjType.Contains(objType)) lstObjType.Add(objType);
                                        }
                                        else
                                        {
                                            // A handle that does not resolve in this database is
                                            // logged with the helper's message.
                                            dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                            logs.Add(new Log()
                                            {
                                                ErrMsg = strErrMsg,
                                                FileName = importFileName,
                                                SheetName = Common.GetLstProSetName(xmlData, grp),
                                                RowNum = keySheet.rowNum + row,
                                                ColNum = keySheet.colNum
                                            });
                                        }
                                    }
                                    else
                                    {
                                        dictGrpAndImportFilePath.TryGetValue(grp, out string importFileName);
                                        logs.Add(new Log()
                                        {
                                            ErrMsg = strErrMsg,
                                            FileName = importFileName,
                                            SheetName = Common.GetLstProSetName(xmlData, grp),
                                            RowNum = keySheet.rowNum + row,
                                            ColNum = keySheet.colNum
                                        });
                                    }
                                }
                                // The types and objects are stored once per group, after all of
                                // its keys are processed.
                                dictGrpAndObjTypes.Add(grp, lstObjType);
                                dictGrpAndHdlAndObjIds.Add(grp, lstFileNameAndObjIds);
                                // A cancel stops the run before any layer or definition is
                                // touched.
                                if (!formPrg_cpsdDat.UpdatePrgValue()) { bAbort = true; return; }
                            }
                        }

                        // Groups with input gaps are removed here, so the deletion, creation and
                        // value steps skip them.
                        if (lstErrorTgtGrp != null)
                        {
                            // エラーの場合は対象にしない
                            foreach (string LstgrpName in lstErrorTgtGrp)
                            {
                                lstTgtGrp.Remove(LstgrpName);
                            }
                        }

                        // 対象レイヤロック解除
                        if (!Common.UnlockLyr(db, out lstLyrNames, out strErrMsg))
                        {
                            // Nothing has been unlocked yet, so the error is logged as an
                            // interruption.
                            logs.Add(new Log() { ErrMsg = strErrMsg });
                            bReturn = true;
                            return;
                        }

                        // Used by the deletion transaction; a new instance is created for the
                        // creation transaction below.
                        DictionaryPropertySetDefinitions dictPropSetDefs = new DictionaryPropertySetDefinitions(db); // 全プロパティセット定義一覧(申請)

                        /********** プロパティセット定義の削除 ***********/
                        using (Transaction tr = doc.TransactionManager.StartTransaction())
                        {
                            // The first transaction only deletes definitions, with one progress
                            // tick per remaining group.
                            formPrg_cpsdDat.InitPrgValue(lstTgtGrp.Count);
                            formPrg_cpsdDat.NowAction(FormProgress_CreateDefs.ACTION.DeleteDefs);

                            // 作成対象グループ単位で処理
                            foreach (string grp in lstTgtGrp)
                            {
                                try
                                {
                                    // 進捗表示
                                    formPrg_cpsdDat.NowGrp(grp);

                                    // 管理用プロパティセット定義を削除(申請)
                                    MngDefs.DeleteProSet(tr, dictPropSetDefs, MngDefs.GetLstProSetDefName(xmlData, grp), true);

                                    // 確認ファイルのシート名のプロパティセット定義を削除(申請)
                                    dictGrpAndBookDatas.TryGetValue(grp, out Dictionary<string, object[,]> dictSheetDatas);
                                    // The keys are copied into an array before the loop.
                                    foreach (string sheetName in dictSheetDatas.Keys.ToArray())
                                    {
                                        MngDefs.DeleteProSet(tr, dictPropSetDefs, sheetName, true);
                                    }
                                }
                                finally
                                {
                                    // ProgressBarの更新
                                    if (!formPrg_cpsdDat.UpdatePrgValue()) bAbort = true;
                                }
                                // Cancel returns inside the using block, so the deletions of this
                                // transaction are rolled back.
                                if (bAbort) return;
                            }

                            // ProgressBarの初期化
                            formPrg_cpsdDat.InitPrgValue();
                            // The bar is reset to a single step before the deletions are
                            // committed.
                            formPrg_cpsdDat.NowAction("プロパティセット定義の削除結果を図面に反映しています。");

                            // トランザクション終了(ここまででプロパティセット定義の削除申請が図面に反映される)
                            tr.Commit();
                        }

                        /********** 作成申請 ***********/
                        formPrg_cpsdDat.InitPrgValue(lstTgtGrp.Count);
                        // The creation stage is announced before the layer names are read and the
                        // second transaction starts.
                        formPrg_cpsdDat.NowAction(FormProgress_CreateDefs.ACTION.CreateLstDef);

                        // A failure to read the layer names ends the run with a log entry and no
                        // creation.
                        if (!Common.GetLyrNames(doc, out List<string> lyrNames, out strErrMsg))
                        {
                            logs.Add(new Log() { ErrMsg = strErrMsg });
                            return;
                        }
                        Dictionary<string, Dictionary<(string grpName, AssignCondData.OBJ_TYPE objType), List<ObjectId>>> dictGrpAndObjTypeAndObjIds_LstProSetAdded;
                        using (Transaction tr = doc.TransactionManager.StartTransaction())
                        {
                            // A fresh wrapper is built after the deletion commit, so it works with
                            // the current definitions.
                            dictPropSetDefs = new DictionaryPropertySetDefinitions(db); // 全プロパティセット定義一覧(初期化 申請分をプラス)

                            // 管理用プロパティセット定義を作成(申請)
                            if (!MngDefs.CreateLstProSetDefs_confirmation(formPrg_cpsdDat, db, tr, xmlData, dictPropSetDefs, lstTgtGrp, bReasgData, dictGrpAndObjTypes, dictGrpAndInfoProSetAndLstProGrpAndSheetVals))
                            {
                                // A failure of any creation or attach stage disposes this
                                // transaction uncommitted. The definitions deleted earlier stay
                                // deleted.
                                bAbort = true;
                                return;
                            }

                            // 属性情報プロパティセット定義を作成(申請)
                            if (!MngDefs.CreateInfoProSetDefs_confirmation(formPrg_cpsdDat, db, tr, xmlData, dictPropSetDefs, lstTgtGrp, bReasgData, dictGrpAndObjTypes, dictGrpAndHdlAndObjIds, dictGrpAndLstProSetAndDataTypes, dictGrpAndInfoProSetAndLstProGrpAndSheetVals))
                            {
                                bAbort = true;
                                return;
                            }

                            // 管理用プロパティセットの追加(申請)
                            if (!MngDefs.AddLstProSet_confirmation(formPrg_cpsdDat, ed, tr, xmlData, dictPropSetDefs, lstTgtGrp, out dictGrpAndObjTypeAndObjIds_LstProSetAdded, out addLogs, dictGrpAndHdlAndObjIds))
                            {
                                bAbort = true;
                                return;
                            }
                            // Warnings from this stage are kept and reported at the end.
                            if (addLogs.Count > 0) logs.AddRange(addLogs);

                            // 属性情報プロパティセットの追加(申請)
                            if (!MngDefs.AddInfoProSet_confirmation(formPrg_cpsdDat, ed, tr, xmlData, dictPropSetDefs, lstTgtGrp, out addLogs, dictGrpAndHdlAndObjIds, dictGrpAndLstProSetAndDataTypes))
                            {
                                bAbort = true;
                                return;
                            }
                            // Warnings from this stage are kept and reported at the end.
                            if (addLogs.Count > 0) logs.AddRange(addLogs);

                            // トランザクション終了(ここまででプロパティセット定義の作成申請・プロパティセットの追加申請が図面に反映される)
                            tr.Commit();
                        }

                        /********** キーリストシートの属性名-データタイプと、オブジェクトごとの属性値 ***********/
                        Dictionary<string, List<(string infoHeader, TplSheetData.DATA_TYPE dataType)>> dictGrpAndDataTypes = new Dictionary<string, List<(string infoHeader, TplSheetData.DATA_TYPE dataType)>>();
                        // Maps each remaining group to its key-list values per resolved object,
                        // built from the list sheet cells kept during the selection loop.
                        Dictionary<string, Dictionary<ObjectId, List<string>>> dictGrpAndObjIdAndVals = new Dictionary<string, Dictionary<ObjectId, List<string>>>();
                        foreach (string grp in lstTgtGrp)
                        {
                            // Takes the group's list sheet again for reading its values.
                            dictGrpAndData.TryGetValue(grp, out (int rowNum, int colNum, object[,] cells) keySheet);
                            object[,] cells = keySheet.cells;
                            if (!cells.Equals(default(KeyValuePair<string, object[,]>)))
                            {
                                List<(string infoHeader, TplSheetData.DATA_TYPE dataType)> lstDataTypes = new List<(string infoHeader, TplSheetData.DATA_TYPE dataType)>();
                                // Row 2 gives each header from column 2. Row 3 gives its type, and
                                // an empty type cell is parsed as an empty string.
                                for (int col = 2; col <= keySheet.cells.GetLength(1); col++)
                                {
                                    if (keySheet.cells[2, col] != null)
                                    {
                                        (string infoHeader, TplSheetData.DATA_TYPE dataType) lstDataType;
                                        if (keySheet.cells[3, col] != null)
                                        {
                                            lstDataType = (keySheet.cells[2, col].ToString(), TplSheetData.GetDataType(keySheet.cells[3, col].ToString(), out _));
                                        }
                                        else
                                        {
                                            lstDataType = (keySheet.cells[2, col].ToString(), TplSheetData.GetDataType("", out _));
                                        }
                                        lstDataTypes.Add(lstDataType);
                                    }
                                }

                                Dictionary<ObjectId, List<string>> dictObjIdAndVals = new Dictionary<ObjectId, List<string>>();
                                // Rows from 5 onward keep one value per column from column 2. Keys
                                // for another drawing or unresolved handles are skipped, and the
                                // first row for an object wins.
                                for (int row = 5; row <= keySheet.cells.GetLength(0); row++)
                                {
                                    List<string> lstData = new List<string>();
                                    for (int col = 2; col <= keySheet.cells.GetLength(1); col++)
                                    {
                                        if (keySheet.cells[row, col] != null) lstData.Add(keySheet.cells[row, col].ToString());
                                        else lstData.Add("");
                                    }
                                    if (MngDefs.GetFileNameAndHandle(xmlData, keySheet.cells[row, 1].ToString(), out string strFileName, out string strObjHandle, out strErrMsg))
                                    {
                                        if (strFileName != System.IO.Path.GetFileName(strDocPath)) continue;

                                        if (MngDefs.GetObjId(db, strObjHandle, out ObjectId objId, out strErrMsg))
                                        {
                                            // Duplicate objects are skipped silently here; they
                                            // were logged during parsing.
                                            if (!dictObjIdAndVals.ContainsKey(objId)) dictObjIdAndVals.Add(objId, lstData);
                                        }
                                    }
                                }
                                // The types and values are stored once per group.
                                dictGrpAndDataTypes.Add(grp, lstDataTypes);
                                dictGrpAndObjIdAndVals.Add(grp, dictObjIdAndVals);
                            }
                        }

                        /********** プロパティの値の設定 ***********/
                        using (Transaction tr = doc.TransactionManager.StartTransaction())
                        {
                            // 管理用プロパティセットの属性値の設定
                            MngDefs.SetData_LstProSet_confirmation(formPrg_cpsdDat, ed, tr, xmlData, dictPropSetDefs, lstTgtGrp, dictGrpAndObjTypeAndObjIds_LstProSetAdded, out addLogs, dictGrpAndDataTypes, dictGrpAndObjIdAndVals);
                            // This stage has no abort path; any warnings it returns are kept.
                            if (addLogs.Count > 0) logs.AddRange(addLogs);

                            // 属性情報プロパティセットの追加と属性値の設定
                            if (!MngDefs.AddInfoProSetAndSetVals_Reasg_confirmation(formPrg_cpsdDat, ed, tr, xmlData, strDocDir, dictPropSetDefs, lstTgtGrp, out addLogs, dictGrpAndHdlAndObjIds, dictGrpAndLstProSetAndDataTypes, dictGrpAndInfoProSetAndLstProGrpAndSheetVals))
                            {
                                // A failure discards the value transaction uncommitted; the
                                // definitions and property sets from the previous commit remain.
                                bAbort = true;
                                return;
                            }
                            // Warnings from the info value stage are kept for the final log.
                            if (addLogs.Count > 0) logs.AddRange(addLogs);

                            // ProgressBarの初期化
                            formPrg_cpsdDat.InitPrgValue();
                            // The bar is reset to one step before the final commit.
                            formPrg_cpsdDat.NowAction("プロパティセット定義の作成・属性付与結果を図面に反映しています。");

                            // キャンセルボタン無効化
                            formPrg_cpsdDat.SetEnabled_BtnCancel(false);

                            // トランザクション終了
                            tr.Commit();
                        }
                    }
                }
                catch
                {
                    // Any exception is reported once and clears bOutputLog, so no partial log is
                    // written.
                    Common.ShowErrMsg("Ark-Navisでの修正反映コマンド実行中にエラーが発生しました。", c3dMainWin, "Ark-Civil");
                    Cursor.Current = Cursors.WaitCursor;
                    bOutputLog = false;
                }
                finally
                {
                    // ロック解除した対象レイヤを元に戻している
                    if (lstLyrNames != null && lstLyrNames.Count > 0 && !Common.LockLyr(db, lstLyrNames, out addLogs))
                    {
                        // Relock failures join the logs, which are written only while bOutputLog
                        // is still true.
                        logs.AddRange(addLogs);
                    }

                    if (formPrg != null)
                    {
                        // This progress object is only declared here and is disposed only if it
                        // was ever assigned.
                        formPrg.Dispose();
                    }

                    if (formPrg_cpsdDat != null)
                    {
                        // Closes the modeless progress form so it does not remain after the
                        // command.
                        formPrg_cpsdDat.Close();
                    }

                    // ダイアログキャンセル時はログ等も出力されない
                    if (selFileDialogRes == DialogResult.OK)
                    {
                        /***********ログファイルPath取得*********************/
                        if (!LogMethod.GetLogPath(strDocDir, "Ark-Navisでの修正反映コマンドログ.txt", out string strLogPath, out string strLogErrMsg))
                        {
                            // Without a log path the error is shown and the reporting is skipped.
                            Common.ShowErrMsg(strLogErrMsg, c3dMainWin, "Ark-Civil");
                        }
                        else
                        {
                            // Any previous log of this command is removed before a new one is
                            // written.
                            Common.DeleteFile(strLogPath);

                            // A failure already shown in a message box produces no log and no
                            // summary.
                            if (bOutputLog)
                            {
                                /***** 2 中断メッセージ ******/
                                if (bAbort)
                                {
                                    // A cancel or failed stage is reported only as "stopped"; the
                                    // collected logs are not written.
                                    Common.ShowErrMsg("中止しました。", c3dMainWin, "Ark-Civil");
                                    WriteCmdLine(ed, "中止しました。");
                                }
                                else if (logs.Count > 0)
                                {
                                    // No control, condition or key-list file is involved here, so
                                    // empty paths are passed.
                                    List<List<Log>> lstLogs = LogMethod.GetLstLogs(logs, bReturn, "コマンドを中断しました。", bReasgData, "", "", "");
                                    //**********ログファイル出力******************
                                    int nLogResult = LogMethod.OutputLog(strLogPath, lstLogs, out int errCount, out strLogErrMsg);
                                    // -1 and 0 mean the log could not be written, and the failure
                                    // text is shown instead of the summary.
                                    if (nLogResult == -1 || nLogResult == 0)
                                    {
                                        Common.ShowErrMsg(strLogErrMsg, c3dMainWin, "Ark-Civil");
                                        WriteCmdLine(ed, strLogErrMsg);
                                    }
                                    else
                                    {
                                        // The summary uses this command's own action, together
                                        // with the error count returned by OutputLog.
                                        string strLogMsg = LogMethod.GetLogExportMsg(LogMethod.ACTION.CreateProSetNavis, errCount);
                                        if (!string.IsNullOrEmpty(strAddLogMsg))
                                        {
                                            strLogMsg += "\r\n\r\n" + strAddLogMsg + "\r\n属性付与は行われませんでした。";
                                        }
                                        LogMethod.ShowLogExportMsg(c3dMainWin, strLogMsg, strLogPath);
                                        WriteCmdLine(ed, strLogMsg);
                                    }
                                }
                                else
                                {
                                    // No logs at all means every group was parsed and applied
                                    // without warnings.
                                    Common.ShowSuccessMsg(c3dMainWin, "正常終了しました。");
                                    WriteCmdLine(ed, "正常終了しました。");
                                }
                            }
                        }
                    }
                    // The finally restores the default cursor after every exit from the inner try.
                    Cursor.Current = Cursors.Default;
                }
            }
            catch
            {
                // Catches failures in the gates, in the XML and path checks, and anything thrown
                // inside the inner finally.
                Common.ShowErrMsg("Ark-Navisでの修正反映コマンド実行中にエラーが発生しました。", c3dMainWin, "Ark-Civil");
            }
        }
        #endregion

        #region ライセンス管理　共有メソッド
        /// <summary>
        /// Ark-Civilライセンスインスタンスの初期化
        /// </summary>
        private static void InitArkLic()
        {
            // The current directory is switched to the assembly folder only while the license
            // object is constructed, and then switched back.
            string savedDir = System.IO.Directory.GetCurrentDirectory();
            string newCurDir = System.IO.Path.GetDirectoryName(typeof(Command).Assembly.Location);
            System.IO.Directory.SetCurrentDirectory(newCurDir); // CurrentDirectoryを現在実行中のdllの場所に変更する

            // The product code comes from Define.ProductCode_Lic, and the trial span passed is
            // always null.
            ArkLic = new QualaRa(Define.ProductCode_Lic, QualaRa.EPkgType.Ark_Civil, Define.TrialSpan);

            // The previous directory is restored once the constructor returns.
            System.IO.Directory.SetCurrentDirectory(savedDir); // CurrentDirectoryをautocadの場所に戻す
        }

        /// <summary>
        /// Ark-Civilライセンスインスタンスの取得を確認する
        /// </summary>
        private static bool Check_ArkLicIsNull(IWin32Window owner)
        {
            // Recreates the license object when it is missing. Returns true when an object is
            // available, and false after showing a message when it still is not.
            if (ArkLic == null)
            {
                InitArkLic();

                if (ArkLic == null)
                {
                    Common.ShowErrMsg(Define.strMsg_ArkLicIsNull, owner, Define.strTitle_MngLic);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ライセンスチェックイン実行・設定
        /// </summary>
        private static async System.Threading.Tasks.Task CheckInLicense()
        {
            // Check-in counts as successful only when IsLicenseEnable is true and StatusMessage is
            // empty. For example, an enabled license that still reports a status text leaves
            // InvalidLic true.
            await ArkLic.CheckIn();

            // ライセンス認証が成功したかの判定
            if (!ArkLic.IsLicenseEnable || !string.IsNullOrEmpty(ArkLic.StatusMessage))
            {
                InvalidLic = true;
            }
            else
            {
                InvalidLic = false;
            }
        }

        /// <summary>
        /// レジストリから自動取得の有効設定を取得
        /// </summary>
        /// <returns> 自動取得の有効設定 </returns>
        ///<remarks>
        /// 値がBinary(0 or 1)
        ///</remarks>
        private static int GetRegVal_AutoCheckIn(RegistryKey regKey)
        {
            try
            {
                // A missing value is replaced with the 4 bytes of -1, so a missing value and a
                // non-binary value both produce -1.
                object regVal = regKey.GetValue(Define.strRegValName_AutoCheckIn, BitConverter.GetBytes(-1));
                if (regVal == null || !(regVal is byte[]))
                {
                    return -1;
                }

                // With a 4-byte value of {1,0,0,0}, this returns 1 on a little-endian machine. A
                // binary value shorter than 4 bytes makes ToInt32 throw, and the catch returns -1.
                return BitConverter.ToInt32((byte[])regVal, 0);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// レジストリから編集用自動取得の有効設定を取得
        /// </summary>
        /// <returns> 編集用自動取得の有効設定 </returns>
        ///<remarks>
        /// 値がBinary(0 or 1)
        ///</remarks>
        private static int GetEditVal_AutoCheckIn(RegistryKey regKey)
        {
            // Reads the edit-setting value in the same way: missing, non-binary or too short all
            // give -1.
            try
            {
                object regVal = regKey.GetValue(Define.strEditValName_AutoCheckIn, BitConverter.GetBytes(-1));
                if (regVal == null || !(regVal is byte[]))
                {
                    return -1;
                }

                // The same 4-byte conversion as GetRegVal_AutoCheckIn, applied to the edit value.
                return BitConverter.ToInt32((byte[])regVal, 0);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// レジストリに自動取得の有効設定を保存
        /// </summary>
        /// <returns> 成功した場合は true 、失敗した場合は false </returns>
        ///<remarks>
        /// 値がBinary(0 or 1)
        ///</remarks>
        private static bool SetRegVal_AutoCheckIn(RegistryKey regKey, bool bAutoCheckIn)
        {
            // Converts the bool to 1 or 0 and writes it through the int overload, so both
            // overloads store the same 4-byte shape.
            return SetRegVal_AutoCheckIn(regKey, ConvToAutoCheckIn(bAutoCheckIn));
        }

        /// <summary>
        /// レジストリに自動取得の有効設定を保存
        /// </summary>
        /// <returns> 成功した場合は true 、失敗した場合は false </returns>
        ///<remarks>
        /// 値がBinary(0 or 1)
        ///</remarks>
        private static bool SetRegVal_AutoCheckIn(RegistryKey regKey, int nRegVal)
        {
            try
            {
                // Stores the int as a 4-byte binary value under the auto check-in name. Any
                // exception from SetValue turns into a false return.
                regKey.SetValue(Define.strRegValName_AutoCheckIn, BitConverter.GetBytes(nRegVal), Microsoft.Win32.RegistryValueKind.Binary);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// trueを1、falseを0に変換
        /// </summary>
        private static int ConvToAutoCheckIn(bool bAutoCheckIn)
        {
            // true becomes 1 and false becomes 0, the only two values written by this class.
            if (bAutoCheckIn)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// 0以外をtrue、0をfalseに変換
        /// </summary>
        private static bool ConvToAutoCheckIn(int nRegVal)
        {
            // Any non-zero value counts as on, so 1 and 2 both give true. Callers check for a
            // negative value first, so -1 is never converted here.
            return nRegVal != 0;
        }
        #endregion
    }
}
