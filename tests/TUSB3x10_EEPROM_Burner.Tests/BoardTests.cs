/*
 * Exercises the board classes end to end. Each test enumerates HID devices into collections, takes
 * a board from TUSB3x10devices and calls its EEPROM, bus-speed and disconnect methods, then
 * enumerates again to check the result. The constructor replugs every device and resets
 * Program.TransferType, a static setting shared by all tests, so each test starts from the same
 * device list and transfer type whatever an earlier test left behind.
 */
using System.Linq;
using System.Runtime.InteropServices;
using TUSB3x10_EEPROM_Burner;
using Xunit;

namespace TUSB3x10_EEPROM_Burner.Tests
{
    /// <summary>
    /// Finding, burning, reading and controlling the boards through the collections and
    /// Hid_3x10device, as the main window uses them, against the stand-in in stubs/ (two TUSB3410
    /// boards, a keyboard, a TUSB3210 board).
    /// </summary>
    public class BoardTests
    {
        [DllImport("setupapi.dll")]
        private static extern void StubReplugAll();

        public BoardTests()
        {
            // xUnit builds a new BoardTests for every test, so this replug runs before each one
            // and undoes the disconnects and firmware switches an earlier test made.
            StubReplugAll();
            Program.TransferType = HidAccess.HID_TransferTypes.ControlTransfer;
        }

        /// <summary>
        /// Builds a new collection on each call, so the result reflects the current device list;
        /// indexing [0] throws when no TUSB3410 board is listed.
        /// </summary>
        private static Hid_3x10device First3410Board()
        {
            return new Hid_3410collection(DeviceAccess.ParentLevel.NoParent).TUSB3x10devices[0];
        }

        [Fact]
        public void Find_ListsEachTypesBoardsWithTheirFirmwareVersions()
        {
            var Boards3410 = new Hid_3410collection(DeviceAccess.ParentLevel.NoParent);
            var Boards3210 = new Hid_3210collection(DeviceAccess.ParentLevel.NoParent);

            // Devices counts four entries while TUSB3x10devices holds two boards, so the two lists
            // differ and board tests must index TUSB3x10devices.
            Assert.Equal(4, Boards3410.Devices.Count);
            Assert.Equal(new[] { "1.05", "1.10" }, Boards3410.TUSB3x10devices.Select(b => b.FirmwareVersion));
            // FeatureReport keeps the raw report bytes as returned, including the leading zero
            // byte.
            Assert.Equal(new byte[] { 0, 0x21, 0x34 }, Boards3410.TUSB3x10devices[1].FeatureReport);
            Assert.Equal(new[] { "2.03" }, Boards3210.TUSB3x10devices.Select(b => b.FirmwareVersion));
        }

        [Fact]
        public void ParentLevels_NameTheAncestorsInstanceIds_AndMissingPropertiesAreNull()
        {
            string[] Expected =
            {
                "HID\\VID_0451&PID_3410\\6&2B7C5D1&0&0000",
                "USB\\VID_0451&PID_3410\\5&1D0E4F2&0&1",
                "USB\\ROOT_HUB30\\4&2A5E1B8C&0&0",
                "PCI\\VEN_8086&DEV_A36D&SUBSYS_00000000&REV_10\\3&11583659&0&A0",
            };
            // Casts 0 to 3 to ParentLevel. At level 0 ParentPath is the device's own instance id,
            // and each further level climbs one ancestor, from the HID device to its USB device,
            // root hub and PCI controller, while _friendlyPath stays the HID id throughout.
            for (int Level = 0; Level < Expected.Length; Level++)
            {
                Device Dev = new DeviceCollection(HidAccess.GetHidGuid(), (DeviceAccess.ParentLevel)Level).Devices[0];
                Assert.Equal(Expected[0], Dev._friendlyPath);
                Assert.Equal(Expected[Level], Dev.ParentPath);
            }

            Device Keyboard = new DeviceCollection(HidAccess.GetHidGuid(), DeviceAccess.ParentLevel.NoParent).Devices[1];
            Assert.Equal("HID Keyboard Device", Keyboard.Description);
            Assert.Equal("HIDClass", Keyboard.Class);
            Assert.Null(Keyboard.FriendlyName);
            // Wrapping a device that is not a board gives an empty FeatureReport rather than an
            // exception.
            Assert.Empty(new Hid_3x10device(Keyboard).FeatureReport);
        }

        [Theory]
        [InlineData(HidAccess.HID_TransferTypes.ControlTransfer)]
        [InlineData(HidAccess.HID_TransferTypes.InterruptTransfer)]
        public void Burn_ThenReadBack_GivesTheTUSB3410Image(HidAccess.HID_TransferTypes TransferType)
        {
            // Overrides the ControlTransfer value the constructor set, so each data row burns and
            // reads with its own transfer type.
            Program.TransferType = TransferType;
            var Board = First3410Board();
            byte[] Image = Program.Desc_3410.GetDescriptorsData();
            byte[] Data = new byte[Image.Length];
            byte DataLen = 0;

            Assert.True(Image.Length > 2 * 62);
            // The length is cast to byte, so this call holds only while the image stays under 256
            // bytes; the 167-byte image fits.
            Assert.True(Board.WriteEEPROM(0xA0, 0, ref Image, (byte)Image.Length));
            Assert.True(Board.ReadEEPROM(0xA0, 0, ref Data, (byte)Image.Length, ref DataLen));
            // DataLen reports how many bytes were read; checking it and the whole array shows the
            // read neither stopped short nor changed a byte.
            Assert.Equal(Image.Length, DataLen);
            Assert.Equal(Image, Data);
        }

        [Fact]
        public void WrongI2CAddress_FailsBothWays()
        {
            var Board = First3410Board();
            byte[] Data = { 1, 2, 3 };
            byte DataLen = 0;

            // Only address 0xA0 reaches the EEPROM; with 0xA2 both calls return false and DataLen
            // is left at 0.
            Assert.False(Board.WriteEEPROM(0xA2, 0, ref Data, 3));
            Assert.False(Board.ReadEEPROM(0xA2, 0, ref Data, 3, ref DataLen));
            Assert.Equal(0, DataLen);
        }

        [Fact]
        public void BusSpeed_400kHzIsSent()
        {
            // Passing true requests the faster speed named in the test; the call returns whether
            // the request went through.
            Assert.True(First3410Board().set_BusSpeed(true));
        }

        [Fact]
        public void DisconnectAndForceFirmwareExecution_TakeTheBoardOffTheList()
        {
            var Board = First3410Board();
            byte[] Data = new byte[1];

            Assert.True(Board.DisconnectDevice());
            // The disconnected board's object still exists, but its writes now fail.
            Assert.False(Board.WriteEEPROM(0xA0, 0, ref Data, 1));
            var Left = new Hid_3410collection(DeviceAccess.ParentLevel.NoParent).TUSB3x10devices;
            // Re-enumerating lists only the board with firmware 1.10, so the disconnected first
            // board was the 1.05 one.
            Assert.Equal(new[] { "1.10" }, Left.Select(b => b.FirmwareVersion));

            // After ForceFirmwareExecution no TUSB3410 board is listed and the TUSB3210 list still
            // holds exactly one board.
            Assert.True(Left[0].ForceFirmwareExecution());
            Assert.Empty(new Hid_3410collection(DeviceAccess.ParentLevel.NoParent).TUSB3x10devices);
            Assert.Single(new Hid_3210collection(DeviceAccess.ParentLevel.NoParent).TUSB3x10devices);
        }
    }
}
