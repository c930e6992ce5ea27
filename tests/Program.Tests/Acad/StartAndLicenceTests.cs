/*
 * Checks the AutoCAD start and the licence commands when the licence store can't be opened.
 * Startup must report the licence error, and every licensed command must refuse while unlicensed.
 * The unsaved-drawing refusal comes only once the licence check passes. Licence command names are
 * looked up by reflection over Command's CommandMethod attributes. The automatic check-in toggle
 * is verified against the value read back by StoredAutoCheckIn.
 */
using System.Linq;
using System.IO;
using System.Windows.Forms;
using AttributeInfoManagement;
using Microsoft.Win32;
using Xunit;

namespace Program.Tests.Acad
{
    /// <summary>AutoCAD版の起動とライセンス管理コマンド(ライセンスの保管先はここでは開けない)</summary>
    public class StartAndLicenceTests
    {
        /// <summary>
        /// These six commands must refuse when unlicensed, and both refusal tests loop over them.
        /// </summary>
        static readonly string[] LicensedCommands =
            { "CreateControlFile", "CreatePropertySetDefinitions", "DeleteAttributeInfo", "ExportAttributeInfo", "DisplayControl", "ConfirmationFileAcquisition" };

        /// <summary>The licence command whose name starts with <paramref name="verb"/> and ends in "License".</summary>
        static string LicenceCommand(string verb) => typeof(Command).GetMethods()
            .SelectMany(m => m.GetCustomAttributes(typeof(Autodesk.AutoCAD.Runtime.CommandMethodAttribute), false))
            .Cast<Autodesk.AutoCAD.Runtime.CommandMethodAttribute>().Select(a => a.GlobalName)
            .Single(n => n.StartsWith(verb) && n.EndsWith("License"));

        /// <summary>
        /// The key ends in "20" followed by C3DVer, so it follows that version constant.
        /// </summary>
        static string RegKeyPath => "SOFTWARE\\alnovel\\aim\\20" + Common.PubDefine.C3DVer;

        /// <remarks>
        /// The licence object is made before the automatic check-in setting is read; here it can't be made, so the start
        /// ends in its catch before it would ask (FormMsg_SetAutoCheckInVal).
        /// </remarks>
        [Fact]
        public void Start_ReportsTheLicenceError_AndEveryLicensedCommandRefuses()
        {
            // Opening a drawing runs the start, whose captured output must contain the licence
            // error.
            AcadSession.Open(AcadSession.CopySample());
            Assert.Contains("CIM情報付与：ライセンス認証中にエラーが発生しました。", AcadSession.StartOutput);

            // The unlicensed state is set explicitly, so the refusals don't depend on what the
            // start left behind.
            AcadSession.SetLicensed(false);
            foreach (string cmd in LicensedCommands)
            {
                // Each command must show exactly this one message, and OK closes it.
                Assert.Equal(new[] { "ライセンスが認証されていません。" }, AcadSession.Run(cmd, form => Dialogs.Click(form, "OK")).Messages);
            }
        }

        [Fact]
        public void UnsavedDrawing_IsRefusedBehindTheLicenceCheck()
        {
            // With null no file is open, so each command passes the licence check and stops at the
            // drawing check. The finally block restores the unlicensed state.
            AcadSession.Open(null);
            AcadSession.SetLicensed(true);
            try
            {
                foreach (string cmd in LicensedCommands)
                {
                    Assert.Equal(new[] { "図面ファイルが読み込まれていないか未保存です。" }, AcadSession.Run(cmd, form => Dialogs.Click(form, "OK")).Messages);
                }
            }
            finally { AcadSession.SetLicensed(false); }
        }

        [Fact]
        public void CheckInAndCheckOut_EndInTheirOwnErrors_AndTheLicenceStaysUnchecked()
        {
            AcadSession.Open(AcadSession.CopySample());
            AcadSession.SetLicensed(false);
            // Both licence commands fail against the unreachable store with their own message.
            // Afterwards DisplayControl still refuses, which shows neither left the session
            // licensed.
            Assert.Equal(new[] { "ライセンス取得コマンド実行中にエラーが発生しました。" }, AcadSession.Run(LicenceCommand("CheckIn"), form => Dialogs.Click(form, "OK")).Messages);
            Assert.Equal(new[] { "ライセンス解除コマンド実行中にエラーが発生しました。" }, AcadSession.Run(LicenceCommand("CheckOut"), form => Dialogs.Click(form, "OK")).Messages);
            Assert.Equal(new[] { "ライセンスが認証されていません。" }, AcadSession.Run("DisplayControl", form => Dialogs.Click(form, "OK")).Messages);
        }

        [Fact]
        public void LicenceInformation_EndsSilently_InTheFolderItStartedIn()
        {
            AcadSession.Open(AcadSession.CopySample());
            // The working folder is recorded before the run to confirm the command ends in the
            // same folder.
            string dir = Directory.GetCurrentDirectory();
            // The information form is closed directly, and no message or command-line output may
            // follow.
            var run = AcadSession.Run(LicenceCommand("Show"), form => form.Close());
            Assert.Empty(run.Messages);
            Assert.Equal("", run.Output.Trim());
            Assert.Equal(dir, Directory.GetCurrentDirectory());
        }

        [Fact]
        public void ToggleAutoCheckIn_ShowsTheStoredValue_SavesOnOk_KeepsOnCancel()
        {
            AcadSession.Open(AcadSession.CopySample());
            // The stored value is seeded as on, so the form must open with its box checked.
            AcadSession.SeedAutoCheckIn(true);
            bool? shown = null;
            // Two kinds of form appear here. The toggle form is read, cleared and saved; any other
            // form is the confirmation message, answered with OK.
            var run = AcadSession.Run("ToggleAutomaticQualaRaIn", form =>
            {
                if (form is FormToggleAutoLicCheckIn)
                {
                    CheckBox box = Dialogs.Find<CheckBox>(form, "chk_ON");
                    shown = box.Checked;
                    box.Checked = false;
                    Dialogs.Click(form, "保存");
                }
                else Dialogs.Click(form, "OK");
            });
            // shown is nullable, so a run where the toggle form never appears fails here instead
            // of passing as false.
            Assert.True(shown);
            Assert.Equal(new[] { "起動時のライセンス自動取得機能をOFFにしました。" }, run.Messages);
            Assert.Contains("ライセンス自動取得機能：OFF", run.Output);
            // Saving off stores 0.
            Assert.Equal(0, StoredAutoCheckIn());

            // This time the box is ticked but the form is cancelled. No message appears and the
            // stored value stays 0.
            run = AcadSession.Run("ToggleAutomaticQualaRaIn", form =>
            {
                Dialogs.Find<CheckBox>(form, "chk_ON").Checked = true;
                Dialogs.Click(form, "キャンセル");
            });
            Assert.Empty(run.Messages);
            Assert.Equal(0, StoredAutoCheckIn());
        }

        static int StoredAutoCheckIn()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKeyPath))
            {
                // The value is read as raw bytes and its first four bytes are taken as an Int32. A
                // missing key or value throws here instead of giving a default.
                return System.BitConverter.ToInt32((byte[])key.GetValue("aci"), 0);
            }
        }
    }
}
