namespace TUSB3x10_EEPROM_Burner
{
    /// <summary>
    /// Plain record filled field by field by DeviceCollection. The fields are public so the
    /// collection can set them directly.
    /// </summary>
    public class Device
    {
        #region Class Members

        public string _path;
        public string _description;
        public string _class;
        public string _classGuid;
        public string _parentPath;
        public string _friendlyName;
        public string _friendlyPath;
        public string _driverKey;
        public int _index;

        #endregion
        

        #region Public Properties

        /// <summary>
        /// Returns the devices path within the devices parent path
        /// </summary>
        public string Path
        {
            // The interface path taken from SetupDiGetDeviceInterfaceDetail, not a location under
            // ParentPath.
            get { return _path; }
        }

        /// <summary>
        /// Returns the devices "Description" field as seen in device manager
        /// </summary>
        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Returns the devices Class e.g. USB
        /// </summary>
        public string Class
        {
            get { return _class; }
        }

        /// <summary>
        /// Returns the class GUID of the device
        /// </summary>
        public string ClassGuid
        {
            get { return _classGuid; }
        }

        /// <summary>
        /// Returns the the device path of its parent
        /// </summary>
        public string ParentPath
        {
            // An instance ID, not an interface path. Which ancestor it names depends on the
            // ParentLevel given to the collection.
            get {return _parentPath; }
        }

        /// <summary>
        /// Returns the Devices friendly name
        /// </summary>
        public string FriendlyName
        {
            get { return _friendlyName; }
        }

        /// <summary>
        /// Returns the driver key value of the device
        /// </summary>
        public string DriverKey
        {
            get { return _driverKey; }
        }

        #endregion
    }
}
