/*
 * Wraps one HID device and drives it with a command protocol over fixed-length output and input
 * reports, where byte 0 of each payload is a command code and the rest holds arguments or data.
 * WriteValidated and ReadValidated add and strip the leading report-ID byte, so every command
 * builds a payload one byte shorter than the report. Commands that expect an answer write a
 * request, then read the reply back into the same buffer and check that byte 0 echoes the command.
 * EEPROM reads and writes loop over several exchanges, and byte 1 of each reply decides whether to
 * finish, continue or fail.
 */
using System;
using DeviceAccess;

namespace TUSB3x10_EEPROM_Burner
{
    public class Hid_3x10device : HidInstance
    {
        /// <summary>
        /// Command codes placed in byte 0 of an outgoing payload and echoed in byte 0 of replies.
        /// </summary>
        private const int USB_HID_I2C_GET_FIRMWARE_VERSION = 1;
        private const int USB_HID_I2C_SET_BUS_SPEED = 2;
        private const int USB_HID_I2C_WRITE_ARRAY = 5;
        private const int USB_HID_I2C_READ_ARRAY = 6;
        private const int USB_HID_DEVICE_DISCONNECT = 7;
        private const int USB_HID_TUSB3x10_FORCE_FW_EXEC = 8;
        private const int USB_HID_I2C_READ_EEPROM = 160; // 0xA0
        private const int USB_HID_I2C_WRITE_EEPROM = 161; // 0xA1

        /// <summary>
        /// Status codes read from byte 1 of EEPROM replies. I2C_RW_NEXT_DATA also marks the first
        /// request of a transfer, and I2C_DATA_ERROR is the byte-1 value sent with each follow-up
        /// request.
        /// </summary>
        private const byte I2C_NO_ERROR = 0;
        private const byte I2C_RW_NEXT_DATA = 1;
        private const byte I2C_DATA_ERROR = 2;
        private const byte I2C_ADDR_ERROR = 3;
        private const byte I2C_RW_INVALID = 4;

        public Hid_3x10device(Device Dev): base(Dev)
        {
            
        }

        /// <summary>
        /// Empty means not yet fetched. GetFirmwareVersion also returns empty on failure, so a
        /// failed query is repeated on the next get.
        /// </summary>
        private string _firmwareVersion = "";
        public string FirmwareVersion
        {
            get
            {
                if (_firmwareVersion == "")
                {
                    _firmwareVersion = GetFirmwareVersion();
                }
                return _firmwareVersion;
            }
        }

        /// <summary>
        /// Prepends a zero report-ID byte and sends the result. The payload must be exactly one
        /// byte shorter than OutputReportByteLength (a 64-byte report takes 63 bytes); otherwise
        /// nothing is sent and false is returned.
        /// </summary>
        public bool WriteValidated(byte[] OutReportBuffer, HidAccess.HID_TransferTypes TransferType)
        {
            var retVal = false;
            if(Capabilities.OutputReportByteLength == OutReportBuffer.Length + 1)
            {
                var newBuffer = new byte[Capabilities.OutputReportByteLength];
                newBuffer[0] = 0;
                Array.Copy(OutReportBuffer, 0, newBuffer, 1, OutReportBuffer.Length);
                retVal = WriteOutputReport(newBuffer, TransferType);
            }
            return retVal;
        }

        /// <summary>
        /// Reads a full input report into a temporary buffer and copies everything after byte 0
        /// into the caller's buffer. On a length mismatch the caller's buffer is left untouched and
        /// false is returned.
        /// </summary>
        public bool ReadValidated(ref byte[] inputReportBuffer, HidAccess.HID_TransferTypes TransferType)
        {
            var retVal = false;
            var tempBuffer = new byte[Capabilities.InputReportByteLength];
            if (Capabilities.InputReportByteLength == inputReportBuffer.Length + 1)
            {
                retVal = ReadInputReport(ref tempBuffer, TransferType);
                // This copy happens whatever ReadInputReport returned, so callers must check
                // retVal to know whether the contents are meaningful.
                Array.Copy(tempBuffer, 1, inputReportBuffer, 0, inputReportBuffer.Length); 
            }
            return retVal;
        }

        public static void memset(ref byte[] buf, byte Value)
        {
            for(var i = 0; i < buf.Length; ++i)
            {
                buf[i] = Value;
            }
        }

