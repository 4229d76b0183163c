namespace Intel.SSR.Services.HostInterface
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using Intel.SSR.Common.Data;
	using Intel.SSR.Wrappers.HwApiInterface;

    /// <summary>
    /// Host Interface used for access to host devices.
    /// </summary>
    public class HostDeviceInterface : CommonInterface, IHostInterface
    {
        #region Private members

        /// <summary>
        /// Name of Host Interface.
        /// </summary>
        private string interfaceName;

        /// <summary>
        /// Number of Host Interface.
        /// </summary>
        private int interfaceNumber;

        /// <summary>
        /// Type of Host Interface.
        /// </summary>
        private HostInterfaceType interfaceType;

        /// <summary>
        /// List of defined host device delivery from Feature Domain.
        /// </summary>
        private List<HostDevicesInformation> hostDevicesInf;

        /// <summary>
        /// Access mode used for memory operations.
        /// </summary>
        private byte uintMode;

        /// <summary>
        /// Indicates whether written data is verified.
        /// </summary>
        private bool halVerify;

        #endregion

        #region Constructor

        /// <summary>
        /// Instantiate new Host Interface.
        /// </summary>
        public HostDeviceInterface()
        {
            // -1 and None mark the interface as not opened; Init sets 5 and Host, and UnInit
            // restores these values.
            interfaceNumber = -1;
            interfaceType = HostInterfaceType.None;
            interfaceName = string.Empty;
            // Access mode passed to every HalReadTargetMemory and HalWriteTargetMemory call; it is
            // never changed after construction.
            uintMode = 1;
            // Writes are sent with verification off; nothing in this class turns it on.
            halVerify = false;
        }

        #endregion

        #region Methods

        #region Init/UnInit methods

        /// <summary>
        /// Init critical exchange resorces and defined Host interface.
        /// </summary>
        /// <param name="hostInterfaceType">Type of Host interface from HostInterfaceType enumeration.</param>
        /// <param name="special">Special parameters</param>
        public void Init(int hostInterfaceType, object special)
        {
            // Declared outside the try so the loop index is kept in one place; it plays no part in
            // the error handling.
            int i = 0;
            try
            {
                // The device list is required because it is what gets written to the ini file that
                // the hardware layer opens below.
                if (special == null)
                {
                    throw new Exception("special param can not be NULL for this interface");
                }

                // A special of any other type fails this cast, and the catch below reports it as
                // the generic open failure.
                hostDevicesInf = (List<HostDevicesInformation>)special;
                // Flush host device ini file
                HostControlINIOperations.FlushFile();

				// Save host device informations
				for (i = 0; i < this.hostDevicesInf.Count; i++)
				{
					// Every device must be in the ini file before HalOpenInterface reads it, so
					// this loop has to stay ahead of the open call.
					HostControlINIOperations.AddNewDevice(hostDevicesInf[i], false);
				}

                // Interface number 5 matches the Host entry in the HostInterfaceInfo table, and
                // the ini file is taken from the folder that holds this assembly.
                if (!HalOpenInterface((int)HostInterfaceType.Host, Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "HostControl.ini")))
                {
                    throw new Exception();
                }

                // State is set only after a successful open, so a failed Init leaves the object
                // reporting None, -1 and an empty name.
                interfaceType = HostInterfaceType.Host;
                interfaceNumber = (int)HostInterfaceType.Host;
                // Looks up the display name by number, so HostIFname needs an entry at index 5.
                interfaceName = HostInterfaceName.HostIFname[interfaceNumber];
            }
            catch (Exception)
            {
                // Every failure, including a null special or a bad cast, comes out as this one
                // message and the inner exception is dropped.
                throw new Exception(string.Format("Can not open Host devices interface!"));
            }
        }

        /// <summary>
        /// Not used method.
        /// </summary>
        public void Init()
        { 
            // This overload has no device list, so it always throws; use an overload that takes
            // special.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Init critical exchange resorces and defined Host interface
        /// </summary>
        /// <param name="special">Special parameters</param>
        public void Init(object special)
        {
            // Goes through the enum overload and then the int overload; the type value itself is
            // never read, and the interface is always opened as Host, number 5.
            Init(HostInterfaceType.Host, special);
        }

        /// <summary>
        /// Init critical exchange resorces and defined Host interface
        /// </summary>
        /// <param name="hostInterfaceType">Type of Host interface from HostInterfaceType enumeration</param>
        /// <param name="special">Special new parameters</param>
        public void Init(HostInterfaceType hostInterfaceType, object special)
        {
            Init((int)hostInterfaceType, special);
        }

        /// <summary>
        /// Manipulated value uint to extented to ulong
        /// </summary>
        private ulong PrepareValueUlong(ulong value)
        {
            // Treats an address whose upper 32 bits are all ones as a sign-extended 32-bit value
            // and keeps only the low half. For example, 0xFFFFFFFF80000000 becomes
            // 0x0000000080000000. Any other upper pattern passes through unchanged.
            if ((value & 0xFFFFFFFF00000000) == 0xFFFFFFFF00000000)
            {
                value = value & 0x00000000FFFFFFFF;
            }
            return value;
        }

        /// <summary>
        /// Returns the Host Device address of specific malloc buffer.
        /// </summary>
        public ulong GetHostBaseAddress(string devName, int baseAddressNum)
        {
            ulong returnValue = 0;
            string devID = string.Empty;
            try
            {
                // Despite the method name, this returns the device ID key for the given name and
                // BAR index; an empty result means no such entry exists.
                devID = HostControlINIOperations.GetDeviceNameByDeviceID(devName, baseAddressNum);
                if (devID == string.Empty)
                {
                    throw new Exception(string.Format("Can not find defined BaseAddress: {0} for: device: {1}",baseAddressNum, devName));
                }
                // The control call fills returnValue through the ref argument, and 8 is the size
                // of that ulong in bytes.
                HalInterfaceControl("GetBaseAddress", devID, ref returnValue, 8);
                return returnValue;
            }
            catch (Exception ex)
            {
                // "throw ex" resets the stack trace to this line; "throw;" would keep the original
                // trace.
                throw ex;
            }
        }

        /// <summary>
        /// Close Host Interface and access resources.
        /// </summary>
        public void UnInit()
        {
            try
            {
                // State is cleared only if the close succeeds; if HalCloseInterface throws, the
                // old type, number and name remain.
                HalCloseInterface();
                interfaceNumber = -1;
                interfaceType = HostInterfaceType.None;
                interfaceName = string.Empty;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Get type of Current host interface.
        /// </summary>
        /// <returns>Return Type of Current host interfece from HostInterfaceType enumeration.</returns>
        public HostInterfaceType GetInterfaceType()
        {
            return interfaceType;
        }

        /// <summary>
        /// Get name of current Host Interface.
        /// </summary>
        /// <returns>Return Name of Current host interface.</returns>
        public string GetInterfaceName()
        {
            return interfaceName;
        }

        #endregion

        #region Write Methods

        /// <summary>
        /// Write byte on Host Memory
        /// </summary>
        public void HTwriteByte(ulong address, byte data)
        {
            // A single-byte buffer is used, so the write length is always 1.
            byte[] tempDataArr = new byte[1] { data };
            try
            {
                // Every memory access goes through PrepareValueUlong first, so sign-extended
                // 32-bit addresses reach the hardware layer as 32-bit addresses.
                address = PrepareValueUlong(address);
                if (!HalWriteTargetMemory(tempDataArr, uintMode, tempDataArr.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write uint on Host Memory
        /// </summary>
        public void HTwriteUint(ulong address, uint data)
        {
            try
            {
                address = PrepareValueUlong(address);
                // BitConverter uses host byte order, which is little-endian on x86, so 0x11223344
                // is written as 44 33 22 11.
                byte[] tempDataArr = BitConverter.GetBytes(data);
                if (!HalWriteTargetMemory(tempDataArr, uintMode, tempDataArr.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write ulong on Host Memory
        /// </summary>
        public void HTwriteUlong(ulong address, ulong data)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] tempDataArr = BitConverter.GetBytes(data);
                if (!HalWriteTargetMemory(tempDataArr, uintMode, tempDataArr.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes array of bytes on specified address on Host memory.
        /// </summary>
        public void HTwriteData(ulong address, BitsData data)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The length comes from SizeInBytes rather than from Data.Length, so the two must
                // agree with each other.
                if (!HalWriteTargetMemory(data.Data, uintMode, data.SizeInBytes, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write buffer(array of bytes) on Host Memory.
        /// </summary>
        public void HTwriteBuffer(ulong address, byte[] buffer)
        {
            try
            {
                address = PrepareValueUlong(address);
                if (!HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes an array of bytes as the buffer.
        /// </summary>
        public void HTwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                address = PrepareValueUlong(address);
                // Copies the slice into its own array so the hardware layer gets exactly size
                // bytes. BlockCopy throws if startIndex plus size runs past the end of buffer.
                byte[] temp = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, temp, 0, size);
                if (!HalWriteTargetMemory(temp, uintMode, temp.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes data to the target logical address.
        /// </summary>
        /// <param name="data">A unit of information</param>
        /// <param name="size">Number of members to written</param>
        /// <param name="address">Logical address on target</param>
        public void HTwrite(uint data, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // temp is always 4 bytes, so size must be between 0 and 4; size selects the
                // leading, least significant bytes. For example, data 0x1234 with size 2 writes 34
                // 12.
                byte[] temp = BitConverter.GetBytes(data);
                if (!HalWriteTargetMemory(temp, uintMode, size, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes data to the target logical address
        /// </summary>
        public void HTwrite(ulong data, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // temp is always 8 bytes, so size must not be more than 8.
                byte[] temp = BitConverter.GetBytes(data);
                if (!HalWriteTargetMemory(temp, uintMode, size, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write an array of members to the target logical address.
        /// </summary>
        /// <param name="buffer"> Data to write to target</param>
        /// <param name="address"> Logical address on target</param>
        public void HTwrite(Array buffer, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // Only a byte[] can be passed here; any other array type makes the cast throw an
                // InvalidCastException.
                if (!HalWriteTargetMemory((byte[])buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write data to the target logical address.
        /// </summary>
        public void HTwrite(object data, int size, ulong address)
        {
            // Boxed values are normalised to a ulong, then converted to 8 little-endian bytes, and
            // size picks how many of the low bytes are written.
            ulong tempData = 0;
            try
            {
                #region Manipulation
                if (data is byte)
                {
                    tempData = (byte)data;
                    tempData = tempData & 0xFF;
                }
                else if (data is int)
                {
                    // Casting through uint keeps the two's-complement bits, so -1 becomes
                    // 0xFFFFFFFF rather than being sign-extended to 64 bits.
                    tempData = (uint)(int)data;
                    tempData = tempData & 0xFFFFFFFF;
                }
                else if(data is uint)
                {
                    tempData = (uint)data;
                    tempData = tempData & 0xFFFFFFFF;
                }
                else if (data is long)
                {
                    tempData = (ulong)((long)data);
                }
                else if (data is ushort)
                {
                    tempData = (ushort)data;
                    tempData = tempData & 0xFFFF;
                }
                else if (data is short)
                {
                    // Casting short to uint sign-extends, so -1 becomes 0xFFFFFFFF; the 0xFFFF
                    // mask then cuts it back to 0xFFFF.
                    tempData = (uint)(short)data;
                    tempData = tempData & 0xFFFF;
                }
                else
                {
                    // Unboxing to ulong succeeds only when the value really is a ulong, so any
                    // type not handled above, such as sbyte, throws an InvalidCastException.
                    tempData = (ulong)data;
                }
                #endregion

                address = PrepareValueUlong(address);
                byte[] temp = BitConverter.GetBytes(tempData);
                if (!HalWriteTargetMemory(temp, uintMode, size, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write data to the target logical address.
        /// </summary>
        public void HTwrite(byte[] bufferData, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                if (!HalWriteTargetMemory(bufferData, uintMode, size, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write data to the target memory using byte collection
        /// </summary>
        public void HTwrite(ArrayList bufferData, int from, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The array always holds size bytes. If bufferData runs out first, the remaining
                // bytes stay zero and are still written.
                Array tempArray = Array.CreateInstance(Type.GetType("System.Byte"), size);
                int i = from;
                int j = 0;
                while (i < (size + from))
                {
                    if (from + j > bufferData.Count - 1)
                    {
                        break;
                    }
                    // Each element must be a boxed byte, because unboxing any other type throws.
                    tempArray.SetValue((byte)bufferData[from + j], j);
                    i++;
                    j++;
                }
                if (!HalWriteTargetMemory((byte[])tempArray, uintMode, size, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write data to the target logical address
        /// </summary>
        public void HTwrite(byte[] bufferData, int from, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // Same zero-padding as the ArrayList overload: a short source still results in
                // size bytes being written.
                Array tempArray = Array.CreateInstance(Type.GetType("System.Byte"), size);
                int i = from;
                int j = 0;
                while (i < (size + from))
                {
                    if (from + j > bufferData.Length - 1)
                    {
                        break;
                    }
                    tempArray.SetValue(bufferData[from + j], j);
                    i++;
                    j++;
                }
                if (!HalWriteTargetMemory((byte[])tempArray, uintMode, size, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Port 80 Methods

        /// <summary>
        /// Read a byte from port 80.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public byte ReadPort80()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Write a byte to port 80.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void WritePort80(byte data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region Read Methods

        /// <summary>
        /// Reads a byte from specific address of Host Memory.
        /// </summary>
        public byte HTreadByte(ulong address)
        {
            byte[] tempArr = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref tempArr, uintMode, 1, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // Reads exactly one byte, and the hardware layer is expected to allocate tempArr
                // through the ref argument.
                return tempArr[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads a uint from specific address of Host Memory.
        /// </summary>
        public uint HTreadUint(ulong address)
        {
            byte[] tempArr = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref tempArr, uintMode, 4, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // The 4 bytes are read in host byte order, matching HTwriteUint, so a write
                // followed by a read returns the same value.
                return BitConverter.ToUInt32(tempArr, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads a ulong from specific address of Host Memory.
        /// </summary>
        public ulong HTreadUlong(ulong address)
        {
            byte[] tempArr = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref tempArr, uintMode, 8, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                return BitConverter.ToUInt64(tempArr, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads an array of bytes from specific address of Host Memory.
        /// </summary>
        public BitsData HTreadData(ulong address, int size)
        {
            byte[] tempArr = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref tempArr, uintMode, size, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                return new BitsData(tempArr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads an array of bytes from specific address of Host Memory.
        /// </summary>
        public byte[] HTreadBuffer(ulong address, int size)
        {
            byte[] tempArr = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref tempArr, uintMode, size, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                return tempArr;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads data from target logical address
        /// </summary>
        public int HTread(int size, long address)
        {
            ulong addr;
            byte[] rdata = null;
            byte[] fourByteData = new byte[4];
            try
            {
                // A negative address is cast to ulong and therefore sign-extended, and
                // PrepareValueUlong then clears the upper half. For example, -4 becomes
                // 0xFFFFFFFC.
                addr = PrepareValueUlong((ulong)address);
                if (!HalReadTargetMemory(ref rdata, uintMode, size, addr))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // The result buffer is 4 bytes, so size must be between 0 and 4. Bytes not read
                // stay zero, so size 2 returns a zero-extended 16-bit value.
                Buffer.BlockCopy(rdata, 0, fourByteData, 0, size);
                return BitConverter.ToInt32(fourByteData, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads data from target logical address
        /// </summary>
        /// <param name = "size">Number of bytes to read</param>
        /// <param name = "address">address of memory</param>
        /// <returns>Data read</returns>
        public int HTread(int size, ulong address)
        {
            byte[] tempArr = null;
            byte[] fourByteData = new byte[4];
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref tempArr, uintMode, size, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                Buffer.BlockCopy(tempArr, 0, fourByteData, 0, size);
                return BitConverter.ToInt32(fourByteData, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads data from target logical address
        /// </summary>
        /// <param name = "size">Number of bytes to read</param>
        /// <param name = "address">address of memory</param>
        /// <returns>Data read</returns>
        public int HTread(int size, int address)
        {
            ulong addr;
            byte[] tempArr = null;
            byte[] fourByteData = new byte[4];
            try
            {
                // Casting through uint avoids sign extension, so -4 becomes 0xFFFFFFFC directly.
                addr = PrepareValueUlong((uint)address);
                if (!HalReadTargetMemory(ref tempArr, uintMode, size, addr))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                Buffer.BlockCopy(tempArr, 0, fourByteData, 0, size);
                return BitConverter.ToInt32(fourByteData, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
        
        #region Methods not implemented

        /// <summary>
        /// Read a byte from target IO memory.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public byte HTIOreadByte(ulong address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read a short from target IO memory.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public ushort HTIOreadUshort(ulong address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read an int from target IO memory.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public uint HTIOreadUint(ulong address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read a long from target IO memory.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public ulong HTIOreadUlong(ulong address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read an array of bytes from target IO memory as the buffer.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public byte[] HTIOreadBuffer(ulong address, int size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read data from target IO addresses
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public byte[] HTIOread(int size, int address, bool buff)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read data from target logical address using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public int HIFread(int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Reads an array of bytes from the buffer using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public byte[] HIFreadBuffer(ulong address, int size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Writes data to the target logical address using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HIFwrite(int data, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Write an array of members to the target logical address using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HIFwrite(Array buffer, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Writes data to the target logical address using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HIFwrite(long data, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Writes data to the target logical address using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HIFwrite(byte[] bufferData, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Writes data to the target logical address using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HIFwrite(byte[] bufferData, int from, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Write data to the target using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HIFwriteUint(ulong address, uint data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read data from the target using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public uint HIFreadUint(ulong address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Writes an array of bytes as the buffer using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HIFwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Write data to the target memory using byte collection using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HIFwrite(ArrayList bufferData, int from, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Write data to the target logical address using Scan Rail
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HIFwrite(object data, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Get address of mailbox
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public uint GetMailBoxAddress()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Finalize the reading
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public byte FinalizeLoading(uint resultAddress)
        {
            throw new Exception("The method or operation is not implemented.");
        }
 
        /// <summary>
        /// Read Io ports.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public int ReadIoPorts()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read a byte from PCI device space for given address
        /// NOTE: byte access is not supported with this interface
        /// </summary>
        public uint ReadPciByte(byte bus, byte device, byte function, uint offset)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read a short from PCI device space for given address
        /// NOTE: word access is not supported with this interface
        /// </summary>
        public uint ReadPciWord(byte bus, byte device, byte function, uint offset)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read an integer from PCI device space for given address.
        /// </summary>
        public uint ReadPciDword(byte bus, byte device, byte function, uint offset)
        {
            byte[] tempArr = null;
            try
            {
                // Only dword access to PCI config space is implemented here; the byte and word
                // variants throw.
                if (!HalReadReadPciCfgMemory(ref tempArr, bus, device, function, offset, 4))
                {
                    throw new Exception(string.Format("Can not read Host PCI CFG memory! Host Interface: {0}", interfaceName));
                }
                return BitConverter.ToUInt32(tempArr, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write a integer into a given/specified offset of PCI device space for given address
        /// </summary>
        public void WritePciDword(byte bus, byte device, byte function, uint offset, uint data)
        {
            try
            {
                if (!HalWritePciCfgMemory(BitConverter.GetBytes(data), bus, device, function, offset, 4))
                {
                    throw new Exception(string.Format("Can not write Host PCI CFG memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write a byte into a given/specified offset of PCI device space for given address
        /// NOTE: writing byte into PCI space is not supported with this interface
        /// </summary>
        public void WritePciByte(byte bus, byte device, byte function, uint offset, uint data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Write a word into a given/specified offset of PCI device space for given address
        /// NOTE: writing word into PCI space is not supported with this interface for given address
        /// </summary>
        public void WritePciWord(byte bus, byte device, byte function, uint offset, uint data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Not used method.
        /// </summary>
        public uint ReadPciDword(uint pciexbar, uint bus, uint device, uint function, uint offset)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Not used method.
        /// </summary>
        public void WritePciDword(uint pciexbar, uint bus, uint device, uint function, uint offset, uint data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Writes uint on IO address on Host Memory.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HTIOwriteUint(ulong address, uint data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Writes ulong on IO address on Host Memory.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HTIOwriteUlong(ulong address, ulong data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Writes an array of bytes on IO address on Host Memory.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HTIOwriteBuffer(ulong address, byte[] buffer)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Writes an array of bytes on IO address on Host Memory.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HTIOwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Write a byte to IO memory.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HTIOwriteByte(ulong address, byte data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Write a short value to IO memory.
        /// NOTE: this method is not implemenated!!!
        /// </summary>
        public void HTIOwriteUshort(ulong address, ushort data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region Methods using base host methods

        /// <summary>
        /// Reads from host address and combines new data with AND/OR masks and writes to same memory location
        /// </summary>
        public void HTreadModifyWriteMaskUint(ulong address, uint andMask, uint orMask)
        {
            try
            {
                // The read and the write are two separate hardware calls, so a change made by
                // anyone else between them is lost. The AND mask is applied before the OR, so OR
                // bits always end up set.
                uint dataRead = HTreadUint(address);
                dataRead &= andMask;
                dataRead |= orMask;
                HTwriteUint(address, dataRead);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Read from specific address on host, set or clear the given bit
        /// and write modified value on same host address.
        /// </summary>
        public void HTreadModifyWriteBitUint(ulong address, int bitNumber, bool polarity)
        {
            try
            {
                uint dataRead = HTreadUint(address);
                if (polarity)
                {
                    // bitNumber is masked to 0–31 by the int shift, so bit 32 acts like bit 0. Bit
                    // 31 gives a negative int, which the cast to uint turns back into the correct
                    // mask.
                    HTwriteUint(address, dataRead | (uint)(1 << bitNumber));
                }
                else
                {
                    HTwriteUint(address, dataRead & (uint)(~(1 << bitNumber)));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Verify if x bit ( < 32 ) is on [from uint address]
        /// </summary>
        public bool HTisBitInHightLevelUint(ulong address, int bitNumber)
        {
            try
            {
                uint dataRead = HTreadUint(address);
                // The uint shift also uses only the low 5 bits of bitNumber.
                if ((dataRead & (1u << bitNumber)) == (1u << bitNumber))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets a bit sequence in a uint value and shift it to LSB  
        /// </summary>
        public uint HTgetSubValueUint(ulong address, int fromBitLsb, int toBitMsb)
        {
            try
            {
                uint value = HTreadUint(address);
                
                uint mask = 1;
                // Builds a mask of (toBitMsb - fromBitLsb + 1) ones, always at least one bit. For
                // example, bits 4 to 7 give 0xF.
                for (int index = fromBitLsb; index < toBitMsb; index++)
                {
                    mask = (mask << 1) | 1;
                }

                uint maskToOriginal = mask;

                for (int index = 0; index < fromBitLsb; index++)
                {
                    mask = mask << 1;
                }

                // The field is isolated in place and then shifted down. For example, 0xABCD with
                // bits 4 to 7 gives 0xC0, which becomes 0xC.
                value = value & mask;

                for (int index = 0; index < fromBitLsb; index++)
                {
                    value = value >> 1;
                }
                
                return value & maskToOriginal;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Set a bit sequence in the Uint value read from the given host address
        /// </summary>
        public void HTsetSubValueUint(ulong address, uint subVal, int fromBit)
        {
            try
            {
                uint dataRead = HTreadUint(address);
                // This only ORs subVal into place and never clears the field first, so bits that
                // are already 1 stay set; it matches a plain assignment only when the field starts
                // at zero.
                HTwriteUint(address, dataRead | (subVal << fromBit));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Verify if value two addresses are the same
        /// </summary>
        public bool HTisDataEqualUint(ulong address1, ulong address2)
        {
            try
            {
                // The two reads happen at separate moments, not as one atomic comparison.
                uint addressVal1 = HTreadUint(address1);
                uint addressVal2 = HTreadUint(address2);

                return (addressVal1 == addressVal2);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Set host interface command.
        /// NOTE: This method is not implemented!!!
        /// </summary>
        public void SetCommand(string commandName, params object[] args)
        {
        }

        /// <summary>
        /// Get host interface command.
        /// NOTE: This method is not implemented!!!
        /// </summary>
        public object GetCommand(string commandName)
        {
            // Always returns null, whatever the command name.
            return null;
        }

        #endregion

        #region Additional methods

        /// <summary>
        /// Write a short on Host Memory.
        /// </summary>
        public void HTwriteUshort(ulong address, ushort data)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] tempDataArr = BitConverter.GetBytes(data);
                if (!HalWriteTargetMemory(tempDataArr, uintMode, tempDataArr.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Read a short from specific address.
        /// </summary>
        public ushort HTreadUshort(ulong address)
        {
            byte[] tempArr = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref tempArr, uintMode, 2, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // Two bytes in host byte order, matching HTwriteUshort.
                return BitConverter.ToUInt16(tempArr, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #endregion
    }
}
