/*
 * Provides the Navisworks ribbon commands and the load and unload hooks of the attribute
 * information viewer, with the commands gated by a license object. Static members of Command hold
 * state that the nested plugins share: the license object, the license and edit flags, and whether
 * ExpandableGridView.dll was found. EventWatcher.OnLoaded creates the license, reads or asks for
 * the auto check-in setting in the current user's registry, checks in when that setting is on,
 * reads the edit flag and looks for the DLL. ABasicPlugin.ExecuteCommand routes each button ID to
 * a handler; the data commands refuse to run until a check-in has cleared InvalidLic.
 */
using Autodesk.Navisworks.Api.Plugins;
using AttributeInfoViewer.Data;
using SELMERA;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FormMsg_SetAutoCheckInVal = AttributeInfoManagement.FormMsg_SetAutoCheckInVal;

namespace AttributeInfoViewer
{
    /// <summary>
    /// Holds the shared static state, a lazily created license object and the two nested plugin
    /// classes that Navisworks discovers through their Plugin attributes.
    /// </summary>
    public class Command
    {
        #region ArkLicense
        /// <summary>
        /// Constants for the license dialogs, the registry locations and the ribbon button IDs.
        /// Several values are built from Common.PubDefine.NWVer, so one build of this class targets
        /// exactly one Navisworks release.
        /// </summary>
        internal static class Define
        {
            /// <summary>
            /// Name of the auto check-in text file. This class does not read it; OnLoaded deletes
            /// whatever path Common.GetAutoLicCheckInPath returns.
            /// </summary>
            public const string strAutoLicCheckInFileName = "AutoLicCheckIn.txt";

            public const string strTitle_MngLic = "CIM情報確認：ライセンス管理";
            public const string strMsg_ArkLicIsNull = "ライセンス管理処理が実行できません。";
            public const string strMsg_NotCheckIn = "ライセンスが認証されていません。";
            public const string strMsg_SuccessCheckIn = "ライセンスが認証されました。";
            public const string strMsg_SuccessCheckOut = "ライセンス認証が解除されました。";
            
            /// <summary>
            /// Default for the auto check-in setting. Cmd_ToggleAutomaticQualaRaIn writes it to the
            /// registry when no value is stored yet.
            /// </summary>
            public const bool bInitVal_AutoCheckIn = true;

            /// <summary>
            /// The product code is the text "31" followed by NWVer, parsed as an unsigned 16-bit
            /// number. For example, an NWVer of "22" gives 3122. If NWVer contains non-digits, or
            /// the result is above 65535, ushort.Parse throws, and the QualaRa construction in
            /// InitArkLic fails with it.
            /// </summary>
            public static ushort ProductCode_Lic
            {
                get
                {
                    return ushort.Parse("31" + Common.PubDefine.NWVer);
                }
            }

            /// <summary>
            /// Passed unchanged to the QualaRa constructor. The backing field is readonly and null,
            /// so this property always returns null.
            /// </summary>
            public static TimeSpan? TrialSpan
            {
                get
                {
                    return tsTrialSpan;
                }
            }

            //無期限
            private static readonly TimeSpan? tsTrialSpan = null;

            /// <summary>
            /// All setting keys live under HKEY_CURRENT_USER, so each Windows user has separate
            /// settings and no elevation is needed to create them.
            /// </summary>
            public static RegistryKey MainRegKey { get; } = Registry.CurrentUser;
            /// <summary>
            /// Key that stores the auto check-in value. OnLoaded and Cmd_ToggleAutomaticQualaRaIn
            /// read and write it through the Common helpers. The NWVer suffix gives each Navisworks
            /// release its own key.
            /// </summary>
            public static string RegKeyPath { get; } = @"SOFTWARE\alnovel\aic\20" + Common.PubDefine.NWVer;
            /// <summary>
            /// Key that stores the edit flag read into Olof_editing. It is kept apart from
            /// RegKeyPath and uses its own Get/SetEditVal helpers.
            /// </summary>
            public static string EditKeyPath { get; } = @"SOFTWARE\alnovel\aec\20" + Common.PubDefine.NWVer;

            /// <summary>
            /// Command IDs. The same constants key the CommandAttribute declarations on
            /// ABasicPlugin and the switch in ExecuteCommand, so an ID must change in both places
            /// together or the button stops doing anything.
            /// </summary>
            public static class BtnID
            {
                public const string strShowExtendedDataLst = "ID_Button_ShowExtendedDataLst";
                public const string strEditExtendedDataLst = "ID_Button_EditExtendedDataLst";
                public const string strExportReasgData = "ID_Button_ExportReasgData";

                public const string strArkLicense = "ID_SplitButton_ArkLicense";
                public const string strCheckInArkLicense = "ID_Button_CheckInArkLicense";
                public const string strCheckOutArkLicense = "ID_Button_CheckOutArkLicense";
                public const string strShowArkLicense = "ID_Button_ShowArkLicense";
                public const string strToggleAutomaticQualaRaIn = "ID_Button_ToggleAutomaticQualaRaIn";
            }
        }
        #endregion ArkLicense

        #region Charasteristic_Member
        //ダイアログ連打防止用フラグ
        public static bool IsExecuting_LongProcess { private get; set; } = false;

        //TgvのDLL有無
        private static bool Exist_TgvDll { get; set; } = false;

        /// <summary>
        /// Created by InitArkLic at load or on demand by Check_ArkLicIsNull. OnUnloading sets it
        /// back to null, so every command that uses it goes through Check_ArkLicIsNull first.
        /// </summary>
        private static QualaRa ArkLic { get; set; } = null;

        /// <summary>
        /// Starts as true, so the list and export commands show the not-checked-in message until
        /// CheckInLicense succeeds. Cmd_CheckOutArkLicense and failed check-ins set it back to
        /// true.
        /// </summary>
        private static bool InvalidLic { get; set; } = true;

        /// <summary>
        /// Set to false when the edit flag was read or written without an exception, and to true
        /// when that failed. It is updated by both CheckExtfnctrl and the second phase of OnLoaded.
        /// </summary>
        private static bool InvalidEdit { get; set; } = true;

        /// <summary>
        /// Edit flag taken from the EditKeyPath registry value. It is forced to false whenever
        /// reading the setting throws or the key cannot be created.
        /// </summary>
        public static bool Olof_editing { get; set; } = false;
        #endregion Charasteristic_Member

        /// <summary>
        /// ライセンスオブジェクトの生成
        /// </summary>
        private static void InitArkLic()
        {
            // Replaces any existing license object with a fresh one for this product code and
            // package type. Callers then test ArkLic for null rather than catching here.
            ArkLic = new QualaRa(Define.ProductCode_Lic, QualaRa.EPkgType.Ark_Navis, Define.TrialSpan);
        }

