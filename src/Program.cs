using System;
using System.Windows.Forms;

namespace TUSB3x10_EEPROM_Burner
{
    /// <summary>
    /// Start of the program and the settings shared by the main window, the descriptors editor and
    /// the descriptor classes.
    /// </summary>
    public static class Program
    {
        #region Constants

        /// <summary>
        /// Data type bytes of the EEPROM block headers.
        /// </summary>
        public const byte DATA_TYPE_HEADER_USB_DEVICE_DESCRIPTOR = 0x01;
        public const byte DATA_TYPE_HEADER_USB_CONFIGURATION_DESCRIPTOR = 0x02;
        public const byte DATA_TYPE_HEADER_USB_STRING_DESCRIPTOR = 0x03;
        public const byte DATA_TYPE_HEADER_HUB_INFO_BASIC = 0x01;

        #endregion Constants

        public enum SupportedDevices
        {
            TUSB3410,
            TUSB3210,
            TUSB2136
        }

        #region Shared settings

        /// <summary>
        /// The descriptors the whole program edits and burns.
        /// </summary>
        public static Descriptors_3410 Desc_3410 = new Descriptors_3410();
        public static Descriptors_2136 Desc_2136 = new Descriptors_2136();

        public static bool DeviceIsSelfPowered;
        public static bool RemoteWakeUpCapable;
        public static bool NotSerialized;
        public static HidAccess.HID_TransferTypes TransferType;

        #endregion Shared settings

        /// <summary>
        /// Checksum of an EEPROM block: the low 8 bits of the sum of its data bytes.
        /// </summary>
        public static byte Checksum(byte[] Data)
        {
            byte result = 0;
            foreach (byte data in Data)
            {
                result += data;
            }
            return result;
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
