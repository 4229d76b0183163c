using System;
using System.Collections;
using Intel.SSR.Common.Data;
using Intel.SSR.Wrappers.XDPWrapper;

namespace Intel.SSR.Services.HostInterface
{
    /// <summary>
    /// DAL host interface
    /// </summary>
    public class DALInterface : IHostInterface
    {
        //Members
        private int interfaceNumber;
        private string interfaceName;
        private HostInterfaceType interfaceType;
        private ITP2commands itp;

        /// <summary>
        /// The standard PCI configuration mechanism uses port 0xCF8 for the address and port 0xCFC
        /// for the data.
        /// </summary>
        private enum ICHconfig
        {
            CONFIG_ADDRESS = 0xCF8,
            CONFIG_DATA = 0xCFC,
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DALInterface()
        {
            interfaceNumber = -1;
            interfaceType = HostInterfaceType.None;
            interfaceName = string.Empty;
        }

        /// <summary>
        /// Changes current access connection to the host machine
        /// </summary>
        public void Init(int hostInterfaceType, object special)
        {
            // Every Init overload ignores its arguments and always opens ITP2 with a halt.
            Init();
        }

        /// <summary>
        /// Initializing access to the host machine through ITP2 and halting the target
        /// </summary>
        public void Init()
        {
            try
            {
                // The order matters: the probe must be initialized before it can halt the first
                // logical thread. The fields are set only after both steps succeed, so a failure
                // leaves the interface reported as None.
                itp = new ITP2commands();
                itp.Initialize();
                itp.Halt(itp.LThreads[0]); // stop the target
                interfaceType = HostInterfaceType.XDP;
                interfaceNumber = (int)HostInterfaceType.XDP; //ITP2
                interfaceName = "ITP2";
            }
            catch (Exception)
            {
                // Any probe failure, including an empty LThreads list, is replaced by this one
                // message, and the original exception is not kept.
                throw new Exception(String.Format("Can not open DAL-ITP2 host interface!"));
            }
        }

        /// <summary>
        /// Initializing access to the host machine
        /// </summary>
        public void Init(object special)
        {
            Init();
        }

        public void Init(HostInterfaceType hostInterfaceType, object special)
        {
            Init();
        }

        public void UnInit()
        {
            try
            {
                // Only the descriptive fields are reset here; the itp instance is kept, so read
                // and write calls still reach it after UnInit.
                interfaceNumber = -1;
                interfaceType = HostInterfaceType.None;
                interfaceName = string.Empty;
            }
            catch (Exception ex)
            {
                // Remove to upper level
                throw (ex);
            }
        }

        /// <summary>
        /// Cut off the ADDRESS field of the value
        /// This function needs to handle with value which is representing memory address
        /// DalWapper Has a bug when transfer around ULONG boundery
        /// So, the function convert the address to 32bit address
        /// </summary>
        /// <param name="value"> The address value </param>
        /// <returns> The new value </returns>
        private ulong PrepareValueUlong(ulong value)
        {
            // Only addresses whose upper 32 bits are all ones are cut down to the low 32 bits, so
            // 0xFFFFFFFF_FED00000 becomes 0xFED00000; any other 64-bit address, such as
            // 0x00000001_00000000, passes through unchanged.
            if ((value & 0xFFFFFFFF00000000) == 0xFFFFFFFF00000000)
            {
                value = value & 0xFFFFFFFF;
            }

            return value;
        }


        /// <summary>
        /// Reads PCI register as byte
        /// </summary>
        /// <param name="bus">Bus number</param>
        /// <param name="device">Device number</param>
        /// <param name="function">Function number</param>
        /// <param name="offset">Relative register's offset (0..0xFF)</param>
        /// <returns></returns>
        public uint ReadPciByte(byte bus, byte device, byte function, uint offset)
        {
            try
            {
                // Byte and word reads are widened to uint, so the upper bits are zero.
                return itp.ReadPciByte(bus, device, function, offset);
            }
            catch (Exception ex)
            {
                // Remove to upper level
                throw (ex);
            }
        }

