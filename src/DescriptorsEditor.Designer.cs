namespace TUSB3x10_EEPROM_Burner
{
    partial class DescriptorsEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DescriptorsEditor));
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.DescConfig3410_GroupBox = new System.Windows.Forms.GroupBox();
            this.DescConfig2136_GroupBox = new System.Windows.Forms.GroupBox();
            this.TUSB2136save_button = new System.Windows.Forms.Button();
            this.RemoteWakeupCheckBox = new System.Windows.Forms.CheckBox();
            this.SelfPoweredCheckBox = new System.Windows.Forms.CheckBox();
            this.DescriptorSaveAsButton = new System.Windows.Forms.Button();
            this.DescViewerGroupBox = new System.Windows.Forms.GroupBox();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.DescConfig3410_GroupBox.SuspendLayout();
            this.DescConfig2136_GroupBox.SuspendLayout();
            this.DescViewerGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // propertyGrid1
            // 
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
            this.DescConfig3410_GroupBox.Enabled = false;
            this.DescConfig3410_GroupBox.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.DescConfig3410_GroupBox.Location = new System.Drawing.Point(12, 12);
            this.DescConfig3410_GroupBox.Name = "DescConfig3410_GroupBox";
            this.DescConfig3410_GroupBox.Size = new System.Drawing.Size(335, 113);
            this.DescConfig3410_GroupBox.TabIndex = 2;
            this.DescConfig3410_GroupBox.TabStop = false;
            this.DescConfig3410_GroupBox.Text = "Descriptors Configuration";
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
            this.TUSB2136save_button.Visible = false;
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

        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.GroupBox DescConfig3410_GroupBox;
        private System.Windows.Forms.Button DescriptorSaveAsButton;
        private System.Windows.Forms.GroupBox DescViewerGroupBox;
        private System.Windows.Forms.CheckBox SelfPoweredCheckBox;
        private System.Windows.Forms.CheckBox RemoteWakeupCheckBox;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox DescConfig2136_GroupBox;
        private System.Windows.Forms.Button TUSB2136save_button;
    }
}
