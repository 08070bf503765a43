/*
 * Supplies a fixed firmware version pair and a fixed ten-byte descriptor block.
 */
namespace TUSB3x10_EEPROM_Burner
{
    public class Descriptors_3210
    {
        public byte[] FwVer = { 0x10, 0x10 };
        public Descriptors_3210()
        {
        }

        public byte[] GetDescriptorsData()
        {
            // A new array is built on each call.
            byte[] DescriptorsData 	= { 0x36,0x21,0x02,0x04,0,0,0,0,0,0 };
            return DescriptorsData;
        }
    }
}
