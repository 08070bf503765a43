/*
 * Drives the DescriptorsEditor form without showing it. Controls are found by name, checkbox
 * changes are checked against the shared Program.Desc_3410 and Desc_2136 objects, and saving is
 * triggered by raising the save dialog's FileOk through reflection before the written file is read
 * back. Because the editor changes the static descriptor objects in place, any test that reads
 * them sees these edits.
 */
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TUSB3x10_EEPROM_Burner;
using Xunit;

// The tests share Program's static settings and the stand-in's boards.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TUSB3x10_EEPROM_Burner.Tests
{
    public class DescriptorsEditorTests
    {
        /// <summary>
        /// Searches the whole control tree, nested containers included, and returns the first
        /// match; indexing [0] throws when no control has that name.
        /// </summary>
        private static T Find<T>(Form Editor, string Name) where T : Control
        {
            return (T)Editor.Controls.Find(Name, true)[0];
        }

        /// <summary>
        /// Confirms a file name in the editor's save dialog, as its Save button does.
        /// </summary>
        private static string[] SaveAs(DescriptorsEditor Editor)
        {
            // saveFileDialog1 is a private field reached by reflection; if it is renamed, GetField
            // returns null and this line throws.
            var Dialog = (SaveFileDialog)typeof(DescriptorsEditor)
                .GetField("saveFileDialog1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Editor);
            // GetTempFileName creates an empty file, so the file exists before the editor writes
            // to it, and it is deleted once read.
            Dialog.FileName = Path.GetTempFileName();
            // OnFileOk raises the dialog's FileOk event, which runs the editor's save handler as
            // if the user had pressed OK.
            typeof(FileDialog).GetMethod("OnFileOk", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Dialog, new object[] { new CancelEventArgs() });
            string[] Lines = File.ReadAllLines(Dialog.FileName);
            File.Delete(Dialog.FileName);
            return Lines;
        }

        [Fact]
        public void Editor3410_CheckBoxesRebuildBmAttributes_AndSaveAsWritesTheTUSB3410Lines()
        {
            using (var Editor = new DescriptorsEditor(Program.SupportedDevices.TUSB3410))
            {
                var SelfPowered = Find<CheckBox>(Editor, "SelfPoweredCheckBox");
                var RemoteWakeup = Find<CheckBox>(Editor, "RemoteWakeupCheckBox");

                // The asserts trace the bits: with both boxes clear the value is 80, self-powered
                // adds 40 (C0), and remote wakeup adds 20 (E0 with both boxes, A0 alone).
                SelfPowered.Checked = true;
                Assert.Equal("C0", Program.Desc_3410.bmAttributes_3);
                RemoteWakeup.Checked = true;
                Assert.Equal("E0", Program.Desc_3410.bmAttributes_3);
                SelfPowered.Checked = false;
                Assert.Equal("A0", Program.Desc_3410.bmAttributes_3);

                // Saved while remote wakeup is on and self-powered is off, so the file records
                // False and True; unchecking afterwards does not touch the written lines.
                string[] Lines = SaveAs(Editor);

                RemoteWakeup.Checked = false;
                Assert.Equal("80", Program.Desc_3410.bmAttributes_3);
                Assert.Equal(new[]
                {
                    "DeviceType = TUSB3410",
                    "VendorID_3410 = 0451",
                    "ProductID_3410 = 3410",
                    "Manufacturer_3410 = Sample Devices Inc.",
                    "Product_3410 = TUSB3x10 USB Controller",
                    "Serial_3410 = 1234123412341234",
                    "DeviceIsSelfPowered_3410 = False",
                    "RemoteWakeUpCapable_3410 = True",
                    "bMaxPower_3410 = 32",
                }, Lines);
            }
        }

        [Fact]
        public void Editor2136_EditsDesc2136_AndSaveAsWritesTheTUSB2136Lines()
        {
            using (var Editor = new DescriptorsEditor(Program.SupportedDevices.TUSB2136))
            {
                // The property grid edits the shared Desc_2136 instance itself, not a copy, so
                // grid changes land in Program's descriptors.
                Assert.Same(Program.Desc_2136, Find<PropertyGrid>(Editor, "propertyGrid1").SelectedObject);
                // The TUSB2136 save writes only hub settings under _2136 keys and no string
                // fields.
                Assert.Equal(new[]
                {
                    "DeviceType = TUSB2136",
                    "idVendor_2136 = 0451",
                    "idProduct_2136 = 2136",
                    "funcPID_2136 = 2136",
                    "HubChars_2136 = 81",
                    "bPwrOn2PwrGood_2136 = 32",
                    "bHubContrCurrent_2136 = 64",
                }, SaveAs(Editor));
            }
        }
    }
}
