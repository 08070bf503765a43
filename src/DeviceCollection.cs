using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace TUSB3x10_EEPROM_Burner
{
    /// <summary>
    /// Enumerates present devices that expose the given interface GUID and records their paths,
    /// instance IDs and registry properties. All work happens in the constructor, so the list is
    /// complete once construction returns.
    /// </summary>
    public class DeviceCollection
    {
        #region Class Members

        private List<Device> _devicesList;
        private Guid _guid;
        private DeviceAccess.ParentLevel _parentLevel;
        /// <summary>
        /// Stays open after construction because GetProperty queries it, and every Device was read
        /// from this set.
        /// </summary>
        private IntPtr _deviceInfoSet;

        #endregion

        #region Public methods

        /// <summary>
        /// Constructs a collection of devices that have a given device interface GUID
        /// </summary>
        /// <param name="ClassGuid">Device interface GUID</param>
        /// <param name="ParentLevel">How many levels up the device tree the parent path is taken from</param>
        public DeviceCollection(Guid ClassGuid, DeviceAccess.ParentLevel ParentLevel)
        {
            int iSize = 0;
            IntPtr DeviceInterfaceDetailData = IntPtr.Zero;

            bool bSucceeded = false;
            int devIndex = 0;

            DeviceAccess.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData =
                new DeviceAccess.SP_DEVICE_INTERFACE_DATA();

            _guid = ClassGuid;

            _parentLevel = ParentLevel;

            _devicesList = new List<Device>();

            try
            {
                //Get an handle to a device information set for all devices matching 'guidToUsefor the system class. 
                _deviceInfoSet = DeviceAccess.SetupDiGetClassDevs
                    (ref _guid,								// Required Device Interface GUID
                    IntPtr.Zero,            // Not used
                    IntPtr.Zero,            // Not Used
                    DeviceAccess.DIGCF_DEVICEINTERFACE | DeviceAccess.DIGCF_PRESENT);// Search for devices registering support // and only present devices

                //----ENUMERATE DEVICE INTERFACES-----

                devIndex = 0;
                // SetupAPI rejects the structure unless cbSize matches its own layout, so it must
                // be set before the first enumeration call.
                DeviceInterfaceData.cbSize = Marshal.SizeOf(DeviceInterfaceData);


                // Ends at the first index where enumeration fails, which includes running past the
                // last interface. devIndex counts 0, 1, 2 and so on.
                do
                {
                    //Get a handle to the next device interface in the information set
                    bSucceeded = DeviceAccess.SetupDiEnumDeviceInterfaces(_deviceInfoSet, // An opaque pointer to the 				                                                // device information set
                        IntPtr.Zero,                                        // Not used
                        ref _guid,                                          // Interface Class field of the 											// DeviceinfoData field of the 											// SP_DEVINFO_DATA structure 												        
                        (int)devIndex,                                      // Zero based device interface to retrieve 
                        out DeviceInterfaceData); // Device interface data structure to be filled with requested information

                    if (!bSucceeded)
                    {
                        break;
                    }

                    devIndex++;

                    DeviceAccess.SP_DEVINFO_DATA info = new DeviceAccess.SP_DEVINFO_DATA();

                    info.cbSize = (uint)Marshal.SizeOf(info);

                    //Get the size of the device interface detail structure
                    //SetupDiGetDeviceInterfaceDetail = false when it fills DetailDate with the device path and returns error about the buffer passed to it is not large enough - expected
                    bSucceeded = DeviceAccess.SetupDiGetDeviceInterfaceDetail(
                        _deviceInfoSet,	                                    //Handle to info set from SetupDiGetClassDevs
                        ref DeviceInterfaceData,							//Device interface in question
                        IntPtr.Zero,                                        //Buffer to give the path
                        0,													//Size of the above
                        out iSize,											//returned size of the buffer
                        out info);						                    //will be filled with the items SP_DEVINFO_DATA 												         

                    // Read straight after the call so that no later platform call replaces the
                    // error code.
                    int error = Marshal.GetLastWin32Error();

                    // The sizing call has no buffer and is expected to fail with
                    // ERROR_INSUFFICIENT_BUFFER while setting iSize. Any other error aborts the
                    // whole enumeration.
                    if (!bSucceeded && error != DeviceAccess.ERROR_INSUFFICIENT_BUFFER)
                    {
                        throw new System.ComponentModel.Win32Exception(error);
                    }

                    //Allocate some memory for the buffer
                    DeviceInterfaceDetailData = Marshal.AllocHGlobal(iSize);

                    //The first 4 bytes of the block of memory pointed to by DeviceInterfaceDetailData 
                    //should hold a value equal to the size of a structure containing a device path and the size of a DWORD

                    //If running in 32 bit mode, size must be set to 4 + Size of TCHAR (2 for unicode and 1 for ascii)
                    Marshal.WriteInt32(DeviceInterfaceDetailData,
                        IntPtr.Size == 4 ? (4 + Marshal.SystemDefaultCharSize) : 8);

                    // A fresh structure with cbSize set again, so the second call gets a correctly
                    // sized SP_DEVINFO_DATA.
                    info = new DeviceAccess.SP_DEVINFO_DATA();

                    info.cbSize = (uint)Marshal.SizeOf(info);

                    //Get the device interface
                    bSucceeded = DeviceAccess.SetupDiGetDeviceInterfaceDetail(
                        _deviceInfoSet,                                     //Handle to info set from SetupDiGetClassDevs						                                            
                        ref DeviceInterfaceData,							//Device interface in question						                                            
                        DeviceInterfaceDetailData,							//Buffer to give the path						                                            
                        iSize,                                              //Size of the above						                                            
                        out iSize,                                       //returned size of the buffer						
                        out info);

                    // If the detail call fails, this interface is skipped and enumeration
                    // continues. The path text starts after the 4-byte cbSize field. cbSize holds
                    // the fixed header size, not iSize: 6 on 32-bit Unicode (4 + 2) and 8 on
                    // 64-bit, where the structure is padded.
                    if (bSucceeded)
                    {
                        //Get the path to the device.
                        IntPtr pDevicePath = new IntPtr(DeviceInterfaceDetailData.ToInt64() + 4);

                        Device dev = new Device();
                        dev._path = Marshal.PtrToStringAuto(pDevicePath);

                        // Get the device instance id of this device instance.
                        uint CurrentLevelUp;
                        uint TargetLevelUp = 0;

                        // TargetLevelUp stays 0 for any ParentLevel value not listed here.
                        switch (_parentLevel)
                        {
                            case DeviceAccess.ParentLevel.NoParent:
                                {//passing back current level
                                    TargetLevelUp = info.DevInst;
                                    break;
                                }
                            case DeviceAccess.ParentLevel.Parent:
                                {//passing back 1 level higher
                                    DeviceAccess.CM_Get_Parent(out TargetLevelUp, info.DevInst, 0);

                                    break;
                                }
                            case DeviceAccess.ParentLevel.Grandparent:
                                {//passing back 2 levels higher
                                    DeviceAccess.CM_Get_Parent(out CurrentLevelUp, info.DevInst, 0);
                                    DeviceAccess.CM_Get_Parent(out TargetLevelUp, CurrentLevelUp, 0);

                                    break;
                                }
                            case DeviceAccess.ParentLevel.GreatGrandparent:
                                {//passing back 3 levels higher
                                    DeviceAccess.CM_Get_Parent(out CurrentLevelUp, info.DevInst, 0);
                                    DeviceAccess.CM_Get_Parent(out uint Level2Up, CurrentLevelUp, 0);
                                    DeviceAccess.CM_Get_Parent(out TargetLevelUp, Level2Up, 0);
                                    break;
                                }
                        }

                        // One 4096-byte buffer serves both ID lookups. The device ID is copied
                        // into a managed string before the parent lookup overwrites the buffer, so
                        // these steps must keep this order.
                        uint bufferLength = 4096;
                        IntPtr pDeviceInstanceId = Marshal.AllocHGlobal((int)bufferLength);

                        // Get the actual device identification string.
                        DeviceAccess.CM_Get_Device_ID(info.DevInst, pDeviceInstanceId, bufferLength, 0);

                        // Holds this device's own instance ID, whatever ParentLevel is.
                        dev._friendlyPath = Marshal.PtrToStringAuto(pDeviceInstanceId);

                        DeviceAccess.CM_Get_Device_ID(TargetLevelUp, pDeviceInstanceId, bufferLength, 0);

                        // Instance ID of the ancestor picked by ParentLevel. With NoParent it
                        // equals _friendlyPath.
                        dev._parentPath = Marshal.PtrToStringAuto(pDeviceInstanceId);
                        Marshal.FreeHGlobal(pDeviceInstanceId);

                        //get the device class information
                        dev._class = GetProperty(info, DeviceAccess.SPDRP_CLASS, null);
                        // Properties that cannot be read come back as null.
                        dev._friendlyName = GetProperty(info, DeviceAccess.SPDRP_FRIENDLYNAME, null);
                        dev._description = GetProperty(info, DeviceAccess.SPDRP_DEVICEDESC, null);
                        dev._driverKey = GetProperty(info, DeviceAccess.SPDRP_DRIVER, null);

                        // Records the interface GUID that was searched for, not the device's setup
                        // class.
                        dev._classGuid = _guid.ToString();

                        _devicesList.Add(dev);
                    }

                    Marshal.FreeHGlobal(DeviceInterfaceDetailData);

                } while (true);

             }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Retreives a single string value from the regestry for the given device information property
        /// </summary>
        /// <param name="devData">SP_DEVINFO_DATA Structure</param>
        /// <param name="property">SPDRP_* Value</param>
        /// <param name="defaultValue">Value returned when the property cannot be read</param>
        /// <returns>The property value, or defaultValue on failure</returns>
        internal string GetProperty(DeviceAccess.SP_DEVINFO_DATA devData, int property, string defaultValue)
        {
            int propType;
            int requiredSize;
            // A value that does not fit in 1024 bytes makes the call fail, and defaultValue is
            // returned.
            int bufferSize = 1024;

            IntPtr pszBuff = Marshal.AllocHGlobal(bufferSize);

            if (!DeviceAccess.SetupDiGetDeviceRegistryProperty(_deviceInfoSet, ref devData,
                property, out propType, pszBuff, bufferSize, out requiredSize))
            {
                Marshal.FreeHGlobal(pszBuff);
                return defaultValue;
            }

            string value = Marshal.PtrToStringAuto(pszBuff);
            Marshal.FreeHGlobal(pszBuff);
            return value;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// A List containing the collection of devices within this collection
        /// </summary>
        public List<Device> Devices
        {
            get
            {
                // Returns the live list, so changes made by callers alter this collection.
                return _devicesList;
            }
        }
        #endregion
    }
}
