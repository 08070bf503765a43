/*
 * Checks the byte layout of descriptor images: a two-byte prefix followed by blocks, each made of
 * a type byte, a little-endian 16-bit length, an 8-bit checksum and the data. CheckBlock walks one
 * block and returns the next index, so chained calls show the blocks are contiguous and end
 * exactly at the image's end. Program.NotSerialized is static, so the test that flips it restores
 * it before returning.
 */
using System.Linq;
using TUSB3x10_EEPROM_Burner;
using Xunit;

namespace TUSB3x10_EEPROM_Burner.Tests
{
    public class DescriptorsImageTests
    {
        /// <summary>
        /// Checks one block at Index (type, little-endian length, checksum, data) and returns the
        /// index of the next one.
        /// </summary>
        private static int CheckBlock(byte[] Image, int Index, byte Type, byte[] Data)
        {
            Assert.Equal(Type, Image[Index]);
            // The length is stored low byte first: for 9 data bytes the header holds 09 00.
            Assert.Equal(Data.Length, Image[Index + 1] | Image[Index + 2] << 8);
            // The checksum is the sum of the data bytes truncated to 8 bits.
            Assert.Equal((byte)Data.Sum(b => b), Image[Index + 3]);
            Assert.Equal(Data, Image.Skip(Index + 4).Take(Data.Length).ToArray());
            return Index + 4 + Data.Length;
        }

        [Fact]
        public void Image3410_HasTheThreeBlocks_AndNotSerializedDropsTheSerial()
        {
            var Desc = Program.Desc_3410;
            byte[] Image = Desc.GetDescriptorsData();

            Assert.Equal(new byte[] { 0x10, 0x34 }, Image.Take(2).ToArray());
            int Index = CheckBlock(Image, 2, 0x01, Desc.GetDeviceDescriptor().ToArray());
            Index = CheckBlock(Image, Index, 0x02, Desc.GetConfigurationDescriptor().ToArray());
            Index = CheckBlock(Image, Index, 0x03, Desc.GetStringDescriptors().ToArray());
            Assert.Equal(167, Index);
            Assert.Equal(Index, Image.Length);
            // Offset 6 is the first data byte of the device block (2 prefix + 4 header), and 0x12
            // is the device descriptor's 18-byte bLength. The configuration block's header starts
            // at 24 = 6 + 18, with its data at 28.
            Assert.Equal(0x12, Image[6]);
            Assert.Equal(0x09, Image[24 + 4]);

            // finally restores the flag even when an assert fails, so later tests get the
            // serialized image again.
            Program.NotSerialized = true;
            try
            {
                byte[] Unserialized = Desc.GetDescriptorsData();
                byte[] Strings = Desc.GetStringDescriptors().ToArray();
                Assert.Equal(4 + 40 + 48, Strings.Length);
                // Dropping the 16-character serial removes one string descriptor of 2 + 16 * 2 =
                // 34 bytes.
                Assert.Equal(Image.Length - 34, Unserialized.Length);
                // The string block now starts at 37: prefix 2, device block 4 + 18, configuration
                // block 4 + 9.
                Assert.Equal(Unserialized.Length, CheckBlock(Unserialized, 2 + 4 + 18 + 4 + 9, 0x03, Strings));
            }
            finally
            {
                Program.NotSerialized = false;
            }
        }

        [Fact]
        public void Image2136_IsOneChecksummedHubBlock_AndImage3210IsItsFixedBlock()
        {
            byte[] Image = Program.Desc_2136.GetDescriptorsData();

            Assert.Equal(new byte[] { 0x36, 0x21 }, Image.Take(2).ToArray());
            // One hub block: 2 + 4 + 9 = 15 bytes in all.
            Assert.Equal(15, CheckBlock(Image, 2, 0x01,
                new byte[] { 0x81, 0x51, 0x04, 0x36, 0x21, 0x36, 0x21, 0x32, 0x64 }));

            var Desc3210 = new Descriptors_3210();
            byte[] Image3210 = Desc3210.GetDescriptorsData();
            // Overwriting a byte of the returned array leaves the next call's result unchanged, so
            // each call builds a fresh array.
            Image3210[0] = 0;
            Assert.Equal(new byte[] { 0x36, 0x21, 0x02, 0x04, 0, 0, 0, 0, 0, 0 }, Desc3210.GetDescriptorsData());
        }
    }
}
