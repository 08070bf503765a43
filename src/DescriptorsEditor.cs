/*
 * Hosts a dialog for editing the USB descriptor settings of one of two device types, chosen once
 * when the form is built. The constructor shows the group box for that device and binds the
 * property grid to the matching descriptor object held on Program. The checkbox handlers write the
 * power flags back into Program's shared state, then have the 3410 descriptor recompute its
 * configuration options and redraw the grid. Both Save As buttons open one shared save dialog,
 * whose FileOk handler branches on the stored device type to write plain "key = value" lines.
 * InitializeComponent must run before the constructor touches any control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TUSB3x10_EEPROM_Burner
{
    /// <summary>
    /// Summary description for DescriptorEditor.
    /// </summary>
    public class DescriptorsEditor : Form
    {
        /// <summary>
        /// Set once in the constructor and read by the FileOk handler, because that one handler
        /// serves both devices' Save As buttons and must pick which field set to write.
        /// </summary>
        private Program.SupportedDevices DevType;

        /// <summary>
        /// Initialize Descriptor Editor form
        /// </summary>
        /// <param name="DeviceType">Device being edited</param>
        public DescriptorsEditor(Program.SupportedDevices DeviceType)
        {
            InitializeComponent();

            DevType = DeviceType;

            // Only these two values are handled; any other value leaves both group boxes as the
            // designer set them and the grid with no selected object.
            switch(DeviceType)
            {
                case Program.SupportedDevices.TUSB2136:
                    DescConfig2136_GroupBox.Visible = true;
                    DescConfig3410_GroupBox.Visible = false;

                    propertyGrid1.SelectedObject = Program.Desc_2136;
                    break;

                case Program.SupportedDevices.TUSB3410:
                    DescConfig2136_GroupBox.Visible = false;
                    DescConfig3410_GroupBox.Visible = true;

                    propertyGrid1.SelectedObject = Program.Desc_3410;
                    break;
            }

          
            // The CheckedChanged handlers are already attached by InitializeComponent, so a value
            // that differs from the unchecked default runs them here. That copies the flag back to
            // Program and calls Desc_3410.SetDescriptorConfigurationOptions, even for a TUSB2136.
            // Setting Checked in code does not raise Click, so no warning box appears.
            SelfPoweredCheckBox.Checked = Program.DeviceIsSelfPowered;
            RemoteWakeupCheckBox.Checked = Program.RemoteWakeUpCapable;

        }

        /// <summary>
        /// Refreshes the property grid after a value is changed.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Refresh re-reads every shown property from the selected object, so values the
            // descriptor changes as a side effect of an edit are displayed current.
            propertyGrid1.Refresh();
        }

        /// <summary>
        /// Save Descriptors As...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DescriptorSaveAsButton_Click(object sender, System.EventArgs e)
        {
            // The result of ShowDialog is ignored here; the file is written in
            // saveFileDialog1_FileOk, which runs only when the user confirms a name.
            saveFileDialog1.FileName = "TUSB3410_Descriptors";
            saveFileDialog1.ShowDialog();
        }

        /// <summary>
        /// Save valid descriptors
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
            
            // FileName now holds the path the user confirmed. e.Cancel is never set, so the dialog
            // always closes after this handler.
            if (DevType == Program.SupportedDevices.TUSB3410)
            {
                // Create string array of values to save to file
                string[] Format = new string[]
                                        {
                                            "DeviceType = TUSB3410",
                                            "VendorID_3410 = " + Program.Desc_3410.idVendor,
                                            "ProductID_3410 = " + Program.Desc_3410.idProduct,
                                            "Manufacturer_3410 = " + Program.Desc_3410.Manufacturer_String,
                                            "Product_3410 = " + Program.Desc_3410.Product_String,
                                            "Serial_3410 = " + Program.Desc_3410.Serial_String,
                                            "DeviceIsSelfPowered_3410 = " + SelfPoweredCheckBox.Checked.ToString(),
                                            "RemoteWakeUpCapable_3410 = " + RemoteWakeupCheckBox.Checked.ToString(),
                                            "bMaxPower_3410 = " + Program.Desc_3410.bMaxPower,
                                        };

                // WriteAllLines creates or overwrites the file, and any I/O exception is not
                // caught here. The two power flags come from the checkboxes and are written by
                // bool.ToString as "True" or "False".
                System.IO.File.WriteAllLines(@saveFileDialog1.FileName, Format);

                Application.DoEvents();
            }
            else if(DevType == Program.SupportedDevices.TUSB2136)
            {
                // The TUSB2136 file carries only these hub fields and no power flags.
                string[] Format = new string[]
                                        {
                                            "DeviceType = TUSB2136",
                                            "idVendor_2136 = " + Program.Desc_2136.idVendor,
                                            "idProduct_2136 = " + Program.Desc_2136.idProduct,
                                            "funcPID_2136 = " + Program.Desc_2136.funcPID,
                                            "HubChars_2136 = " + Program.Desc_2136.HubCharacteristics,
                                            "bPwrOn2PwrGood_2136 = " + Program.Desc_2136.bPwrOn2PwrGood,
                                            "bHubContrCurrent_2136 = " + Program.Desc_2136.bHubContrCurrent,
                                        };

                System.IO.File.WriteAllLines(@saveFileDialog1.FileName, Format);

                Application.DoEvents();
            }

        }

        /// <summary>
        /// Toggle the DeviceIsSelfPowered value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelfPoweredCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // SetDescriptorConfigurationOptions reads this shared flag, so it must be stored
            // before that call. The grid refresh then shows the recomputed attributes.
            Program.DeviceIsSelfPowered = SelfPoweredCheckBox.Checked;
            //set-up configuration attributes based on DeviceIsSelfPowered
            Program.Desc_3410.SetDescriptorConfigurationOptions();
            propertyGrid1.Refresh();
        }

        /// <summary>
        /// Toggle the RemoteWakeUpCapable value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoteWakeupCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            Program.RemoteWakeUpCapable = RemoteWakeupCheckBox.Checked;
            //set-up configuration attributes based on RemoteWakeUpCapable
            Program.Desc_3410.SetDescriptorConfigurationOptions();
            propertyGrid1.Refresh();
        }

        /// <summary>
        /// Advises that the bMaxPower descriptor needs to be updated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelfPoweredCheckBox_Click(object sender, System.EventArgs e)
        {
            // Click is raised after the checkbox has toggled, so Checked already holds the new
            // state. The warning appears only when the user switches to not self-powered.
            if(!SelfPoweredCheckBox.Checked)
            {
                MessageBox.Show("Please make sure to enter the correct bMaxPower descriptor field value under \"02. " +
                    "Configuration\" according to the USB spec.",
                    "Don't forget to update the bMaxPower value",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Opens the same dialog as the 3410 button with a different default name. FileOk chooses
        /// the format from DevType, not from which button was pressed.
        /// </summary>
        private void TUSB2136save_button_Click(object sender, System.EventArgs e)
        {
            saveFileDialog1.FileName = "TUSB2136_Descriptors";
            saveFileDialog1.ShowDialog();
        }


        #region Windows code
        /// <summary>
        /// Clean-up
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // disposing is true only on an explicit Dispose; components owns toolTip1 and releases
            // it here.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;

        private PropertyGrid propertyGrid1;
        /// <summary>
        /// Both configuration group boxes share nearly the same location and size. The constructor
        /// makes only one of them visible.
        /// </summary>
        private GroupBox DescConfig3410_GroupBox;
        private Button DescriptorSaveAsButton;
        private GroupBox DescViewerGroupBox;
        private CheckBox SelfPoweredCheckBox;
        private CheckBox RemoteWakeupCheckBox;
        /// <summary>
        /// This single dialog is reused by both Save As buttons, each of which presets its FileName
        /// before showing it.
        /// </summary>
        private SaveFileDialog saveFileDialog1;
        private ToolTip toolTip1;
        private GroupBox DescConfig2136_GroupBox;
    private System.Windows.Forms.Button TUSB2136save_button;

        /// <summary>
        /// Initialize components
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DescriptorsEditor));
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.DescConfig3410_GroupBox = new System.Windows.Forms.GroupBox();
            this.RemoteWakeupCheckBox = new System.Windows.Forms.CheckBox();
            this.SelfPoweredCheckBox = new System.Windows.Forms.CheckBox();
            this.DescriptorSaveAsButton = new System.Windows.Forms.Button();
            this.DescConfig2136_GroupBox = new System.Windows.Forms.GroupBox();
            this.TUSB2136save_button = new System.Windows.Forms.Button();
            this.DescViewerGroupBox = new System.Windows.Forms.GroupBox();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.DescConfig3410_GroupBox.SuspendLayout();
            this.DescConfig2136_GroupBox.SuspendLayout();
            this.DescViewerGroupBox.SuspendLayout();
            this.SuspendLayout();
            this.propertyGrid1.HelpVisible = false;
            this.propertyGrid1.Location = new System.Drawing.Point(17, 19);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid1.Size = new System.Drawing.Size(301, 216);
            this.propertyGrid1.TabIndex = 0;
            this.propertyGrid1.ToolbarVisible = false;
            this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid1_PropertyValueChanged);
            // 
            // DescConfig3410_GroupBox
            // 
            this.DescConfig3410_GroupBox.Controls.Add(this.RemoteWakeupCheckBox);
            this.DescConfig3410_GroupBox.Controls.Add(this.SelfPoweredCheckBox);
            this.DescConfig3410_GroupBox.Controls.Add(this.DescriptorSaveAsButton);
            this.DescConfig3410_GroupBox.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.DescConfig3410_GroupBox.Location = new System.Drawing.Point(12, 11);
            this.DescConfig3410_GroupBox.Name = "DescConfig3410_GroupBox";
            this.DescConfig3410_GroupBox.Size = new System.Drawing.Size(335, 113);
            this.DescConfig3410_GroupBox.TabIndex = 2;
            this.DescConfig3410_GroupBox.TabStop = false;
            this.DescConfig3410_GroupBox.Text = "Descriptors Configuration";
            // 
            // RemoteWakeupCheckBox
            // 
            this.RemoteWakeupCheckBox.AutoSize = true;
            this.RemoteWakeupCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.RemoteWakeupCheckBox.Location = new System.Drawing.Point(28, 55);
            this.RemoteWakeupCheckBox.Name = "RemoteWakeupCheckBox";
            this.RemoteWakeupCheckBox.Size = new System.Drawing.Size(149, 17);
            this.RemoteWakeupCheckBox.TabIndex = 6;
            this.RemoteWakeupCheckBox.Text = "Remote Wakeup Capable";
            this.toolTip1.SetToolTip(this.RemoteWakeupCheckBox, "Remote Wakeup Capable");
            this.RemoteWakeupCheckBox.UseVisualStyleBackColor = true;
            this.RemoteWakeupCheckBox.CheckedChanged += new System.EventHandler(this.RemoteWakeupCheckBox_CheckedChanged);
            // 
            // SelfPoweredCheckBox
            // 
            this.SelfPoweredCheckBox.AutoSize = true;
            this.SelfPoweredCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.SelfPoweredCheckBox.Location = new System.Drawing.Point(28, 26);
            this.SelfPoweredCheckBox.Name = "SelfPoweredCheckBox";
            this.SelfPoweredCheckBox.Size = new System.Drawing.Size(133, 17);
            this.SelfPoweredCheckBox.TabIndex = 5;
            this.SelfPoweredCheckBox.Text = "Device is self-powered";
            this.toolTip1.SetToolTip(this.SelfPoweredCheckBox, "Device is self-powered");
            this.SelfPoweredCheckBox.UseVisualStyleBackColor = true;
            this.SelfPoweredCheckBox.CheckedChanged += new System.EventHandler(this.SelfPoweredCheckBox_CheckedChanged);
            this.SelfPoweredCheckBox.Click += new System.EventHandler(this.SelfPoweredCheckBox_Click);
            // 
            // DescriptorSaveAsButton
            // 
            this.DescriptorSaveAsButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.DescriptorSaveAsButton.Location = new System.Drawing.Point(244, 81);
            this.DescriptorSaveAsButton.Name = "DescriptorSaveAsButton";
            this.DescriptorSaveAsButton.Size = new System.Drawing.Size(75, 23);
            this.DescriptorSaveAsButton.TabIndex = 4;
            this.DescriptorSaveAsButton.Text = "Save As...";
            this.toolTip1.SetToolTip(this.DescriptorSaveAsButton, "Saves your descriptor settings into a file");
            this.DescriptorSaveAsButton.UseVisualStyleBackColor = true;
            this.DescriptorSaveAsButton.Click += new System.EventHandler(this.DescriptorSaveAsButton_Click);
            // 
            // DescConfig2136_GroupBox
            // 
            this.DescConfig2136_GroupBox.Controls.Add(this.TUSB2136save_button);
            this.DescConfig2136_GroupBox.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.DescConfig2136_GroupBox.Location = new System.Drawing.Point(12, 12);
            this.DescConfig2136_GroupBox.Name = "DescConfig2136_GroupBox";
            this.DescConfig2136_GroupBox.Size = new System.Drawing.Size(335, 113);
            this.DescConfig2136_GroupBox.TabIndex = 7;
            this.DescConfig2136_GroupBox.TabStop = false;
            this.DescConfig2136_GroupBox.Text = "Descriptors Configuration";
            // 
            // TUSB2136save_button
            // 
            this.TUSB2136save_button.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TUSB2136save_button.Location = new System.Drawing.Point(244, 81);
            this.TUSB2136save_button.Name = "TUSB2136save_button";
            this.TUSB2136save_button.Size = new System.Drawing.Size(75, 23);
            this.TUSB2136save_button.TabIndex = 4;
            this.TUSB2136save_button.Text = "Save As...";
            this.toolTip1.SetToolTip(this.TUSB2136save_button, "Saves your descriptor settings into a file");
            this.TUSB2136save_button.UseVisualStyleBackColor = true;
            this.TUSB2136save_button.Click += new System.EventHandler(this.TUSB2136save_button_Click);
            // 
            // DescViewerGroupBox
            // 
            this.DescViewerGroupBox.Controls.Add(this.propertyGrid1);
            this.DescViewerGroupBox.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.DescViewerGroupBox.Location = new System.Drawing.Point(12, 131);
            this.DescViewerGroupBox.Name = "DescViewerGroupBox";
            this.DescViewerGroupBox.Size = new System.Drawing.Size(335, 241);
            this.DescViewerGroupBox.TabIndex = 3;
            this.DescViewerGroupBox.TabStop = false;
            this.DescViewerGroupBox.Text = "Descriptor Viewer";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "desc";
            this.saveFileDialog1.FileName = "TUSB3x10_Descriptors";
            this.saveFileDialog1.Filter = "Descriptor files|*.desc";
            this.saveFileDialog1.RestoreDirectory = true;
            this.saveFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog1_FileOk);
            // 
            // DescriptorsEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(359, 383);
            this.Controls.Add(this.DescViewerGroupBox);
            this.Controls.Add(this.DescConfig3410_GroupBox);
            this.Controls.Add(this.DescConfig2136_GroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DescriptorsEditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced Descriptors Editor";
            this.DescConfig3410_GroupBox.ResumeLayout(false);
            this.DescConfig3410_GroupBox.PerformLayout();
            this.DescConfig2136_GroupBox.ResumeLayout(false);
            this.DescViewerGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Delegates
        /// <summary>
        /// Delegate to refresh the Property Grid.
        /// </summary>
        public delegate void RefreshDelegate();
        #endregion
    }
}
