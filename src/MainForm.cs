using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TUSB3x10_EEPROM_Burner
{
    /// <summary>
    /// Main window: finds the bridge boards, opens the descriptors editor, burns and reads back
    /// the EEPROM image and saves it as Intel HEX.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// I2C address of the EEPROM on the bridge board; the image starts at EEPROM address 0.
        /// </summary>
        private const byte EEPROM_SLAVE_ADDRESS = 0xA0;

        private List<Hid_3x10device> Boards = new List<Hid_3x10device>();

        /// <summary>
        /// Initialize the main window
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            DeviceTypeComboBox.Items.AddRange(Enum.GetValues(typeof(Program.SupportedDevices)).Cast<object>().ToArray());
            TransferTypeComboBox.Items.AddRange(Enum.GetValues(typeof(HidAccess.HID_TransferTypes)).Cast<object>().ToArray());
            HexTypeComboBox.Items.AddRange(Enum.GetValues(typeof(Bin2Hex.IhexType)).Cast<object>().ToArray());
            DeviceTypeComboBox.SelectedIndex = 0;
            TransferTypeComboBox.SelectedItem = Program.TransferType;
            HexTypeComboBox.SelectedIndex = 0;
        }

        private Program.SupportedDevices DeviceType
        {
            get { return (Program.SupportedDevices)DeviceTypeComboBox.SelectedItem; }
        }

        #region Private Functions

        private void Log(string Text)
        {
            LogTextBox.AppendText(Text + Environment.NewLine);
        }

        /// <summary>
        /// The board chosen in the list, or null (with a log line) when there is none.
        /// </summary>
        private Hid_3x10device SelectedBoard()
        {
            if (BoardsComboBox.SelectedIndex < 0)
            {
                Log("No board selected: press Find first.");
                return null;
            }
            return Boards[BoardsComboBox.SelectedIndex];
        }

        /// <summary>
        /// The EEPROM image of the chosen device type.
        /// </summary>
        private byte[] GetImage()
        {
            switch (DeviceType)
            {
                case Program.SupportedDevices.TUSB3410:
                    return Program.Desc_3410.GetDescriptorsData();
                case Program.SupportedDevices.TUSB3210:
                    return new Descriptors_3210().GetDescriptorsData();
                default:
                    return Program.Desc_2136.GetDescriptorsData();
            }
        }

        #endregion Private Functions

        #region Event handlers

        private void FindButton_Click(object sender, EventArgs e)
        {
            if (DeviceType == Program.SupportedDevices.TUSB3410)
            {
                Boards = new Hid_3410collection(DeviceAccess.ParentLevel.NoParent).TUSB3x10devices;
            }
            else
            {
                Boards = new Hid_3210collection(DeviceAccess.ParentLevel.NoParent).TUSB3x10devices;
            }

            BoardsComboBox.Items.Clear();
            foreach (var Board in Boards)
            {
                BoardsComboBox.Items.Add("Board " + (BoardsComboBox.Items.Count + 1) + ", firmware " + Board.FirmwareVersion);
            }
            if (Boards.Count > 0)
            {
                BoardsComboBox.SelectedIndex = 0;
                Log(Boards.Count + " " + DeviceType + " board(s) found.");
            }
            else
            {
                Log("No " + DeviceType + " board found.");
            }
        }

        private void DescriptorsButton_Click(object sender, EventArgs e)
        {
            new DescriptorsEditor(DeviceType).ShowDialog(this);
        }

        private void NotSerializedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Without a serial string the device descriptor must not name one.
            Program.NotSerialized = NotSerializedCheckBox.Checked;
            Program.Desc_3410.SetSerialNumberStringIndex((byte)(Program.NotSerialized ? 0 : 3));
        }

        private void TransferTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Program.TransferType = (HidAccess.HID_TransferTypes)TransferTypeComboBox.SelectedItem;
        }

        private void BusSpeed400kCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            var Board = SelectedBoard();
            if (Board != null)
            {
                bool Done = Board.set_BusSpeed(BusSpeed400kCheckBox.Checked);
                Log("400 kHz " + (BusSpeed400kCheckBox.Checked ? "on" : "off") + (Done ? "." : ": failed."));
            }
        }

        private void BurnButton_Click(object sender, EventArgs e)
        {
            var Board = SelectedBoard();
            if (Board != null)
            {
                byte[] Image = GetImage();
                bool Done = Board.WriteEEPROM(EEPROM_SLAVE_ADDRESS, 0, ref Image, (byte)Image.Length);
                Log("Burn of " + Image.Length + " bytes " + (Done ? "done." : "failed."));
            }
        }

        private void ReadButton_Click(object sender, EventArgs e)
        {
            var Board = SelectedBoard();
            if (Board != null)
            {
                byte[] Image = GetImage();
                byte[] Data = new byte[Image.Length];
                byte DataLen = 0;
                bool Done = Board.ReadEEPROM(EEPROM_SLAVE_ADDRESS, 0, ref Data, (byte)Image.Length, ref DataLen);
                Log("Read " + DataLen + " bytes" + (Done ? ": " : " (failed): ") + BitConverter.ToString(Data, 0, DataLen).Replace("-", " "));
                Log(Data.SequenceEqual(Image) ? "The EEPROM matches the image." : "The EEPROM differs from the image.");
            }
        }

        private void SaveHexButton_Click(object sender, EventArgs e)
        {
            saveHexFileDialog.FileName = DeviceType + "_EEPROM";
            if (saveHexFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                var Hex = new Bin2Hex(new List<byte>(GetImage()), (Bin2Hex.IhexType)HexTypeComboBox.SelectedItem);
                File.WriteAllLines(saveHexFileDialog.FileName, Hex.HexData);
                Log("Saved " + saveHexFileDialog.FileName);
            }
        }

        private void DisconnectButton_Click(object sender, EventArgs e)
        {
            var Board = SelectedBoard();
            if (Board != null)
            {
                Log("Disconnect " + (Board.DisconnectDevice() ? "sent." : "failed."));
            }
        }

        private void RunFirmwareButton_Click(object sender, EventArgs e)
        {
            var Board = SelectedBoard();
            if (Board != null)
            {
                Log("Run firmware " + (Board.ForceFirmwareExecution() ? "sent." : "failed."));
            }
        }

        #endregion Event handlers

        #region Windows code
        private GroupBox DeviceGroupBox;
        private ComboBox DeviceTypeComboBox;
        private Button FindButton;
        private ComboBox BoardsComboBox;
        private Button DescriptorsButton;
        private GroupBox OptionsGroupBox;
        private CheckBox NotSerializedCheckBox;
        private Label TransferTypeLabel;
        private ComboBox TransferTypeComboBox;
        private CheckBox BusSpeed400kCheckBox;
        private GroupBox EEPROMGroupBox;
        private Button BurnButton;
        private Button ReadButton;
        private ComboBox HexTypeComboBox;
        private Button SaveHexButton;
        private Button DisconnectButton;
        private Button RunFirmwareButton;
        private TextBox LogTextBox;
        private SaveFileDialog saveHexFileDialog;

        /// <summary>
        /// Initialize components
        /// </summary>
        private void InitializeComponent()
        {
            this.DeviceGroupBox = new System.Windows.Forms.GroupBox();
            this.DeviceTypeComboBox = new System.Windows.Forms.ComboBox();
            this.FindButton = new System.Windows.Forms.Button();
            this.BoardsComboBox = new System.Windows.Forms.ComboBox();
            this.DescriptorsButton = new System.Windows.Forms.Button();
            this.OptionsGroupBox = new System.Windows.Forms.GroupBox();
            this.NotSerializedCheckBox = new System.Windows.Forms.CheckBox();
            this.TransferTypeLabel = new System.Windows.Forms.Label();
            this.TransferTypeComboBox = new System.Windows.Forms.ComboBox();
            this.BusSpeed400kCheckBox = new System.Windows.Forms.CheckBox();
            this.EEPROMGroupBox = new System.Windows.Forms.GroupBox();
            this.BurnButton = new System.Windows.Forms.Button();
            this.ReadButton = new System.Windows.Forms.Button();
            this.HexTypeComboBox = new System.Windows.Forms.ComboBox();
            this.SaveHexButton = new System.Windows.Forms.Button();
            this.DisconnectButton = new System.Windows.Forms.Button();
            this.RunFirmwareButton = new System.Windows.Forms.Button();
            this.LogTextBox = new System.Windows.Forms.TextBox();
            this.saveHexFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.DeviceGroupBox.SuspendLayout();
            this.OptionsGroupBox.SuspendLayout();
            this.EEPROMGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // DeviceGroupBox
            // 
            this.DeviceGroupBox.Controls.Add(this.DeviceTypeComboBox);
            this.DeviceGroupBox.Controls.Add(this.FindButton);
            this.DeviceGroupBox.Controls.Add(this.BoardsComboBox);
            this.DeviceGroupBox.Controls.Add(this.DescriptorsButton);
            this.DeviceGroupBox.Location = new System.Drawing.Point(12, 12);
            this.DeviceGroupBox.Name = "DeviceGroupBox";
            this.DeviceGroupBox.Size = new System.Drawing.Size(460, 80);
            this.DeviceGroupBox.TabIndex = 0;
            this.DeviceGroupBox.TabStop = false;
            this.DeviceGroupBox.Text = "Device";
            // 
            // DeviceTypeComboBox
            // 
            this.DeviceTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DeviceTypeComboBox.Location = new System.Drawing.Point(15, 20);
            this.DeviceTypeComboBox.Name = "DeviceTypeComboBox";
            this.DeviceTypeComboBox.Size = new System.Drawing.Size(120, 21);
            this.DeviceTypeComboBox.TabIndex = 0;
            // 
            // FindButton
            // 
            this.FindButton.Location = new System.Drawing.Point(145, 19);
            this.FindButton.Name = "FindButton";
            this.FindButton.Size = new System.Drawing.Size(75, 23);
            this.FindButton.TabIndex = 1;
            this.FindButton.Text = "Find";
            this.FindButton.UseVisualStyleBackColor = true;
            this.FindButton.Click += new System.EventHandler(this.FindButton_Click);
            // 
            // BoardsComboBox
            // 
            this.BoardsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BoardsComboBox.Location = new System.Drawing.Point(230, 20);
            this.BoardsComboBox.Name = "BoardsComboBox";
            this.BoardsComboBox.Size = new System.Drawing.Size(215, 21);
            this.BoardsComboBox.TabIndex = 2;
            // 
            // DescriptorsButton
            // 
            this.DescriptorsButton.Location = new System.Drawing.Point(15, 48);
            this.DescriptorsButton.Name = "DescriptorsButton";
            this.DescriptorsButton.Size = new System.Drawing.Size(120, 23);
            this.DescriptorsButton.TabIndex = 3;
            this.DescriptorsButton.Text = "Descriptors...";
            this.DescriptorsButton.UseVisualStyleBackColor = true;
            this.DescriptorsButton.Click += new System.EventHandler(this.DescriptorsButton_Click);
            // 
            // OptionsGroupBox
            // 
            this.OptionsGroupBox.Controls.Add(this.NotSerializedCheckBox);
            this.OptionsGroupBox.Controls.Add(this.TransferTypeLabel);
            this.OptionsGroupBox.Controls.Add(this.TransferTypeComboBox);
            this.OptionsGroupBox.Controls.Add(this.BusSpeed400kCheckBox);
            this.OptionsGroupBox.Location = new System.Drawing.Point(12, 98);
            this.OptionsGroupBox.Name = "OptionsGroupBox";
            this.OptionsGroupBox.Size = new System.Drawing.Size(460, 80);
            this.OptionsGroupBox.TabIndex = 1;
            this.OptionsGroupBox.TabStop = false;
            this.OptionsGroupBox.Text = "Options";
            // 
            // NotSerializedCheckBox
            // 
            this.NotSerializedCheckBox.AutoSize = true;
            this.NotSerializedCheckBox.Location = new System.Drawing.Point(15, 22);
            this.NotSerializedCheckBox.Name = "NotSerializedCheckBox";
            this.NotSerializedCheckBox.Size = new System.Drawing.Size(95, 17);
            this.NotSerializedCheckBox.TabIndex = 0;
            this.NotSerializedCheckBox.Text = "Not serialized";
            this.NotSerializedCheckBox.UseVisualStyleBackColor = true;
            this.NotSerializedCheckBox.CheckedChanged += new System.EventHandler(this.NotSerializedCheckBox_CheckedChanged);
            // 
            // TransferTypeLabel
            // 
            this.TransferTypeLabel.AutoSize = true;
            this.TransferTypeLabel.Location = new System.Drawing.Point(145, 23);
            this.TransferTypeLabel.Name = "TransferTypeLabel";
            this.TransferTypeLabel.Size = new System.Drawing.Size(75, 13);
            this.TransferTypeLabel.TabIndex = 1;
            this.TransferTypeLabel.Text = "Transfer type:";
            // 
            // TransferTypeComboBox
            // 
            this.TransferTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TransferTypeComboBox.Location = new System.Drawing.Point(230, 20);
            this.TransferTypeComboBox.Name = "TransferTypeComboBox";
            this.TransferTypeComboBox.Size = new System.Drawing.Size(215, 21);
            this.TransferTypeComboBox.TabIndex = 2;
            this.TransferTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.TransferTypeComboBox_SelectedIndexChanged);
            // 
            // BusSpeed400kCheckBox
            // 
            this.BusSpeed400kCheckBox.AutoSize = true;
            this.BusSpeed400kCheckBox.Location = new System.Drawing.Point(15, 50);
            this.BusSpeed400kCheckBox.Name = "BusSpeed400kCheckBox";
            this.BusSpeed400kCheckBox.Size = new System.Drawing.Size(120, 17);
            this.BusSpeed400kCheckBox.TabIndex = 3;
            this.BusSpeed400kCheckBox.Text = "400 kHz I2C bus";
            this.BusSpeed400kCheckBox.UseVisualStyleBackColor = true;
            this.BusSpeed400kCheckBox.CheckedChanged += new System.EventHandler(this.BusSpeed400kCheckBox_CheckedChanged);
            // 
            // EEPROMGroupBox
            // 
            this.EEPROMGroupBox.Controls.Add(this.BurnButton);
            this.EEPROMGroupBox.Controls.Add(this.ReadButton);
            this.EEPROMGroupBox.Controls.Add(this.HexTypeComboBox);
            this.EEPROMGroupBox.Controls.Add(this.SaveHexButton);
            this.EEPROMGroupBox.Controls.Add(this.DisconnectButton);
            this.EEPROMGroupBox.Controls.Add(this.RunFirmwareButton);
            this.EEPROMGroupBox.Location = new System.Drawing.Point(12, 184);
            this.EEPROMGroupBox.Name = "EEPROMGroupBox";
            this.EEPROMGroupBox.Size = new System.Drawing.Size(460, 80);
            this.EEPROMGroupBox.TabIndex = 2;
            this.EEPROMGroupBox.TabStop = false;
            this.EEPROMGroupBox.Text = "EEPROM";
            // 
            // BurnButton
            // 
            this.BurnButton.Location = new System.Drawing.Point(15, 19);
            this.BurnButton.Name = "BurnButton";
            this.BurnButton.Size = new System.Drawing.Size(75, 23);
            this.BurnButton.TabIndex = 0;
            this.BurnButton.Text = "Burn";
            this.BurnButton.UseVisualStyleBackColor = true;
            this.BurnButton.Click += new System.EventHandler(this.BurnButton_Click);
            // 
            // ReadButton
            // 
            this.ReadButton.Location = new System.Drawing.Point(100, 19);
            this.ReadButton.Name = "ReadButton";
            this.ReadButton.Size = new System.Drawing.Size(75, 23);
            this.ReadButton.TabIndex = 1;
            this.ReadButton.Text = "Read";
            this.ReadButton.UseVisualStyleBackColor = true;
            this.ReadButton.Click += new System.EventHandler(this.ReadButton_Click);
            // 
            // HexTypeComboBox
            // 
            this.HexTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.HexTypeComboBox.Location = new System.Drawing.Point(230, 20);
            this.HexTypeComboBox.Name = "HexTypeComboBox";
            this.HexTypeComboBox.Size = new System.Drawing.Size(120, 21);
            this.HexTypeComboBox.TabIndex = 2;
            // 
            // SaveHexButton
            // 
            this.SaveHexButton.Location = new System.Drawing.Point(360, 19);
            this.SaveHexButton.Name = "SaveHexButton";
            this.SaveHexButton.Size = new System.Drawing.Size(85, 23);
            this.SaveHexButton.TabIndex = 3;
            this.SaveHexButton.Text = "Save HEX...";
            this.SaveHexButton.UseVisualStyleBackColor = true;
            this.SaveHexButton.Click += new System.EventHandler(this.SaveHexButton_Click);
            // 
            // DisconnectButton
            // 
            this.DisconnectButton.Location = new System.Drawing.Point(15, 48);
            this.DisconnectButton.Name = "DisconnectButton";
            this.DisconnectButton.Size = new System.Drawing.Size(75, 23);
            this.DisconnectButton.TabIndex = 4;
            this.DisconnectButton.Text = "Disconnect";
            this.DisconnectButton.UseVisualStyleBackColor = true;
            this.DisconnectButton.Click += new System.EventHandler(this.DisconnectButton_Click);
            // 
            // RunFirmwareButton
            // 
            this.RunFirmwareButton.Location = new System.Drawing.Point(100, 48);
            this.RunFirmwareButton.Name = "RunFirmwareButton";
            this.RunFirmwareButton.Size = new System.Drawing.Size(90, 23);
            this.RunFirmwareButton.TabIndex = 5;
            this.RunFirmwareButton.Text = "Run firmware";
            this.RunFirmwareButton.UseVisualStyleBackColor = true;
            this.RunFirmwareButton.Click += new System.EventHandler(this.RunFirmwareButton_Click);
            // 
            // LogTextBox
            // 
            this.LogTextBox.Location = new System.Drawing.Point(12, 270);
            this.LogTextBox.Multiline = true;
            this.LogTextBox.Name = "LogTextBox";
            this.LogTextBox.ReadOnly = true;
            this.LogTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.LogTextBox.Size = new System.Drawing.Size(460, 150);
            this.LogTextBox.TabIndex = 3;
            // 
            // saveHexFileDialog
            // 
            this.saveHexFileDialog.DefaultExt = "hex";
            this.saveHexFileDialog.Filter = "Intel HEX files|*.hex";
            this.saveHexFileDialog.RestoreDirectory = true;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 432);
            this.Controls.Add(this.DeviceGroupBox);
            this.Controls.Add(this.OptionsGroupBox);
            this.Controls.Add(this.EEPROMGroupBox);
            this.Controls.Add(this.LogTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TUSB3x10 EEPROM Burner";
            this.DeviceGroupBox.ResumeLayout(false);
            this.OptionsGroupBox.ResumeLayout(false);
            this.OptionsGroupBox.PerformLayout();
            this.EEPROMGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
