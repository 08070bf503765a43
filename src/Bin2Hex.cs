/*
 * Converts a byte list into Intel HEX text lines. The constructor slices the data into data
 * records of 8, 16 or 32 bytes chosen by IhexType, puts any leftover bytes into one shorter
 * record, then appends the end-of-file record, and HexData returns the finished lines. Checksums
 * come from GetChecksum and Complement, and GetBytes splits each address into bytes under the
 * static BigEndian flag shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TUSB3x10_EEPROM_Burner
{
    class Bin2Hex
    {
        private List<string> _hexFile = new List<string>();
        /// <summary>
        /// Static, so setting it changes the byte order for every caller of GetBytes and
        /// ReverseBytes.
        /// </summary>
        public static bool BigEndian;

        public enum IhexType
        {
            I8HEX,
            I16HEX,
            I32HEX
        }

        public Bin2Hex(List<byte> BinData, IhexType HexType)
        {
            byte tmp = 0;
            ushort Address = 0;
            string EOF = ":00000001FF";
            _hexFile.Clear();
            // Record length in data bytes; I32HEX keeps this default of 32.
            byte ByteIndex = 32;

            if (HexType == IhexType.I8HEX) ByteIndex = 8;
            else if (HexType == IhexType.I16HEX) ByteIndex = 16;

            string hexString = "";
            // Number of full records; 20 bytes with I8HEX gives 2, and the other 4 bytes go into
            // the tail record below.
            uint PageCount = (uint)BinData.Count / (uint)ByteIndex;
            for (int i = 0; i < PageCount; i++)
            {
                List<byte> ChecksumTmp = new List<byte>();
                hexString = ":";
                tmp = ByteIndex;
                hexString += tmp.ToString("X2");
                ChecksumTmp.Add(tmp);
                hexString += Address.ToString("X4");
                // The text prints Address high byte first, but the checksum is a plain sum, so the
                // byte order from GetBytes does not change it.
                ChecksumTmp.AddRange(GetBytes(Address));
                Address += tmp;
                hexString += "00";
                ChecksumTmp.Add(0);
                List<byte> it = BinData.GetRange(i * ByteIndex, ByteIndex);
                ChecksumTmp.AddRange(it);
                foreach (byte data in it)
                {
                    hexString += data.ToString("X2");
                }
                // The checksum makes count, address, type, data and checksum bytes sum to zero
                // modulo 256.
                hexString += Complement(GetChecksum(ChecksumTmp.ToArray())).ToString("X2");
                _hexFile.Add(hexString);
            }

            if ((BinData.Count % ByteIndex) > 0)
            {
                List<byte> ChecksumTmp = new List<byte>();
                
                hexString = ":";
                // After the loop Address equals PageCount times the record length, so in the
                // 20-byte I8HEX case this is 4 bytes at address 0010.
                tmp = (byte)(BinData.Count - Address);
                hexString += tmp.ToString("X2");
                ChecksumTmp.Add(tmp);
                hexString += Address.ToString("X4");
                ChecksumTmp.AddRange(GetBytes(Address));
                
                hexString += "00";
                ChecksumTmp.Add(0);
                List<byte> it1 = BinData.GetRange((int)Address, (int)tmp);
                ChecksumTmp.AddRange(it1);
                foreach (byte data2 in it1)
                {
                    hexString += data2.ToString("X2");
                }
                hexString += Complement(GetChecksum(ChecksumTmp.ToArray())).ToString("X2");
                _hexFile.Add(hexString);
            }
            // The end-of-file record is always last, even when BinData is empty.
            _hexFile.Add(EOF);
        }

        public List<string> HexData
        {
            get
            {
                return _hexFile;
            }
        }

        public static byte[] GetBytes(ushort InValue)
        {
            byte[] outData = BitConverter.GetBytes(InValue);
            if (BigEndian)
            {
                if(BitConverter.IsLittleEndian)
                {
                    outData = ReverseBytes(outData);
                }
            }
            else
            {
                if (!BitConverter.IsLittleEndian)
                {
                    outData = ReverseBytes(outData);
                }
            }

            return outData;
        }

        /// <summary>
        /// Returns x itself when BigEndian is false; otherwise returns a reversed copy and leaves x
        /// untouched.
        /// </summary>
        public static byte[] ReverseBytes(byte[] x)
        {
            byte tmp;
            byte[] ReturnData;

            if (!BigEndian)
            {
                return x;
            }
            else
            {
                ReturnData = new byte[x.Length];
                x.CopyTo(ReturnData, 0);
                int i2 = ReturnData.Length - 1;
                for (int i = 0; i < ReturnData.Length / 2; i++)
                {
                    tmp = ReturnData[i];
                    ReturnData[i] = ReturnData[i2];
                    ReturnData[i2] = tmp;
                    i2--;
                }
                return ReturnData;
            }
        }

        private byte GetChecksum(byte[] Data)
        {
            byte result = 0;
            foreach (byte data in Data)
            {
                result += data;
            }
            return result;
        }

        /// <summary>
        /// A sum of 0x10 gives 0xEF plus 1, which is 0xF0; a sum of 0 gives 0x100, cut to 0x00 by
        /// the cast.
        /// </summary>
        private byte Complement(byte DataIn)
        {
            return (byte)((DataIn ^ 0xFF) + 1);
        }
    }
}