        /// <summary>
        /// ライセンス認証を行うメソッド
        /// </summary>
        /// <returns></returns>
        private static async Task CheckInLicense()
        {
            // The check-in counts as valid only when the library reports the license as enabled
            // and its StatusMessage is empty. Any status text is treated as a failure, and callers
            // show that text to the user.
            await ArkLic.CheckIn();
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
        /// 拡張機能の制御の有効化フラグ取得メソッド
        /// </summary>
        public static void CheckExtfnctrl()
        {
            // Declared outside the try so the finally block can close whichever key was opened or
            // created, even when a helper throws partway through.
            RegistryKey regKey = null;

            try
            {
                // Opened writable because the value may be written back below.
                regKey = Define.MainRegKey.OpenSubKey(Define.EditKeyPath, true);
                bool bIsON = false;
                if (regKey == null)
                {
                    // With no key yet, the flag defaults to OFF here. The startup path in OnLoaded
                    // defaults the same missing key to ON.
                    bIsON = false;
                    regKey = Define.MainRegKey.CreateSubKey(Define.EditKeyPath);

                    if (regKey == null)
                    {
                        Common.ShowErrMsg("設定作成に失敗しました。" + @"
" + "再度設定の作成を行う場合は、Navisworksを再起動してください。", null, "拡張機能の制御");
                        Command.Olof_editing = false;
                        bIsON = false;
                    }
                    else
                    {
                        Common.SetEditVal_AutoCheckIn(regKey, bIsON);
                    }
                }
                else
                {
                    // A negative result means no usable stored value. In that case the current
                    // Olof_editing is written back, while bIsON stays false, so the in-memory flag
                    // ends up false for this call.
                    int iRegVal = Common.GetEditVal_AutoCheckIn(regKey);
                    if (iRegVal < 0)
                    {
                        Common.SetEditVal_AutoCheckIn(regKey, Command.Olof_editing);
                    }
                    else
                    {
                        bIsON = Common.ConvToAutoCheckInEdit(iRegVal);
                    }
                }
                // Reached on every path that did not throw, including the failed-create path,
                // which also leaves the flag false.
                Command.Olof_editing = bIsON;
                InvalidEdit = false;
            }
            catch
            {
                Common.ShowErrMsg("拡張機能の制御の有効化・無効化の取得中にエラーが発生しました。", null, "拡張機能の制御");
                InvalidEdit = true;
                Command.Olof_editing = false;
            }
            finally
            {
                if (regKey != null)
                {
                    regKey.Close();
                }
            }
        }

        #region Nav_Command_Measure
        #region Nav_Command_Object
        /// <summary>
        /// RibbonTabやRibbonPanelを使った方に含まれているボタン
        /// </summary>
        [Plugin("AttributeInfoViewer.Command", "ADSK")]
        [Strings("AddinRibbon.name")]
        [RibbonLayout("AddinRibbon.xaml")]
        [RibbonTab("ID_CustomTab_AttributeInfoViewer")]
        [CommandAttribute(Define.BtnID.strShowExtendedDataLst,
            Icon = @"Icons\ナビスワークス_navis_16.png",
            LargeIcon = @"Icons\ナビスワークス_navis_32.png",
            CanToggle = true,
            DisplayName = "拡張データ確認")]
        [CommandAttribute(Define.BtnID.strExportReasgData,
            Icon = @"Icons\再付与データ出力_navis_16.png",
            LargeIcon = @"Icons\再付与データ出力_navis_32.png",
            CanToggle = true,
            DisplayName = "再付与データ出力")]
        [CommandAttribute(Define.BtnID.strArkLicense,
            Icon = @"Icons\ライセンス_navis_16.png",
            LargeIcon = @"Icons\ライセンス_navis_32.png",
            CanToggle = true,
            DisplayName = "ライセンス")]
        [CommandAttribute(Define.BtnID.strCheckInArkLicense,
            Icon = @"Icons\ライセンスファイル_navis_16.png",
            LargeIcon = @"Icons\ライセンスファイル_navis_32.png",
            CanToggle = true,
            DisplayName = "ライセンス取得")]
        [CommandAttribute(Define.BtnID.strCheckOutArkLicense,
            Icon = @"Icons\ライセンス解除_navis_16.png",
            LargeIcon = @"Icons\ライセンス解除_navis_32.png",
            CanToggle = true,
            DisplayName = "ライセンス解除")]
        [CommandAttribute(Define.BtnID.strShowArkLicense,
            Icon = @"Icons\ライセンス情報表示_navis_16.png",
            LargeIcon = @"Icons\ライセンス情報表示_navis_32.png",
            CanToggle = true,
            DisplayName = "ライセンス情報表示")]
        [CommandAttribute(Define.BtnID.strToggleAutomaticQualaRaIn,
            Icon = @"Icons\ライセンス自動取得_navis_16.png",
            LargeIcon = @"Icons\ライセンス自動取得_navis_32.png",
            CanToggle = true,
            DisplayName = "ライセンス自動取得")]

        //特定の領域に追加したボタン
        public class ABasicPlugin : CommandHandlerPlugin
        {
            /// <summary>
            /// 択一で実行するButtonRibbonCommand.ButtonType.
            /// </summary>
            /// <param name="commandId"></param>
            /// <param name="parameters"></param>
            /// <returns></returns>
            public override int ExecuteCommand(string commandId, params string[] parameters)
            {
                // Dispatches on the ribbon command ID. Any ID without a case does nothing, and 0
                // is returned in every case. The license handlers are async void, so they return
                // here at their first await and finish later on the UI thread.
                switch (commandId)
                {
                    case Define.BtnID.strShowExtendedDataLst:
                        Cmd_ShowExtendedDataLst();
                        break;
                    case Define.BtnID.strExportReasgData:
                        Cmd_ExportReasgData();
                        break;

                    case Define.BtnID.strCheckInArkLicense:
                        Cmd_CheckInArkLicense();
                        break;
                    case Define.BtnID.strCheckOutArkLicense:
                        Cmd_CheckOutArkLicense();
                        break;
                    case Define.BtnID.strShowArkLicense:
                        Cmd_ShowArkLicense();
                        break;
                    case Define.BtnID.strToggleAutomaticQualaRaIn:
                        Cmd_ToggleAutomaticQualaRaIn();
                        break;
                }
                return 0;
            }

            /// <summary>
            /// 拡張データリスト画面表示
            /// </summary>
            private void Cmd_ShowExtendedDataLst()
            {
                // Any exception while checking the license or creating and showing the form is
                // reduced to a generic error dialog.
                try
                {
                    if (Command.InvalidLic)
                    {
                        Common.ShowErrMsg(Define.strMsg_NotCheckIn, Autodesk.Navisworks.Api.Application.Gui.MainWindow, Define.strTitle_MngLic);
                        return;
                    }

                    // Brings any open list or selection form to the front by its Form.Name. A new
                    // list form is then created in any case.
                    foreach (System.Windows.Forms.Form form in (System.Windows.Forms.Application.OpenForms))
                    {
                        if (form.Name == "FormExtendedDataLst" || form.Name == "FormSelectObjInfoLst")
                        {
                            form.Activate();
                        }
                    }

                    // Exist_TgvDll is passed in as set by OnLoaded. The form is shown modeless and
                    // disabled while another long process has set IsExecuting_LongProcess.
                    FormExtendedDataLst frmExtendedDataLst = new FormExtendedDataLst(Exist_TgvDll);
                    if (IsExecuting_LongProcess)
                        frmExtendedDataLst.Enabled = false;
                    frmExtendedDataLst.Show();
                }
                catch
                {
                    Common.ShowErrMsg("想定外のエラーが発生しました。", Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                }
            }

            /// <summary>
            /// 再付与データ出力
            /// </summary>
            private void Cmd_ExportReasgData()
            {
                // The outer try catches failures in the checks and the dialog, and its finally
                // restores the default cursor. The inner try further down owns the progress form
                // and the log.
                try
                {
                    if (Command.InvalidLic)
                    {
                        Common.ShowErrMsg(Define.strMsg_NotCheckIn, Autodesk.Navisworks.Api.Application.Gui.MainWindow, Define.strTitle_MngLic);
                        return;
                    }

                    Autodesk.Navisworks.Api.Document actDoc = Autodesk.Navisworks.Api.Application.ActiveDocument;
                    // Export needs a loaded model, because objects are matched to check-file rows
                    // through their handles.
                    if (!Common.HasLoadedModel(actDoc))
                    {
                        Common.ShowErrMsg("図面ファイルを読み込んでください。", Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                        return;
                    }

                    XmlData xmlData;
                    string strErrMsg;
                    // The XML settings supply the sheet-name delimiter, the header texts and the
                    // key-building rules used throughout the export. Without them the command
                    // stops before any dialog opens.
                    if (!FileIO.ReadXml(out xmlData, out strErrMsg))
                    {
                        Common.ShowErrMsg(strErrMsg, Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                        return;
                    }

                    string strDocPath;
                    string strDocDir;
                    // The checks run in order and stop at the first failure, which leaves that
                    // check's message in strErrMsg. GetReasgDataFolderPath also yields the folder
                    // the export dialog starts in.
                    if (!Common.GetDocPathAndDir(actDoc, out strDocPath, out strDocDir, out strErrMsg) || !Common.CheckDirLength(strDocDir, out strErrMsg) || !Common.CheckPathChar(strDocDir, out strErrMsg, false, false) || !FileIO.GetReasgDataFolderPath(strDocDir, out string strInitialReasgDataDir, out strErrMsg))
                    {
                        Common.ShowErrMsg(strErrMsg + @"
" + "再付与データを出力できません。", Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                        return;
                    }

                    //ExportDir、CtrlPath、DictCheckAndInfoPath
                    string strExportDir = "";
                    // Filled from the dialog. Each key of dictCheckAndInfoPath is a check workbook
                    // path and each value is the info file path produced for it, which is looked
                    // up again after each workbook is processed.
                    string strCtrlPath = "";
                    Dictionary<string, string> dictCheckAndInfoPath = new Dictionary<string, string>();
                    // The dialog's results are copied into locals before the using block disposes
                    // it. Cancel ends the command without a progress form or a log.
                    using (FormExportReasgData frmImportReasgDataPath = new FormExportReasgData(strDocPath, strInitialReasgDataDir))
                    {
                        if (frmImportReasgDataPath.ShowDialog(Autodesk.Navisworks.Api.Application.Gui.MainWindow) != System.Windows.Forms.DialogResult.OK)
                        {
                            return;
                        }
                        strExportDir = frmImportReasgDataPath.ExportDir;
                        strCtrlPath = frmImportReasgDataPath.CtrlPath;
                        dictCheckAndInfoPath = frmImportReasgDataPath.DictCheckAndInfoPath;
                    }

                    Autodesk.Navisworks.Api.Database nwdDatabase = actDoc.Database;

                    List<Log> lstAllLogs = new List<Log>();
                    // Reused for every log entry. Only the instances added to lstAllLogs matter.
                    Log LogInfo = null;

                    FormProgress frmPrg = null;

                    // bIsInterrupted makes the log close with the interruption note. bSuccess
                    // false suppresses both the log and the success message, because an error
                    // dialog has already been shown.
                    bool bIsInterrupted = false;
                    bool bSuccess = true;
                    // Every early return inside this try still runs its finally, which closes the
                    // progress form and writes the log file from whatever has been collected.
                    try
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                        frmPrg = new FormProgress();
                        frmPrg.Show(Autodesk.Navisworks.Api.Application.Gui.MainWindow);
                        frmPrg.InitPrgVal();
                        frmPrg.PrgAction = "図面上のオブジェクトのデータを取得しています。";

                        //ハンドルを一括で取得
                        Dictionary<string, Autodesk.Navisworks.Api.ModelItem> dictHandleAndModelItem = new Dictionary<string, Autodesk.Navisworks.Api.ModelItem>();
                        // Builds a lookup from object key to model item over the whole tree,
                        // keeping only items that have a handle. When two items give the same key,
                        // the first one found is kept.
                        foreach (Autodesk.Navisworks.Api.ModelItem o in actDoc.Models.RootItemDescendantsAndSelf.Where(i => Common.HasHandle(i)))
                        {
                            string strKey = Common.GetObjKey(xmlData, o);
                            if (!dictHandleAndModelItem.ContainsKey(strKey))
                                dictHandleAndModelItem.Add(strKey, o);
                        }
                        // With no handles, no check-file row can be matched, so the run stops and
                        // the finally block writes an interrupted log.
                        if (dictHandleAndModelItem.Count < 1)
                        {
                            lstAllLogs.Add(new Log() { ErrMsg = "図面からエンティティハンドルを持つオブジェクトを取得することができません。" });
                            bIsInterrupted = true;
                            return;
                        }
                        frmPrg.UpdatePrgVal();

                        //確認ファイルの読み込み
                        Dictionary<string, Dictionary<string, object[,]>> dictSheetNameAndCheckSheetValStrings_Imp;
                        // Status -2 shows the last error in a dialog and aborts without a log.
                        // Status -1 logs it and interrupts. Status 0 means some workbooks failed:
                        // each one is logged and the run continues. Any other status continues
                        // without logging.
                        Dictionary<string, string> dictCheckPathAndErrMsg;
                        int intStatus_ImportExcelAllBooks = FileIO.ImportExcelAllBooks(dictCheckAndInfoPath.Keys.ToList(), out dictSheetNameAndCheckSheetValStrings_Imp, out dictCheckPathAndErrMsg, frmPrg);
                        switch (intStatus_ImportExcelAllBooks)
                        {
                            case -2:
                                Common.ShowErrMsg(dictCheckPathAndErrMsg.Last().Value, Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                                bSuccess = false;
                                return;
                            case -1:
                                lstAllLogs.Add(new Log { ErrMsg = "確認ファイルの読み込み時に、" + dictCheckPathAndErrMsg.Last().Value });
                                bIsInterrupted = true;
                                return;
                            case 0:
                                foreach (KeyValuePair<string, string> checkPathAndErrMsg in dictCheckPathAndErrMsg)
                                {
                                    LogInfo = new Log
                                    {
                                        FileType = Log.FILE_TYPE.Check,
                                        FileName = Path.GetFileName(checkPathAndErrMsg.Key),
                                        ErrMsg = checkPathAndErrMsg.Value
                                    };
                                    lstAllLogs.Add(LogInfo);
                                }
                                break;
                            default:
                                break;
                        }
                        // Keyed by check workbook path, then by sheet name. Workbooks that failed
                        // to load do not appear here.
                        if (dictSheetNameAndCheckSheetValStrings_Imp.Count < 1)
                        {
                            lstAllLogs.Add(new Log { ErrMsg = "すべての確認ファイルの読み込みに失敗しました。" });
                            bIsInterrupted = true;
                            return;
                        }
                        // The progress bar counts one step per loaded workbook. The finally block
                        // around each workbook advances it even when that workbook is skipped with
                        // continue or aborts the command.
                        frmPrg.InitPrgVal(dictSheetNameAndCheckSheetValStrings_Imp.Count);

                        // Accumulators for all workbooks. There is one control entry per accepted
                        // group, definition sheets keyed by def path, info sheets keyed by info
                        // path, one condition sheet per group name, and alias rows of group,
                        // proset key, alias and word.
                        List<CtrlData_Reasg> lstCtrlData = new List<CtrlData_Reasg>();
                        Dictionary<string, Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)>> dictInfoPathAndSheetNameAndSheetValStringsAndSheetType = new Dictionary<string, Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)>>();
                        Dictionary<string, Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)>> dictDefPathAndSheetNameAndSheetValStringsAndSheetType = new Dictionary<string, Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)>>();
                        Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)> dictSheetNameAndCondSheetValStringsAndSheetType_Reasg = new Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)>();
                        List<string[]> lstStrArrAlias = new List<string[]>();

                        foreach (KeyValuePair<string, Dictionary<string, object[,]>> checkAndInfoPath in dictSheetNameAndCheckSheetValStrings_Imp)   //値渡しか参照渡しかの区別
                        {
                            try
                            {
                                string strGrpName;

                                // Problems in a single workbook are logged with
                                // strSkipCheckFileMsg, and that workbook is skipped with continue.
                                // Only the sheet-prefix mismatch below aborts the whole command.
                                string strCheckPath = checkAndInfoPath.Key;
                                string strCheckFileName = Path.GetFileName(strCheckPath);

                                frmPrg.PrgAction = "確認ファイル[" + strCheckFileName + "]から出力データを作成しています。";
                                Dictionary<string, object[,]> dictSheetNameAndCheckSheetValStrings = checkAndInfoPath.Value;  //値渡しか参照渡しかの区別
                                string strSkipCheckFileMsg = "対象確認ファイル[" + strCheckFileName + "]の再付与データ出力はスキップされました。";

                                // The group name is taken from the name of the workbook's first
                                // sheet.
                                if (!Common.GetTargetGrpFromCheckSheet(xmlData, dictSheetNameAndCheckSheetValStrings.First().Key, out strGrpName, out strErrMsg))
                                {
                                    LogInfo = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                        FileType = Log.FILE_TYPE.Check,
                                        FileName = strCheckFileName,
                                        ErrMsg = strErrMsg + strSkipCheckFileMsg
                                    };
                                    lstAllLogs.Add(LogInfo);
                                    continue;
                                }
                                if (!Common.CheckFileNameChar(strGrpName, out strErrMsg, false, false))
                                {
                                    LogInfo = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                        FileType = Log.FILE_TYPE.Check,
                                        FileName = strCheckFileName,
                                        ErrMsg = "グループ名" + strErrMsg + strSkipCheckFileMsg
                                    };
                                    lstAllLogs.Add(LogInfo);
                                    continue;
                                }
                                // Group names must be unique across workbooks. A later workbook
                                // that repeats an accepted group name is skipped whole.
                                if (lstCtrlData.FindIndex(c => c.GrpName == strGrpName) > -1)
                                {
                                    LogInfo = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                        FileType = Log.FILE_TYPE.Check,
                                        FileName = strCheckFileName,
                                        ErrMsg = "グループ名[" + strGrpName + "]が重複しています。" + strSkipCheckFileMsg
                                    };
                                    lstAllLogs.Add(LogInfo);
                                    continue;
                                }

                                //キーリストプロパティセットのデータリストでループさせる
                                string strSheetName_KeyLstProSet = Common.GetLstProSetName(xmlData, strGrpName);
                                // Every workbook must contain the key-list sheet for its group.
                                // That sheet is skipped in the sheet loop and read after it.
                                if (!dictSheetNameAndCheckSheetValStrings.ContainsKey(strSheetName_KeyLstProSet))
                                {
                                    LogInfo = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                        FileType = Log.FILE_TYPE.Check,
                                        FileName = strCheckFileName,
                                        ErrMsg = "キーリストプロパティセット[" + strSheetName_KeyLstProSet + "]の確認ファイルシートがありません。" + strSkipCheckFileMsg
                                    };
                                    lstAllLogs.Add(LogInfo);
                                    continue;
                                }

                                Dictionary<string, (List<TplData> lstStrArrTplVals, Dictionary<string, int> dictProAndCol, string strSheetNameOfTplVals, (int intRowIndexFirst, int intColIndexFirst) intValIndex)> dictReasgProNameAndStrArrArrTpls = new Dictionary<string, (List<TplData> lstStrArrTplVals, Dictionary<string, int> dictProAndCol, string strSheetNameOfTplVals, (int intRowIndexFirst, int intColIndexFirst) intValIndex)>();
                                // Dictionary from proset definition name (the sheet-name suffix)
                                // to its column templates, a property-to-column map, the source
                                // sheet name and the data origin returned by the format check.
                                string strSheetNameHeaderPart_ProSetDef = strGrpName + xmlData.Delimiter.ProSetDef;

                                foreach (KeyValuePair<string, object[,]> sheetNameAndCheckSheetValStrings in dictSheetNameAndCheckSheetValStrings)
                                {
                                    string strSheetName = sheetNameAndCheckSheetValStrings.Key;
                                    // The key-list sheet is handled separately after this loop.
                                    if (strSheetName == strSheetName_KeyLstProSet)
                                    {
                                        continue;
                                    }

                                    // A sheet whose name does not start with the group name plus
                                    // the delimiter aborts the entire command, not just this
                                    // workbook. The error dialog is shown with no owner window.
                                    if (!strSheetName.StartsWith(strGrpName + xmlData.Delimiter.ProSetDef))
                                    {
                                        Common.ShowErrMsg("確認ファイル[" + strCheckPath + "]のシート名のグループ名が統一されていないため、再付与データが出力できません。", null, "エラー");
                                        bSuccess = false;
                                        return;
                                    }

                                    object[,] objSheetValStrings = sheetNameAndCheckSheetValStrings.Value;

                                    string strSkipCheckSheetMsg = "対象確認ファイルシート[" + strSheetName + "]の再付与データ出力はスキップされました。";

                                    if (!strSheetName.StartsWith(strSheetNameHeaderPart_ProSetDef))
                                    {
                                        LogInfo = new Log
                                        {
                                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                            FileType = Log.FILE_TYPE.Check,
                                            FileName = strCheckFileName,
                                            SheetName = strSheetName,
                                            ErrMsg = "確認ファイルシート[" + strSheetName + "]が出力の対象となるプロパティセットの頭文字[" + strSheetNameHeaderPart_ProSetDef + "]と前方一致しません。" + strSkipCheckSheetMsg
                                        };
                                        lstAllLogs.Add(LogInfo);
                                        continue;
                                    }
                                    // Strips the group-and-delimiter prefix to get the proset name
                                    // used as the dictionary key. For example, with group A and
                                    // delimiter "-", sheet "A-Wall" yields "Wall".
                                    string strSheetNamePart_ProSetDefName = strSheetName.Substring(strSheetNameHeaderPart_ProSetDef.Length);

                                    // On success, intValIndex is the origin cell of the header.
                                    // The rows at that index, +1 and +2 hold property name, data
                                    // type and key flag, and data rows start at +3.
                                    if (!DataConv.CheckCheckFileFormat(xmlData, objSheetValStrings, out (int intRowIndexFirst, int intColIndexFirst) intValIndex, out strErrMsg))
                                    {
                                        LogInfo = new Log
                                        {
                                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                            FileType = Log.FILE_TYPE.Check,
                                            FileName = strCheckFileName,
                                            SheetName = strSheetName,
                                            ErrMsg = strErrMsg + strSkipCheckSheetMsg
                                        };
                                        lstAllLogs.Add(LogInfo);
                                        continue;
                                    }

                                    List<TplData> lstStrArrTplVals = new List<TplData>();
                                    Dictionary<string, int> dictProAndCol = new Dictionary<string, int>();
                                    bool bEnterFirstItemName = false;

                                    string strSkipCheckCol = "対象確認ファイルシート[" + strSheetName + "]の対象列の再付与データ出力はスキップされました。";

                                    //キーリストプロパティセットのテンプレートの値の配列を作成
                                    for (int col = intValIndex.intColIndexFirst + 1; col <= objSheetValStrings.GetLength(1); col++)
                                    {
                                        // Scans every column to the right of the origin column.
                                        // The bound runs up to and including GetLength(1), so this
                                        // relies on the imported arrays being 1-based, as Excel
                                        // range values are.
                                        TplData strArrTplVal = new TplData();
                                        object objProName = objSheetValStrings[intValIndex.intRowIndexFirst, col];
                                        object objDataType = objSheetValStrings[intValIndex.intRowIndexFirst + 1, col];
                                        object objKeyFlag = objSheetValStrings[intValIndex.intRowIndexFirst + 2, col];
                                        
                                        // A column needs all three header cells filled. Otherwise
                                        // it is logged with its column number and skipped, and the
                                        // sheet keeps its other columns.
                                        if (objProName == null || Common.IsNullOrEmpty(objProName) || objDataType == null || Common.IsNullOrEmpty(objDataType) || objKeyFlag == null || Common.IsNullOrEmpty(objKeyFlag))
                                        {
                                            LogInfo = new Log
                                            {
                                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                                FileType = Log.FILE_TYPE.Check,
                                                FileName = strCheckFileName,
                                                SheetName = strSheetName,
                                                ColNum = col,
                                                ErrMsg = "プロパティ名・データタイプ・キーフラグが空欄です。" + strSkipCheckCol
                                            };
                                            lstAllLogs.Add(LogInfo);
                                            continue;
                                        }
                                        
                                        // SettingData parses the three header texts into the
                                        // template. It returns false when they cannot be used, and
                                        // the column is then skipped.
                                        if (!strArrTplVal.SettingData(objProName.ToString(), objDataType.ToString(), objKeyFlag.ToString()))
                                        {
                                            LogInfo = new Log
                                            {
                                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                                FileType = Log.FILE_TYPE.Check,
                                                FileName = strCheckFileName,
                                                SheetName = strSheetName,
                                                ColNum = col,
                                                ErrMsg = "プロパティ名・データタイプ・キーフラグに不備があります。" + strSkipCheckCol
                                            };
                                            lstAllLogs.Add(LogInfo);
                                            continue;
                                        }

                                        //プロパティ名がオブジェクトの属性種別の場合
                                        if (strArrTplVal.ProName == xmlData.CheckItemName.SecondItemName && !bEnterFirstItemName)
                                        {
                                            // The first column whose property name equals the
                                            // second check item name is skipped once without a log
                                            // entry. Any later column with that name goes on to
                                            // the duplicate check.
                                            bEnterFirstItemName = true;
                                            continue;
                                        }

                                        // Every data type whose definition type is not Manual is
                                        // written out as Text.
                                        if (TplData.GetProDefType(strArrTplVal.DataType) != TplData.DEF_TYPE.Manual)
                                        {
                                            strArrTplVal.DataType = TplData.DATA_TYPE.Text;
                                        }

                                        // Property names must be unique within a sheet. The first
                                        // column wins and later duplicates are logged and skipped.
                                        if (dictProAndCol.ContainsKey(strArrTplVal.ProName))
                                        {
                                            LogInfo = new Log
                                            {
                                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                                FileType = Log.FILE_TYPE.Check,
                                                FileName = strCheckFileName,
                                                SheetName = strSheetName,
                                                ColNum = col,
                                                ErrMsg = "確認ファイルシート上でプロパティ名[" + strArrTplVal.ProName + "]が重複しています。" + strSkipCheckCol
                                            };
                                            lstAllLogs.Add(LogInfo);
                                            continue;
                                        }

                                        // Templates and column map are filled together, so the
                                        // list order later fixes the output column order and the
                                        // map gives each property's source column.
                                        lstStrArrTplVals.Add(strArrTplVal);
                                        dictProAndCol.Add(strArrTplVal.ProName, col);
                                    }
                                    // A sheet left with no usable column is skipped. With no
                                    // sheets left, the workbook is skipped next.
                                    if (lstStrArrTplVals.Count < 1)
                                    {
                                        LogInfo = new Log
                                        {
                                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                            FileType = Log.FILE_TYPE.Check,
                                            FileName = strCheckFileName,
                                            SheetName = strSheetName,
                                            ErrMsg = "すべての列に不備があります。" + strSkipCheckSheetMsg
                                        };
                                        lstAllLogs.Add(LogInfo);
                                        continue;
                                    }

                                    // Keyed by the suffix from the sheet name. Sheet names are
                                    // unique within a workbook, so the suffixes are too.
                                    dictReasgProNameAndStrArrArrTpls.Add(strSheetNamePart_ProSetDefName, (lstStrArrTplVals, dictProAndCol, strSheetName, intValIndex));
                                }
                                if (dictReasgProNameAndStrArrArrTpls.Count < 1)
                                {
                                    LogInfo = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                        FileType = Log.FILE_TYPE.Check,
                                        FileName = strCheckFileName,
                                        ErrMsg = "すべての確認ファイルシートに不備があります。" + strSkipCheckFileMsg
                                    };
                                    lstAllLogs.Add(LogInfo);
                                    continue;
                                }

                                //各シートの作成・保存
                                Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)> objWorkObjct_Def = new Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)>
                                {
                                    { xmlData.ProSetDefItemName.LstSheetName, (null, FileIO.SHEET_TYPE.Lst) }
                                };
                                // The definition workbook is seeded with its list sheet and the
                                // info workbook with its key-list sheet. Both start as null
                                // placeholders and are filled further down, so each of these
                                // sheets is the first entry of its dictionary.
                                Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)> objWorkObjct_Info = new Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)>
                                {   //キーリストシートは出力するExcelファイルが違うので別で作る
                                    { "キーリスト", (null, FileIO.SHEET_TYPE.Info) }
                                };

                                // The key-list sheet goes through the same format check as the
                                // proset sheets. A failure here skips the whole workbook.
                                object[,] objKeyLstSheetObjValStrings = dictSheetNameAndCheckSheetValStrings[strSheetName_KeyLstProSet];
                                if (!DataConv.CheckCheckFileFormat(xmlData, objKeyLstSheetObjValStrings, out var intValIndex_KeyLstSheet, out strErrMsg))
                                {
                                    LogInfo = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                        FileType = Log.FILE_TYPE.Check,
                                        FileName = strCheckFileName,
                                        SheetName = strSheetName_KeyLstProSet,
                                        ErrMsg = strErrMsg + strSkipCheckFileMsg
                                    };
                                    lstAllLogs.Add(LogInfo);
                                    continue;
                                }

                                //対象キーリストプロパティ名のリストを取得
                                Dictionary<string, int> dictProAndCol_Lst = new Dictionary<string, int>();

                                // Collects the key-list columns that name a proset. Each one must
                                // be non-blank, not duplicated and backed by a proset sheet that
                                // passed the checks above.
                                for (int col = intValIndex_KeyLstSheet.intColIndexFirst + 1; col <= objKeyLstSheetObjValStrings.GetLength(1); col++)
                                {
                                    string strSkipCheckCol_KeyLstSheet = "キーリストプロパティセットの確認ファイルシート[" + strSheetName_KeyLstProSet + "]の対象列の再付与データ出力はスキップされました。";
                                    object objKeyProName = objKeyLstSheetObjValStrings[intValIndex_KeyLstSheet.intRowIndexFirst, col];
                                    if (objKeyProName == null || Common.IsNullOrEmpty(objKeyProName))
                                    {
                                        LogInfo = new Log
                                        {
                                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                            FileType = Log.FILE_TYPE.Check,
                                            FileName = strCheckFileName,
                                            SheetName = strSheetName_KeyLstProSet,
                                            ColNum = col,
                                            ErrMsg = "キーリストプロパティ名が空欄です。" + strSkipCheckCol_KeyLstSheet
                                        };
                                        lstAllLogs.Add(LogInfo);
                                        continue;
                                    }

                                    // Line breaks are removed before comparing, so a header
                                    // wrapped inside its cell still matches the proset sheet
                                    // suffix.
                                    string strKeyProName = Common.RemoveNewLine(objKeyProName.ToString());
                                    if (dictProAndCol_Lst.ContainsKey(strKeyProName))
                                    {
                                        LogInfo = new Log
                                        {
                                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                            FileType = Log.FILE_TYPE.Check,
                                            FileName = strCheckFileName,
                                            SheetName = strSheetName_KeyLstProSet,
                                            ColNum = col,
                                            ErrMsg = "確認ファイルシート上でキーリストプロパティ名[" + strKeyProName + "]が重複しています。" + strSkipCheckCol_KeyLstSheet
                                        };
                                        lstAllLogs.Add(LogInfo);
                                        continue;
                                    }

                                    if (!dictReasgProNameAndStrArrArrTpls.ContainsKey(strKeyProName))
                                    {
                                        LogInfo = new Log
                                        {
                                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                            FileType = Log.FILE_TYPE.Check,
                                            FileName = strCheckFileName,
                                            SheetName = strSheetName_KeyLstProSet,
                                            ColNum = col,
                                            ErrMsg = "確認ファイルに対象キーリストプロパティ(属性種別)[" + strKeyProName + "]のシートがない、あるいはシートに不備があり、読み込めませんでした。" + strSkipCheckCol_KeyLstSheet
                                        };
                                        lstAllLogs.Add(LogInfo);
                                        continue;
                                    }

                                    dictProAndCol_Lst.Add(strKeyProName, col);
                                }
                                if (dictProAndCol_Lst.Count < 1)
                                {
                                    LogInfo = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                        FileType = Log.FILE_TYPE.Check,
                                        FileName = strCheckFileName,
                                        SheetName = strSheetName_KeyLstProSet,
                                        ErrMsg = "キーリストプロパティセットの確認ファイルシート[" + strSheetName_KeyLstProSet + "]のすべての列に不備があります。" + strSkipCheckFileMsg
                                    };
                                    lstAllLogs.Add(LogInfo);
                                    continue;
                                }

                                // Prosets that have a sheet but no key-list column are logged and
                                // dropped. ToList takes a snapshot of the keys first, since
                                // removing entries while enumerating the dictionary's own key view
                                // would throw.
                                foreach (string strProName_Object in dictReasgProNameAndStrArrArrTpls.Keys.Where(k => !dictProAndCol_Lst.ContainsKey(k) && k != "キーリスト").ToList())
                                {
                                    LogInfo = new Log
                                    {
                                        CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                        FileType = Log.FILE_TYPE.Check,
                                        FileName = strCheckFileName,
                                        SheetName = strSheetName_KeyLstProSet,
                                        ErrMsg = "キーリストプロパティセットの確認ファイルシート[" + strSheetName_KeyLstProSet + "]に対象属性種別[" + strProName_Object + "]の列がありません。" + strSkipCheckFileMsg
                                    };
                                    lstAllLogs.Add(LogInfo);
                                    dictReasgProNameAndStrArrArrTpls.Remove(strProName_Object);
                                }

                                // Buffer sized for the worst case: one header row plus every data
                                // row. For a 10-row sheet whose origin row is 2, data rows 5 to 10
                                // give 6 rows, and 10 - 2 - 1 = 7 rows in all. Column 0 holds the
                                // handle and each further column holds one key property.
                                string[,] strArrInfo_Lst = new string[objKeyLstSheetObjValStrings.GetLength(0) - intValIndex_KeyLstSheet.intRowIndexFirst - 1, dictProAndCol_Lst.Count + 1];
                                strArrInfo_Lst[0, 0] = xmlData.CheckItemName.FirstItemName;

                                string[] strSetKeys_Lst = dictProAndCol_Lst.Keys.ToArray();
                                for (int col = 0; col < strSetKeys_Lst.Count(); col++)
                                {
                                    strArrInfo_Lst[0, col + 1] = strSetKeys_Lst[col];
                                }

                                int intIndexRow_Info = 1;
                                // Data starts three rows below the origin, after the name, type
                                // and flag rows. intIndexRow_Info only advances for accepted rows,
                                // so skipped rows leave no gap.
                                for (int row = intValIndex_KeyLstSheet.intRowIndexFirst + 3; row <= objKeyLstSheetObjValStrings.GetLength(0); row++)
                                {
                                    string strSkipCheckRow_KeyLstSheet = "キーリストプロパティセットの確認ファイルシート[" + strSheetName_KeyLstProSet + "]の対象行の再付与データ出力はスキップされました。";
                                    if (objKeyLstSheetObjValStrings[row, intValIndex_KeyLstSheet.intColIndexFirst] == null && Common.IsNullOrEmpty(objKeyLstSheetObjValStrings[row, intValIndex_KeyLstSheet.intColIndexFirst]))
                                    {
                                        LogInfo = new Log
                                        {
                                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                            FileType = Log.FILE_TYPE.Check,
                                            FileName = strCheckFileName,
                                            SheetName = strSheetName_KeyLstProSet,
                                            ColNum = intValIndex_KeyLstSheet.intColIndexFirst,
                                            RowNum = row,
                                            ErrMsg = "対象行の" + xmlData.CheckItemName.FirstItemName + "列が空欄です。" + strSkipCheckRow_KeyLstSheet
                                        };
                                        lstAllLogs.Add(LogInfo);
                                        continue;
                                    }

                                    string strHandleVal = objKeyLstSheetObjValStrings[row, intValIndex_KeyLstSheet.intColIndexFirst].ToString();
                                    // Rows whose handle value is not a key in the model lookup are
                                    // logged with row and column and left out.
                                    if (!dictHandleAndModelItem.ContainsKey(strHandleVal))
                                    {
                                        LogInfo = new Log
                                        {
                                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                            FileType = Log.FILE_TYPE.Check,
                                            FileName = strCheckFileName,
                                            SheetName = strSheetName_KeyLstProSet,
                                            ColNum = intValIndex_KeyLstSheet.intColIndexFirst,
                                            RowNum = row,
                                            ErrMsg = xmlData.CheckItemName.FirstItemName + "[" + strHandleVal + "]に対応するオブジェクトが図面から取得できません。" + strSkipCheckRow_KeyLstSheet
                                        };
                                        lstAllLogs.Add(LogInfo);
                                        continue;
                                    }

                                    strArrInfo_Lst[intIndexRow_Info, 0] = objKeyLstSheetObjValStrings[row, intValIndex_KeyLstSheet.intColIndexFirst].ToString();
                                    for (int col = 0; col < strSetKeys_Lst.Count(); col++)
                                    {
                                        // Each cell is read from the source column recorded for
                                        // its property. Blank cells stay null in the output.
                                        object objInfoVal = objKeyLstSheetObjValStrings[row, dictProAndCol_Lst[strSetKeys_Lst[col]]];
                                        if (objInfoVal == null || Common.IsNullOrEmpty(objInfoVal))
                                        {
                                            continue;
                                        }
                                        strArrInfo_Lst[intIndexRow_Info, col + 1] = objInfoVal.ToString();
                                    }
                                    intIndexRow_Info += 1;
                                }
                                // When rows were skipped, the filled rows are copied into a
                                // smaller array. Array.Copy walks two-dimensional arrays in
                                // row-major order, so with equal column counts the leading rows
                                // copy unchanged. Otherwise the buffer is used as is.
                                if (intIndexRow_Info - 1 < strArrInfo_Lst.GetLength(0) - 1)
                                {
                                    string[,] objNewLst = new string[intIndexRow_Info + 1, strArrInfo_Lst.GetLength(1)];
                                    Array.Copy(strArrInfo_Lst, objNewLst, objNewLst.Length);
                                    objWorkObjct_Info["キーリスト"] = (objNewLst, FileIO.SHEET_TYPE.Info);
                                }
                                else
                                {
                                    objWorkObjct_Info["キーリスト"] = (strArrInfo_Lst, FileIO.SHEET_TYPE.Info);
                                }

                                // Collects, for each proset key, the distinct object types of its
                                // matched rows. It feeds the condition sheet.
                                Dictionary<string, List<CondData.OBJ_TYPE>> dictObjType_Reasg = new Dictionary<string, List<CondData.OBJ_TYPE>>();

                                foreach (KeyValuePair<string, (List<TplData> lstStrArrTplVals, Dictionary<string, int> dictProAndCol, string strSheetNameVal, (int intRowIndexFirst, int intColIndexFirst) intValIndexFirst)> keyAndLst in dictReasgProNameAndStrArrArrTpls)
                                {
                                    //シート名
                                    string strKey = keyAndLst.Key;

                                    (List<TplData> lstStrArrTplVals, Dictionary<string, int> dictProAndCol, string strSheetNameOfTplVals, (int intRowIndexFirst, int intColIndexFirst) intValIndex) = keyAndLst.Value;

                                    // The proset's original sheet, read again for its data rows.
                                    object[,] objSheetValStrings_ProSetDef = dictSheetNameAndCheckSheetValStrings[strSheetNameOfTplVals];

                                    // The template sheet has eight label rows in column 0. Rows 0
                                    // to 3 get one column per property; rows 6 and 7 carry the
                                    // data start row and the data start column (as an Excel column
                                    // name) that the info sheets will use.
                                    string[,] strArrTpl_Tpl = new string[8, lstStrArrTplVals.Count + 1];
                                    strArrTpl_Tpl[0, 0] = xmlData.ProSetDefItemName.TplSheetItemName.FirstItemName;
                                    strArrTpl_Tpl[1, 0] = xmlData.ProSetDefItemName.TplSheetItemName.SecondItemName;
                                    strArrTpl_Tpl[2, 0] = xmlData.ProSetDefItemName.TplSheetItemName.ThirdItemName;
                                    strArrTpl_Tpl[3, 0] = "キーフラグ";
                                    strArrTpl_Tpl[4, 0] = "外部参照・フォルダー相対パス";
                                    strArrTpl_Tpl[5, 0] = "外部参照拡張子";
                                    strArrTpl_Tpl[6, 0] = "データ開始行";
                                    strArrTpl_Tpl[7, 0] = "データ開始列";
                                    strArrTpl_Tpl[6, 1] = Common.PubDefine.InfoSheetFirst.intRowIndexFirst.ToString();
                                    strArrTpl_Tpl[7, 1] = Common.ConvToExcelColName(Common.PubDefine.InfoSheetFirst.intColIndexFirst);

                                    //確認ファイルの情報のシートに書かれたプロパティ名の順番でループさせる
                                    //出力データを作成
                                    string[,] strArrInfo = new string[objSheetValStrings_ProSetDef.GetLength(0) - intValIndex.intRowIndexFirst - 1, lstStrArrTplVals.Count + 1];
                                    // Info sheet buffer sized like the key-list one: a header row,
                                    // then one row per data row, with the handle in column 0.
                                    strArrInfo[0, 0] = xmlData.CheckItemName.FirstItemName;

                                    //属性種別を別途記録
                                    List<string> lstProNameCopy = new List<string>();

                                    //プロパティ名のリストとデータ型のリストを作成
                                    for (int intIndex = 0; intIndex < lstStrArrTplVals.Count; intIndex++)
                                    {
                                        // Rows 0 and 1 of the template both receive the property
                                        // name, row 2 the data type text and row 3 the key flag
                                        // text. The same names form the info header, and the alias
                                        // conversion gets a separate copy of them.
                                        TplData strArrTplVal = lstStrArrTplVals[intIndex];
                                        //プロパティ名のリストを作成
                                        strArrTpl_Tpl[0, intIndex + 1] = strArrTplVal.ProName;
                                        strArrTpl_Tpl[1, intIndex + 1] = strArrTplVal.ProName;
                                        strArrTpl_Tpl[2, intIndex + 1] = strArrTplVal.GetStrDataType();
                                        strArrTpl_Tpl[3, intIndex + 1] = strArrTplVal.GetStrKeyFlag();

                                        strArrInfo[0, intIndex + 1] = strArrTplVal.ProName;
                                        lstProNameCopy.Add(strArrTplVal.ProName);
                                    }

                                    // Each row must have a handle, a matching model item, a
                                    // readable item type and an object type that maps to something
                                    // other than None. A row that fails any check is logged and
                                    // skipped.
                                    int intIndexRow_ProSetDef = 1;
                                    List<CondData.OBJ_TYPE> lstObjType = new List<CondData.OBJ_TYPE>();
                                    for (int row = intValIndex.intRowIndexFirst + 3; row <= objSheetValStrings_ProSetDef.GetLength(0); row++)
                                    {
                                        string strSkipCheckRow_ProSetDefSheet = "確認ファイルシート[" + strSheetNameOfTplVals + "]の対象行の再付与データ出力はスキップされました。";
                                        if (objSheetValStrings_ProSetDef[row, intValIndex.intColIndexFirst] == null && Common.IsNullOrEmpty(objSheetValStrings_ProSetDef[row, intValIndex.intColIndexFirst]))
                                        {
                                            LogInfo = new Log
                                            {
                                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                                FileType = Log.FILE_TYPE.Check,
                                                FileName = strCheckFileName,
                                                SheetName = strSheetNameOfTplVals,
                                                ColNum = intValIndex.intColIndexFirst,
                                                RowNum = row,
                                                ErrMsg = "対象行の" + xmlData.CheckItemName.FirstItemName + "列が空欄です。" + strSkipCheckRow_ProSetDefSheet
                                            };
                                            lstAllLogs.Add(LogInfo);
                                            continue;
                                        }

                                        string strHandleVal = objSheetValStrings_ProSetDef[row, intValIndex.intColIndexFirst].ToString();
                                        if (!dictHandleAndModelItem.ContainsKey(strHandleVal))
                                        {
                                            LogInfo = new Log
                                            {
                                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                                FileType = Log.FILE_TYPE.Check,
                                                FileName = strCheckFileName,
                                                SheetName = strSheetNameOfTplVals,
                                                ColNum = intValIndex.intColIndexFirst,
                                                RowNum = row,
                                                ErrMsg = xmlData.CheckItemName.FirstItemName + "[" + strHandleVal + "]に対応するオブジェクトが図面から取得できません。" + strSkipCheckRow_ProSetDefSheet
                                            };
                                            lstAllLogs.Add(LogInfo);
                                            continue;
                                        }

                                        // Reads the item type property from the Item category of
                                        // the matched model item. Its display string is what
                                        // ConvNwObjTypeToObjType maps.
                                        Autodesk.Navisworks.Api.DataProperty nwdpObjType = dictHandleAndModelItem[strHandleVal].PropertyCategories.FindPropertyByName(Autodesk.Navisworks.Api.PropertyCategoryNames.Item, Autodesk.Navisworks.Api.DataPropertyNames.ItemType);
                                        if (nwdpObjType == null || nwdpObjType.Value == null || Common.IsNullOrEmpty(nwdpObjType.Value.ToDisplayString()))
                                        {
                                            LogInfo = new Log
                                            {
                                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                                FileType = Log.FILE_TYPE.Check,
                                                FileName = strCheckFileName,
                                                SheetName = strSheetNameOfTplVals,
                                                ColNum = intValIndex.intColIndexFirst,
                                                RowNum = row,
                                                ErrMsg = xmlData.CheckItemName.FirstItemName + "[" + strHandleVal + "]に対応するオブジェクトのオブジェクト型の取得に失敗しました。" + strSkipCheckRow_ProSetDefSheet
                                            };
                                            lstAllLogs.Add(LogInfo);
                                            continue;
                                        }

                                        CondData.OBJ_TYPE objType = CondData.ConvNwObjTypeToObjType(nwdpObjType.Value.ToDisplayString());
                                        if (objType == CondData.OBJ_TYPE.None)
                                        {
                                            LogInfo = new Log
                                            {
                                                CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                                                FileType = Log.FILE_TYPE.Check,
                                                FileName = strCheckFileName,
                                                SheetName = strSheetNameOfTplVals,
                                                ColNum = intValIndex.intColIndexFirst,
                                                RowNum = row,
                                                ErrMsg = xmlData.CheckItemName.FirstItemName + "[" + strHandleVal + "]に対応するオブジェクトが属性付与機能・属性管理機能の対象となるオブジェクト型と異なります。" + strSkipCheckRow_ProSetDefSheet
                                            };
                                            lstAllLogs.Add(LogInfo);
                                            continue;
                                        }

                                        // Object types are kept once each, in the order first
                                        // seen. This list becomes one row of the condition sheet.
                                        if (!lstObjType.Contains(objType))
                                        {
                                            lstObjType.Add(objType);
                                        }

                                        strArrInfo[intIndexRow_ProSetDef, 0] = objSheetValStrings_ProSetDef[row, intValIndex.intColIndexFirst].ToString();
                                        for (int col = 0; col < lstStrArrTplVals.Count; col++)
                                        {
                                            // Values are placed in template order by looking up
                                            // each property's source column.
                                            object objInfoVal = objSheetValStrings_ProSetDef[row, dictProAndCol[lstStrArrTplVals[col].ProName]];
                                            if (objInfoVal == null || Common.IsNullOrEmpty(objInfoVal))
                                            {
                                                continue;
                                            }
                                            strArrInfo[intIndexRow_ProSetDef, col + 1] = objInfoVal.ToString();
                                        }
                                        intIndexRow_ProSetDef += 1;
                                    }
                                    // Brings the counter back from "next free row" to "last filled
                                    // row". For a 7-row buffer with two rows skipped, it goes from
                                    // 5 to 4, and the trimmed array below has 5 rows, the header
                                    // plus 4 data rows.
                                    intIndexRow_ProSetDef -= 1;

                                    objWorkObjct_Def.Add(strKey, (strArrTpl_Tpl, FileIO.SHEET_TYPE.Tpl));
                                    if (intIndexRow_ProSetDef < strArrInfo.GetLength(0) - 1)
                                    {
                                        string[,] objNewInfo = new string[intIndexRow_ProSetDef + 1, strArrInfo.GetLength(1)];
                                        Array.Copy(strArrInfo, objNewInfo, objNewInfo.Length);
                                        objWorkObjct_Info.Add(strKey, (objNewInfo, FileIO.SHEET_TYPE.Info));
                                    }
                                    else
                                    {
                                        objWorkObjct_Info.Add(strKey, (strArrInfo, FileIO.SHEET_TYPE.Info));
                                    }
                                    // The template goes to the definition workbook and the trimmed
                                    // info sheet to the info workbook, both under the same proset
                                    // key.
                                    dictObjType_Reasg.Add(strKey, lstObjType);

                                    // Property names that get an alias from ConvToAliasSheetName
                                    // are recorded with their group and proset key for the alias
                                    // list file.
                                    Common.ConvToAliasSheetName(lstProNameCopy, out Dictionary<string, string> dictAlias);
                                    if (dictAlias.Count > 0)
                                    {
                                        foreach (KeyValuePair<string, string> aliasAndWord in dictAlias)
                                        {
                                            lstStrArrAlias.Add(new string[] { strGrpName, strKey, aliasAndWord.Key, aliasAndWord.Value });
                                        }
                                    }
                                }

                                //リスト
                                string[] strKeys = dictReasgProNameAndStrArrArrTpls.Keys.ToArray();
                                // List sheet: a header row, then one row per proset key with "0"
                                // in the second column. It then replaces the null placeholder
                                // seeded at the start.
                                string[,] strArrTpl_Lst = new string[strKeys.Count() + 1, 2];
                                strArrTpl_Lst[0, 0] = xmlData.ProSetDefItemName.LstSheetItemName.FirstItemName;
                                strArrTpl_Lst[0, 1] = xmlData.ProSetDefItemName.LstSheetItemName.SecondItemName;

                                for (int col = 0; col < strKeys.Count(); col++)
                                {
                                    strArrTpl_Lst[col + 1, 0] = strKeys[col];
                                    strArrTpl_Lst[col + 1, 1] = "0";
                                }
                                objWorkObjct_Def[xmlData.ProSetDefItemName.LstSheetName] = (strArrTpl_Lst, FileIO.SHEET_TYPE.Lst);

                                //属性付与条件
                                string[,] objArrCond = new string[dictObjType_Reasg.Count + 1, 13];
                                // Condition sheet: one row per proset key with "*" in columns 1
                                // and 2, then up to ten object-type columns (headers Object 1 to
                                // Object 10 in columns 3 to 12), filled from the collected types.
                                objArrCond[0, 0] = xmlData.AssignCondItemName.FirstItemName;
                                objArrCond[0, 1] = xmlData.AssignCondItemName.SecondItemName;
                                objArrCond[0, 2] = xmlData.AssignCondItemName.ThirdItemName;
                                for (int col = 1; col < 11; col++)
                                {
                                    objArrCond[0, col + 2] = "オブジェクト" + col.ToString();
                                }
                                int intIndexRow_Cond = 1;
                                foreach (KeyValuePair<string, List<CondData.OBJ_TYPE>> aliasAndLstObjType in dictObjType_Reasg)
                                {
                                    objArrCond[intIndexRow_Cond, 0] = aliasAndLstObjType.Key;
                                    objArrCond[intIndexRow_Cond, 1] = "*";
                                    objArrCond[intIndexRow_Cond, 2] = "*";

                                    List<CondData.OBJ_TYPE> objObjs = aliasAndLstObjType.Value;
                                    for (int col = 0; col < objObjs.Count; col++)
                                    {
                                        objArrCond[intIndexRow_Cond, col + 3] = CondData.ConvObjType(xmlData, objObjs[col]);
                                    }
                                    intIndexRow_Cond += 1;
                                }

                                // The info path comes from the dialog's mapping for this check
                                // workbook. The definition file path is derived from the export
                                // folder and the info file name.
                                string strInfoPath = dictCheckAndInfoPath[strCheckPath];
                                FileIO.GetProSetDefPath(strExportDir, Path.GetFileName(strInfoPath), out string strDefPath, out strErrMsg);

                                CtrlData_Reasg ctrlData = new CtrlData_Reasg
                                {
                                    InfoPath = strInfoPath,
                                    GrpName = strGrpName,
                                    DefPath = strDefPath
                                };
                                // Registration happens only after everything above succeeded, so a
                                // workbook skipped at any earlier point leaves no partial entry in
                                // the output dictionaries.
                                lstCtrlData.Add(ctrlData);

                                dictDefPathAndSheetNameAndSheetValStringsAndSheetType.Add(strDefPath, objWorkObjct_Def);
                                dictInfoPathAndSheetNameAndSheetValStringsAndSheetType.Add(strInfoPath, objWorkObjct_Info);
                                dictSheetNameAndCondSheetValStringsAndSheetType_Reasg.Add(strGrpName, (objArrCond, FileIO.SHEET_TYPE.Cond_Reasg));
                            }
                            finally
                            {
                                frmPrg.UpdatePrgVal();
                            }
                        }
                        // No accepted workbook means nothing would be written, so the run is
                        // marked as interrupted.
                        if (lstCtrlData.Count < 1)
                        {
                            lstAllLogs.Add(new Log { ErrMsg = "コントロールファイルに出力するデータがありません。" });
                            bIsInterrupted = true;
                            return;
                        }

                        // The condition workbook, named after the model file, joins the definition
                        // dictionary and is written in the second export pass.
                        FileIO.GetAssignCondPath(strExportDir, Path.GetFileName(strDocPath), out string strAssignCondPath, out strErrMsg);
                        dictDefPathAndSheetNameAndSheetValStringsAndSheetType.Add(strAssignCondPath, dictSheetNameAndCondSheetValStringsAndSheetType_Reasg);

                        #region 世代無しのコントロールファイル
                        frmPrg.InitPrgVal();
                        frmPrg.PrgAction = "コントロールファイルの出力データを作成しています。";
                        // Control sheet layout: row 0 is the drawing label and row 1 is "*"; row 2
                        // is the condition-file label and row 3 is its path relative to the
                        // control file; row 4 is the header. From row 5 on there is one row per
                        // group: info file name, group name and the relative definition path.
                        string[,] objArrCtrl = new string[lstCtrlData.Count + 5, 3];
                        objArrCtrl[0, 0] = xmlData.CtrlItemName.TargetDwgFileItemName;
                        objArrCtrl[2, 0] = xmlData.CtrlItemName.AssignCondFileItemName;
                        objArrCtrl[4, 0] = xmlData.CtrlItemName.FirstItemName;
                        objArrCtrl[4, 1] = xmlData.CtrlItemName.SecondItemName;
                        objArrCtrl[4, 2] = xmlData.CtrlItemName.ThirdItemName;

                        objArrCtrl[1, 0] = "*";
                        objArrCtrl[3, 0] = Common.GetRelPath(strCtrlPath, strAssignCondPath);
                        for (int intIndexRow_Ctrl = 0; intIndexRow_Ctrl < lstCtrlData.Count; intIndexRow_Ctrl++)
                        {
                            CtrlData_Reasg ctrlData = lstCtrlData[intIndexRow_Ctrl];
                            objArrCtrl[intIndexRow_Ctrl + 5, 0] = Path.GetFileName(ctrlData.InfoPath);
                            objArrCtrl[intIndexRow_Ctrl + 5, 1] = ctrlData.GrpName;
                            objArrCtrl[intIndexRow_Ctrl + 5, 2] = Common.GetRelPath(strCtrlPath, ctrlData.DefPath);
                        }
                        dictDefPathAndSheetNameAndSheetValStringsAndSheetType.Add(strCtrlPath, new Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)>
                        {
                            { "ctrl", (objArrCtrl, FileIO.SHEET_TYPE.Ctrl) }
                        });
                        frmPrg.UpdatePrgVal();

                        // The alias workbook is only produced when at least one alias was
                        // recorded.
                        if (lstStrArrAlias.Count > 0)
                        {
                            frmPrg.InitPrgVal();
                            frmPrg.PrgAction = "エイリアスリストファイルの出力データを作成しています。";
                            string[,] strArrAlias = new string[1 + lstStrArrAlias.Count, 4];
                            strArrAlias[0, 0] = "対象グループ";
                            strArrAlias[0, 1] = "対象属性種別";
                            strArrAlias[0, 2] = "対象属性名称";
                            strArrAlias[0, 3] = "エイリアス";

                            for (int index = 0; index < lstStrArrAlias.Count; index++)
                            {
                                string[] strArrAliasWord = lstStrArrAlias[index];
                                for (int col = 0; col < strArrAliasWord.Length; col++)
                                {
                                    strArrAlias[index + 1, col] = strArrAliasWord[col];
                                }
                            }
                            FileIO.GetAliasPath(strExportDir, out string strAliasPath, out strErrMsg);
                            dictDefPathAndSheetNameAndSheetValStringsAndSheetType.Add(strAliasPath, new Dictionary<string, (string[,] strSheetValStrings, FileIO.SHEET_TYPE SheetType)>
                            {
                                { "alias", (strArrAlias, FileIO.SHEET_TYPE.Alias) }
                            });
                            frmPrg.UpdatePrgVal();
                        }

                        // An existing export folder is cleared first. Read-only attributes are
                        // removed so that Delete can succeed: -1 means a file is open and 0 means
                        // removing the attribute failed, and both abort with an error dialog.
                        if (Directory.Exists(strExportDir))
                        {
                            DirectoryInfo dirInfo = new DirectoryInfo(strExportDir);
                            int intRet = Common.RemoveReadonlyAttr(dirInfo);
                            if (intRet == -1)
                            {
                                Common.ShowErrMsg("再付与データ出力先フォルダー[" + strExportDir + "]内のファイルが開かれているため、削除できません。" + @"
" + "再付与データの出力に失敗しました。", null, "エラー");
                                bSuccess = false;
                                return;
                            }
                            else if (intRet == 0)
                            {
                                Common.ShowErrMsg("再付与データ出力先フォルダー[" + strExportDir + "]、またはそのフォルダー内のファイル・フォルダーの読み取り専用解除に失敗したため、削除できません。" + @"
" + "再付与データの出力に失敗しました。", null, "エラー");
                                bSuccess = false;
                                return;
                            }

                            try
                            {
                                dirInfo.Delete(true);
                            }
                            catch
                            {
                                Common.ShowErrMsg("再付与データ出力先フォルダー[" + strExportDir + "]、またはそのフォルダー内のファイル・フォルダーの削除に失敗しました。" + @"
" + "再付与データが出力できません。", null, "エラー");
                                bSuccess = false;
                                return;
                            }
                        }

                        //そのままだと最後の両付与データのフォルダのみが存在し、根幹フォルダが出力されないので作る
                        FileIO.GetRelFileFolderPath(strExportDir, out string strRelFileFolderPath, out strErrMsg);
                        // Creating the folder is logged and interrupted on failure, unlike the
                        // folder removal above, which shows a dialog.
                        if (!Common.CreateFolder(strRelFileFolderPath, out strErrMsg))
                        {
                            lstAllLogs.Add(new Log { ErrMsg = strErrMsg });
                            bIsInterrupted = true;
                            return;
                        }

                        Dictionary<string, string> dictInfoPathAndMsgErr;
                        int intStatus_ExportExcelFiles;

                        // Info workbooks are written first with the flag false. Definition,
                        // condition, control and alias workbooks follow with the flag true. Both
                        // passes use the same status codes as the import: -2 dialog, -1 interrupt,
                        // 0 per-file log entries.
                        intStatus_ExportExcelFiles = FileIO.ExportExcelFiles(dictInfoPathAndSheetNameAndSheetValStringsAndSheetType, false, out dictInfoPathAndMsgErr, frmPrg);
                        switch (intStatus_ExportExcelFiles)
                        {
                            case -2:
                                Common.ShowErrMsg(dictInfoPathAndMsgErr.Last().Value, Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                                bSuccess = false;
                                return;
                            case -1:
                                LogInfo = new Log
                                {
                                    ErrMsg = "ファイル出力時に" + dictInfoPathAndMsgErr.Last().Value
                                };
                                lstAllLogs.Add(LogInfo);
                                bIsInterrupted = true;
                                return;
                            case 0:
                                foreach (KeyValuePair<string, string> infoPathAndMsgErr in dictInfoPathAndMsgErr)
                                {
                                    LogInfo = new Log
                                    {
                                        FileType = Log.FILE_TYPE.Info,
                                        FileName = Path.GetFileName(infoPathAndMsgErr.Key),
                                        ErrMsg = infoPathAndMsgErr.Value + "対象ファイルの出力はスキップされました。"
                                    };
                                    lstAllLogs.Add(LogInfo);
                                }
                                break;
                            default:
                                break;
                        }

                        intStatus_ExportExcelFiles = FileIO.ExportExcelFiles(dictDefPathAndSheetNameAndSheetValStringsAndSheetType, true, out dictInfoPathAndMsgErr, frmPrg);
                        switch (intStatus_ExportExcelFiles)
                        {
                            case -2:
                                Common.ShowErrMsg(dictInfoPathAndMsgErr.Last().Value, Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                                bSuccess = false;
                                return;
                            case -1:
                                LogInfo = new Log
                                {
                                    ErrMsg = "ファイル出力時に" + dictInfoPathAndMsgErr.Last().Value
                                };
                                lstAllLogs.Add(LogInfo);
                                bIsInterrupted = true;
                                return;
                            case 0:
                                foreach (KeyValuePair<string, string> filePathAndErrMsg in dictInfoPathAndMsgErr)
                                {
                                    LogInfo = new Log
                                    {
                                        FileName = Path.GetFileName(filePathAndErrMsg.Key),
                                        ErrMsg = filePathAndErrMsg.Value + "対象ファイルの出力はスキップされました。"
                                    };
                                    // The log file type is chosen from the first sheet of the
                                    // failed workbook. A definition workbook starts with its list
                                    // sheet, so it maps to ProSetDef.
                                    switch (dictDefPathAndSheetNameAndSheetValStringsAndSheetType[filePathAndErrMsg.Key].First().Value.SheetType)
                                    {
                                        case FileIO.SHEET_TYPE.Ctrl:
                                            LogInfo.FileType = Log.FILE_TYPE.Ctrl;
                                            break;
                                        case FileIO.SHEET_TYPE.Cond_Reasg:
                                            LogInfo.FileType = Log.FILE_TYPE.Cond;
                                            break;
                                        case FileIO.SHEET_TYPE.Lst:
                                            LogInfo.FileType = Log.FILE_TYPE.ProSetDef;
                                            break;
                                        case FileIO.SHEET_TYPE.Alias:
                                            LogInfo.FileType = Log.FILE_TYPE.Alias;
                                            break;
                                        default:
                                            break;
                                    }
                                    lstAllLogs.Add(LogInfo);
                                }
                                break;
                            default:
                                break;
                        }
                        #endregion 世代無しのコントロールファイル
                    }
                    catch
                    {
                        // Any unexpected exception here ends with an error dialog and no log. The
                        // finally below still closes the progress form.
                        Common.ShowErrMsg("想定外のエラーが発生しました。", Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                        bSuccess = false;
                    }
                    finally
                    {
                        if (frmPrg != null)
                        {
                            frmPrg.CloseForm(true);
                        }

                        // The previous log is deleted on every run that gets a log path. A new one
                        // is written only when bSuccess holds and entries exist; with no entries a
                        // completion message is shown instead.
                        if (!string.IsNullOrEmpty(strDocDir))
                        {
                            if (!LogMethod.GetLogPath(strDocDir, "再付与データ出力コマンドログ.txt", out string strLogPath, out string strErrMsg_log))
                            {
                                Common.ShowErrMsg(strErrMsg_log, Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                            }
                            else
                            {
                                Common.DeleteFile(strLogPath);
                                if (bSuccess)
                                {
                                    if (lstAllLogs.Count > 0)
                                    {
                                        // When interrupted, GetLstLogs gets the interruption text
                                        // to add to the log output.
                                        List<List<Log>> lstLstLogs = LogMethod.GetLstLogs(lstAllLogs, bIsInterrupted, "コマンドを中断しました。");
                                        if (LogMethod.OutputLog(strLogPath, lstLstLogs, true, out int intLogType, out strErrMsg_log))
                                        {
                                            LogMethod.ShowLogExportMsg(Autodesk.Navisworks.Api.Application.Gui.MainWindow, LogMethod.GetLogExportMsg(intLogType), strLogPath);
                                        }
                                        else
                                        {
                                            Common.ShowErrMsg(strErrMsg_log, Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                                        }
                                    }
                                    else
                                    {
                                        Common.ShowSuccessMsg(Autodesk.Navisworks.Api.Application.Gui.MainWindow, "再付与データの出力が完了しました。", "完了");
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    Common.ShowErrMsg("想定外のエラーが発生しました。", Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }
            }

            
            /// <summary>
            /// ArkLicenseの認証処理
            /// </summary>
            private async void Cmd_CheckInArkLicense()
            {
                // Returns early without a message when the license object still cannot be created,
                // since Check_ArkLicIsNull has already shown one. On failure the library's
                // StatusMessage is shown.
                try
                {
                    if (!Check_ArkLicIsNull())
                    {
                        return;
                    }

                    await Command.CheckInLicense();
                    if (Command.InvalidLic == false)
                    {
                        Common.ShowSuccessMsg(Autodesk.Navisworks.Api.Application.Gui.MainWindow, Define.strMsg_SuccessCheckIn, Define.strTitle_MngLic);
                        return;
                    }

                    //認証に失敗
                    Common.ShowErrMsg(Command.ArkLic.StatusMessage, Autodesk.Navisworks.Api.Application.Gui.MainWindow, Define.strTitle_MngLic);
                }
                catch
                {
                    Common.ShowErrMsg("想定外のエラーが発生しました。", Autodesk.Navisworks.Api.Application.Gui.MainWindow, Define.strTitle_MngLic);
                }
            }

            /// <summary>
            /// ArkLicenseの認証解除処理
            /// </summary>
            private async void Cmd_CheckOutArkLicense()
            {
                // The library check-out is awaited before InvalidLic is set. After it, the data
                // commands refuse to run until a new check-in.
                try
                {
                    if (!Check_ArkLicIsNull())
                    {
                        return;
                    }

                    await Command.ArkLic.CheckOut();
                    InvalidLic = true;
                    Common.ShowSuccessMsg(Autodesk.Navisworks.Api.Application.Gui.MainWindow, Define.strMsg_SuccessCheckOut, Define.strTitle_MngLic);
                }
                catch
                {
                    Common.ShowErrMsg("想定外のエラーが発生しました。", Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                }
            }

            /// <summary>
            /// ArkLicenseの情報を表示
            /// </summary>
            private void Cmd_ShowArkLicense()
            {
                // The about box is owned by the main Navisworks window through its handle.
                try
                {
                    if (!Check_ArkLicIsNull())
                    {
                        return;
                    }

                    ArkLic.ShowAboutBox(Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle);
                }
                catch
                {
                    Common.ShowErrMsg("想定外のエラーが発生しました。", Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                }
            }

            /// <summary>
            /// レジストリで自動取得の処理をON/OFFを切り替え(更新)する機能
            /// </summary>
            private void Cmd_ToggleAutomaticQualaRaIn()
            {
                // CreateSubKey opens the key writable or creates it, so a missing key does not
                // stop this command as it can at startup.
                RegistryKey regKey = null;

                try
                {
                    regKey = Define.MainRegKey.CreateSubKey(Define.RegKeyPath);
                    if (regKey == null)
                    {
                        Common.ShowErrMsg("ライセンス自動取得設定の取得、または作成に失敗したため、設定できません。", Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                        return;
                    }

                    // A negative value means nothing usable is stored, so the default is written
                    // right away and offered in the dialog. Cancel leaves that stored value in
                    // place, and the finally block closes the key.
                    int iRegVal = Common.GetRegVal_AutoCheckIn(regKey);
                    bool bAutoCheckIn = Define.bInitVal_AutoCheckIn;
                    if (iRegVal < 0)
                    {
                        Common.SetRegVal_AutoCheckIn(regKey, bAutoCheckIn);
                    }
                    else
                    {
                        bAutoCheckIn = Common.ConvToAutoCheckIn(iRegVal);
                    }

                    using (FormToggleAutoLicCheckIn frmAutoLicCheckIn = new FormToggleAutoLicCheckIn(bAutoCheckIn))
                    {
                        if (frmAutoLicCheckIn.ShowDialog(Autodesk.Navisworks.Api.Application.Gui.MainWindow) != System.Windows.Forms.DialogResult.OK)
                        {
                            return;
                        }

                        bAutoCheckIn = frmAutoLicCheckIn.AutoLicCheckIn;
                    }
                    // The dialog result is saved to the registry, and the message reports the new
                    // ON or OFF state. The setting only takes effect at the next start, when
                    // OnLoaded reads it.
                    if (!Common.SetRegVal_AutoCheckIn(regKey, bAutoCheckIn))
                    {
                        Common.ShowErrMsg("ライセンス自動取得機能の設定の保存に失敗しました。", Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                    }
                    else
                    {
                        if (bAutoCheckIn)
                        {
                            Common.ShowSuccessMsg(Autodesk.Navisworks.Api.Application.Gui.MainWindow, "起動時のライセンス自動取得機能をONにしました。", "完了");
                        }
                        else
                        {
                            Common.ShowSuccessMsg(Autodesk.Navisworks.Api.Application.Gui.MainWindow, "起動時のライセンス自動取得機能をOFFにしました。", "完了");
                        }
                    }
                }
                catch
                {
                    Common.ShowErrMsg("想定外のエラーが発生しました。", Autodesk.Navisworks.Api.Application.Gui.MainWindow, "エラー");
                }
                finally
                {
                    if (regKey != null)
                    {
                        regKey.Close();
                    }
                }
            }

            /// <summary>
            /// ライセンスオブジェクトがnullの場合は生成し、生成できなければエラーを表示する
            /// </summary>
            /// <returns></returns>
            private bool Check_ArkLicIsNull()
            {
                // Returns true when a license object exists or can be created now, for example
                // after OnUnloading cleared it. It returns false only after showing the error.
                if (ArkLic == null)
                {
                    InitArkLic();
                    if (ArkLic == null)
                    {
                        Common.ShowErrMsg(Define.strMsg_ArkLicIsNull, Autodesk.Navisworks.Api.Application.Gui.MainWindow, Define.strTitle_MngLic);
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion Nav_Command_Object
        #endregion Nav_Command_Measure




        #region Init_Events
        /// <summary>
        /// モデルが読み込まれた時や、NavisWorksが起動された時など、イベント発生時に実行されるクラス
        /// </summary>
        [Plugin("AttributeInfoViewer.EventWatcher", "ADSK",
            DisplayName = "Event Watcher")]
        public class EventWatcher : EventWatcherPlugin
        {
            /// <summary>
            /// Runs in three phases, each with its own try: license check-in, the edit flag, and
            /// the ExpandableGridView.dll check. An exception in one phase does not prevent the
            /// next. Being async void, it returns to Navisworks at the check-in await and finishes
            /// later.
            /// </summary>
            public override async void OnLoaded()
            {
                //ライセンス取得
                RegistryKey regKey = null;
                // When the setting key does not exist, or holds no usable value, the user is asked
                // once. ON and OFF are used as chosen; SetPreVal and anything else fall back to
                // Common.IsON_AutoLicCheckIn. The answer is then written to the registry.
                try
                {
                    InitArkLic();
                    if (ArkLic == null)
                    {
                        Common.ShowErrMsg(Define.strMsg_ArkLicIsNull, null, Define.strTitle_MngLic);
                    }
                    else
                    {
                        regKey = Define.MainRegKey.OpenSubKey(Define.RegKeyPath, true);
                        bool bAutoCheckIn = false;
                        if (regKey == null)
                        {
                            using (FormMsg_SetAutoCheckInVal frmMsgValResult = new FormMsg_SetAutoCheckInVal())
                            {
                                frmMsgValResult.ShowDialog();
                                switch (frmMsgValResult.Result)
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
                            // If the key still cannot be created, auto check-in is forced on for
                            // this session, and the message explains how to create the setting
                            // later.
                            regKey = Define.MainRegKey.CreateSubKey(Define.RegKeyPath);

                            if (regKey == null)
                            {
                                Common.ShowErrMsg("ライセンス自動取得の設定作成に失敗しました。" + @"
" + "再度ライセンス自動取得設定の作成を行う場合は、Navisworksを再起動、またはライセンス自動取得コマンドを実行してください。", null, Define.strTitle_MngLic);
                                bAutoCheckIn = true;
                            }
                            else
                            {
                                Common.SetRegVal_AutoCheckIn(regKey, bAutoCheckIn);
                            }
                        }
                        else
                        {
                            int iRegVal = Common.GetRegVal_AutoCheckIn(regKey);
                            if (iRegVal < 0)
                            {
                                using (FormMsg_SetAutoCheckInVal frmMsgValResult = new FormMsg_SetAutoCheckInVal())
                                {
                                    frmMsgValResult.ShowDialog();
                                    switch (frmMsgValResult.Result)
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
                                Common.SetRegVal_AutoCheckIn(regKey, bAutoCheckIn);
                            }
                            else
                            {
                                bAutoCheckIn = Common.ConvToAutoCheckIn(iRegVal);
                            }
                        }
                        // The file at the auto check-in path is removed whichever way the setting
                        // was obtained.
                        Common.DeleteFile(Common.GetAutoLicCheckInPath());

                        if (bAutoCheckIn)
                        {
                            // Only the automatic path checks in here. A failure shows the library
                            // status message and leaves InvalidLic true.
                            await Command.CheckInLicense();
                            if (InvalidLic == true)
                            {
                                Common.ShowErrMsg(ArkLic.StatusMessage, null, Define.strTitle_MngLic);
                            }
                        }
                    }
                }
                catch
                {
                    Common.ShowErrMsg("ライセンス認証中にエラーが発生しました。", null, Define.strTitle_MngLic);
                    InvalidLic = true;
                }
                finally
                {
                    if (regKey != null)
                    {
                        regKey.Close();
                    }
                }

                //拡張機能の制御の有効化フラグ取得
                RegistryKey regKeyEdit = null;
                // Mirrors CheckExtfnctrl, except that a missing key defaults the flag to ON before
                // the key is created.
                try
                {
                    regKeyEdit = Define.MainRegKey.OpenSubKey(Define.EditKeyPath, true);
                    bool bIsON = false;
                    if (regKeyEdit == null)
                    {
                        bIsON = true;
                        regKeyEdit = Define.MainRegKey.CreateSubKey(Define.EditKeyPath);

                        if (regKeyEdit == null)
                        {
                            Common.ShowErrMsg("設定作成に失敗しました。" + @"
" + "再度設定の作成を行う場合は、Navisworksを再起動、またはコマンドを実行してください。", null, "拡張機能の制御");
                            Command.Olof_editing = false;
                            bIsON = false;
                        }
                        else
                        {
                            Common.SetEditVal_AutoCheckIn(regKeyEdit, bIsON);
                        }
                    }
                    else
                    {
                        int iRegVal = Common.GetEditVal_AutoCheckIn(regKeyEdit);
                        if (iRegVal < 0)
                        {
                            Common.SetEditVal_AutoCheckIn(regKeyEdit, Command.Olof_editing);
                        }
                        else
                        {
                            bIsON = Common.ConvToAutoCheckInEdit(iRegVal);
                        }
                    }
                    Command.Olof_editing = bIsON;
                    InvalidEdit = false;
                }
                catch
                {
                    Common.ShowErrMsg("拡張機能の制御の有効化・無効化の取得中にエラーが発生しました。", null, "拡張機能の制御");
                    InvalidEdit = true;
                    Command.Olof_editing = false;
                }
                finally
                {
                    if (regKeyEdit != null)
                    {
                        regKeyEdit.Close();
                    }
                }

                // Exist_TgvDll stays false when the DLL is missing beside the executable. The list
                // form receives that value when it is opened.
                string strTgvDllPath = Common.GetFilePathInExeDir("ExpandableGridView.dll");
                if (!File.Exists(strTgvDllPath))
                {
                    Common.ShowErrMsg(strTgvDllPath + "が見つかりません。", null, "エラー");
                    return;
                }
                Command.Exist_TgvDll = true;
            }

            /// <summary>
            /// Releases the license when Navisworks unloads the plugin, then clears the reference
            /// so any later command goes back through Check_ArkLicIsNull.
            /// </summary>
            public override void OnUnloading()
            {
                if (ArkLic != null)
                {
                    ArkLic.CheckOut();
                    ArkLic = null;
                }
            }
        }
        #endregion Init_Events
    }
}
