using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
namespace TUSB3x10_EEPROM_Burner
{
    public partial class DescriptorsEditor : Form
    {
        public delegate void RefreshDelegate();

        /// <summary>
        /// Chooses which configuration group box and which descriptor object the grid edits. Device
        /// types other than the two handled leave the grid with no selected object.
        /// </summary>
        public DescriptorsEditor(Program.SupportedDevices DeviceType)
        {
            InitializeComponent();
            switch (DeviceType)
            {
                case Program.SupportedDevices.TUSB2136:
                    {
                        DescConfig2136_GroupBox.Visible = true;
                        DescConfig3410_GroupBox.Enabled = false;

                        propertyGrid1.SelectedObject = Program.Desc_2136;

                        break;
                    }
                case Program.SupportedDevices.TUSB3410:
                    {
                        DescConfig2136_GroupBox.Visible = false;
                        DescConfig3410_GroupBox.Enabled = true;

                        propertyGrid1.SelectedObject = Program.Desc_3410;
                        break;
                    }
            }

            // Assigning Checked raises CheckedChanged when the value changes, so these lines can
            // also run the handlers below. Click is not raised here, so the bMaxPower reminder
            // never shows on load.
            SelfPoweredCheckBox.Checked = Program.DeviceIsSelfPowered;
            RemoteWakeupCheckBox.Checked = Program.RemoteWakeUpCapable;
        }

        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            propertyGrid1.Refresh();
        }

        private void DescriptorSaveAsButton_Click(object sender, EventArgs e)
        {
            saveFileDialog1.ShowDialog();
        }

        /// <summary>
        /// FileOk is raised only after the user confirms a file name, and FileName then holds the
        /// chosen path.
        /// </summary>
        private void saveFileDialog1_FileOk(object sender, CancelEventArgs e)
        {
            // Writes one "key = value" line per setting, always from Desc_3410. Boolean values are
            // written as True or False.
            string[] lines =
            {
                "VendorID_3410 = "+Program.Desc_3410.idVendor,
                "ProductID_3410 = "+Program.Desc_3410.idProduct,
                "Manufacturer_3410 = "+Program.Desc_3410.Manufacturer_String,
                "Product_3410 = "+Program.Desc_3410.Product_String,
                "Serial_3410 = "+Program.Desc_3410.Serial_String,
                "DeviceIsSelfPowered_3410 = "+SelfPoweredCheckBox.Checked.ToString(),
                "RemoteWakeUpCapable_3410 = "+RemoteWakeupCheckBox.Checked.ToString(),
                "bMaxPower_3410 = "+Program.Desc_3410.bMaxPower
            };
            File.WriteAllLines(saveFileDialog1.FileName, lines);
            Application.DoEvents();
        }

        private void SelfPoweredCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Program.DeviceIsSelfPowered = SelfPoweredCheckBox.Checked;
            // The flag is stored before SetDescriptorConfigurationOptions runs, and the grid is
            // refreshed afterwards so any change made to Desc_3410 is shown.
            Program.Desc_3410.SetDescriptorConfigurationOptions();
            propertyGrid1.Refresh();
        }

        private void RemoteWakeupCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Program.RemoteWakeUpCapable = RemoteWakeupCheckBox.Checked;
            Program.Desc_3410.SetDescriptorConfigurationOptions();
            propertyGrid1.Refresh();
        }

        private void SelfPoweredCheckBox_Click(object sender, EventArgs e)
        {
            // For a user click the checkbox has already toggled when Click is raised, so unchecked
            // here means self-powered was just turned off.
            if (!SelfPoweredCheckBox.Checked)
            {
                MessageBox.Show(
                    "Please make sure to enter the correct bMaxPower descriptor field value under \"02. Configuration\" according to the USB spec.",
                    "Don't forget to update the bMaxPower value", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
