/*
 * Gathers facts about the local machine: a coarse Windows version from Environment.OSVersion, the
 * addresses, masks and gateways of Ethernet and Wireless80211 adapters, and the names of COM
 * ports. On NT 5 and later, port lookup goes through SetupAPI P/Invoke calls and the ComDB
 * registry bitmap; on other systems it uses SerialPort.GetPortNames. All port routines append into
 * one static list, _ports. The two public port methods clear it first, fill it from one or more
 * sources that skip names already present, sort it by number and return that same list. Both port
 * methods return null on Unix.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Runtime.InteropServices; // DLLImport

namespace SerialServerManager
{
    /// <summary>
    /// The operating systems GetComputerOSVersion tells apart.
    /// </summary>
    public enum OSVersion
    {
        Windows98,
        WindowsME,
        WindowsNT,
        Windows2000,
        WindowsXP,
        Windows2003,
        WindowsVista,
        Other
    }

    class ComputerInfo
    {
        /// <summary>
        /// A value type, so copying it copies the name and the references to the two collections,
        /// not the collections themselves. IpAndMaskCollection maps each address string to its IPv4
        /// mask string, or to an empty string when there is none.
        /// </summary>
        public struct AdapterInformation
        {
            public string adapterName;
            public Dictionary<string, string> IpAndMaskCollection;
            public List<string> GatewaysCollection;
        } 
        
        #region Vars to find all installed ports

        // SetupDiGetClassDevs function 
        //  Returns a handle to a device information set that contains requested device
        //  information elements for a local computer.
        [DllImport("setupapi.dll", SetLastError = true)]
        static extern unsafe IntPtr SetupDiGetClassDevs
        (
            ref Guid lpGuid,
            Int32* Enumerator,
            Int32* hwndParent,
            ClassDevsFlags Flags
        );


        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        /// <summary>
        /// Returns nonzero while Index names a device in the set and zero once Index runs past the
        /// last one, which is what ends the loop in InfoSetupAPI.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern int SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, int Index, ref SP_DEVINFO_DATA DeviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern unsafe Int32 SetupDiGetDeviceRegistryProperty(
                IntPtr DeviceInfoSet,
                ref SP_DEVINFO_DATA DeviceInfoData,
                RegPropertyType Property,
                Int32* PropertyRegDataType,
                ref DATA_BUFFER PropertyBuffer,
                Int32 PropertyBufferSize,
                ref Int32 RequiredSize
        );

        /// <summary>
        /// InfoSetupAPI uses DIGCF_PRESENT or no flag at all; with no flag the set also holds
        /// installed devices that are not attached.
        /// </summary>
        [Flags]
        enum ClassDevsFlags
        {
            DIGCF_DEFAULT = 0x00000001, // only valid with DIGCF_DEVICEINTERFACE
            DIGCF_PRESENT = 0x00000002,
            DIGCF_ALLCLASSES = 0x00000004,
            DIGCF_PROFILE = 0x00000008,
            DIGCF_DEVICEINTERFACE = 0x00000010
        }

        /// <summary>
        /// Marshaled as an inline string of 1024 characters, the same figure GetRegistryProperty
        /// passes as the buffer size; the marshaler turns the returned characters up to the first
        /// null into Buffer.
        /// </summary>
        struct DATA_BUFFER
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string Buffer;
        }

        enum RegPropertyType
        {
            SPDRP_DEVICEDESC = 0,
            SPDRP_HARDWAREID = 1,
            SPDRP_COMPATIBLEIDS = 2,
            SPDRP_UNUSED0 = 3,
            SPDRP_SERVICE = 4,
            SPDRP_UNUSED1 = 5,
            SPDRP_UNUSED2 = 6,
            SPDRP_CLASS = 7,
            SPDRP_CLASSGUID = 8,
            SPDRP_DRIVER = 9,
            SPDRP_CONFIGFLAGS = 10,
            SPDRP_MFG = 11,
            SPDRP_FRIENDLYNAME = 12,
            SPDRP_LOCATION_INFORMATION = 13,
            SPDRP_PHYSICAL_DEVICE_OBJECT_NAME = 14,
            SPDRP_CAPABILITIES = 15,
            SPDRP_UI_NUMBER = 16,
            SPDRP_UPPERFILTERS = 17,
            SPDRP_LOWERFILTERS = 18,
            SPDRP_BUSTYPEGUID = 19,
            SPDRP_LEGACYBUSTYPE = 20,
            SPDRP_BUSNUMBER = 21,
            SPDRP_ENUMERATOR_NAME = 22,
            SPDRP_SECURITY = 23,
            SPDRP_SECURITY_SDS = 24,
            SPDRP_DEVTYPE = 25,
            SPDRP_EXCLUSIVE = 26,
            SPDRP_CHARACTERISTICS = 27,
            SPDRP_ADDRESS = 28,
            SPDRP_UI_NUMBER_DESC_FORMAT = 30,
            SPDRP_MAXIMUM_PROPERTY = 31
        }

        /// <summary>
        /// Sequential layout so the fields line up with the native structure; cbSize must hold
        /// Marshal.SizeOf of this struct before SetupDiEnumDeviceInfo reads it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SP_DEVINFO_DATA
        {
            public int cbSize;
            public Guid ClassGuid;
            public int DevInst;
            public IntPtr Reserved;
        }
        #endregion

        /// <summary>
        /// Maps major and minor numbers to an OSVersion. For example, 5.1 gives WindowsXP and 4.90
        /// gives WindowsME, while anything unmatched, such as major 10, gives Other.
        /// </summary>
        public static OSVersion GetComputerOSVersion()
        {
            int nVer = Environment.OSVersion.Version.Major;

            //Caution! Windows Platform constants
            switch (nVer)
            {
                case 4:
                    int nVerMinor = Environment.OSVersion.Version.Minor;
                    switch (nVerMinor)
                    {
                        case 10:
                            return OSVersion.Windows98;
                        case 90:
                            return OSVersion.WindowsME;

                        // 4.0 counts as WindowsNT only on the Win32NT platform; a 4.0 report from
                        // any other platform gives Other.
                        case 0:
                            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                                return OSVersion.WindowsNT;
                            else
                                return OSVersion.Other;
                            
                        default:
                            return OSVersion.Other;
                    }

                case 5:
                    switch (Environment.OSVersion.Version.Minor)
                    {
                        case 2:
                            return OSVersion.Windows2003;
                        case 1:
                            return OSVersion.WindowsXP;
                        case 0:
                            return OSVersion.Windows2000;
                        default:
                            return OSVersion.Other;
                    }

                // Every 6.x, for example 6.1 or 6.3, gives WindowsVista because the minor number
                // is not checked here.
                case 6:
                    return OSVersion.WindowsVista;
                    
                default:
                    return OSVersion.Other;
            }
        }

        /// <summary>
        /// Builds one AdapterInformation per Ethernet or Wireless80211 interface, whatever its
        /// operational status. Other interface types are skipped, and an empty list comes back when
        /// none match.
        /// </summary>
        public static List<AdapterInformation> GetAdaptersInformation()
        {
            List<AdapterInformation> adaptersInfoList = new List<AdapterInformation>();
            
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface adapter in adapters)
            {
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                    || adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    AdapterInformation adapterInfo = new AdapterInformation();
                    adapterInfo.adapterName = adapter.Name;

                    IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                    UnicastIPAddressInformationCollection UnicastIPInfoCol = adapterProperties.UnicastAddresses;

                   Dictionary<string, string> IpAndMaskCollection = new Dictionary<string,string>();
                    foreach (UnicastIPAddressInformation UniCast in UnicastIPInfoCol)
                    {
                        // Add throws on a duplicate address key; the empty catch drops only that
                        // entry, so the first mask seen for an address is kept.
                        try
                        {
                            if (UniCast.IPv4Mask != null)
                            {
                                IpAndMaskCollection.Add(UniCast.Address.ToString(), UniCast.IPv4Mask.ToString());
                            }
                            else
                            {
                                // Addresses with no IPv4 mask still get an entry, mapped to an
                                // empty string.
                                IpAndMaskCollection.Add(UniCast.Address.ToString(), "");
                            }
                            
                        }
                        catch { }
                    }

                    List<string> gatewaysCollection = new List<string>();

                    GatewayIPAddressInformationCollection gateways = adapterProperties.GatewayAddresses;
                    foreach(GatewayIPAddressInformation gateway in gateways)
                    {
                        gatewaysCollection.Add(gateway.Address.ToString());
                    }

                    adapterInfo.IpAndMaskCollection = IpAndMaskCollection;
                    adapterInfo.GatewaysCollection = gatewaysCollection;

                    adaptersInfoList.Add(adapterInfo);
                }
            }

            return adaptersInfoList;
        }

        /// <summary>
        /// Shared by every port method. A caller's list is this same object, so the next port call
        /// clears and refills what an earlier caller holds.
        /// </summary>
        private static List<string> _ports = new List<string>();

        /// <summary>
        /// On NT 5 and later this lists only ports of devices attached now, read through SetupAPI
        /// with DIGCF_PRESENT; other systems fall back to SerialPort.GetPortNames.
        /// </summary>
        public static List<string> GetPresentedComPorts()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Trace.Fail("Unix platform does not support");
                return null;
            }

            // Clearing must come first, since InfoSetupAPI only appends to _ports and skips names
            // already there.
            _ports.Clear();

            if (Environment.OSVersion.Platform == PlatformID.Win32NT
                    && Environment.OSVersion.Version.Major >= 5)
            {
                InfoSetupAPI(false);
            }
            else
            {
                foreach (string port in System.IO.Ports.SerialPort.GetPortNames())
                {
                    if (port.Contains("COM") && !_ports.Contains(port))
                    {
                        _ports.Add(port);
                    }
                }
            }
            // Sorts by port number rather than by text, so COM2 comes before COM10.
            _ports.Sort(IntComperison);
            return _ports;
        }

        /* 1. SetupAPI strategy */
        /* 2. Additional SetupAPI strategy */
        /* 3. Registry strategy */
        public static List<string> GetComPorts()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Trace.Fail("Unix platform does not support");
                return null;
            }

            _ports.Clear();

            if (Environment.OSVersion.Platform == PlatformID.Win32NT
                    && Environment.OSVersion.Version.Major >= 5)
            {
                // Merges three sources in this order: attached devices, then every installed
                // device of the class including absent ones, then the ComDB bitmap. Each source
                // skips names already in _ports, so the union holds each port once.
                InfoSetupAPI(false);
                InfoSetupAPI(true);
                InfoReg();
            }
            else
            {
                foreach (string port in System.IO.Ports.SerialPort.GetPortNames())
                {
                    if (port.Contains("COM") && !_ports.Contains(port))
                    {
                        _ports.Add(port);
                    }
                }
            }

            _ports.Sort(IntComperison);
            return _ports;
        }

        /// <summary>
        /// Enumerates the device set for the class GUID below and pulls COM names out of each
        /// device's friendly name, appending new ones to _ports. The list it returns is _ports
        /// itself.
        /// </summary>
        private static List<string> InfoSetupAPI(bool isShowAllInstalled)
        {
            ClassDevsFlags flags;
            Guid tmpGuid = new Guid("{4D36E978-E325-11CE-BFC1-08002BE10318}");
            if (isShowAllInstalled)
            {
                flags = 0;
            }
            else
            {
                flags = ClassDevsFlags.DIGCF_PRESENT;
            }

            IntPtr hComPortDevInfo;

            unsafe
            {
                hComPortDevInfo = SetupDiGetClassDevs(ref tmpGuid, null, null, flags);
            }
             


            // Starting at -1 lets the loop run the first time; it stops after the first index for
            // which SetupDiEnumDeviceInfo returns zero.
            int iRet = -1;
            int iDevice = 0;

            while (iRet != 0)
            {
                SP_DEVINFO_DATA adapterInfo = new SP_DEVINFO_DATA();
                // Each fresh struct needs cbSize set before the enumeration call reads it.
                adapterInfo.cbSize = Marshal.SizeOf(adapterInfo);

                iRet = SetupDiEnumDeviceInfo(hComPortDevInfo, iDevice, ref adapterInfo);

                if (iRet != 0)
                {
                    unsafe
                    {
                        string strName = GetRegistryProperty(hComPortDevInfo, ref adapterInfo,
                                              RegPropertyType.SPDRP_FRIENDLYNAME);
                        if (strName.Contains("COM"))
                        {
                            // The pattern also matches a bare COM with no digits, and IgnoreCase
                            // lets it match Com inside ordinary words; the length check below
                            // keeps only matches with at least one digit. For a friendly name
                            // ending in (COM7), the match COM7 has length 4 and is added.
                            MatchCollection matches = Regex.Matches(strName, @"COM\d*", RegexOptions.IgnoreCase);
                            if (matches.Count > 0)
                            {
                                foreach (Match match in matches)
                                {
                                    if (match.Length > 3 && !_ports.Contains(match.Value))
                                    {
                                        _ports.Add(match.Value);
                                    }
                                }
                            }
                        }
                    }
                }
                iDevice++;
            }
            // The device information set is released once every device has been read.
            SetupDiDestroyDeviceInfoList(hComPortDevInfo);
            return _ports;
        }

        /// <summary>
        /// Reads one property into a fresh 1024-character buffer and returns the text the call left
        /// in it.
        /// </summary>
        private static unsafe string GetRegistryProperty(IntPtr hDevInfo,
                                                         ref SP_DEVINFO_DATA DeviceInfoData,
                                                         RegPropertyType Property)
        {
            Int32 iRequiredSize = 0;
            DATA_BUFFER stringBuffer = new DATA_BUFFER();

            SetupDiGetDeviceRegistryProperty(hDevInfo, ref DeviceInfoData, Property, null,
                                             ref stringBuffer, 1024, ref iRequiredSize);
            return stringBuffer.Buffer;
        }

        /// <summary>
        /// Reads the ComDB binary value as a bitmap and adds one COM name per set bit, skipping
        /// names already in _ports.
        /// </summary>
        private static List<string> InfoReg()
        {
            RegistryKey rk = Registry.LocalMachine;
            rk = rk.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\COM Name Arbiter");
            byte[] byteBufferOut = (byte[])rk.GetValue("ComDB");
            rk.Close();

            if (byteBufferOut != null)
            {
                for (uint x = 0; x < byteBufferOut.Length; x++)
                {
                    for (uint y = 0; y < 8; y++)
                    {
                        if ((byteBufferOut[x] & 1 << (int)y) != 0)
                        {
                            // Bit y of byte x gives port 8*x+y+1. Bits 0 and 2 of byte 0 give COM1
                            // and COM3, and bit 2 of byte 1 gives COM11.
                            string port = String.Format("COM{0}", 8 * x + y + 1);
                            if (port.Contains("COM") && !_ports.Contains(port))
                            {
                                _ports.Add(port);
                            }
                        }
                    }
                }
            }
            return _ports;
        }

        /// <summary>
        /// Orders names by the number after COM, so COM2 sorts before COM10 where a text comparison
        /// would put COM10 first. Every name must be COM followed by digits, because
        /// Convert.ToInt32 throws on anything else.
        /// </summary>
        private static int IntComperison(string x, string y)
        {
            int xVal = Convert.ToInt32(x.Replace("COM", ""));
            int yVal = Convert.ToInt32(y.Replace("COM", ""));
            if (xVal == yVal)
            {
                return 0;
            }
            else if (xVal < yVal)
            {
                return -1;
            }
            return 1;
        }
    }
}