        /// <summary>
        /// Reads PCI register as word
        /// </summary>
        /// <param name="bus">Bus number</param>
        /// <param name="device">Device number</param>
        /// <param name="function">Function number</param>
        /// <param name="offset">Relative register's offset (0..0xFF)</param>
        /// <returns></returns>
        public uint ReadPciWord(byte bus, byte device, byte function, uint offset)
        {
            try
            {
                return itp.ReadPciWord(bus, device, function, offset);
            }
            catch (Exception ex)
            {
                // Remove to upper level
                throw (ex);
            }
        }

        /// <summary>
        /// Reads PCI register as integer
        /// </summary>
        /// <param name="bus">Bus number</param>
        /// <param name="device">Device number</param>
        /// <param name="function">Function number</param>
        /// <param name="offset">Relative register's offset (0..0xFF)</param>
        /// <returns></returns>
        public uint ReadPciDword(byte bus, byte device, byte function, uint offset)
        {
            try
            {
                return itp.ReadPciDword(bus, device, function, offset);
            }
            catch (Exception ex)
            {
                // Remove to upper level
                throw (ex);
            }
        }

        /// <summary>
        /// Write PCI register as byte
        /// </summary>
        /// <param name="bus">Bus number</param>
        /// <param name="device">Device number</param>
        /// <param name="function">Function number</param>
        /// <param name="offset">Relative register's offset (0..0xFF)</param>
        /// <param name="data">Data to write</param>
        /// <returns></returns>
        public void WritePciByte(byte bus, byte device, byte function, uint offset, uint data)
        {
            try
            {
                itp.WritePciByte(bus, device, function, offset, data);
            }
            catch (Exception ex)
            {
                // Remove to upper level
                throw (ex);
            }
        }

        /// <summary>
        /// Write PCI register as integer
        /// </summary>
        /// <param name="bus">Bus number</param>
        /// <param name="device">Device number</param>
        /// <param name="function">Function number</param>
        /// <param name="offset">Relative register's offset (0..0xFF)</param>
        /// <param name="data">Data to write</param>
        /// <returns></returns>
        public void WritePciDword(byte bus, byte device, byte function, uint offset, uint data)
        {
            try
            {
                itp.WritePciDword(bus, device, function, offset, data);
            }
            catch (Exception ex)
            {
                // Remove to upper level
                throw (ex);
            }
        }

        /// <summary>
        /// Write PCI register as word
        /// </summary>
        /// <param name="bus">Bus number</param>
        /// <param name="device">Device number</param>
        /// <param name="function">Function number</param>
        /// <param name="offset">Relative register's offset (0..0xFF)</param>
        /// <param name="data">Data to write</param>
        /// <returns></returns>
        public void WritePciWord(byte bus, byte device, byte function, uint offset, uint data)
        {
            try
            {
                itp.WritePciWord(bus, device, function, offset, data);
            }
            catch (Exception ex)
            {
                // Remove to upper level
                throw (ex);
            }
        }

        /// <summary>
        /// Return host interface type
        /// </summary>
        /// <returns></returns>
        public HostInterfaceType GetInterfaceType()
        {
            return interfaceType;
        }

        /// <summary>
        /// Return host interface name
        /// </summary>
        /// <returns></returns>
        public string GetInterfaceName()
        {
            return interfaceName;
        }

