/*
 * Enumerates HID devices through the base collection, wraps each one in a Hid_3x10device, and
 * keeps only those whose feature report matches one of three fixed three-byte patterns. The
 * devices that match are exposed as TUSB3x10devices.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceAccess;

namespace TUSB3x10_EEPROM_Burner
{
    public class Hid_3410collection : DeviceCollection
    {
        public Hid_3410collection(DeviceAccess.ParentLevel ParentLevel) : base(HidAccess.GetHidGuid(), ParentLevel)
        {
            Supported_3410FeatureReports.Add(new byte[]{0, 0xEB, 0xEB});
            Supported_3410FeatureReports.Add(new byte[]{0, 1, 0xCA});
            Supported_3410FeatureReports.Add(new byte[]{0, 0x21, 0x34});
            _TUSB3x10devices = new List<Hid_3x10device>();
            foreach (var d in Devices)
            {
                var dev = new Hid_3x10device(d);
                // The three patterns differ from each other, so a device's feature report can
                // equal at most one of them and no device is added twice.
                foreach (var b in Supported_3410FeatureReports)
                {
                    if (dev.FeatureReport.SequenceEqual(b))
                    {
                        _TUSB3x10devices.Add(dev);
                    }
                }

            }
        }

        private readonly List<byte[]> Supported_3410FeatureReports = new List<byte[]>();
        private readonly List<Hid_3x10device> _TUSB3x10devices;
        public List<Hid_3x10device> TUSB3x10devices => _TUSB3x10devices;
    }
}
