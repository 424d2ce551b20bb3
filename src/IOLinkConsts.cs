using System.Runtime.InteropServices;

namespace CWIoLinkCommunication
{
    /// <summary>
    /// IOLinkConsts.
    /// </summary>
    [ComVisible(false)]
    public class IOLinkConsts
    {
        /// <summary>
        /// Protocol ID
        /// </summary>
        public const string CPROTID_IOLINK = "2C4CD8B8-D509-4ECB-94A7-019F12569C8B";
        /// <summary>
        /// Protocol name
        /// </summary>
        public const string CPROTNAME_IOLINK = "IO-LINK";
        /// <summary>
        /// index
        /// </summary>
        public const ushort CINDEX_STANDARD = 0x00;
        //
        /// <summary>
        /// vendorID1
        /// </summary>
        public const byte CSUBINDEX_VENDOR_ID1 = 7;
        /// <summary>
        /// vendorID2
        /// </summary>
        public const byte CSUBINDEX_VENDOR_ID2 = 8;
        /// <summary>
        /// DeviceID1
        /// </summary>
        public const byte CSUBINDEX_DEVICE_ID1 = 9;
        /// <summary>
        /// DeviceID2
        /// </summary>
        public const byte CSUBINDEX_DEVICE_ID2 = 10;
        /// <summary>
        /// DeviceID3
        /// </summary>
        public const byte CSUBINDEX_DEVICE_ID3 = 11;
        //
        /// <summary>
        /// Defines a message which device is not compatible.
        /// </summary>
        public const string CMSG_DEVICENOTCOMPATIBLE = "MsgDeviceNotCompatible";
    }
}
