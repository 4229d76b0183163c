using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

using Intel.SSR.Services.ProbeCPU;

namespace Intel.SSR.Services.HostInterface
{
    /// <summary>
    /// Host Interface Factory.
    /// </summary>
    public class HInterfaceFactory
    {
        /// <summary>
        /// Specify the supported ITP software types.
        /// </summary>
        public enum ITP_SOFTWARE_TYPE
        {
            ITP1        = 0,
            ITP2        = 1
        }

        #region Static Members
        
        /// Will contain the interface for last activated probe
        private static HostInterfaceType autoProbeDiscoveryType = HostInterfaceType.None;

        /// <summary>
        /// Static, so the probe obtained by the last GetProbeInterface call is shared by all
        /// callers.
        /// </summary>
        private static ProbeCPU.IProbeCPUInterface probeCPUInterface = null;
        private static ITP_SOFTWARE_TYPE itpSoftwareType = ITP_SOFTWARE_TYPE.ITP2;
        
        /// <summary>
        /// Property to get/set the supported list of Host Interface names.
        /// </summary>
        /// <value>Array of all access methods Names 'ACCESS_TYPE'</value>
        public static HostInterfaceInfo[] HostInterfaceInfoList { get; set; }

        /// <summary>
        /// Specify the ITP software type. 
        /// </summary>
        public static ITP_SOFTWARE_TYPE ITPSoftwareType 
        {
            get
            {
                return itpSoftwareType;
            }

            set
            {
                itpSoftwareType = value;
            }
        }
        #endregion

        static HInterfaceFactory()
        {
            // Runs once, before first use of the class, so the automatic detection loop always has
            // a list to walk.
            HostInterfaceInfoList = HostInterfaceInfo.GetHostInterfacesInfo();
        }

        #region Public methods

