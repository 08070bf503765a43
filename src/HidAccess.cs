/*
 * Declares Windows hid.dll functions for P/Invoke, along with the native HIDD_ATTRIBUTES and
 * HIDP_CAPS layouts and the report-type constants they use. Every import sets SetLastError, so
 * after a call fails the Win32 error code can be read with Marshal.GetLastWin32Error. Preparsed
 * data from HidD_GetPreparsedData feeds HidP_GetCaps and HidP_GetValueCaps and must then be
 * released with HidD_FreePreparsedData. GetHidGuid is the only helper.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace TUSB3x10_EEPROM_Burner
{
    public class HidAccess
    {
        #region DLL Method Declarations
        // API declarations.
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_FlushQueue(SafeFileHandle HidDeviceObject);

        /// <summary>
        /// Releases the buffer HidD_GetPreparsedData allocated; the pointer must not be used
        /// afterwards.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_FreePreparsedData(IntPtr PreparsedData);

        /// <summary>
        /// Attributes.Size must hold the structure's size before the call, or the call fails.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_GetAttributes(SafeFileHandle HidDeviceObject, out HIDD_ATTRIBUTES Attributes);

        /// <summary>
        /// The first buffer byte carries the report ID, and the length should match
        /// FeatureReportByteLength from HIDP_CAPS.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_GetFeature(SafeFileHandle HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_GetInputReport(SafeFileHandle HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern void HidD_GetHidGuid(out Guid HidGuid);

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_GetNumInputBuffers(SafeFileHandle HidDeviceObject, out int NumberBuffers);

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_GetPreparsedData(SafeFileHandle HidDeviceObject, ref IntPtr PreparsedData);

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_SetFeature(SafeFileHandle HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_SetNumInputBuffers(SafeFileHandle HidDeviceObject, int NumberBuffers);

        [DllImport("hid.dll", SetLastError = true)]
        internal static extern bool HidD_SetOutputReport(SafeFileHandle HidDeviceObject, byte[] lpReportBuffer, int ReportBufferLength);

        /// <summary>
        /// Returns an NTSTATUS code rather than a bool, so success is not tested against true.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern int HidP_GetCaps(IntPtr PreparsedData, ref HIDP_CAPS Capabilities);


        /// <summary>
        /// ReportType takes HidP_Input, HidP_Output or HidP_Feature; ValueCapsLength goes in as the
        /// capacity and comes back as the number filled.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        internal static extern int HidP_GetValueCaps(int ReportType, byte[] ValueCaps, ref int ValueCapsLength, IntPtr PreparsedData);

        #endregion

        #region Other API declarations

        [StructLayout(LayoutKind.Sequential)]
        public struct HIDD_ATTRIBUTES
        {
            internal int Size;
            internal ushort VendorID;
            internal ushort ProductID;
            internal short VersionNumber;
        }
        // Constants for HidP_GetCaps and HidP_GetValue
        internal const short HidP_Input = 0;
        internal const short HidP_Output = 1;
        internal const short HidP_Feature = 2;

        /// <summary>
        /// Field order and sizes must match the native structure, which HidP_GetCaps fills in
        /// place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct HIDP_CAPS
        {
            internal Int16 Usage;
            internal Int16 UsagePage;
            internal Int16 InputReportByteLength;
            internal Int16 OutputReportByteLength;
            internal Int16 FeatureReportByteLength;
            /// <summary>
            /// Seventeen reserved 16-bit words keep the later counts at their native offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            internal Int16[] Reserved;
            internal Int16 NumberLinkCollectionNodes;
            internal Int16 NumberInputButtonCaps;
            internal Int16 NumberInputValueCaps;
            internal Int16 NumberInputDataIndices;
            internal Int16 NumberOutputButtonCaps;
            internal Int16 NumberOutputValueCaps;
            internal Int16 NumberOutputDataIndices;
            internal Int16 NumberFeatureButtonCaps;
            internal Int16 NumberFeatureValueCaps;
            internal Int16 NumberFeatureDataIndices;
        }

        #endregion

        public enum HID_TransferTypes
        {
            ControlTransfer,
            InterruptTransfer
        }

        #region My functions
        /// <summary>
        /// Returns the device interface class GUID that Windows assigns to HID devices.
        /// </summary>
        public static Guid GetHidGuid()
        {
            Guid Interface_class_guid;
            HidD_GetHidGuid(out Interface_class_guid);
            return Interface_class_guid;
        }
        #endregion
    }
}
