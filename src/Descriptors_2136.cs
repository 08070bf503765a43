/*
 * Converts the hub's editable settings between hex text and bytes, and packs them into one block
 * with a header and checksum. Vendor ID, product ID and the funcPID value are stored as two-byte
 * arrays, low byte first, and shown as four hex digits with the high byte first. The hub
 * characteristics, power-on delay and controller current are single bytes shown as two hex digits.
 * Setters accept a new value only when its length is right; otherwise they show a message box and
 * keep the old value. GetDescriptorsData reads the current fields each time it is called, so edits
 * made through the properties show up in the next block it builds.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TUSB3x10_EEPROM_Burner
{
    public class Descriptors_2136//Hub Class
    {
        #region Hub Device Descriptor

        #region Private Variables

        /// <summary>
        /// Stored low byte first: { 0x51, 0x04 } is shown as "0451", and GetDescriptorsData writes
        /// it in this same order.
        /// </summary>
        private byte[] _idVendor = new byte[2] { 0x51, 0x04 };
        private byte[] _idProduct = new byte[2] { 0x36, 0x21 };
        private byte[] _funcPID = new byte[2] { 0x36, 0x21 };


        #endregion Private Variables

        #region Describable Proprties
        [Category("01. Hub Device Descriptor (Hub)")]
        public string idVendor
        {
            get
            {
                return MultipleBytesToString(_idVendor);
            }
            // The value must be exactly four characters. Any other length shows a message and
            // leaves the field unchanged. Non-hex digits make Byte.Parse throw a FormatException
            // out of the setter.
            set
            {
                if (ValidateStringLenght(value, 4))
                {
                    StringToMultipleBytes(value, ref _idVendor);
                }
            }
        }
        [Category("01. Hub Device Descriptor (Hub)")]
        public string idProduct
        {
            get
            {
                return MultipleBytesToString(_idProduct);
            }
            set
            {
                if (ValidateStringLenght(value, 4))
                {
                    StringToMultipleBytes(value, ref _idProduct);
                }
            }
        }

        [Category("01. Hub Device Descriptor (Hub)")]
        public string funcPID
        {
            get
            {
                return MultipleBytesToString(_funcPID);
            }
            set
            {
                if (ValidateStringLenght(value, 4))
                {
                    StringToMultipleBytes(value, ref _funcPID);
                }
            }
        }


        #endregion Describable Properties

        #endregion

        #region Hub Descriptor

        #region Private Variables
        private byte _HubCharacteristics = 0x81;
        private byte _bPwrOn2PwrGood = 0x32;
        private byte _bHubContrCurrent = 0x64;
        #endregion Private Variables

        #region Describable Properties

        [Category("02. Hub Descriptor")]
        public string HubCharacteristics
        {
        get
        {
            return _HubCharacteristics.ToString("X2");
        }
        // Takes exactly two hex digits, so "32" stores 0x32. Any other length shows a message and
        // keeps the old byte. Non-hex digits throw from Byte.Parse.
        set
        {
            if (ValidateStringLenght(value, 2))
            {
                _HubCharacteristics = Byte.Parse(value, System.Globalization.NumberStyles.HexNumber);
            }
        }
    }

    [Category("02. Hub Descriptor")]
        public string bPwrOn2PwrGood
        {
            get
            {
                return _bPwrOn2PwrGood.ToString("X2");
            }
            set
            {
                if (ValidateStringLenght(value, 2))
                {
                    _bPwrOn2PwrGood = Byte.Parse(value, System.Globalization.NumberStyles.HexNumber);
                }
            }
        }

    [Category("02. Hub Descriptor")]
        public string bHubContrCurrent
        {
            get
            {
                return _bHubContrCurrent.ToString("X2");
            }
            set
            {
                if (ValidateStringLenght(value, 2))
                {
                    _bHubContrCurrent = Byte.Parse(value, System.Globalization.NumberStyles.HexNumber);
                }
            }
        }
        #endregion Describable Properties

        #endregion Hub Class spec desc

        //Firmware version
        public byte[] FwVer = new byte[2] {0x10, 0x10};

        #region Serialization/Desirialization

        #region Private Functions
        /// <summary>
        /// Walks the array from its last byte to its first, so { 0x36, 0x21 } gives "2136". An
        /// empty array gives "".
        /// </summary>
        public static string MultipleBytesToString(byte[] ByteArray)
        {
            string strArray = "";
            for (int i = ByteArray.Length - 1; i >= 0; i--)
            {
                strArray = strArray + ByteArray[i].ToString("X2");
            }
            return strArray;

        }

        /// <summary>
        /// Parses two-character pairs from the end of the string into bytes 0, 1, ... of a copy of
        /// the target array, so "0451" becomes { 0x51, 0x04 }. The array is not resized, so more
        /// pairs than it has bytes throw. An odd leading digit is skipped. The target is replaced
        /// only after every pair parses.
        /// </summary>
        public static void StringToMultipleBytes(string StringValue, ref byte[] ReturnBytes)
        {

            int i = StringValue.Length;
            int b = 0;
            byte[] ParsedBytes = (byte[])ReturnBytes.Clone();
            while ((i - 2) >= 0)
            {
                i = i - 2;
                string HexVal = StringValue.Substring(i, 2);
                ParsedBytes[b] = Byte.Parse(HexVal, System.Globalization.NumberStyles.HexNumber);
                b++;
            }
            ReturnBytes = ParsedBytes;


        }

        /// <summary>
        /// Returns false and shows a message box when the length differs. The setters use this
        /// result to decide whether to store the value.
        /// </summary>
        public bool ValidateStringLenght(string Val, int Len)
        {
            if (Val.Length != Len)
            {
                MessageBox.Show("Value must be " + Len + " character long.", "Invalid vaulue", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;

            }
            return true;
        }
        #endregion Private Functions

        /// <summary>
        /// Builds a 15-byte block: the two identifier bytes, a type byte, a two-byte length (low
        /// byte first), a checksum byte, and then the nine data bytes.
        /// </summary>
        public byte[] GetDescriptorsData()
        {
            try
            {
                int bufferIndex = 0;

                // A fixed identifier. It does not follow later edits to idProduct.
                byte[] blockIdentifier = new byte[2] { 0x36, 0x21 };

                // Layout: [0] hub characteristics, [1..2] vendor ID, [3..4] product ID, [5..6]
                // funcPID (each low byte first), [7] power-on delay, [8] controller current.
                byte[] HubInfoBasic = new byte[9];

                HubInfoBasic[0] = _HubCharacteristics;
                HubInfoBasic[1] = _idVendor[0];
                HubInfoBasic[2] = _idVendor[1];
                HubInfoBasic[3] = _idProduct[0];
                HubInfoBasic[4] = _idProduct[1];
                HubInfoBasic[5] = _funcPID[0];
                HubInfoBasic[6] = _funcPID[1];
                HubInfoBasic[7] = _bPwrOn2PwrGood;
                HubInfoBasic[8] = _bHubContrCurrent;

                ushort HubInfoBasicDataLen = Convert.ToUInt16(HubInfoBasic.Length);
                // Splits the length low byte first: 9 becomes { 0x09, 0x00 }.
                byte[] hubInfoBasicDataLen = new byte[2] { (byte)(HubInfoBasicDataLen & 0xFF), (byte)(HubInfoBasicDataLen >> 8) };

                // The 4 extra bytes are the type byte, the two length bytes and the checksum byte,
                // so 2 + 9 + 4 = 15.
                int bufferSize = 2 + HubInfoBasic.Length  + 4;
                byte[] RetVal = new byte[bufferSize];

                //first part the block identifier
                Array.Copy(blockIdentifier, 0, RetVal, bufferIndex, blockIdentifier.Length);
                bufferIndex += blockIdentifier.Length ;
                
                //second part the basic hub info, pwr etc
                RetVal[bufferIndex] = Program.DATA_TYPE_HEADER_HUB_INFO_BASIC;                
                bufferIndex++;
                Array.Copy(hubInfoBasicDataLen, 0, RetVal, bufferIndex, hubInfoBasicDataLen.Length);
                bufferIndex += hubInfoBasicDataLen.Length;
                // The checksum covers only the nine data bytes, not the identifier or the header.
                RetVal[bufferIndex] = Program.Checksum(HubInfoBasic);                
                bufferIndex++;
                Array.Copy(HubInfoBasic, 0, RetVal, bufferIndex, HubInfoBasic.Length);
                bufferIndex += HubInfoBasic.Length;

                return RetVal;
            }
            catch
            {
                // Any exception while building the block gives null instead of a partial buffer,
                // so callers must check for null.
                return null;
            
            }
        }
        #endregion

    }
}
