using System;
using System.Runtime.InteropServices;

namespace ForceCom
{
    /// <summary>
    /// The settings that SetAutoConfig writes into a panel, marshalled from the host. Texts are zero-terminated ASCII in
    /// fixed buffers; the fields follow the order in which AutoConfig.SetAutoConfig copies them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AUTOCONFIG
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] szRemoteCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] szInstallerCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] szCMSName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
        public byte[] szFirstCMSAddress;
        public UInt16 wFirstCMSPort;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
        public byte[] szSecondCMSAddress;
        public UInt16 wSecondCMSPort;
        /// <summary>in seconds</summary>
        public UInt16 wCellularIdleInterval;
        /// <summary>in seconds</summary>
        public UInt16 wEthernetIdleInterval;
        public byte bCellularAutoTestInterval;
        public byte bEthernetAutoTestInterval;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] szInfoFolder;

        public AUTOCONFIG()
        {
            szRemoteCode = new byte[17];
            szInstallerCode = new byte[17];
            szCMSName = new byte[21];
            szFirstCMSAddress = new byte[49];
            szSecondCMSAddress = new byte[49];
            szInfoFolder = new byte[256];
        }
    }
}