        /// <summary>
        /// Open the Host Device interface for the given device.
        /// </summary>
        /// <param name="interfaceNumber">Host Interface number</param>
        /// <returns>IHostInterface instance</returns>
        public static IHostInterface OpenInterface(HostInterfaceType interfaceNumber, String devID, byte bus, byte device, byte function, uint baseAddLow, uint baseAddHigh)
        {
            try
            {
                // Wraps the one device, with its bus, device and function, in a single-element
                // list.
                return OpenInterface((int)HostInterfaceType.Host,
                    new List<HostDevicesInformation>() {
                        new HostDevicesInformation(devID, baseAddLow, baseAddHigh, bus, device, function)}
                );
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Open the Host Device interface for the given device.
        /// </summary>
        /// <param name="interfaceNumber">Host Interface number</param>
        /// <returns>IHostInterface instance</returns>
        public static IHostInterface OpenInterface(HostInterfaceType interfaceNumber, String devID, uint baseAddLow, uint baseAddHigh)
        {
            try
            {
                List<HostDevicesInformation> deviceList = new List<HostDevicesInformation>();
               
                HostDevicesInformation device = new HostDevicesInformation();
                device.deviceID = devID;
                device.baseAddressLow = baseAddLow;
                device.baseAddressHigh = baseAddHigh;
                
                deviceList.Add(device);
                IHostInterface hostIF = OpenInterface((int)HostInterfaceType.Host, deviceList);
                return hostIF;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Open desired host interface by its array of access methods. AUTO OPEN ('NOT FIXED' by client).
        /// </summary>
        /// <param name="interfaceNumber">List of Host Interface numbers</param>
        /// <param name="special">List of extra parameters by corresspoding to Host IFs</param>
        /// <returns>IHostInterface instance</returns>
        public static IHostInterface OpenInterface(HostInterfaceType []interfaceNumber, Object[] special)
        {
            String _ifNameMessages = String.Empty;

            try
            {
                // If spesial array of params is null, so create for desired parameters of interfaces array.
                if (special == null)
                    special = new Object[interfaceNumber.Length]; 

                for (int i = 0; i < interfaceNumber.Length; i++)
                {
                    // HostIFname is indexed by the enum value. Every name tried is appended, so
                    // the final message lists all interfaces that failed.
                    _ifNameMessages += HostInterfaceName.HostIFname[(int)interfaceNumber[i]] + " ";

                    try
                    {
                        // If connection to certain interface was failed then just trying to open other one.
                        // Supplied array of interesting interfaces can contain various types of interfaces.
                        return OpenInterface((int)interfaceNumber[i], special[i]);
                    }
                    catch (Exception ex) { ex = null; /* Save for left messages cos couldn't open the interface.*/}
                }

                // If we here - so no one of desired type of host interfaces from supplied array was opened.
                throw new Exception(String.Format("Can not open {0} interface",_ifNameMessages));
            }
            catch (Exception ex) { throw ex; }
        }

        public static IHostInterface OpenProbeInterface()
        {
            HostInterfaceType autoDiscover = AutoProbeTypeDiscover();

            // Uses the cached or freshly discovered probe software. Any result other than XDP or
            // IPC ends in an exception, and discovery itself may also throw.
            if (autoDiscover == HostInterfaceType.XDP)
            {
                return HInterfaceFactory.OpenInterface(HostInterfaceType.XDP, (Object)null);
            }
            else if (autoDiscover == HostInterfaceType.IPC)
            {
                return HInterfaceFactory.OpenInterface(HostInterfaceType.IPC, (Object)null);
            }
            else throw new Exception("Cannot detect host interface XDP/LTB which configured on this host"); 
        }

        public static IProbeCPUInterface GetProbeInterface(Intel.SSR.Services.HostInterface.HostInterfaceType selectedHostInterface)
        {
            HostInterfaceType workingInterface;
            if (selectedHostInterface == Intel.SSR.Services.HostInterface.HostInterfaceType.Automatic)
            {
                try
                {
                    workingInterface = AutoProbeTypeDiscover();
                }
                catch (Exception ex) { throw ex; }

            }
            else
            {
                workingInterface = selectedHostInterface;
            }


            // For any type other than IPC or XDP, the static field keeps its value from the
            // previous call. That value, possibly null, is returned.
            if (workingInterface == Intel.SSR.Services.HostInterface.HostInterfaceType.IPC)
            {
                probeCPUInterface = ProbeCPUInterfaceControl.GetIpcProbe();
            }
            else if (workingInterface == Intel.SSR.Services.HostInterface.HostInterfaceType.XDP)
            {
                try
                {
                    // If the ITP probe cannot be obtained for XDP, the IPC probe is used instead,
                    // so callers may get an IPC probe after asking for XDP.
                    probeCPUInterface = ProbeCPUInterfaceControl.GetItpProbe();
                }
                catch
                {
                    probeCPUInterface = ProbeCPUInterfaceControl.GetIpcProbe();
                }
            }

            return probeCPUInterface;
        }
        
        /// <summary>
        /// Open desired host interface by its array of access methods. AUTO OPEN ('NOT FIXED' by client).
        /// </summary>
        /// <param name="interfaceNumber">List of Host Interface numbers</param>
        /// <returns>IHostInterface instance</returns>
        public static IHostInterface OpenInterface(params HostInterfaceType[] interfaceNumber)
        {
            String _ifNameMessages = String.Empty;

            try
            {
                for (int i = 0; i < interfaceNumber.Length; i++)
                {
                    _ifNameMessages += HostInterfaceName.HostIFname[(int)interfaceNumber[i]] + " ";

                    try
                    {
                        // If connection to certain interface was failed then just trying to open other one.
                        // Supplied array of interesting interfaces can contain various types of interfaces.
                        return OpenInterface((int)interfaceNumber[i], (Object)null);
                    }
                    catch (Exception ex) { ex = null; /* Save for left messages cos couldn't open the interface.*/}
                }

                // If we here - so no one of desired type of host interfaces from supplied array was opened.
                throw new Exception(String.Format("Can not open {0} interface", _ifNameMessages));
            }
            catch (Exception ex) { throw ex; }
        }


        /// <summary>
        /// Open desired Host Interface by its number ('FIXED' by client).
        /// </summary>
        /// <param name="interfaceNumber">Host Interface number</param>
        /// <param name="special">Extra parameter to be passed to Host Interface's Init()</param>
        /// <returns>IHostInterface instance</returns>
        public static IHostInterface OpenInterface(HostInterfaceType interfaceNumber, Object special)
        {
            try { return OpenInterface((int)interfaceNumber, special); }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Open new requested host interface
        /// If the current instance of host interface already has the same type,
        /// then just return it.
        /// </summary>
        /// <param name="prevHostInterface">Previous host interface.</param>
        /// <param name="newInterfaceType">New type of host interface.</param>
        /// <param name="special">Parameters for new host interface to instantiate.</param>
        /// <returns></returns>
        public static IHostInterface OpenInterface(IHostInterface prevHostInterface,
                        HostInterfaceType newInterfaceType,
                        Object special)
        {
            if (prevHostInterface == null)
            {
                return OpenInterface(newInterfaceType, special);
            }
            else if (prevHostInterface.GetInterfaceType() == newInterfaceType)
            {
                return prevHostInterface;
            }
            else
            {
                // The old interface is closed before the new one opens, so the two never stay open
                // together.
                CloseInterface(prevHostInterface);
                //return new hostInterface
                return OpenInterface(newInterfaceType, special);
            }
        }

        /// <summary>
        /// Open desired Host Interface by its number.
        /// </summary>
        /// <param name="interfaceNumber">Host Interface Number</param>
        /// <param name="special">Extra eparameter to by passed to Host Interface's Init()</param>
        /// <returns>Instance of Host Interface</returns>
        public static IHostInterface OpenInterface(int interfaceNumber, Object special)
        {
            IHostInterface hostInst = null;

            try
            {
                switch(interfaceNumber) 
                {
                    // No certainly defined Host Interface - automatic detection by IF order. ('NOT FIXED' by client).
                    case (int)HostInterfaceType.Automatic:            
                    
                        // Index 0 is skipped, so the first entry of HostInterfaceInfoList is never
                        // auto-detected. The list order sets the priority, and the first interface
                        // that opens wins.
                        for (int i = 1; i < HostInterfaceInfoList.Length; i++)
                        {
                            if (HostInterfaceInfoList[i].IsSupportsAutomaticDetection)
                            {
                                // AutoDetectionHostIF returns null for a type it does not handle
                                // or that fails to open, so the loop simply moves on to the next
                                // candidate.
                                hostInst = AutoDetectionHostIF(HostInterfaceInfoList[i].Number, special);
                                if (hostInst != null)
                                    break;
                            }
                            
                        }

                        // Reached only when no candidate opened. The instance returned above is
                        // already initialised, so this case returns here and skips the Init call
                        // at the end of the switch.
                        if (hostInst == null) throw (new Exception("The system can not detect connected host interface!"));
                        return hostInst;

                    // Defined (Ndrv) Host Interface type. ('FIXED' by client).
                    //2
                    case (int)HostInterfaceType.NC2282:                  
                        hostInst = new NetchipInterface();
                        break;

                    // Defined (Kfir) Host Interface type. ('FIXED' by client).
                    //1
                    case (int)HostInterfaceType.Kfir:
                        hostInst = new KfirCMVInterface();
                        break;
                        
                    // Defined (Dal 1) Host Interface type. ('FIXED' by client).
                    //4
                    case (int)HostInterfaceType.XDP:
                        hostInst = new DALInterface();
                        break;

                    //5
                    case (int)HostInterfaceType.Host:
                        hostInst = new HostDeviceInterface();
                        break;

                    // Defined (VICTHxx) Host Interface type. ('FIXED' by client). Not implemented
                    //3
                    case (int)HostInterfaceType.CLI:
                        throw new NotImplementedException("This interface is not implemented");

                    // Defined (FX3) Host Interface type. ('FIXED' by client).
                    //9
                    case (int)HostInterfaceType.FX3:
                        hostInst = new FX3Interface();
                        break;
                        
                    // Defined (USBOTG) Host Interface type. ('FIXED' by client).
                    //10
                    case (int)HostInterfaceType.USBOTG:
                        hostInst = new USBOTGInterface();
                        break;

                    //7
                    case (int)HostInterfaceType.HwApiInterface:
                        hostInst = new HwApiInterface();
                        break;

                    //6
                    case (int)HostInterfaceType.IPC:
                        // IPC is built with its own entry from the interface info table, unlike
                        // the other types, which take no constructor arguments.
                        hostInst = new IpcInterface(HostInterfaceInfo.GetHostInterfaceInfo(HostInterfaceType.IPC));                     
                        break;
                                               
                    // If requested host IF number is out of range of implemented ones.
                    default:                                 
                        throw new Exception("Requested wrong Host Interface number!");
                }

                // Init created interface
                if(hostInst != null)
                    hostInst.Init(interfaceNumber, special);
                
                return hostInst;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Trying to open all supported Host Interfaces automatically depending on defined by probe interface order.
        /// Constant HOST IF followong:
        ///      only those which should be used AUTOMATICALLY
        ///      those which physically can be detected and 
        ///      those which can be detected by SW
        /// </summary>
        /// <param name="interfaceNumber">Selected HOST IF</param>
        /// <param name="special">Extra parameter for Host Interface's Init()</param>
        /// <returns>IHostInterface instance</returns>
        private static IHostInterface AutoDetectionHostIF(int interfaceNumber, Object special)
        {
            IHostInterface _hostInst = null;

            try
            {
                // Only NDRV, CMV, IPC and XDP can be probed here. Any other number leaves
                // _hostInst null, skips Init and returns null.
                switch (interfaceNumber)
                {
                    // Probe based on Net Chip hardware. ('NOT FIXED' by client).
                    case (int)HostInterfaceType.NC2282:
                        _hostInst = new NetchipInterface();                    
                        break;

                    // Probe based on Kfir hardware. ('NOT FIXED' by client).
                    case (int)HostInterfaceType.Kfir:
                        _hostInst = new KfirCMVInterface();              
                        break;

                    // Probe based on IPC. ('NOT FIXED' by client).
                    case (int)HostInterfaceType.IPC:                    
                        _hostInst = new IpcInterface(HostInterfaceInfo.GetHostInterfaceInfo(HostInterfaceType.IPC));                   
                        break;

                    case (int)HostInterfaceType.XDP:
                        _hostInst = new DALInterface();
                        break;
                }
                
                // Init created host Interface
                if (_hostInst != null)
                   _hostInst.Init(interfaceNumber, special);

                // Any failure in the constructor or in Init yields null, not an exception. The
                // automatic loop relies on this to try the next type.
                return _hostInst;
            }
            catch (Exception ex) { ex = null; return null; }
        }

        /// <summary>
        /// Close Host Interface
        /// </summary>
        /// <param name="hif">Instance of Host Interface' object that should be closed</param>
        public static void CloseInterface(IHostInterface hif)
        {
            try
            {
                if (hif != null)
                {
                    // An interface reporting None is treated as never opened and is not
                    // uninitialised.
                    if (hif.GetInterfaceType() != HostInterfaceType.None)
                        hif.UnInit();
                }
            }
            catch (Exception ex) { throw ex; }
        }

        public static bool IsNullOrNone(IHostInterface hif)
        {
            // Null and None count the same. CheckIfNullOrNone below gives the same result.
            return ((hif == null) || (hif.GetInterfaceType() == HostInterfaceType.None));
        }

        public static bool CheckIfNullOrNone(IHostInterface hif)
        {
            if (hif == null)
                return true;
            if (hif.GetInterfaceType() == HostInterfaceType.None)
                return true;

            return false;
        }

        /// <summary>
        /// Returns a list of the host devices available on the system; currently always empty.
        /// </summary>
        /// <returns>A list of PCI devices available on the system.</returns>
        public static ArrayList EnumerateHostDevices()
        {
            // Always returns an empty list. Callers get no devices from this.
            return new ArrayList(); 
        }

        /// <summary>
        /// Get Enumeration (CFG space) for specific device. Reads 64 dwords.
        /// </summary>
        /// <param name="hif">Host interface instance</param>
        /// <param name="bus">Bus</param>
        /// <param name="device">Device</param>
        /// <param name="function">Function</param>
        /// <returns>Returns a 256 array of bytes</returns>
        public static byte[] GetEnumeration(IHostInterface hif, byte bus, byte device, byte function)
        {
            byte[] deviceCfgSpaceBuffer = new byte[256];
            try
            {
                uint readData;
                // 256 bytes are read as 64 dwords at offsets 0, 4, ..., 252. BitConverter uses the
                // machine byte order, so on little-endian x86 the value 0x11223344 at offset 8
                // lands as bytes 44 33 22 11 at indices 8 to 11.
                for (int pciAddr = 0; pciAddr < 256; pciAddr += 4)
                {
                    readData = hif.ReadPciDword(bus, device, function, (uint)pciAddr);
                    Buffer.BlockCopy(BitConverter.GetBytes(readData), 0, deviceCfgSpaceBuffer, pciAddr, 4);
                }
                return deviceCfgSpaceBuffer;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Store Enumeration (CFG space) for specific device. Write 64 dwords.
        /// </summary>
        /// <param name="hif">Host interface instance</param>
        /// <param name="bus">Bus</param>
        /// <param name="device">Device</param>
        /// <param name="function">Function</param>
        /// <param name="pathToFile">Path to file where configuration will be stored</param>
        public static void StoreEnumeration(IHostInterface hif, byte bus, byte device, byte function, string pathToFile)
        {
            byte[] deviceCfgSpaceBuffer = new byte[256];
            try
            {
                uint readData;
                for (int pciAddr = 0; pciAddr < 256; pciAddr += 4)
                {
                    readData = hif.ReadPciDword(bus, device, function, (uint)pciAddr);
                    Buffer.BlockCopy(BitConverter.GetBytes(readData), 0, deviceCfgSpaceBuffer, pciAddr, 4);
                }

                // ByteArrayToFile only writes to the console and returns false on failure. This
                // turns that result into an exception for the caller.
                if (!ByteArrayToFile(pathToFile, deviceCfgSpaceBuffer))
                    throw new Exception("Problem to store CFG space to file");
            }
            catch (Exception ex) { throw ex; }
        }

        // Helper function for saving data to file
        private static bool ByteArrayToFile(string fileName, byte[] _ByteArray)
        {
            try
            {
                // Open file for writing
                using System.IO.FileStream _FileStream =
                   new System.IO.FileStream(fileName, System.IO.FileMode.Create,
                                            System.IO.FileAccess.Write);
                // Writes a block of bytes to this stream using data from
                // a byte array.
                _FileStream.Write(_ByteArray, 0, _ByteArray.Length);

                // close file stream
                _FileStream.Close();

                return true;
            }
            catch (Exception _Exception)
            {
                // Error
                Console.WriteLine("Exception caught in process: {0}",
                                  _Exception.ToString());
            }

			// error occured, return false
			return false;
        }

        // Helper function for get the data from file to apply to PCI enumeration
        private static byte[] FileToByteArray(string filename)
        {
			System.IO.FileStream fileOrg = null;
            try
            {
                if (!System.IO.File.Exists(filename))
                    throw new Exception(String.Format("RestoreEnumeration File:{0} does not exist", filename));

                fileOrg = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            
                // The whole file is read in one call. The length is cast to int, so the file must
                // fit in an int-sized array.
                byte[]  buff = new byte[fileOrg.Length];

                fileOrg.Read(buff, 0, (int)fileOrg.Length);

                return buff;
            }
            catch (Exception ex) { throw ex; }
			finally
			{
				// Runs on both success and failure, so the file handle is released even when the
				// existence check or the read throws.
				if (fileOrg != null)
					fileOrg.Close();
			}
        }

        /// <summary>
        /// Read from the file the enumeration space and write this space to the hardware.
        /// </summary>
        /// <param name="hif">Host interface instance</param>
        /// <param name="bus">Bus</param>
        /// <param name="device">Device</param>
        /// <param name="function">Function</param>
        /// <param name="pathToFile">Path to file where configuration is stored</param>
        public static void RestoreEnumeration(IHostInterface hif, byte bus, byte device, byte function, string pathToFile)
        {
            byte[] cfgSpaceFromFile=null;
            
            try
            {
                cfgSpaceFromFile = FileToByteArray(pathToFile);

                // Writes as many dwords as the file holds. A 256-byte file written by
                // StoreEnumeration gives 64 writes, and an empty file writes nothing. A length
                // that is not a multiple of 4 makes ToUInt32 throw on the last partial dword,
                // after the earlier dwords have already reached the hardware.
                for (int pciAddr = 0; pciAddr < cfgSpaceFromFile.Length; pciAddr += 4)
                {
                    hif.WritePciDword(bus, device, function, (uint)pciAddr, BitConverter.ToUInt32(cfgSpaceFromFile, pciAddr));
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Apply a new bus, device and function to IIO after reading PCI enumeration.
        /// </summary>
        /// <param name="hif">Host interface instance</param>
        /// <param name="bus">Bus</param>
        /// <param name="device">Device</param>
        /// <param name="function">Function</param>
        /// <param name="deviceCfgSpaceBuffer">Previosly read Enumeration's CFG space (256 bytes)</param>
        public static void SetEnumeration(IHostInterface hif, byte bus, byte device, byte function, byte[] deviceCfgSpaceBuffer)
        {
            try
            {
                // Write back the compensated bus, device, function since in the reset, they all be set to zeros.
                for (int pciAddr = 0; pciAddr < deviceCfgSpaceBuffer.Length; pciAddr += 4)
                {
                    hif.WritePciDword(bus, device, function, (uint)pciAddr, BitConverter.ToUInt32(deviceCfgSpaceBuffer, pciAddr));
                }
            }
            catch (Exception ex) { throw ex; }
        }

        public static HostInterfaceType HifNameToHifType(string hifName)
        {
            HostInterfaceType type = HostInterfaceType.None;

            if (String.IsNullOrEmpty(hifName))
                throw new Exception("hifName parameter cannot be null or empty");

            // Matching is by substring, and the order of the tests decides ties. A name containing
            // both "itp" and "ipc" maps to XDP.
            if ((hifName.ToLower().Contains("xdp")) || (hifName.ToLower().Contains("itp")))
            {
                type = HostInterfaceType.XDP;
            }
            else if (hifName.ToLower().Contains("ipc"))
            {
                type = HostInterfaceType.IPC;
            }
            else if (hifName.ToLower().Contains("automatic"))
            {
                type = HostInterfaceType.Automatic;
            }
            else if (hifName.ToLower().Contains("hwapi"))
            {
                type = HostInterfaceType.HwApiInterface;
            }
            // An unrecognised name returns None instead of throwing. Only a null or empty name
            // throws.
            return type;
        }  

        private static bool IsFolderContainExecutable(string path)
        {
            if (System.IO.Directory.Exists(path))
            {
                string[] filesInDir = System.IO.Directory.GetFiles(path);
                if (filesInDir != null)
                {
                    // Only files directly in the folder are checked, not subfolders. The extension
                    // test ignores case, so "TOOL.EXE" counts.
                    if (filesInDir.Count(t => t.ToLower().EndsWith(".exe")) > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Discover which remote interface type should be used 
        /// (XDP or LTB) for connecting the remote target from host.
        /// This function uses environment variables and checks if the folders exist.
        /// </summary>
        /// <returns>HostInterfaceType.IPC, HostInterfaceType.XDP or HostInterfaceType.None</returns>
        public static HostInterfaceType AutoProbeTypeDiscover()
        {
            //return correct discovery type if already discovered
            if (autoProbeDiscoveryType != HostInterfaceType.None)
            {
                return autoProbeDiscoveryType;
            }
            #region User defined environment variable
            // Checks run in a fixed priority order. First comes OPENIPC_OR_DAL, then
            // DALINSTALLDIR, then IPC_PATH, and last a direct folder check with DAL before
            // OpenIPC. The first check that decides returns or throws, and the later ones do not
            // run.
            foreach (DictionaryEntry envVarEntry in Environment.GetEnvironmentVariables())
            {
                // The key is matched case-insensitively here only. DALINSTALLDIR and IPC_PATH
                // below must match case exactly.
                if (envVarEntry.Key.ToString().ToLower().Equals("openipc_or_dal"))
                {
                    // The value is lower-cased before comparing, so "DAL" and "dal" both select
                    // XDP. Any other value is ignored and detection falls through to the next
                    // section.
                    if (string.Compare(envVarEntry.Value.ToString().ToLower(), "dal") == 0)
                    {
                        //the user wants to use DAL (if the folder does not exist throw an exception)
                        if (IsFolderContainExecutable(@"C:\Intel\DAL"))
                        {
                            autoProbeDiscoveryType = HostInterfaceType.XDP;
                            return autoProbeDiscoveryType;
                        }
                        else
                        {
                            // An explicit choice whose folder has no executable throws rather than
                            // falling back to the other probe software.
                            throw new Exception("Environment Variable OPENIPC_OR_DAL = DAL, DAL folder not found or empty");
                        }
                    }
                    else if (string.Compare(envVarEntry.Value.ToString().ToLower(), "openipc") == 0)
                    {
                        //the user wants to use OpenIPC (if the folder does not exist throw an exception)
                        if (IsFolderContainExecutable(@"C:\Intel\OpenIPC\Bin"))
                        {
                            autoProbeDiscoveryType = HostInterfaceType.IPC;
                            return autoProbeDiscoveryType;
                        }
                        else
                        {
                            throw new Exception("Environment Variable OPENIPC_OR_DAL = OPENIPC, OpenIPC folder not found or empty");
                        }
                    }
                }
            }
            #endregion
            #region DAL installation dir detection
            foreach (DictionaryEntry envVarEntry in Environment.GetEnvironmentVariables())
            {
                //the env variable is set by the DAL installer, if exsists and value C:\Intel\DAL validate that the folder exists and not empty
                if (envVarEntry.Key.ToString().Equals("DALINSTALLDIR"))
                {
                    // The trailing backslash is part of the prefix, so a value of exactly
                    // "C:\Intel\DAL" does not match. A DAL folder with no executable falls through
                    // silently here, with no exception.
                    if (envVarEntry.Value.ToString().ToLower().StartsWith(@"c:\intel\dal\"))
                    {
                        if (IsFolderContainExecutable(@"C:\Intel\DAL"))
                        {
                            autoProbeDiscoveryType = HostInterfaceType.XDP;
                            return autoProbeDiscoveryType;
                        }
                    }
                }
            }
            #endregion
            #region IPC path detection
            foreach (DictionaryEntry envVarEntry in Environment.GetEnvironmentVariables())
            {
                //check the IPC_PATH environment variable
                if (envVarEntry.Key.ToString().Equals("IPC_PATH"))
                {
                    //check if OpenIPC installed
                    if (envVarEntry.Value.ToString().ToLower().StartsWith(@"c:\intel\openipc\"))
                    {
                        //path found validate that its not empty
                        if (IsFolderContainExecutable(@"C:\Intel\OpenIPC\Bin"))
                        {
                            autoProbeDiscoveryType = HostInterfaceType.IPC;
                            return autoProbeDiscoveryType;
                        }
                        else
                        {
                            throw new Exception("Environment Variable IPC_PATH = C:\\Intel\\OpenIPC, OpenIPC folder not found");
                        }
                    }
                    else if (envVarEntry.Value.ToString().ToLower().StartsWith(@"c:\intel\dal\"))
                    {
                        //path found validate that its not empty
                        if (IsFolderContainExecutable(@"C:\Intel\DAL"))
                        {
                            autoProbeDiscoveryType = HostInterfaceType.XDP;
                            return autoProbeDiscoveryType;
                        }
                        else
                        {
                            throw new Exception("Environment Variable IPC_PATH = C:\\Intel\\DAL, DAL folder not found");
                        }
                    }
                }
            }
            #endregion
            #region Automatic detection when other attempts dont get any path
            //if still no path set check directly if DAL is installed, if not, check OpenIPC
            if (IsFolderContainExecutable(@"C:\Intel\DAL"))
            {
                autoProbeDiscoveryType = HostInterfaceType.XDP;
                return autoProbeDiscoveryType;
            }
            else if (IsFolderContainExecutable(@"C:\Intel\OpenIPC\Bin"))
            {
                autoProbeDiscoveryType = HostInterfaceType.IPC;
                return autoProbeDiscoveryType;
            }
            #endregion

            // None is returned rather than thrown. Callers such as OpenProbeInterface turn it into
            // an exception.
            return HostInterfaceType.None;
        }
        #endregion   
    }
}
