using System;
using System.Collections.Generic;
using System.Linq;
using TUSB3x10_EEPROM_Burner;
using Xunit;

namespace TUSB3x10_EEPROM_Burner.Tests
{
    public class Bin2HexTests
    {
        private static List<byte> Bytes(int Count)
        {
            return Enumerable.Range(0, Count).Select(i => (byte)i).ToList();
        }

        [Theory]
        [InlineData((int)Bin2Hex.IhexType.I8HEX, 8)]
        [InlineData((int)Bin2Hex.IhexType.I16HEX, 16)]
        [InlineData((int)Bin2Hex.IhexType.I32HEX, 32)]
        public void FullAndTailRecords_HaveTheTypesSizeAddressesAndChecksums(int Type, int RecordSize)
        {
            var Data = Bytes(40);
            List<string> Hex = new Bin2Hex(Data, (Bin2Hex.IhexType)Type).HexData;

            Assert.Equal(":00000001FF", Hex.Last());
            Assert.Equal((40 + RecordSize - 1) / RecordSize + 1, Hex.Count);
            int Address = 0;
            foreach (string Record in Hex.Take(Hex.Count - 1))
            {
                byte[] Fields = Enumerable.Range(0, (Record.Length - 1) / 2)
                    .Select(i => Convert.ToByte(Record.Substring(1 + 2 * i, 2), 16)).ToArray();
                int Count = Math.Min(RecordSize, 40 - Address);
                Assert.Equal(Count, Fields[0]);
                Assert.Equal(Address, Fields[1] << 8 | Fields[2]);
                Assert.Equal(0, Fields[3]);
                Assert.Equal(Data.GetRange(Address, Count), Fields.Skip(4).Take(Count));
                Assert.Equal(0, (byte)Fields.Sum(b => b));
                Address += Count;
            }
            Assert.Equal(40, Address);
        }

        [Fact]
        public void KnownRecord_AndEmptyInputGivesOnlyTheEndRecord()
        {
            Assert.Equal(":10000000000102030405060708090A0B0C0D0E0F78", new Bin2Hex(Bytes(16), Bin2Hex.IhexType.I16HEX).HexData[0]);
            Assert.Equal(new[] { ":00000001FF" }, new Bin2Hex(new List<byte>(), Bin2Hex.IhexType.I16HEX).HexData);
        }
    }
}
