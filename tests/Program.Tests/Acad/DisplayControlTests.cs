/*
 * Drives the display-control palette end to end in a licensed session. DrawingWithTwoDefinitions
 * writes two property set definitions and four values into a copy of the sample drawing. The
 * command opens the palette, the test picks combo-box entries and presses buttons through Press,
 * then reads which entities are visible through VisibleHandles. Ok answers message boxes so runs
 * don't block. A second test sets the static PaletteControl fields directly and checks how each
 * command end consumes them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AcadHost;
using AttributeInfoManagement;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using Application = System.Windows.Forms.Application;

namespace Program.Tests.Acad
{
    /// <summary>属性情報による表示制御パレット(ライセンス認証済みの状態で、定義が二つある図面)</summary>
    public class DisplayControlTests
    {
        /// <summary>サンプル図面の写しに、定義を二つとそのプロパティセットを書き込む</summary>
        static string DrawingWithTwoDefinitions()
        {
            // The copy is edited as XML and saved back before it is opened, so the session sees
            // the definitions from the start.
            string path = AcadSession.CopySample();
            XDocument xml = XDocument.Load(path);
            xml.Root.Element("PropertySetDefinitions").Add(
                new XElement("PropertySetDefinition", new XAttribute("Name", "道路_基本情報"), new XElement("Property", new XAttribute("Name", "種別"))),
                new XElement("PropertySetDefinition", new XAttribute("Name", "構造物_情報"), new XElement("Property", new XAttribute("Name", "材質"))));
            // There are four values on four handles: 車道 on 2A0 and 2A2, 歩道 on 2A1, and RC under
            // the other definition. Picking 車道 should therefore match exactly two objects.
            foreach (var (handle, def, prop, val) in new[] { ("2A0", "道路_基本情報", "種別", "車道"), ("2A1", "道路_基本情報", "種別", "歩道"),
                ("2A2", "道路_基本情報", "種別", "車道"), ("2A3", "構造物_情報", "材質", "RC") })
            {
                // Single throws if a handle is absent or repeated in the sample, so a changed
                // sample fails here instead of silently writing nothing.
                xml.Root.Element("Entities").Elements().Single(e => (string)e.Attribute("Handle") == handle)
                    .Add(new XElement("PropertySet", new XAttribute("Definition", def), new XElement("Value", new XAttribute("Property", prop), val)));
            }
            xml.Save(path);
            return path;
        }

        /// <summary>メッセージ ボックスには OK を押す(パレットはそのまま)</summary>
        static void Ok(Form form)
        {
            // Only forms that show message text are answered; the summary keeps the palette itself
            // open.
            if (Dialogs.MessageText(form) != null) Dialogs.Click(form, "OK");
        }

        /// <summary>
        /// The palette is found by its title and must be visible. SingleOrDefault gives null once
        /// it is hidden, which the last step of the first test relies on, and it throws if two
        /// visible forms share the title.
        /// </summary>
        static Form Palette() => Application.OpenForms.Cast<Form>().SingleOrDefault(f => f.Text == "属性情報による表示制御" && f.Visible);

        static string[] VisibleHandles(Document doc)
        {
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                // Reads each entity of the current space read-only and keeps the visible ones in
                // database order. The assertions compare this order exactly.
                return ((BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).Where(e => e.Visible).Select(e => e.Handle.ToString()).ToArray();
            }
        }

        /// <summary>パレットのボタンを押し、ボタンが図面に送ったコマンドをホストが実行する</summary>
        static string Press(Form palette, string button)
        {
            // Runs the button's queued command inside the same dialog-answering scope, so the
            // message box it raises is answered with Ok before the label is read.
            Dialogs.Run(() => { Dialogs.Click(palette, button); Host.Run(""); }, Ok);
            return Dialogs.Find<Label>(palette, "lbl_Msg").Text;
        }

        [Fact]
        public void Palette_ShowsOnlyTheObjectsWithTheChosenValue_AndAllAgain()
        {
            Document doc = AcadSession.Open(DrawingWithTwoDefinitions());
            AcadSession.SetLicensed(true);
            try
            {
                // The command must open the palette without any message; a message here means a
                // licence or drawing check refused it.
                Assert.Empty(AcadSession.Run("DisplayControl", Ok).Messages);
                Form palette = Palette();
                ComboBox defs = Dialogs.Find<ComboBox>(palette, "cmb_ProSetDef"), props = Dialogs.Find<ComboBox>(palette, "cmb_ProDef"),
                    vals = Dialogs.Find<ComboBox>(palette, "cmb_Val");
                // The assertion does not depend on the combo box's own item order; an ordinal sort
                // makes the comparison stable.
                Assert.Equal(new[] { "構造物_情報", "道路_基本情報" }, defs.Items.Cast<string>().OrderBy(s => s, StringComparer.Ordinal));
                defs.SelectedItem = "道路_基本情報";
                props.SelectedItem = "種別";
                // Choosing the definition and then the property fills the values, each listed once
                // even though 車道 occurs twice.
                Assert.Equal(new[] { "歩道", "車道" }, vals.Items.Cast<string>().OrderBy(s => s, StringComparer.Ordinal));

                // Text is set rather than SelectedItem, so a typed value is used. 側道 below is a
                // value that no object carries.
                vals.Text = "車道";
                Assert.Equal("値[車道]を持つオブジェクト2個を表示しました。", Press(palette, "該当のみ表示"));
                Assert.Equal(new[] { "2A0", "2A2" }, VisibleHandles(doc));
                vals.Text = "側道";
                // With no match every object is hidden, rather than the view being left as it was.
                Assert.Equal("値[側道]を持つオブジェクトはありません。すべてのオブジェクトを非表示にしました。", Press(palette, "該当のみ表示"));
                Assert.Empty(VisibleHandles(doc));
                Assert.Equal("すべてのオブジェクトを表示しました。", Press(palette, "すべて表示"));
                // The sample's current space holds nine entities, all shown again.
                Assert.Equal(9, VisibleHandles(doc).Length);

                // Running the command while the palette is open leaves it with no definition
                // selected.
                AcadSession.Run("DisplayControl", Ok);
                Assert.Null(Dialogs.Find<ComboBox>(Palette(), "cmb_ProSetDef").SelectedItem);
                // Switching layout with CTAB hides the palette, so Palette finds nothing.
                AcadSession.Run("CTAB", Ok);
                Assert.Null(Palette());
            }
            finally { AcadSession.SetLicensed(false); }
        }

        [Fact]
        public void CommandEnded_SkipsTheButtonsRuns_ThenClearsTheButtonState()
        {
            // These fields are static, so their values outlive the test. The steps below end with
            // both fields back at false and 0.
            AcadSession.Open(AcadSession.CopySample());
            Command.PaletteControl.IsFromButtonEvent = true;
            Command.PaletteControl.SkipCommandEndedCount = 2;
            // Starting from 2, the first REGEN leaves 1 and keeps the flag set. The second REGEN
            // reaches 0 and clears the flag. REGEN shows no dialog, so the handler does nothing.
            AcadSession.Run("REGEN", form => { });
            Assert.True(Command.PaletteControl.IsFromButtonEvent);
            Assert.Equal(1, Command.PaletteControl.SkipCommandEndedCount);
            AcadSession.Run("REGEN", form => { });
            Assert.False(Command.PaletteControl.IsFromButtonEvent);
            Assert.Equal(0, Command.PaletteControl.SkipCommandEndedCount);

            // 残った回数は、ボタン操作でないコマンドの終了で消える
            Command.PaletteControl.SkipCommandEndedCount = 3;
            // With the flag already false, one command end clears a leftover count in a single
            // step: 3 goes straight to 0.
            AcadSession.Run("REGEN", form => { });
            Assert.Equal(0, Command.PaletteControl.SkipCommandEndedCount);
        }
    }
}
