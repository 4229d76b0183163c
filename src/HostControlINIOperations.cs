using System;
using System.Linq;
using System.IO;
using Intel.SSR.Formats.Ini;
using System.Reflection;

namespace Intel.SSR.Services.HostInterface
{
    /// <summary>
    /// This class work with HostControl.ini file. 
    /// </summary>
    public class HostControlINIOperations
    {
        /// <summary>
        /// Every read and write of the settings file goes through this path, which defaults to
        /// HostControl.ini beside the executing assembly.
        /// </summary>
        static public string PathToIni
        {
            get { return pathToIni; }
            set { pathToIni = value; }
        }
        private static string pathToIni = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "HostControl.ini");

        #region FlushFile
        /// <summary>
        /// This method is use for flush HostControl.ini
        /// file content
        /// </summary>
        public static void FlushFile()
        {
            TextWriter tw = null;
            try
            {
                // Opening a StreamWriter on the path truncates the file to empty or creates it.
                tw = new StreamWriter(pathToIni);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if(tw != null)
                    tw.Close();
            }
        }
        #endregion FlushFile

        #region AddNewDevice
        /// <summary>
        /// This method can be use to add new device or 
        /// new devices range to the existing HostControl.ini file
        /// or to create new HostControl.ini file with new device or 
        /// device range. This method will work with new device
        /// definition when base address is non of the device
        /// </summary>
        /// <param name="deviceID">Device ID of device(s).</param>
        /// <param name="baseAddressLow">Low number of bass address range 
        ///                              for shared device(ugly hack).</param>
        /// <param name="baseAddressHigh">High number of bass address range 
        ///                              for shared device.(ugly hack).</param>
        /// <param name="flushPreviousDevices">If this is true then HostControl.ini file
        ///                                    will contains only newly added devices
        ///                                    else any device added into HostControl.ini
        ///                                    file.</param>
        public static void AddNewDevice(string deviceID, uint baseAddressLow, uint baseAddressHigh,
                                        bool flushPreviousDevices)
        {
            // Each device gets its own section, named "HostDevice" followed by its index, and
            // "General/totalDevices" holds the count. New sections continue numbering from the
            // stored count, so entries already in the file keep their indices.
            int totalDevicesCount = 0;
            string totalDevices = string.Empty;
            try
            {
                // This check runs before anything is written, so a rejected range leaves the file
                // untouched.
                if (baseAddressLow > baseAddressHigh)
                {
                    throw new Exception(string.Format("Incorect input parameters for: {0} and {1}", 
                                                       "baseAddressLow", "baseAddressHigh"));
                }

                ini hostControlIni = new ini(Path.GetFullPath(pathToIni));

                if (flushPreviousDevices)
                {
                    // The file is emptied here, so numbering restarts at 0 and totalDevicesCount
                    // stays 0.
                    FlushFile();
                }
                else
                {
                    totalDevices = hostControlIni.IniReadValue("General", "totalDevices");
                    if (totalDevices != string.Empty)
                    {
                        // A non-numeric stored count makes Parse throw before any new section is
                        // written.
                        totalDevicesCount = Int32.Parse(totalDevices);
                    }
                }

                // When both bounds are UInt32.MaxValue, one section is written with BAR "-1"
                // instead of a range of BAR numbers.
                if (baseAddressLow == UInt32.MaxValue && baseAddressHigh == UInt32.MaxValue)
                {
                    hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "DeviceName", "HostDevice" +
                                                              totalDevicesCount.ToString() + "_" + deviceID);
                    hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "DeviceID", HConverter.Add0x(deviceID));
                    hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "BAR", "-1");
                    totalDevicesCount++;
                    
                }
                else
                {
                    // Writes one section per BAR number, inclusive at both ends. For example, low
                    // 0 and high 2 produce three sections with BAR 0, 1 and 2.
                    for (UInt32 index = baseAddressLow; index <= baseAddressHigh; index++)
                    {
                        hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "DeviceName", "HostDevice" +
                                                                  totalDevicesCount.ToString() + "_" + deviceID);
                        hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "DeviceID", HConverter.Add0x(deviceID));
                        hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "BAR", index.ToString());
                        totalDevicesCount++;
                    }
                }
                // The count is written last, so lookups see only the sections that the count
                // covers.
                hostControlIni.IniWriteValue("General", "totalDevices", totalDevicesCount.ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This method can be use to add new device or 
        /// new devices range to the existing HostControl.ini file
        /// or to create new HostControl.ini file with new device or 
        /// device range. This method will work with old device
        /// definition when Bus,Dev and Fun parameters is valids
        /// </summary>
        /// <param name="device">Instance of HostDevicesInformation.</param>
        /// <param name="flushPreviousDevices">If this is true then HostControl.ini file
        ///                                    will contains only newly added devices
        ///                                    else any device added into HostControl.ini
        ///                                    file.</param>
        public static void AddNewDevice(HostDevicesInformation device, bool flushPreviousDevices)
        {
            // This follows the same section layout and numbering as the string overload, and can
            // also record the Bus, Device and Function numbers.
            int totalDevicesCount = 0;
            string totalDevices = string.Empty;
            try
            {
                if (device.baseAddressLow > device.baseAddressHigh)
                {
                    throw new Exception(string.Format("Incorect input parameters for: {0} and {1}",
                                                       "baseAddressLow", "baseAddressHigh"));
                }

                ini hostControlIni = new ini(Path.GetFullPath(pathToIni));

                if (flushPreviousDevices)
                {
                    FlushFile();
                }
                else
                {
                    totalDevices = hostControlIni.IniReadValue("General", "totalDevices");
                    if (totalDevices != string.Empty)
                    {
                        totalDevicesCount = Int32.Parse(totalDevices);
                    }
                }

                if (device.baseAddressLow == UInt32.MaxValue && device.baseAddressHigh == UInt32.MaxValue)
                {
                    hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "DeviceName", "HostDevice" +
                                                              totalDevicesCount.ToString() + "_" + device.deviceID);
                    hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "DeviceID", HConverter.Add0x(device.deviceID));
                    // Bus, Device and Function are omitted only when all three are 255. Otherwise
                    // all three are written as two-digit lowercase hex, for example 0x03.
                    if (device.bus != 255u ||
                        device.device != 255u ||
                        device.function != 255u)
                    {
                        hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "Bus", 
                                                      string.Format("0x{0:x2}", device.bus));
                        hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "Device",
                                                      string.Format("0x{0:x2}", device.device));
                        hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "Function",
                                                      string.Format("0x{0:x2}", device.function));
                    }
                    hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "BAR", "-1");
                    totalDevicesCount++;

                }
                else
                {
                    // Each BAR section repeats the same Bus, Device and Function values.
                    for (UInt32 index = device.baseAddressLow; index <= device.baseAddressHigh; index++)
                    {
                        hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "DeviceName", "HostDevice" +
                                                                  totalDevicesCount.ToString() + "_" + device.deviceID);
                        hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "DeviceID", HConverter.Add0x(device.deviceID));
                        hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "BAR", index.ToString());
                        if (device.bus != 255u ||
                            device.device != 255u ||
                            device.function != 255u)
                        {
                            hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "Bus",
                                                          string.Format("0x{0:x2}", device.bus));
                            hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "Device",
                                                          string.Format("0x{0:x2}", device.device));
                            hostControlIni.IniWriteValue("HostDevice" + totalDevicesCount.ToString(), "Function",
                                                          string.Format("0x{0:x2}", device.function));
                        }
                        totalDevicesCount++;
                    }
                }
                hostControlIni.IniWriteValue("General", "totalDevices", totalDevicesCount.ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion AddNewDevice

        #region GetDeviceNameByDeviceID
        /// <summary>
        /// This method find and return device name (from HostControl.ini file) 
        /// for specifed device ID (attribute of this methos).
        /// It will find only first of devices with specifed device ID.
        /// </summary>
        /// <param name="deviceID">Device ID of device for which we want to find 
        /// device name (from HostControl.ini file).</param>
        /// <returns>Device name for specified device ID or empty string if any device
        /// with specified device ID is not found.</returns>
        public static string GetDeviceNameByDeviceID(string deviceID, int baseAddressNum)
        {
            // Returns the first section whose DeviceID and BAR both match. Call with
            // baseAddressNum -1 to find entries that were added without a BAR.
            string totalDevices = string.Empty;

            try
            {
                ini hostControlIni = new ini(Path.GetFullPath(pathToIni));

                totalDevices = hostControlIni.IniReadValue("General", "totalDevices");
                // A missing count throws, but a count with no matching section returns an empty
                // string.
                if (totalDevices == string.Empty)
                    throw new Exception(string.Format("Can not find devices in: {0} file", pathToIni));

                for (int i = 0; i < Int32.Parse(totalDevices); i++)
                {
                    // The comparison is an exact string match after adding the prefix, so the hex
                    // digits must have the same case as when the device was stored.
                    if (hostControlIni.IniReadValue("HostDevice" + i.ToString(), "DeviceID") == HConverter.Add0x(deviceID) &&
                        hostControlIni.IniReadValue("HostDevice" + i.ToString(), "BAR") == baseAddressNum.ToString())
                    {
                        return hostControlIni.IniReadValue("HostDevice" + i.ToString(), "DeviceName");
                    }
                }

                return string.Empty;

            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
        #endregion GetDeviceNameByDeviceID
    }
}
