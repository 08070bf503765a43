/*
 * Narrows the HID interfaces found by the base enumeration to those whose feature report equals a
 * fixed three-byte value. The base constructor runs first, so Devices is already filled when each
 * entry is wrapped in Hid_3x10device and tested.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TUSB3x10_EEPROM_Burner
{
    public class Hid_3210collection : DeviceCollection
    {
        List<Hid_3x10device> _TUSB3x10devices;

        /// <summary>
        /// The array's length also serves as the required feature report length.
        /// </summary>
        byte[] TUSB3x10_FeatureReportValue = new byte[] { 0, 235, 50 };

        /// <summary>
        /// Initializes the fields of a new instance
        /// </summary>
        public Hid_3210collection(DeviceAccess.ParentLevel ParentLevel)
            : base(HidAccess.GetHidGuid(), ParentLevel)
        {
            _TUSB3x10devices = new List<Hid_3x10device>();

            Hid_3x10device TUSB3x10Device;

            foreach (Device dev in this.Devices)
            {
                TUSB3x10Device = new Hid_3x10device(dev);

                // A device is kept only when its reported feature length is exactly three and its
                // feature report matches this array byte for byte, in order.
                if (TUSB3x10Device.Capabilities.FeatureReportByteLength == TUSB3x10_FeatureReportValue.Length
                    && Enumerable.SequenceEqual(TUSB3x10Device.FeatureReport, TUSB3x10_FeatureReportValue))
                {
                    _TUSB3x10devices.Add(TUSB3x10Device);
                }
            }
        }

        /// <summary>
        /// The devices whose feature report matches the expected value
        /// </summary>
        public List<Hid_3x10device> TUSB3x10devices { get { return _TUSB3x10devices; } }
    }
}
