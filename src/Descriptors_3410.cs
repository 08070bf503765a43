/*
 * Holds the USB device, configuration and string descriptor fields for the 3410 controller and
 * serializes them into a block with a header and checksum for each section. Most fields are fixed.
 * Through properties, only the vendor and product IDs, bMaxPower and the three strings can be
 * edited, each checked before it is stored. The configuration attributes and the serial-string
 * index are set by separate methods. Program flags decide the configuration attributes and whether
 * the serial string is emitted. Each string setter recomputes its descriptor length so that the
 * size methods and the emitted bytes stay in step. GetDescriptorsData combines the three
 * descriptor lists with their sizes into one buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;

namespace TUSB3x10_EEPROM_Burner
{
    public class Descriptors_3410
    {
        #region Constants

        /// <summary>
        /// USB descriptor type codes. The descriptor fields below hold the same codes as literals:
        /// 0x01 device, 0x02 configuration, 0x03 string.
        /// </summary>
        public const byte USB_DT_DEVICE = 0x01;
        public const byte USB_DT_CONFIG = 0x02;
        public const byte USB_DT_STRING = 0x03;
        public const byte USB_DT_INTERFACE = 0x04;
        public const byte USB_DT_ENDPOINT = 0x05;
        public const byte USB_DT_DEVICE_QUALIFIER = 0x06;
        public const byte USB_DT_OTHER_SPEED_CONFIG = 0x07;
        public const byte USB_DT_INTERFACE_POWER = 0x08;
        /* these are from a minor usb 2.0 revision (ECN) */
        public const byte USB_DT_OTG = 0x09;
        public const byte USB_DT_DEBUG = 0x0a;
        public const byte USB_DT_INTERFACE_ASSOCIATION = 0x0b;
        /* these are from the Wireless USB spec */
        public const byte USB_DT_BOS = 0x0f;
        public const byte USB_DT_DEVICE_CAPABILITY = 0x10;
        /* Conventional codes for class-specific descriptors.  The convention is
         * defined in the USB "Common Class" Spec (3.11).  Individual class specs
         * are authoritative for their usage, not the "common class" writeup.
         */
        public const byte USB_DT_HID = 0x21;
        public const byte USB_DT_REPORT = 0x22;
        public const byte USB_DT_PHYSICAL_DESCRIPTOR = 0x23;
        public const byte USB_DT_PIPE_USAGE = 0x24;
        /* from the USB 3.0 spec */
        public const byte USB_DT_SUPERSPEED_ENDPT_COMPANION = 0x30;

        #endregion Constants

        #region Device Private variables

        /// <summary>
        /// 0x12 is 18, which is exactly the number of bytes GetDeviceDescriptor emits.
        /// GetDeviceDescriptorSize returns this value, so it must change whenever a device field is
        /// added or removed.
        /// </summary>
        private byte _bLength = 0x12;
        private byte _bDescriptorType = 0x01;
        /// <summary>
        /// Multi-byte fields are stored low byte first, as they appear on the wire. { 0x10, 0x01 }
        /// is shown as "0110".
        /// </summary>
        private byte[] _bcdUSB = new byte[2] { 0x10, 0x01 };
        private byte _bDeviceClass = 0xFF;
        private byte _bDeviceSubClass = 0x00;
        private byte _bDeviceProtocol = 0x00;
        private byte _bMaxPktSize = 0x08;
        private byte[] _idVendor = new byte[2] { 0x51, 0x04 };
        private byte[] _idProduct = new byte[2] { 0x10, 0x34 };
        private byte[] _bcdDevice = new byte[2] { 0x01, 0x01 };
        private byte _iManufacturer = 0x01;
        private byte _iProduct = 0x02;
        private byte _iSerialNumber = 0x03;
        private byte _bNumConfigurations = 0x01;
        /// <summary>
        /// Bit 7 set. SetDescriptorConfigurationOptions starts from this value each time it runs.
        /// </summary>
        private static byte Default_bmAttributes = 0x80;

        #endregion Device Private Variables

        #region configuration Private Variables

        /// <summary>
        /// 9 is the byte count GetConfigurationDescriptor emits and GetConfigurationDescriptorSize
        /// returns.
        /// </summary>
        private byte _bLength_1 = 0x09;
        private byte _bDescriptorType_1 = 0x02;
        /// <summary>
        /// Held constant at 0x0019 (25). Nothing in this class recomputes it.
        /// </summary>
        private byte[] _wTotalLength = new byte[2] { 0x19, 0x00 };
        private byte _bNumInterfaces = 0x01;
        private byte _bConfigurationValue = 0x01;
        private byte _iConfiguration = 0x00;
        private byte _bmAttributes = Default_bmAttributes;
        /// <summary>
        /// Decimal 50, so it is shown as "32". In the USB 2 mA units this is 100 mA.
        /// </summary>
        private byte _bMaxPower = 50;

        #endregion configuration Private Variables

        #region string Private Variables
        /// <summary>
        /// The four-byte language descriptor: length 4, type 0x03, and language ID 0x0409 stored
        /// low byte first.
        /// </summary>
        private byte _bLength_2 = 0x04;
        private byte _bDescriptorType_2 = 0x03;
        private byte[] _wLangID = new byte[2] { 0x09, 0x04 };
        /// <summary>
        /// Each string's bLength is its byte count plus 2 for the length and type bytes. It is set
        /// again wherever the matching string array changes.
        /// </summary>
        private byte _Manufacturer_bLength;
        private byte _Manufacturer_bDescriptorType = 0x03;
        private byte[] _Manufacturer_String;
        private byte _Product_bLength;
        private byte _Product_bDescriptorType = 0x03;
        private byte[] _Product_String;
        private byte _Serial_bLength;
        private byte _Serial_bDescriptorType = 0x03;
        private byte[] _Serial_String;

        #endregion string Private Variables

        /// <summary>
        /// Encodes the default strings two bytes per character. For example, the 16-character
        /// serial becomes 32 bytes, so its bLength is 34 (0x22). The constructor ends by deriving
        /// bmAttributes from the Program flags as they stand at construction.
        /// </summary>
        public Descriptors_3410()
        {


            string Manufacturer = "Sample Devices Inc.";
            string Product = "TUSB3x10 USB Controller";
            string Serial = "1234123412341234";

            _Manufacturer_String = GetBytesFromStringDescriptor(Manufacturer);
            _Product_String = GetBytesFromStringDescriptor(Product);
            _Serial_String = GetBytesFromStringDescriptor(Serial);

            _Manufacturer_bLength = Convert.ToByte(_Manufacturer_String.Length + 2);
            _Product_bLength = Convert.ToByte(_Product_String.Length + 2);
            _Serial_bLength = Convert.ToByte(_Serial_String.Length + 2);

            SetDescriptorConfigurationOptions();

        }

        #region Device Descriptors
        #region Private Functions
        /// <summary>
        /// Walks the bytes from last to first, so { 0x51, 0x04 } gives "0451".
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
        /// Inverse of MultipleBytesToString: pairs are read from the end of the string, so "0451"
        /// stores 0x51 then 0x04. Writes one byte per pair into a copy of the given array without
        /// resizing it, so the string must have at most twice its length in hex digits; an odd
        /// leading digit is ignored, and non-hex digits make Byte.Parse throw before the copy
        /// replaces the array.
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
        /// On a length mismatch it shows a message box and returns false. Callers then leave the
        /// field unchanged.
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

        /// <summary>
        /// Rejects only strings longer than Len. Shorter and empty strings pass.
        /// </summary>
        public bool ValidateMaximumStringLenght(string Val, int Len)
        {
            if (Val.Length > Len)
            {
                MessageBox.Show("Maximum value length is " + Len + " characters.", "Invalid vaulue", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Upper-cases the string first, so "abc" passes as "ABC". An empty string returns true.
        /// </summary>
        public bool ValidateHexCharacters(string Val)
        {
            Val = Val.ToUpper();
            foreach (char C in Val.ToCharArray())
            {
                if ((C >= '0' && C <= '9') || (C >= 'A' && C <= 'F'))
                {

                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns each non-zero byte into a character and drops every zero byte. It therefore undoes
        /// GetBytesFromStringDescriptor for characters from 1 to 255.
        /// </summary>
        public string GetStringDescriptorFromBytes(byte[] ByteValues)
        {
            string RetVal = "";

            foreach (byte B in ByteValues)
            {
                if (B != 0x00)
                {
                    RetVal = RetVal + Convert.ToChar(B);
                }
            }

            return RetVal;
        }

        /// <summary>
        /// Writes each character as its code followed by 0x00: "A" becomes { 0x41, 0x00 }. A
        /// character above 255 makes Convert.ToByte throw an OverflowException.
        /// </summary>
        public byte[] GetBytesFromStringDescriptor(string Val)
        {
            byte[] RetVal = new byte[Val.Length * 2];
            int i = 0;

            foreach (char C in Val.ToCharArray())
            {
                RetVal[i] = Convert.ToByte(C);
                RetVal[i + 1] = 0x00;
                i = i + 2;
            }

            return RetVal;
        }

        #endregion Private Functions

        #region Describable Properties
        //Used by the UI
        [Category("01. Device Descriptor")]
        public string bLength
        {
            // These fields are read-only here. Among the properties, only idVendor, idProduct,
            // bMaxPower and the three strings have setters.
            get
            {

                return _bLength.ToString("X2");
            }
        }

        [Category("01. Device Descriptor")]
        public string bDescriptorType
        {
            get
            {
                return _bDescriptorType.ToString("X2");
            }
        }

        [Category("01. Device Descriptor")]
        public string bcdUSB
        {
            get
            {
                return MultipleBytesToString(_bcdUSB);
            }

        }

        [Category("01. Device Descriptor")]
        public string bDeviceClass
        {
            get
            {
                return _bDeviceClass.ToString("X2");
            }
        }

        [Category("01. Device Descriptor")]
        public string bDeviceSubClass
        {
            get
            {
                return _bDeviceSubClass.ToString("X2");
            }
        }

        [Category("01. Device Descriptor")]
        public string bDeviceProtocol
        {
            get
            {
                return _bDeviceProtocol.ToString("X2");
            }
        }

        [Category("01. Device Descriptor")]
        public string bMaxPktSize
        {
            get
            {
                return _bMaxPktSize.ToString("X2");
            }
        }

        [Category("01. Device Descriptor")]
        public string idVendor
        {
            get
            {
                return MultipleBytesToString(_idVendor);
            }
            // Needs exactly four characters, high byte first: "0451" is stored as { 0x51, 0x04 }.
            // Other lengths show a message and keep the old ID. Non-hex digits throw from
            // Byte.Parse.
            set
            {
                if (ValidateStringLenght(value, 4))
                {
                    StringToMultipleBytes(value, ref _idVendor);
                }

            }
        }

        [Category("01. Device Descriptor")]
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

        [Category("01. Device Descriptor")]
        public string bcdDevice
        {
            get
            {
                return MultipleBytesToString(_bcdDevice);
            }
        }

        [Category("01. Device Descriptor")]
        public string iManufacturer
        {
            get
            {
                return _iManufacturer.ToString("X2");
            }
        }

        [Category("01. Device Descriptor")]
        public string iProduct
        {
            get
            {
                return _iProduct.ToString("X2");
            }
        }

        [Category("01. Device Descriptor")]
        public string iSerialNumber
        {
            get
            {
                return _iSerialNumber.ToString("X2");
            }
        }

        [Category("01. Device Descriptor")]
        public string bNumConfigurations
        {
            get
            {
                return _bNumConfigurations.ToString("X2");
            }
        }



        #endregion Describable Properties

        #endregion Device Descriptors

        #region Configuration Descriptor

        #region Describable Properties
        [Category("02. Configuration")]
        public string bLength_7
        {
            get
            {
                return _bLength_1.ToString("X2");
            }
        }

        [Category("02. Configuration")]
        public string bDescriptorType_7
        {
            get
            {
                return _bDescriptorType_1.ToString("X2");
            }
        }

        [Category("02. Configuration")]
        public string wTotalLength
        {
            get
            {
                return MultipleBytesToString(_wTotalLength);
            }
        }

        [Category("02. Configuration")]
        public string bNumInterfaces
        {
            get
            {
                return _bNumInterfaces.ToString("X2");
            }
        }

        [Category("02. Configuration")]
        public string bConfigurationValue
        {
            get
            {
                return _bConfigurationValue.ToString("X2");
            }
        }

        [Category("02. Configuration")]
        public string iConfiguration
        {
            get
            {
                return _iConfiguration.ToString("X2");
            }
        }
        [Category("02. Configuration")]
        public string bmAttributes_3
        {
            // Set only through SetDescriptorConfigurationOptions, never through this property.
            get
            {
                return _bmAttributes.ToString("X2");
            }
        }

        [Category("02. Configuration")]
        public string bMaxPower
        {
            get
            {
                return _bMaxPower.ToString("X2");
            }
            // Needs exactly two hex digits. A wrong length shows a message, and non-hex digits
            // throw from Byte.Parse.
            set
            {
                if (ValidateStringLenght(value, 2))
                {

                    // 0xFA is 250, which is 500 mA in 2 mA units. Larger values show a message and
                    // keep the old value.
                    byte MaximumValue = 0xFA;
                    byte CheckValue = Byte.Parse(value, System.Globalization.NumberStyles.HexNumber);

                    if (CheckValue <= MaximumValue)
                    {
                        _bMaxPower = CheckValue;
                    }
                    else
                    {
                        MessageBox.Show("Invalid bMaxPower value. Maximum value = 0x" + MaximumValue.ToString("X2"), "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
        }

        #endregion Describable Properties


        #endregion Configuration Descriptor

        #region String Descriptors

        #region Describable Properties
        [Category("03. String Descriptors")]
        public string bLength_2
        {
            get
            {
                return _bLength_2.ToString("X2");
            }
        }

        [Category("03. String Descriptors")]
        public string bDescriptorType_2
        {
            get
            {
                return _bDescriptorType_2.ToString("X2");
            }
        }

        [Category("03. String Descriptors")]
        public string wLangID
        {
            get
            {
                return MultipleBytesToString(_wLangID);
            }
        }

        [Category("03. String Descriptors")]
        public string Manufacturer_bLength
        {
            get
            {
                return _Manufacturer_bLength.ToString("X2");
            }
        }

        [Category("03. String Descriptors")]
        public string Manufacturer_bDescriptorType
        {
            get
            {
                return _Manufacturer_bDescriptorType.ToString("X2");
            }
        }

        [Category("03. String Descriptors")]
        public string Manufacturer_String
        {
            get
            {
                return GetStringDescriptorFromBytes(_Manufacturer_String);
            }
            // Up to 30 characters are allowed, giving at most 60 bytes plus 2, so bLength is at
            // most 62 and fits in a byte. The bytes and the length are updated together.
            set
            {
                if (ValidateMaximumStringLenght(value, 30))
                {
                    _Manufacturer_String = GetBytesFromStringDescriptor(value);
                    _Manufacturer_bLength = Convert.ToByte(_Manufacturer_String.Length + 2);
                }
            }
        }

        [Category("03. String Descriptors")]
        public string Product_bLength
        {
            get
            {
                return _Product_bLength.ToString("X2");
            }
        }

        [Category("03. String Descriptors")]
        public string Product_bDescriptorType
        {
            get
            {
                return _Product_bDescriptorType.ToString("X2");
            }
        }

        [Category("03. String Descriptors")]
        public string Product_String
        {
            get
            {
                return GetStringDescriptorFromBytes(_Product_String);
            }
            set
            {
                if (ValidateMaximumStringLenght(value, 30))
                {
                    _Product_String = GetBytesFromStringDescriptor(value);
                    _Product_bLength = Convert.ToByte(_Product_String.Length + 2);
                }
            }
        }

        [Category("03. String Descriptors")]
        public string Serial_bLength
        {
            get
            {
                return _Serial_bLength.ToString("X2");
            }
        }

        [Category("03. String Descriptors")]
        public string Serial_bDescriptorType
        {
            get
            {
                return _Serial_bDescriptorType.ToString("X2");
            }
        }

        [Category("03. String Descriptors")]
        public string Serial_String
        {
            get
            {
                return GetStringDescriptorFromBytes(_Serial_String);
            }
            set
            {
                // The length is checked first (up to 40 characters, so bLength is at most 82),
                // then the hex digits. Either failure shows a message and keeps the previous
                // serial.
                if (ValidateMaximumStringLenght(value, 40))
                {
                    if (ValidateHexCharacters(value))
                    {
                        _Serial_String = GetBytesFromStringDescriptor(value);
                        _Serial_bLength = Convert.ToByte(_Serial_String.Length + 2);
                    }
                    else
                    {
                        MessageBox.Show("Invalid Serial Number Value. All characters must be in hexadecimal format.", "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
        }

        #endregion Describable Properties
        #endregion String Descriptors



        #region Get Descriptors Data

        /// <summary>
        /// Emits the 18 device-descriptor bytes in USB field order, with the two-byte fields low
        /// byte first.
        /// </summary>
        public List<byte> GetDeviceDescriptor()
        {
            List<byte> ReturnData = new List<byte>();

            ReturnData.Add(_bLength);
            ReturnData.Add(_bDescriptorType);
            ReturnData.AddRange(_bcdUSB);
            ReturnData.Add(_bDeviceClass);
            ReturnData.Add(_bDeviceSubClass);
            ReturnData.Add(_bDeviceProtocol);
            ReturnData.Add(_bMaxPktSize);
            ReturnData.AddRange(_idVendor);
            ReturnData.AddRange(_idProduct);
            ReturnData.AddRange(_bcdDevice);
            ReturnData.Add(_iManufacturer);
            ReturnData.Add(_iProduct);
            ReturnData.Add(_iSerialNumber);
            ReturnData.Add(_bNumConfigurations);

            return ReturnData;

        }

        /// <summary>
        /// Emits the 9 configuration-descriptor bytes in USB field order.
        /// </summary>
        public List<byte> GetConfigurationDescriptor()
        {
            List<byte> ReturnData = new List<byte>();

            ReturnData.Add(_bLength_1);
            ReturnData.Add(_bDescriptorType_1);
            ReturnData.AddRange(_wTotalLength);
            ReturnData.Add(_bNumInterfaces);
            ReturnData.Add(_bConfigurationValue);
            ReturnData.Add(_iConfiguration);
            ReturnData.Add(_bmAttributes);
            ReturnData.Add(_bMaxPower);

            return ReturnData;
        }

        /// <summary>
        /// Emits the language descriptor, then the manufacturer, product and, when enabled, serial
        /// string descriptors, one after another.
        /// </summary>
        public List<byte> GetStringDescriptors()
        {
            List<byte> ReturnData = new List<byte>();

            ReturnData.Add(_bLength_2);
            ReturnData.Add(_bDescriptorType_2);
            ReturnData.AddRange(_wLangID);
            ReturnData.Add(_Manufacturer_bLength);
            ReturnData.Add(_Manufacturer_bDescriptorType);
            ReturnData.AddRange(_Manufacturer_String);
            ReturnData.Add(_Product_bLength);
            ReturnData.Add(_Product_bDescriptorType);
            ReturnData.AddRange(_Product_String);
            // The serial descriptor is left out when Program.NotSerialized is set.
            // GetStringDescriptorsSize checks the same flag, so the size matches the bytes.
            if (!Program.NotSerialized)
            {
                ReturnData.Add(_Serial_bLength);
                ReturnData.Add(_Serial_bDescriptorType);
                ReturnData.AddRange(_Serial_String);
            }

            return ReturnData;
        }

        #endregion

        /// <summary>
        /// Return the stored bLength values rather than counting the lists. They match only while
        /// the fields and the list methods agree.
        /// </summary>
        public int GetDeviceDescriptorSize()
        {
            return _bLength;
        }
        public int GetConfigurationDescriptorSize()
        {
            return _bLength_1;
        }

        /// <summary>
        /// With the defaults this is 4 + 40 + 48 + 34 = 126, or 92 when the serial string is left
        /// out.
        /// </summary>
        public int GetStringDescriptorsSize()
        {
            int Val = _bLength_2 + _Manufacturer_bLength + _Product_bLength;
            if (!Program.NotSerialized)
            {
                Val += _Serial_bLength;
            }
            return Val;
        }

        /// <summary>
        /// Starts again from 0x80 on each call, so a cleared flag also clears its bit. Self-powered
        /// adds 0x40 and remote wakeup adds 0x20, giving 0xE0 when both are set.
        /// </summary>
        public void SetDescriptorConfigurationOptions()
        {
            byte bmOptions = Descriptors_3410.Default_bmAttributes;

            _bmAttributes = bmOptions;

            if (Program.DeviceIsSelfPowered)
                _bmAttributes = Convert.ToByte(_bmAttributes | 0x40);

            if (Program.RemoteWakeUpCapable)
                _bmAttributes = Convert.ToByte(_bmAttributes | 0x20);

        }

        /// <summary>
        /// Sets iSerialNumber in the device descriptor.
        /// </summary>
        public void SetSerialNumberStringIndex(byte Index)
        {
            _iSerialNumber = Index;
        }

        #region Serialization
        /// <summary>
        /// Builds a block of two identifier bytes and then three sections (device, configuration,
        /// strings). Each section has a type byte, a two-byte length (low byte first), a checksum
        /// of its data bytes, and the data itself.
        /// </summary>
        public byte[] GetDescriptorsData()
        {
            try
            {
                int bufferIndex = 0;
                byte[] blockIdentifier = new byte[2] { 0x10, 0x34 };
                ushort DeviceDescriptorDataLen = Convert.ToUInt16(GetDeviceDescriptorSize());
                ushort ConfigurationDescriptorDataLen = Convert.ToUInt16(GetConfigurationDescriptorSize());
                ushort StringDesriptorsDataLen = Convert.ToUInt16(GetStringDescriptorsSize());
                byte[] deviceDescriptorDataLen = new byte[2] { (byte)(DeviceDescriptorDataLen & 0xFF), (byte)(DeviceDescriptorDataLen >> 8) };
                // The section bytes come from Program.Desc_3410 while the lengths come from this
                // instance. The two agree when this object is that same instance.
                byte[] arrDeviceDescriptor = Program.Desc_3410.GetDeviceDescriptor().ToArray();


                byte[] configurationDescriptorDataLen = new byte[2] { (byte)(ConfigurationDescriptorDataLen & 0xFF), (byte)(ConfigurationDescriptorDataLen >> 8) };
                byte[] arrConfigurationDescriptor = Program.Desc_3410.GetConfigurationDescriptor().ToArray();

                byte[] stringDesriptorsDataLen = new byte[2] { (byte)(StringDesriptorsDataLen & 0xFF), (byte)(StringDesriptorsDataLen >> 8) };
                byte[] arrStringDescriptors = Program.Desc_3410.GetStringDescriptors().ToArray();

                // 12 is four header bytes for each of the three sections. With the defaults the
                // total is 2 + 18 + 9 + 126 + 12 = 167.
                int bufferSize = 2 + DeviceDescriptorDataLen + ConfigurationDescriptorDataLen + StringDesriptorsDataLen + 12;
                byte[] RetVal = new byte[bufferSize];

                //first part the block identifier
                Array.Copy(blockIdentifier, 0, RetVal, bufferIndex, blockIdentifier.Length);
                // Moves past the two identifier bytes.
                bufferIndex += deviceDescriptorDataLen.Length;
                RetVal[bufferIndex] = Program.DATA_TYPE_HEADER_USB_DEVICE_DESCRIPTOR;
                bufferIndex++;
                Array.Copy(deviceDescriptorDataLen, 0, RetVal, bufferIndex, deviceDescriptorDataLen.Length);
                bufferIndex += deviceDescriptorDataLen.Length;
                // Each checksum is computed over its section's data bytes only.
                RetVal[bufferIndex] = Program.Checksum(arrDeviceDescriptor);
                bufferIndex++;
                Array.Copy(arrDeviceDescriptor, 0, RetVal, bufferIndex, arrDeviceDescriptor.Length);
                bufferIndex += arrDeviceDescriptor.Length;

                //second part the next header 
                RetVal[bufferIndex] = Program.DATA_TYPE_HEADER_USB_CONFIGURATION_DESCRIPTOR;
                bufferIndex++;
                Array.Copy(configurationDescriptorDataLen, 0, RetVal, bufferIndex, configurationDescriptorDataLen.Length);
                bufferIndex += configurationDescriptorDataLen.Length;
                RetVal[bufferIndex] = Program.Checksum(arrConfigurationDescriptor);
                bufferIndex++;
                Array.Copy(arrConfigurationDescriptor, 0, RetVal, bufferIndex, arrConfigurationDescriptor.Length);
                bufferIndex += arrConfigurationDescriptor.Length;

                //Third part the next header
                RetVal[bufferIndex] = Program.DATA_TYPE_HEADER_USB_STRING_DESCRIPTOR;
                bufferIndex++;
                Array.Copy(stringDesriptorsDataLen, 0, RetVal, bufferIndex, stringDesriptorsDataLen.Length);
                bufferIndex += stringDesriptorsDataLen.Length;
                RetVal[bufferIndex] = Program.Checksum(arrStringDescriptors);
                bufferIndex++;
                Array.Copy(arrStringDescriptors, 0, RetVal, bufferIndex, arrStringDescriptors.Length);
                bufferIndex += arrStringDescriptors.Length;

                return RetVal;
            }
            catch
            {
                // If any step throws, for example an Array.Copy when a length and its list
                // disagree, the method returns null instead of a partial buffer.
                return null;
            
            }
        }
        #endregion

    }
}