        /// <summary>
        /// Write byte to the target memory
        /// </summary>
        /// <param name="address">Stsrt address</param>
        /// <param name="data">Data to write</param>
        /// <returns></returns>
        public void HTwriteByte(ulong address, byte data)
        {
            byte[] arr = new byte[] {data};

            try
            {
                address = PrepareValueUlong(address);

                itp.WriteTargetMemory(address, arr, arr.Length);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write uint to the target memory
        /// </summary>
        /// <param name="address">Stsrt address</param>
        /// <param name="data">Data to write</param>
        /// <returns></returns>
        public void HTwriteUint(ulong address, uint data)
        {
            try
            {
                address = PrepareValueUlong(address);

                byte[] arr = BitConverter.GetBytes(data);
                itp.WriteTargetMemory(address, arr, arr.Length);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write 64 bites data to the target memory
        /// </summary>
        /// <param name="address"></param>
        /// <param name="data"></param>
        public void HTwriteUlong(ulong address, ulong data)
        {
            try
            {
                address = PrepareValueUlong(address);

                byte[] arr = BitConverter.GetBytes(data);
                itp.WriteTargetMemory(address, arr, arr.Length);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write data to the target memory
        /// </summary>
        /// <param name="address">Stsrt address</param>
        /// <param name="data">Data to write</param>
        /// <returns></returns>
        public void HTwriteData(ulong address, BitsData data)
        {
            try
            {
                address = PrepareValueUlong(address);
                itp.WriteTargetMemory(address, data.Data, data.SizeInBytes);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write data to the target memory
        /// </summary>
        /// <param name="address">Stsrt address</param>
        /// <param name="data">Data to write</param>
        /// <returns></returns>
        public void HTwriteBuffer(ulong address, byte[] buffer)
        {
            try
            {
                address = PrepareValueUlong(address);
                itp.WriteTargetMemory(address, buffer, buffer.Length);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write buffer to the target memory
        /// </summary>
        /// <param name="address">Start address</param>
        /// <param name="buffer">Buffer to be written</param>
        /// <param name="startIndex">Start index</param>
        /// <param name="size">Size of buffer</param>
        public void HTwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                address = PrepareValueUlong(address);
                
                // The slice is copied into its own array because WriteTargetMemory takes a whole
                // array and a length, with no start index.
                var tempBuffer = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, tempBuffer, 0, size);
                
                itp.WriteTargetMemory(address, tempBuffer, tempBuffer.Length);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write data of size to memory in address
        /// </summary>
        /// <param name="data">Data to be written</param>
        /// <param name="size">Size to be written</param>
        /// <param name="address">Physical memory address</param>
        public void HTwrite(uint data, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);

                // GetBytes of a uint gives four bytes, so a size above 4 asks for more bytes than
                // arr holds.
                byte[] arr = BitConverter.GetBytes(data);
                itp.WriteTargetMemory(address, arr, size);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write data of size to memory in address
        /// </summary>
        /// <param name="data">Data to be written</param>
        /// <param name="size">Size to be written</param>
        /// <param name="address">Physical memory address</param>
        public void HTwrite(ulong data, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);

                // The eight little-endian bytes of data are sent in their low-order-first order,
                // truncated to size.
                byte[] arr = BitConverter.GetBytes(data);
                itp.WriteTargetMemory(address, arr, size);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write array of specific type to memory in address 
        /// </summary>
        // The buffer is an array of value - its length defines how many bytes to be written
        // (so, there is no need for 'size' parameter).
        //
        // The address is a target memory address to write the data to.
        public void HTwrite(Array buffer, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                
                // The cast succeeds only when buffer is a byte[]; any other array type throws and
                // is reported as a write failure.
                itp.WriteTargetMemory(address, (byte[])buffer, buffer.Length);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write data of size to memory in address
        /// </summary>
        /// <param name="data">Data to be written</param>
        /// <param name="size">Size to be written</param>
        /// <param name="address">Physical memory address</param>
        public void HTwrite(object data, int size, ulong address)
        {
            ulong objData = 0;

            try
            {
                // Each branch widens the boxed value to ulong. Signed int and short values are
                // first taken as their unsigned 32-bit pattern, so -1 as a short becomes 0xFFFF.
                // Any other boxed type must unbox as ulong, or the cast throws and is reported as
                // a write failure.
                if (data is byte)
                {
                    objData = (byte)data;
                    objData = objData & 0xFF;
                }
                else if (data is int)
                {
                    objData = (uint)(int)data;
                    objData = objData & 0xFFFFFFFF;
                }
                else if (data is uint)
                {
                    objData = (uint)data;
                    objData = objData & 0xFFFFFFFF;
                }
                else if (data is long)
                {
                    objData = (ulong)(long)data;
                }
                else if (data is ushort)
                {
                    objData = (ushort)data;
                    objData = objData & 0xFFFF;
                }
                else if (data is short)
                {
                    objData = (uint)((short)data);
                    objData = objData & 0xFFFF;
                }
                else
                {
                    objData = (ulong)data;
                }

                address = PrepareValueUlong(address);

                // BitConverter yields eight little-endian bytes, and only the first size bytes are
                // sent, so size must be between 1 and 8.
                byte[] arr = BitConverter.GetBytes(objData);
                itp.WriteTargetMemory(address, arr, size);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write byte array
        /// </summary>
        /// <param name="bufferData">The buffer data</param>
        /// <param name="size">Count data</param>
        /// <param name="address">Target address</param>
        public void HTwrite(byte[] bufferData, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                
                itp.WriteTargetMemory(address, bufferData, size);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write byte by byte to the target memory
        /// </summary>
        /// <param name="bufferData">The buffer data</param>
        /// <param name="from">Start index</param>
        /// <param name="size">Count</param>
        /// <param name="address">Target address</param>
        public void HTwrite(ArrayList bufferData, int from, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);

                // Array.CreateInstance with System.Byte yields a byte[] at run time, which is what
                // lets the later (byte[]) cast succeed.
                Array buff = Array.CreateInstance(Type.GetType("System.Byte"), size);

                int i = from;
                int j = 0;

                // Copies up to size bytes starting at from, and stops early at the end of the
                // list. The rest of buff stays zero, and size bytes are always written.
                while (i < size + from)
                {
                    if (from + j > bufferData.Count - 1)
                    {
                        break;
                    }

                    buff.SetValue((byte) bufferData[from + j], j);
                    i++;
                    j++;
                }

                itp.WriteTargetMemory(address, (byte[])buff, size);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write byte by byte to the target memory
        /// </summary>
        /// <param name="bufferData">The buffer data</param>
        /// <param name="from">Start index</param>
        /// <param name="size">Count</param>
        /// <param name="address">Target address</param>
        public void HTwrite(byte[] bufferData, int from, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);

                Array buff = Array.CreateInstance(Type.GetType("System.Byte"), size);

                int i = from;
                int j = 0;

                // Same bounded copy as the ArrayList overload: missing source bytes are sent as
                // zero, and the full size is still written.
                while (i < size + from)
                {
                    if (from + j > bufferData.Length - 1)
                    {
                        break;
                    }

                    buff.SetValue(bufferData[from + j], j);
                    i++;
                    j++;
                }

                itp.WriteTargetMemory(address, (byte[])buff, size);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Read one byte from IO port 0x80
        /// </summary>
        public byte ReadPort80()
        {
            byte[] bufferData = null;
            try
            {
                // Port 0x80 is accessed directly, without address preparation.
                bufferData = itp.ReadTargetIO(0x80, 1);
                return bufferData[0];
            }
            catch (Exception)
            {
                throw new Exception(
                    String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write one byte to IO port 0x80
        /// </summary>
        public void WritePort80(byte data)
        {
            byte[] bufferData = new byte[] {data};

            try
            {
                itp.WriteTargetIO(0x80, bufferData, 1);
            }
            catch (Exception)
            {
                // The message on this write path reads "read", so logs will show a read failure
                // for a failed port 80 write.
                throw new Exception(
                    String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Read from the target memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <returns></returns>
        public byte HTreadByte(ulong address)
        {
            byte[] bufferData = null;

            try
            {
                address = PrepareValueUlong(address);
                bufferData = itp.ReadTargetMemory(address, 1);

                return bufferData[0];
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Read from the target memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <returns></returns>
        public uint HTreadUint(ulong address)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);
                bufferData = itp.ReadTargetMemory(address, 4);

                // The four bytes are assembled in the host's byte order, which is little-endian on
                // x86.
                return BitConverter.ToUInt32(bufferData, 0);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Read 64 bits data from target memory.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public ulong HTreadUlong(ulong address)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);
                bufferData = itp.ReadTargetMemory(address, 8);

                return BitConverter.ToUInt64(bufferData, 0);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Read from the target memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <returns></returns>
        public BitsData HTreadData(ulong address, int size)
        {
            try
            {
                address = PrepareValueUlong(address);
                return new BitsData(itp.ReadTargetMemory(address, size));
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Read from the target memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <param name="size">Size in bytes</param>
        /// <returns></returns>
        public byte[] HTreadBuffer(ulong address, int size)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);

                bufferData = itp.ReadTargetMemory(address, size);

                return bufferData;
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Read 8-bit from the target IO memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <returns></returns>
        public byte HTIOreadByte(ulong address)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);
                // IO addresses are truncated to 32 bits after PrepareValueUlong, so only the low
                // part of the address reaches the probe.
                bufferData = itp.ReadTargetIO((uint) address, 1);

                return bufferData[0];
            }
            catch (Exception)
            {
                throw new Exception(
                    String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Read 16-bit from the target memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <returns></returns>
        public ushort HTIOreadUshort(ulong address)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);
                bufferData = itp.ReadTargetIO((uint) address, 2);

                return BitConverter.ToUInt16(bufferData, 0);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Read 32-bit from the target IO memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <returns></returns>
        public uint HTIOreadUint(ulong address)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);
                bufferData = itp.ReadTargetIO((uint) address, 4);

                return BitConverter.ToUInt32(bufferData, 0);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Read 64-bit from the target IO memory
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public ulong HTIOreadUlong(ulong address)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);
                bufferData = itp.ReadTargetIO((uint) address, 8);

                return BitConverter.ToUInt64(bufferData, 0);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Read from the target IO memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <param name="size">Size in bytes</param>
        /// <returns></returns>
        public byte[] HTIOreadBuffer(ulong address, int size)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);
                bufferData = itp.ReadTargetIO((uint) address, size);

                return bufferData;
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
            }
        }


        /// <summary>
        /// Write 8-bit to the target IO memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <param name="data">Data to write</param>
        public void HTIOwriteByte(ulong address, byte data)
        {
            byte[] bufferData = new byte[] {data};
            try
            {
                address = PrepareValueUlong(address);
                itp.WriteTargetIO((uint) address, bufferData, 1);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write 16-bit to the target IO memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <param name="data">Data to write</param>
        public void HTIOwriteUshort(ulong address, ushort data)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);
                bufferData = BitConverter.GetBytes(data);
                itp.WriteTargetIO((uint) address, bufferData, 2);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write 32-bit to the target IO memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <param name="data">Data to write</param>
        public void HTIOwriteUint(ulong address, uint data)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);
                bufferData = BitConverter.GetBytes(data);
                itp.WriteTargetIO((uint) address, bufferData, 4);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write 64-bit to the target IO memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <param name="data">Data to write</param>
        public void HTIOwriteUlong(ulong address, ulong data)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);
                bufferData = BitConverter.GetBytes(data);
                itp.WriteTargetIO((uint) address, bufferData, 8);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write to target IO memory
        /// </summary>
        /// <param name="address">Address in target</param>
        /// <param name="buffer">Buffer to be written</param>
        public void HTIOwriteBuffer(ulong address, byte[] buffer)
        {
            try
            {
                address = PrepareValueUlong(address);
                itp.WriteTargetIO((uint) address, buffer, buffer.Length);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
            }
        }

        /// <summary>
        /// Write buffer to the target IO memory
        /// </summary>
        /// <param name="address">Start address</param>
        /// <param name="buffer">Buffer to be written</param>
        /// <param name="startIndex">Start index</param>
        /// <param name="size">Size of buffer</param>
        public void HTIOwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                ulong preparedAdd = PrepareValueUlong(address);
                // The slice is copied out because WriteTargetIO takes no start index. BlockCopy
                // throws when startIndex + size exceeds the buffer.
                byte[] tempBuffer = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, tempBuffer, 0, size);

                itp.WriteTargetIO((uint)preparedAdd, tempBuffer, size);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
            }
        }


        // CPP call: Read from host memory
        public int HIFread(int size, int address)
        {
            throw new Exception("HIFread method is not implimented!");
        }

        // CPP call: Read from host memory
        public byte[] HIFreadBuffer(ulong address, int size)
        {
            throw new Exception("HIFreadBuffer method is not implimented!");
        }

        // CPP call: Write to host memory
        public void HIFwrite(int data, int size, int address)
        {
            throw new Exception("HIFwrite method is not implimented!");
        }

        // CPP call: Write to host memory
        public void HIFwrite(Array buffer, int address)
        {
            throw new Exception("HIFwrite method is not implimented!");
        }

        // CPP call: Write to host memory
        public void HIFwrite(long data, int size, int address)
        {
            throw new Exception("HIFwrite method is not implimented!");
        }

        // CPP call: Write to host memory
        public void HIFwrite(byte[] bufferData, int size, int address)
        {
            throw new Exception("HIFwrite method is not implimented!");
        }

        // CPP call: Write to host memory
        public void HIFwrite(byte[] bufferData, int from, int size, int address)
        {
            throw new Exception("HIFwrite method is not implimented!");
        }

        /// <summary>
        /// Write uint to specified physical address
        /// </summary>
        public void HIFwriteUint(ulong address, uint data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Write to host memory
        /// </summary>
        public void HIFwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read uint from the specified physical address
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public uint HIFreadUint(ulong address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        // CPP call: Write to host memory
        public void HIFwrite(ArrayList bufferData, int from, int size, int address)
        {
            throw new Exception("HIFwrite method is not implimented!");
        }

        // CPP call: Write to host memory
        public void HIFwrite(object data, int size, int address)
        {
            throw new Exception("HIFwrite method is not implimented!");
        }

        /// <summary>
        /// Read 4 bytes form PCI config space (from specified bus/dev/func/register_addr)
        /// </summary>
        public uint ReadPciDword(uint pciexbar, uint bus, uint device, uint function, uint offset)
        {
            try
            {
                // The config-space address is pciexbar + bus*1 MiB + device*32 KiB + function*4
                // KiB + offset; for bus 1, device 2, function 3, offset 0x10 that adds 0x100000 +
                // 0x10000 + 0x3000 + 0x10 = 0x113010 to pciexbar. The sum is computed in uint, so
                // it wraps at 4 GiB before being widened.
                return HTreadUint(pciexbar + bus * 32 * 32768 + device * 32768 + function * 4096 + offset);
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Write 4 bytes form PCI config space (from specified bus/dev/func/register_addr)
        /// </summary>
        public void WritePciDword(uint pciexbar, uint bus, uint device, uint function, uint offset, uint data)
        {
            try
            {
                // Uses the same layout as the read overload: each bus spans 32 devices of 32768
                // bytes, and each function spans 4096 bytes, all in 32-bit arithmetic.
                HTwriteUint(pciexbar + bus * 32 * 32768 + device * 32768 + function * 4096 + offset, data);
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        public uint GetMailBoxAddress()
        {
            throw new Exception("GetMailBoxAddress is not implemented !");
        }

        public byte FinalizeLoading(uint resultAddress)
        {
            throw new Exception("FinalizeLoading is not implemented !");
        }

        /// <summary>
        /// Read an specific base address from configuration space.
        /// </summary>
        public ulong GetHostBaseAddress(string devName, int baseAddressNum)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Perform on physical memory read-modify-write operation with given read- and write-mask.
        /// </summary>

        public void HTreadModifyWriteMaskUint(ulong address, uint andMask, uint orMask)
        {
            try
            {
                // The andMask is applied before the orMask, so a bit set in orMask always ends set
                // even if andMask clears it; for 0xFF with and 0xF0 and or 0x01 the result is
                // 0xF1.
                uint data = HTreadUint(address);
                data = data & andMask;
                data = data | orMask;
                HTwriteUint(address, data);
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Read-modify-write the value of a specified bit location.
        /// </summary>
        public void HTreadModifyWriteBitUint(ulong address, int bitNumber, bool polarity)
        {
            try
            {
                // The read and the write-back are two separate probe accesses, so nothing guards
                // the target from changing the word between them.
                uint data = HTreadUint(address);
                if (polarity == true)
                    HTwriteUint(address, data | (uint)(1 << bitNumber));
                else
                    HTwriteUint(address, data & (uint)(~(1 << bitNumber)));
            }            
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Read the value of a specified bit location.
        /// </summary>
        public bool HTisBitInHightLevelUint(ulong address, int bitNumber)
        {
            try
            {
                uint data = HTreadUint(address);
                // For bitNumber 31, 1 << 31 is negative as an int, and the comparison is still
                // made on the same 32-bit pattern.
                if ((data & (1 << bitNumber)) == (uint)(1 << bitNumber))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Read the value of the given bit range.
        /// </summary>
        public uint HTgetSubValueUint(ulong address, int fromBitLsb, int toBitMsb)
        {
            try
            {
                uint data = HTreadUint(address);                

                uint mask = 1;
                // The loop builds a mask of (toBitMsb - fromBitLsb + 1) ones. For bits 4..7 it
                // runs three times, giving 0xF; when fromBitLsb >= toBitMsb the mask stays a
                // single bit.
                for (int i = fromBitLsb; i < toBitMsb; i++)
                    mask = (mask << 1) | 1;

                uint maskTmp = mask;
                // Moves the mask up to the field position, so bits 4..7 become 0xF0. Bits shifted
                // past bit 31 are lost.
                for (int i = 0; i < fromBitLsb; i++)
                    mask = mask << 1;
                
                data = data & mask;
                
                // Brings the field down to bit 0, so for data 0xAB and bits 4..7 the result is
                // 0xA.
                for (int i = 0; i < fromBitLsb; i++)
                    data = data >> 1;

                data = (data & maskTmp);

                return data;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Set the value of subVal in given bit location in mmio
        /// </summary>
        /// <param name="address"></param>
        /// <param name="subVal"></param>
        /// <param name="fromBit"></param>
        /// <returns></returns>
        public void HTsetSubValueUint(ulong address, uint subVal, int fromBit)
        {
            try
            {
                uint data = HTreadUint(address);                

                // The new value is only ORed in, so bits already set in the field stay set; for
                // example, writing 0x1 into a field that holds 0x2 at fromBit 4 leaves 0x3 there,
                // not 0x1. Bits of subVal shifted past bit 31 are dropped.
                HTwriteUint(address, data | (subVal << fromBit));
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Return if the data of two addresses are equal after reading them from the target
        /// </summary>
        /// <param name="address1"></param>
        /// <param name="address2"></param>
        /// <returns></returns>
        public bool HTisDataEqualUint(ulong address1, ulong address2)
        {
            try
            {
                // The two reads are separate accesses, so the comparison is not atomic.
                uint data1 = HTreadUint(address1);
                uint data2 = HTreadUint(address2);

                return (data1 == data2);

            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Sets a host command
        /// </summary>
        public void SetCommand(string commandName, params object[] args)
        {                        
            // Command names are matched without regard to case, and names not listed here are
            // ignored silently.
            switch (commandName.ToLower())
            {
                case "enablestickymode":
                    // Throws a NullReferenceException if Init has not run, because itp is still
                    // null.
                    itp.EnableStickyMode();
                    break;
                case "disablestickymode":
                    itp.DisableStickyMode();
                    break;
                default:
                    break;
            }
        }

        public object GetCommand(string commandName)
        {
            return null;
        }

        public void HTwriteUshort(ulong address, ushort data)
        {
            try
            {
                address = PrepareValueUlong(address);

                // Writes two little-endian bytes.
                byte[] arr = BitConverter.GetBytes(data);
                itp.WriteTargetMemory(address, arr, arr.Length);
            }
            catch (Exception)
            {
                // Remove to upper level
                throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
            }
        }

        public ushort HTreadUshort(ulong address)
        {
            byte[] bufferData = null;
            try
            {
                address = PrepareValueUlong(address);
                // Reads two bytes and assembles them little-endian.
                bufferData = itp.ReadTargetMemory(address, 2);

                return BitConverter.ToUInt16(bufferData, 0);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
            }
        }
    }
}