        /// <summary>
        /// Sends the version command in an otherwise zeroed payload and formats the reply from
        /// bytes 1 and 2 in hex. For example, 0x01 and 0x05 give "1.05". Any failure yields an
        /// empty string.
        /// </summary>
        private string GetFirmwareVersion()
        {
            // The buffer is sized from the output report but also reused for the read.
            // ReadValidated accepts it only when the input and output reports have the same
            // length.
            var FWVerRpt = new byte[Capabilities.OutputReportByteLength - 1];
            memset(ref FWVerRpt, 0x00);

            FWVerRpt[0] =  USB_HID_I2C_GET_FIRMWARE_VERSION;

            if (WriteValidated(FWVerRpt, Program.TransferType))
            {
                if(ReadValidated(ref FWVerRpt, Program.TransferType))
                {
                    if (FWVerRpt[0] == USB_HID_I2C_GET_FIRMWARE_VERSION)
                    {
                        return FWVerRpt[1].ToString("X") + "." + FWVerRpt[2].ToString("X2");
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// The result only says the report was sent; no reply is read. ForceFirmwareExecution below
        /// works the same way.
        /// </summary>
        public bool DisconnectDevice()
        {
            var DisconnectRpt = new byte[Capabilities.OutputReportByteLength - 1];
            memset(ref DisconnectRpt, 0x00);

            DisconnectRpt[0] = USB_HID_DEVICE_DISCONNECT;

            return WriteValidated(DisconnectRpt, Program.TransferType);
        }

        public bool ForceFirmwareExecution()
        {
            var ForceFWExecRpt = new byte[Capabilities.OutputReportByteLength - 1];
            memset(ref ForceFWExecRpt, 0x00);

            ForceFWExecRpt[0] = USB_HID_TUSB3x10_FORCE_FW_EXEC;

            return WriteValidated(ForceFWExecRpt, Program.TransferType);
        }

        /// <summary>
        /// Byte 1 selects the speed: 1 for 400k, 0 otherwise. No reply is read.
        /// </summary>
        public bool set_BusSpeed(bool BusSpeedIs400k)
        {
            var BusSpeedRpt = new byte[Capabilities.OutputReportByteLength - 1];
            memset(ref BusSpeedRpt, 0x00);

            BusSpeedRpt[0] = USB_HID_I2C_SET_BUS_SPEED;
            if (BusSpeedIs400k)
            {
                BusSpeedRpt[1] = 1;
            }
            else
            {
                BusSpeedRpt[1] = 0;
            }
	
            return WriteValidated(BusSpeedRpt, Program.TransferType);

        }

        /// <summary>
        /// Reads DataLen bytes from a 16-bit EEPROM address into DataBuf and stores the count
        /// actually copied in RetDataLen. The first request carries the slave address, the length
        /// and the address in bytes 2 to 5. The loop then keeps sending follow-up requests while
        /// replies announce more data.
        /// </summary>
        public bool ReadEEPROM(byte SlaveAddr, ushort EEPROM_Address, ref byte[] DataBuf, byte DataLen, ref byte RetDataLen)
        {
            // Sized from the input report but also passed to WriteValidated, which checks it
            // against the output report length, so both lengths must match for the request to go
            // out.
            var readFeatureReport = new byte[Capabilities.InputReportByteLength - 1];
            int remainingLen = DataLen;

            RetDataLen = 0;

            memset(ref readFeatureReport, 0x00);

            readFeatureReport[0] = USB_HID_I2C_READ_EEPROM;
            readFeatureReport[1] = I2C_RW_NEXT_DATA;
            readFeatureReport[2] = SlaveAddr;
            readFeatureReport[3] = DataLen;
            // The address is sent high byte first: 0x1234 becomes 0x12, 0x34.
            readFeatureReport[4] = (byte)(EEPROM_Address >> 8);
            readFeatureReport[5] = (byte)(EEPROM_Address & 0xFF);

            do
            {
                if (WriteValidated(readFeatureReport, Program.TransferType))
                {
                    if (ReadValidated(ref readFeatureReport, Program.TransferType))
                    {
                        if (readFeatureReport[0] == USB_HID_I2C_READ_EEPROM)
                        {
                            switch (readFeatureReport[1])
                            {
                                // Final chunk: only remainingLen bytes are copied and the rest of
                                // the reply is ignored. DataBuf must hold DataLen bytes.
                                case I2C_NO_ERROR:
                                for (int i = 0; i < remainingLen; i++)
                                    {
                                        DataBuf[RetDataLen] = readFeatureReport[i + 2];
                                        RetDataLen++;
                                    }
                                    return (true);
                                // Intermediate chunk: every byte after the two header bytes is
                                // data. With a 63-byte payload each such reply adds 61 bytes, so
                                // reading 100 bytes takes one full chunk, then a final
                                // I2C_NO_ERROR reply copies the remaining 39.
                                case I2C_RW_NEXT_DATA:
                                    for (int i = 0; i < readFeatureReport.Length - 2; i++)
                                {
                                    DataBuf[RetDataLen] = readFeatureReport[i + 2];
                                    RetDataLen++;
                                }
                                remainingLen -= readFeatureReport.Length - 2;
                                // The follow-up request carries only the command code and
                                // I2C_DATA_ERROR; the slave address, length and EEPROM address are
                                // not resent.
                                memset(ref readFeatureReport, 0x00);
                                readFeatureReport[0] = USB_HID_I2C_READ_EEPROM;
                                readFeatureReport[1] = I2C_DATA_ERROR;
                                break;
                                // Error reply: byte 2 gives how many valid bytes follow from byte
                                // 3. Those bytes are still copied and counted in RetDataLen before
                                // returning false.
                                case I2C_DATA_ERROR:
                                    for (int i = 0; i < readFeatureReport[2]; i++)
                                    {
                                        DataBuf[RetDataLen] = readFeatureReport[i + 3];
                                        RetDataLen++;
                                    }
                                    return (false);
                                default:
                                    return (false);
                            }
                        }
                        else
                        {
                            return (false);
                        }
                    }
                    else
                    {
                        return (false);
                    }
                }
                else
                {
                    return (false);
                }

            } while (remainingLen > 0);

            // Reached only when an I2C_RW_NEXT_DATA reply has used up remainingLen, which is
            // reported as false.
            return (false);
        }

        /// <summary>
        /// Writes DataLen bytes from DataBuf starting at a 16-bit EEPROM address. The first report
        /// has the same six-byte header as ReadEEPROM, with data from byte 6. After each
        /// I2C_RW_NEXT_DATA reply the next report carries data from byte 2, and an I2C_NO_ERROR
        /// reply ends the transfer with true.
        /// </summary>
        public bool WriteEEPROM(byte SlaveAddr, ushort EEPROM_Address, ref byte[] DataBuf, byte DataLen)
        {
            var writeFeatureRpt = new byte[Capabilities.OutputReportByteLength - 1];
            int numBytesToCopy, remainingLen = DataLen;
            // Data follows the six-byte header in the first report and a two-byte header in later
            // ones.
            int destIdxOffset = 6; 

            memset(ref writeFeatureRpt, 0x00);

            writeFeatureRpt[0] = USB_HID_I2C_WRITE_EEPROM;
            writeFeatureRpt[1] = I2C_RW_NEXT_DATA;
            writeFeatureRpt[2] = SlaveAddr;
            writeFeatureRpt[3] = DataLen;
            writeFeatureRpt[4] = (byte)(EEPROM_Address >> 8);
            writeFeatureRpt[5] = (byte)(EEPROM_Address & 0xFF);

            do
            {
                // Chunk size with a 63-byte payload: the first report takes up to 57 bytes and
                // later ones up to 61, so writing 100 bytes sends 57 and then 43.
                if (remainingLen <= (writeFeatureRpt.Length - destIdxOffset))
                {
                    numBytesToCopy = remainingLen;
                }
                else
                {
                    numBytesToCopy = writeFeatureRpt.Length - destIdxOffset;
                }
                for (int i = 0; i < numBytesToCopy; i++)
                {
                    // DataLen - remainingLen counts the bytes already sent, which gives the source
                    // offset in DataBuf.
                    writeFeatureRpt[i + destIdxOffset] = DataBuf[DataLen - remainingLen + i];
                }

                if (WriteValidated(writeFeatureRpt, Program.TransferType))
                {
                    // The reply overwrites the request buffer, so the I2C_RW_NEXT_DATA case
                    // rebuilds the next report from zero.
                    if (ReadValidated(ref writeFeatureRpt, Program.TransferType))
                    {
                        if (writeFeatureRpt[0] == USB_HID_I2C_WRITE_EEPROM)
                        {
                            switch (writeFeatureRpt[1])
                            {
                                case I2C_NO_ERROR:
                                    return (true);
                                case I2C_RW_NEXT_DATA:
                                    remainingLen -= numBytesToCopy;
                                    destIdxOffset = 2;

                                    memset(ref writeFeatureRpt, 0x00);

                                    writeFeatureRpt[0] = USB_HID_I2C_WRITE_EEPROM;
                                    writeFeatureRpt[1] = I2C_DATA_ERROR;
                                    break;
                                default:
                                    return (false);
                            }
                        }
                        else
                        {
                            return (false);
                        }
                    }
                    else
                    {
                        return (false);
                    }
                }
                else
                {

                    return (false);
                }
            } while (remainingLen > 0);

            // Reached only when an I2C_RW_NEXT_DATA reply leaves nothing to send; only an explicit
            // I2C_NO_ERROR reply returns true.
            return (false);
        }

    }
}
