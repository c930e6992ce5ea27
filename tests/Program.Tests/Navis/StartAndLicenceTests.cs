/*
 * Tests the Navisworks plug-in's start and licence commands in the in-process host. Each test
 * opens the shared host through NavisSession, sets the registry settings or licence state it
 * needs, runs a start or ribbon command with a dialog handler, and checks the message box texts in
 * order. It also checks the stored registry values and the plug-in's static flags. Host and
 * Command state are static, so tests that change the licence or settings restore them in a finally
 * block for the tests that follow.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AttributeInfoViewer;
using Microsoft.Win32;
using Xunit;

namespace Program.Tests.Navis
{
    /// <summary>Navisworks版の起動とライセンス管理コマンド(ライセンスの保管先はここでは開けない)</summary>
    [Collection("NavisDocument")]
    public class StartAndLicenceTests
    {
        /// <summary>
        /// Registry path of one setting under the current user, in the same layout SeedSettings
        /// writes, e.g. "aec" gives SOFTWARE\alnovel\aec\20 followed by NWVer.
        /// </summary>
        static string Key(string name) => @"SOFTWARE\alnovel\" + name + @"\20" + Common.PubDefine.NWVer;

        /// <summary>
        /// Reads a binary setting as the Int32 in its first four bytes, matching
        /// BitConverter.GetBytes of 1 or 0; the key and value must already exist.
        /// </summary>
        static int Stored(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key(name)))
            {
                return BitConverter.ToInt32((byte[])key.GetValue(value), 0);
            }
        }

        /// <summary>
        /// Answers any dialog with its OK button; Dialogs.Click throws if the form has none.
        /// </summary>
        static readonly Action<Form> Ok = form => Dialogs.Click(form, "OK");

        [Fact]
        public void Start_ReportsTheLicenceError_ReadsOrCreatesTheEditSetting_AndFindsTheGridDll()
        {
            NavisSession.Open(null);
            try
            {
                // With both keys removed (false: no error if absent), the start must create the
                // edit setting as 1 and turn editing on.
                Registry.CurrentUser.DeleteSubKeyTree(Key("aic"), false);
                Registry.CurrentUser.DeleteSubKeyTree(Key("aec"), false);
                Assert.Equal(new[] { "ライセンス認証中にエラーが発生しました。" }, NavisSession.Start(Ok));
                Assert.Equal(1, Stored("aec", "aec"));
                Assert.True(Command.Olof_editing);

                // A stored edit setting of 0 must be read back at the next start as editing off.
                NavisSession.SeedSettings(false, false);
                Assert.Equal(new[] { "ライセンス認証中にエラーが発生しました。" }, NavisSession.Start(Ok));
                Assert.False(Command.Olof_editing);
            }
            finally { NavisSession.SeedSettings(false, true); Command.Olof_editing = true; }
        }

        [Fact]
        public void LicenceButtons_EachEndInTheirMessage_AndTheListStaysRefused()
        {
            var host = NavisSession.Open(NavisSession.CopySample());
            NavisSession.SetLicensed(false);
            // Every licence command (ID_Button_…License) is run in turn, each expected to end in
            // the same single message.
            foreach (string id in host.CommandIds.Where(i => i.StartsWith("ID_Button_") && i.EndsWith("License")))
            {
                Assert.Equal(new[] { "想定外のエラーが発生しました。" }, NavisSession.Run(id, Ok));
            }
            Assert.Equal(new[] { "ライセンスが認証されていません。" }, NavisSession.Run("ID_Button_ShowExtendedDataLst", Ok));
            Assert.Empty(Application.OpenForms.OfType<FormExtendedDataLst>());
        }

        [Fact]
        public void ToggleAutoCheckIn_ShowsTheStoredValue_SavesOnOk_KeepsOnCancel()
        {
            NavisSession.Open(null);
            NavisSession.SeedSettings(true, true);
            // Nullable, so the assertion below fails if the toggle dialog never opened.
            bool? shown = null;
            var messages = NavisSession.Run("ID_Button_ToggleAutomaticQualaRaIn", form =>
            {
                // The message box after saving is answered with OK rather than treated as the
                // toggle dialog.
                if (!(form is FormToggleAutoLicCheckIn)) { Ok(form); return; }
                CheckBox box = Dialogs.Find<CheckBox>(form, "chk_ON");
                shown = box.Checked;
                box.Checked = false;
                Dialogs.Click(form, "保存");
            });
            Assert.True(shown);
            Assert.Equal(new[] { "起動時のライセンス自動取得機能をOFFにしました。" }, messages);
            Assert.Equal(0, Stored("aic", "aci"));

            // Cancel after checking the box must keep the stored 0 and show no message.
            messages = NavisSession.Run("ID_Button_ToggleAutomaticQualaRaIn", form =>
            {
                Dialogs.Find<CheckBox>(form, "chk_ON").Checked = true;
                Dialogs.Click(form, "キャンセル");
            });
            Assert.Empty(messages);
            Assert.Equal(0, Stored("aic", "aci"));
        }

        [Fact]
        public void ExtendedDataList_IsRefusedWithoutLicence_AndSaysSoWithNoModel()
        {
            NavisSession.Open(null);
            NavisSession.SetLicensed(false);
            Assert.Equal(new[] { "ライセンスが認証されていません。" }, NavisSession.Run("ID_Button_ShowExtendedDataLst", Ok));

            NavisSession.SetLicensed(true);
            try
            {
                Assert.Empty(NavisSession.Run("ID_Button_ShowExtendedDataLst", Ok));
                FormExtendedDataLst list = Application.OpenForms.OfType<FormExtendedDataLst>().Single();
                // Open(null) left no model, so picking a control file is refused.
                Assert.Equal(new[] { "図面ファイルを読み込んでください。" },
                    Dialogs.Run(() => Dialogs.Find<Button>(list, "btn_SelectCtrl").PerformClick(), Ok));
                // The close question is declined so nothing is saved.
                Dialogs.Run(list.Close, form => Dialogs.Click(form, "No"));
            }
            finally { NavisSession.SetLicensed(false); }
        }
    }
}
