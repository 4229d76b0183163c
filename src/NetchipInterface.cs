/*
 * Connects the host-interface contract to a HAL inherited from CommonInterface, sending each
 * target memory, target I/O, port 80 and interface-memory access through the matching Hal* call.
 * Init opens the NC2282 interface with OsirisHal.ini from the current working directory and
 * records its type, number and name; UnInit closes it and restores the unset values.
 * Address-taking HT, HTIO and HIF methods first pass the address through PrepareValueUlong, then
 * build a byte buffer with BitConverter or from a caller's buffer, and turn a false HAL result
 * into an exception naming the interface. The bit and field helpers and the PCI dword methods are
 * built on HTreadUint and HTwriteUint. Several interface members only throw or do nothing.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using Intel.SSR.Common.Data;

namespace Intel.SSR.Services.HostInterface
{
    /// <summary>
    /// The only state kept here is what Init records and UnInit clears, plus two fixed arguments
    /// handed to the target memory and target IO calls.
    /// </summary>
    class NetchipInterface : CommonInterface, IHostInterface
    {
        /// <summary>
        /// Set from the NC2282 enum value when Init succeeds and reset to -1 by the constructor and
        /// UnInit; Init also uses it as the index into HostInterfaceName.HostIFname.
        /// </summary>
        private int      interfaceNumber;
        /// <summary>
        /// Fills the {0} slot of each HAL failure message, so failures before Init show an empty
        /// name.
        /// </summary>
        private string   interfaceName;
        private HostInterfaceType interfaceType;
        /// <summary>
        /// Stays 1 for the object's life and is passed unchanged as the mode argument of every
        /// target memory and target IO transfer.
        /// </summary>
        private byte uintMode;
        /// <summary>
        /// Stays false and is passed as the last argument of target memory and target IO writes;
        /// interface-memory writes take no such argument.
        /// </summary>
        private bool halVerify;
                
        /// <summary>
        /// Starts in the same closed state UnInit returns to, so a new object and an uninitialized
        /// one look alike to GetInterfaceType and GetInterfaceName.
        /// </summary>
        public NetchipInterface()
        {
            interfaceNumber = -1;
            interfaceType = HostInterfaceType.None;
            interfaceName = String.Empty;
            uintMode = 1;
            halVerify = false;
        }
        /// <summary>
        /// The arguments of these Init overloads are ignored; all three reach the parameterless
        /// Init, so the NC2282 interface is opened whatever type is asked for.
        /// </summary>
        public void Init(int hostInterfaceType, Object special)
        {
            Init();
        }
        public void Init(object special)
        {
            Init();
        }
        public void Init(HostInterfaceType hostInterfaceType, Object special)
        {
            Init();
        }
        /// <summary>
        /// The fields are assigned only after HalOpenInterface returns true, so a failed open
        /// leaves the earlier state untouched.
        /// </summary>
        public void Init()
        {
            try
            {
               // The settings file path is built from the process's current working directory at
               // call time, so changing that directory changes which file the HAL receives.
               if (false == HalOpenInterface((short)HostInterfaceType.NC2282,(Path.Combine(Directory.GetCurrentDirectory(),"OsirisHal.ini"))))
                {
                    // This throw only routes the false result into the catch below, which supplies
                    // the common message.
                    throw new Exception();
                }

                interfaceType = HostInterfaceType.NC2282;
                interfaceNumber = (int)HostInterfaceType.NC2282;
                interfaceName = HostInterfaceName.HostIFname[interfaceNumber];
            }
            catch (Exception )
            {
                // Any failure in the block, including a bad HostIFname index or an exception from
                // the HAL, is replaced by this single message and the original exception is not
                // attached.
                throw new Exception(String.Format("Can not open Netchip host interface!"));
            }
        }
        /// <summary>
        /// The fields are reset only if HalCloseInterface returns without throwing; its boolean
        /// result is not checked.
        /// </summary>
        public void UnInit()
        {
            try
            {

                HalCloseInterface();
                interfaceNumber = -1;
                interfaceType = HostInterfaceType.None;
                interfaceName = String.Empty;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public HostInterfaceType GetInterfaceType()
        {
            return interfaceType;
        }
        public string GetInterfaceName()
        {
            return interfaceName;
        }
        /// <summary>
        /// Only an address whose upper 32 bits are all ones is changed, by cutting it to its low 32
        /// bits. Example: -4096 widened to 0xFFFFFFFFFFFFF000 becomes 0xFFFFF000, while
        /// 0x0000000100001000 or 0xFFFF000000001000 pass through unchanged.
        /// </summary>
        private UInt64 PrepareValueUlong(UInt64 value)
        {
            //sign extend
            if ((value & 0xffffffff00000000) == 0xffffffff00000000)
            { value = value & 0x00000000ffffffff; }

            return value;
        }
        /// <summary>
        /// The byte is wrapped in a one-element array because the HAL write takes a buffer plus a
        /// length.
        /// </summary>
        public void HTwriteByte(UInt64 address, byte data) 
        {
            byte[] dataToWriteByte = new byte[1] { data };
            try
            {
                // sign extend
                address = PrepareValueUlong(address);
 
                // A false result from the HAL becomes an exception; the catch below passes it and
                // any other exception on to the caller.
                if (false == HalWriteTargetMemory(dataToWriteByte, uintMode, dataToWriteByte.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HTwriteUint(UInt64 address, UInt32 data) 
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // BitConverter lays the value out in host byte order, so on a little-endian host
                // 0x12345678 goes out as 78 56 34 12; the length is always 4.
                Byte[] dataToWrite = BitConverter.GetBytes(data);
                if (false == HalWriteTargetMemory( dataToWrite, uintMode, dataToWrite.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HTwriteUlong(UInt64 address,UInt64 data)
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // Same path as HTwriteUint with the 8-byte image of the value.
                Byte[] dataToWrite = BitConverter.GetBytes(data);
                if (false == HalWriteTargetMemory(dataToWrite, uintMode, dataToWrite.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HTwriteData(UInt64 address, BitsData data) 
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // The HAL is given SizeInBytes as the count, not the length of the Data array.
                if (false == HalWriteTargetMemory(data.Data, uintMode, data.SizeInBytes, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HTwriteBuffer(UInt64 address, byte[] buffer) 
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // A null buffer fails on buffer.Length with a NullReferenceException, which the
                // catch passes on.
                if (false == HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void HTwriteBuffer(UInt64 address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // The slice is copied into its own array so the HAL sees data starting at index 0;
                // Buffer.BlockCopy throws ArgumentException if startIndex plus size runs past the
                // source, and nothing is written then.
                byte[] b = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, b, 0, size);

                if (false == HalWriteTargetMemory(b, uintMode, b.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void HTwrite(UInt32 data, int size, UInt64 address)
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                Byte[] dataToWrite = BitConverter.GetBytes(data);
                // The buffer is always the 4-byte image while size is the count given to the HAL,
                // so size picks leading bytes: size 2 with 0x12345678 on a little-endian host
                // sends 78 56.
                if (false == HalWriteTargetMemory(dataToWrite, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void HTwrite(UInt64 data, int size, UInt64 address)
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // As the UInt32 overload but with an 8-byte image, so size picks leading bytes of
                // the 64-bit value.
                Byte[] dataToWrite = BitConverter.GetBytes(data);
                if (false == HalWriteTargetMemory(dataToWrite, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HTwrite(Array buffer, UInt64 address)
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // The cast needs the Array to be a byte[]; any other element type raises
                // InvalidCastException before the HAL is called.
                if (false == HalWriteTargetMemory((byte[])buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Widens the boxed value to UInt64 so every case goes out through one 8-byte image, and
        /// size then chooses how many leading bytes are sent.
        /// </summary>
        public void HTwrite(object data, int size, UInt64 address)
        {
            UInt64 dataToWrite = 0;

            try
            {
                // The type tests run in order and the final branch unboxes to UInt64, which
                // succeeds only for a boxed UInt64; sbyte or Single, for example, throw
                // InvalidCastException and nothing is written.
                if (data is byte)
                {
                    // A byte already fits in 8 bits, so this mask changes nothing; the UInt16 and
                    // UInt32 masks below are likewise no-ops.
                    dataToWrite = (byte)data;
                    dataToWrite &= 0xFF;
                }
                else if (data is Int32)
                {
                    // In the default unchecked context a negative Int32 keeps its two's-complement
                    // bits: -1 becomes 0xFFFFFFFF, and the upper half stays zero.
                    dataToWrite = (UInt32)((Int32)data);
                    dataToWrite &= 0xFFFFFFFF;
                }
                else if (data is UInt32)
                {
                    dataToWrite = (UInt32)data;
                    dataToWrite &= 0xFFFFFFFF;
                }
                else if (data is Int64)
                    dataToWrite = (UInt64)((Int64)data);
                else if (data is UInt16)
                {
                    dataToWrite = (UInt16)data;
                    dataToWrite &= 0xFFFF;
                }
                else if (data is Int16)
                {
                    // The cast through UInt32 spreads the Int16 sign bit and the 0xFFFF mask trims
                    // it again: -2 becomes 0xFFFFFFFE and then 0xFFFE.
                    dataToWrite = (UInt32)((Int16)data);
                    dataToWrite &= 0xFFFF;
                }
                else
                    dataToWrite = (UInt64)data;

                // sign extend
                address = PrepareValueUlong(address);

                // The 8-byte image has the low byte first on a little-endian host, so size 2 with
                // 0x1234 sends 34 12.
                Byte[] dataToWriteInBytes = BitConverter.GetBytes(dataToWrite);
                if (false == HalWriteTargetMemory(dataToWriteInBytes, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HTwrite(byte[] bufferData, int size, UInt64 address)
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                if (false == HalWriteTargetMemory(bufferData, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Builds a size-byte array from the list starting at index from and always writes all size
        /// bytes, even if the list runs out early.
        /// </summary>
        public void HTwrite(ArrayList bufferData, int from, int size, UInt64 address)
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // The new array starts zeroed, so any position the loop does not reach is written
                // as zero.
                Array data = Array.CreateInstance(Type.GetType("System.Byte"), size);
                int i = from;
                int j = 0;
                // i and j advance together; i only limits the loop to size passes while j indexes
                // both the list offset and the target slot.
                while (i < size + from)
                {
                    // Copying stops once from + j passes the last list index. Example: Count 5,
                    // from 3, size 4 copies items 3 and 4 and leaves bytes 2 and 3 zero; a from
                    // past the list copies nothing and size zero bytes are written.
                    if ((from + j) > (bufferData.Count - 1))
                        break;
                    // Each item must be a boxed byte; unboxing another type, such as a boxed int,
                    // throws InvalidCastException.
                    data.SetValue((byte)bufferData[from + j], j);
                    i++;
                    j++;
                }
                if (false == HalWriteTargetMemory((byte[])data, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Same copy with zero fill as the ArrayList overload, reading straight from the byte
        /// array.
        /// </summary>
        public void HTwrite(byte[] bufferData, int from, int size, UInt64 address)
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                Array data = Array.CreateInstance(Type.GetType("System.Byte"), size);
                int i = from;
                int j = 0;
                while (i < size + from)
                {
                    if ((from + j) > (bufferData.Length - 1))
                        break;
                    data.SetValue(bufferData[from + j], j);
                    i++;
                    j++;
                }
                if (false == HalWriteTargetMemory((byte[])data, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

       

        /// <summary>
        /// Port 80 has its own HAL calls that take no address, so PrepareValueUlong is not
        /// involved.
        /// </summary>
        public Byte ReadPort80()
        {
            Byte returnData = 0;
            try
            {
                // Unlike the memory reads, the result arrives through a ref byte rather than an
                // array.
                if (false == HalReadPort80(ref returnData))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                
                return (returnData);
            }
            catch (Exception e)
            {
                throw e;
            }
       }

        public void WritePort80(byte data) 
        {
            try
            {
                if (false == HalWritePort80(data))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public byte HTreadByte(ulong address)
        {
            byte[] targetMemoryBytes = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // The HAL supplies the array through the ref argument; only its first element is
                // returned.
                if (false == HalReadTargetMemory(ref targetMemoryBytes, uintMode, 1, address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                
                return (targetMemoryBytes[0]);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public uint HTreadUint(ulong address)
        {
            byte[] readBytes = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                if (false == HalReadTargetMemory(ref readBytes, uintMode, sizeof(UInt32), address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                
                // Decoded in host byte order by BitConverter, the same order HTwriteUint uses to
                // encode.
                return (BitConverter.ToUInt32(readBytes, 0));
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public ulong HTreadUlong(UInt64 address)
        {
            byte[] readBytes = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                if (false == HalReadTargetMemory(ref readBytes, uintMode, sizeof(UInt64), address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                
                return (BitConverter.ToUInt64(readBytes, 0));
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public BitsData HTreadData(UInt64 address, int size)
        {
            byte[] readBytes = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                if (false == HalReadTargetMemory(ref readBytes, uintMode, size, address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                
                // The BitsData is built from the array exactly as the HAL returned it.
                return (new BitsData(readBytes));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public byte[] HTreadBuffer(UInt64 address, int size)
        {
            byte[] readBytes = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                if (false == HalReadTargetMemory(ref readBytes, uintMode, size, address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                
                // The array the HAL filled is handed to the caller as is.
                return (readBytes);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

      
        /// <summary>
        /// The I/O reads follow the memory reads but go through HalReadTargetIO, with fixed counts
        /// of 1, 2, 4 or 8 bytes matching the decoded type.
        /// </summary>
        public byte HTIOreadByte(UInt64 address)
        {
            byte[] readBytes = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                if (false == HalReadTargetIO(ref readBytes, uintMode, 1, address))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                
                return (readBytes[0]);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public ushort HTIOreadUshort(UInt64 address)
        {
            byte[] readBytes = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                if (false == HalReadTargetIO(ref readBytes, uintMode, 2, address))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                
                return (BitConverter.ToUInt16(readBytes, 0));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public uint HTIOreadUint(UInt64 address)
        {
            byte[] readBytes = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                if (false == HalReadTargetIO(ref readBytes, uintMode, sizeof(UInt32), address))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                
                return (BitConverter.ToUInt32(readBytes, 0));
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public ulong HTIOreadUlong(ulong address)
        {
            byte[] readBytes = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                if (false == HalReadTargetIO(ref readBytes, uintMode, sizeof(UInt64), address))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                
                return (BitConverter.ToUInt64(readBytes, 0));
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// The size argument is only the count requested; the array is returned as the HAL supplied
        /// it.
        /// </summary>
        public byte[] HTIOreadBuffer(UInt64 address, int size)
        {
            byte[] readBytes = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                if (false == HalReadTargetIO(ref readBytes, uintMode, size, address))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                
                return (readBytes);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void HTIOwriteByte(UInt64 address, byte data)
        {
            byte[] bytesToWrite = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // The byte is widened to a 2-byte image while the count is 1, so only the first
                // byte is sent, which on a little-endian host is the data byte.
                bytesToWrite = BitConverter.GetBytes((short)data);

                if (false == HalWriteTargetIO(bytesToWrite, uintMode, 1, address, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HTIOwriteUshort(UInt64 address, ushort data)
        {
            byte[] bytesToWrite = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                bytesToWrite = BitConverter.GetBytes(data);

                if (false == HalWriteTargetIO(bytesToWrite, uintMode, 2, address, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HTIOwriteUint(UInt64 address, uint data)
        {
            byte[] bytesToWrite = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                bytesToWrite = BitConverter.GetBytes(data);

                // The literal counts 2, 4 and 8 in these writes match the BitConverter image sizes
                // of ushort, uint and ulong.
                if (false == HalWriteTargetIO(bytesToWrite, uintMode, 4, address, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void HTIOwriteUlong(ulong address, ulong data)
        {
            byte[] bytesToWrite = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                bytesToWrite = BitConverter.GetBytes(data);

                if (false == HalWriteTargetIO(bytesToWrite, uintMode, 8, address, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void HTIOwriteBuffer(UInt64 address, byte[] buffer)
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // A null buffer fails on buffer.Length and the NullReferenceException is passed
                // on.
                if (false == HalWriteTargetIO(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void HTIOwriteBuffer(UInt64 address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                // sign extend
                UInt64 realAddress = PrepareValueUlong(address);

                byte[] b = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, b, 0, size);

                if (false == HalWriteTargetIO(b, uintMode, size, realAddress, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }



        /// <summary>
        /// Reads size bytes of interface memory and widens them to an Int32 by copying them into a
        /// zeroed 4-byte buffer.
        /// </summary>
        public Int32 HIFread(int size, Int32 address)
        {
            byte[] readBytes = null;
            byte[] readBuffer = new byte[4];
            try
            {
                // sign extend
                UInt64 translatedAddress = PrepareValueUlong((UInt32)address);

                // translatedAddress comes from the int address cast to UInt32, so its upper half
                // is zero and PrepareValueUlong leaves it as is: -4096 becomes 0x00000000FFFFF000
                // in the default unchecked context.
                if (false == HalReadInterfaceMemory(ref readBytes, size, translatedAddress))
                {
                    throw new Exception(String.Format("Can not read intergace memory! Host Interface: {0}", interfaceName));
                }
                
                // Convert the read value to right size.
                Buffer.BlockCopy(readBytes, 0, readBuffer, 0, size);
                // Bytes beyond size stay zero. Example on a little-endian host: size 2 reading 34
                // 12 returns 0x00001234. A size above 4, or above the length the HAL returned,
                // makes BlockCopy throw ArgumentException.
                return (BitConverter.ToInt32(readBuffer, 0));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public uint HIFreadUint(ulong address)
        {
            byte[] readBytes = null;
            try
            {
                // sign extend
                UInt64 translatedAddress = PrepareValueUlong(address);

                // The count is fixed at 4 to match the ToUInt32 decode below.
                if (false == HalReadInterfaceMemory(ref readBytes, 4, translatedAddress))
                {
                    throw new Exception(String.Format("Can not read intergace memory! Host Interface: {0}", interfaceName));
                }
                
                return (BitConverter.ToUInt32(readBytes, 0));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public byte[] HIFreadBuffer(ulong address, int size)
        {
            byte[] readBytes = null;

            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                if (false == HalReadInterfaceMemory(ref readBytes, size, address))
                {
                    throw new Exception(String.Format("Can not read intergace memory! Host Interface: {0}", interfaceName));
                }
                
                return readBytes;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void HIFwrite(Int32 data, int size, Int32 address)
        {
            byte[] dataToWrite = null;
            try
            {
                // sign extend
                UInt64 translatedAddress = PrepareValueUlong((UInt32)address);

                // GetBytes yields 4 bytes and size picks the leading ones, as in the target-memory
                // HTwrite overloads.
                dataToWrite = BitConverter.GetBytes(data);

                if (false == HalWriteInterfaceMemory(dataToWrite, size, translatedAddress))
                {
                    throw new Exception(String.Format("Can not wrtie to intergace memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HIFwrite(Array buffer, Int32 address)
        {
            try
            {
                // sign extend
                UInt64 translatedAddress = PrepareValueUlong((UInt32)address);

                // The cast needs a byte[], and the whole array length is written.
                if (false == HalWriteInterfaceMemory((byte[])buffer, buffer.Length, translatedAddress))
                {
                    throw new Exception(String.Format("Can not wrtie to intergace memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HIFwrite(Int64 data, int size, int address)
        {
            UInt64 translatedAddress;
            byte[] dataToWrite = null;
            try
            {
                // sign extend
                translatedAddress = PrepareValueUlong((UInt32)address);

                // Uses the 8-byte image of the Int64; size selects the leading bytes.
                dataToWrite = BitConverter.GetBytes(data);
                if (false == HalWriteInterfaceMemory(dataToWrite, size, translatedAddress))
                {
                    throw new Exception(String.Format("Can not wrtie to intergace memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HIFwrite(byte[] bufferData, int size, int address)
        {
            try
            {
                // sign extend
                UInt64 translatedAddress = PrepareValueUlong((UInt32)address);

                if (false == HalWriteInterfaceMemory(bufferData, size, translatedAddress))
                {
                    throw new Exception(String.Format("Can not wrtie to intergace memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void HIFwriteUint(ulong address, uint data)
        {
            try
            {
                // sign extend
                UInt64 translatedAddress = PrepareValueUlong(address);

                // This overload takes a ulong address, so a full 64-bit value reaches
                // PrepareValueUlong instead of passing through UInt32.
                if (false == HalWriteInterfaceMemory(BitConverter.GetBytes(data), 4, translatedAddress))
                {
                    throw new Exception(String.Format("Can not wrtie to intergace memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Unlike the HTwrite copy loops there is no end-of-buffer check: from + size beyond the
        /// array throws IndexOutOfRangeException and nothing is written.
        /// </summary>
        public void HIFwrite(byte[] bufferData, int from, int size, int address)
        {
            try
            {
                // sign extend
                UInt64 translatedAddress = PrepareValueUlong((UInt32)address);

                Array data = Array.CreateInstance(Type.GetType("System.Byte"), size);
                int i = from;
                int j = 0;
                while (i < size + from)
                {
                    data.SetValue(bufferData[from + j], j);
                    i++;
                    j++;
                }
                if (false == HalWriteInterfaceMemory((byte[])data, size, translatedAddress))
                {
                    throw new Exception(String.Format("Can not wrtie to intergace memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Same copy as the loop above, keyed by startIndex and taking a 64-bit address; the slice
        /// must lie inside buffer.
        /// </summary>
        public void HIFwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                // sign extend
               UInt64 translatedAddress = PrepareValueUlong(address);

                Array data = Array.CreateInstance(Type.GetType("System.Byte"), size);
                int i = startIndex;
                int j = 0;
                while (i < size + startIndex)
                {
                    data.SetValue(buffer[startIndex + j], j);
                    i++;
                    j++;
                }
                if (false == HalWriteInterfaceMemory((byte[])data, size, translatedAddress))
                {
                    throw new Exception(String.Format("Can not wrtie to intergace memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Items go to SetValue without an unboxing cast, and reading past the list's Count throws
        /// ArgumentOutOfRangeException rather than padding with zeros.
        /// </summary>
        public void HIFwrite(ArrayList bufferData, int from, int size, int address)
        {
            try
            {
                // sign extend
                UInt64 translatedAddress = PrepareValueUlong((UInt32)address);

                Array data = Array.CreateInstance(Type.GetType("System.Byte"), size);
                int i = from;
                int j = 0;
                while (i < size + from)
                {
                    data.SetValue(bufferData[from + j], j);
                    i++;
                    j++;
                }
                if (false == HalWriteInterfaceMemory((byte[])data, size, translatedAddress))
                {
                    throw new Exception(String.Format("Can not wrtie to intergace memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Uses the same type widening as HTwrite(object, ...), but the int address is routed
        /// through UInt32 like the other int-address HIF methods.
        /// </summary>
        public void HIFwrite(object data, int size, int address)
        {
            UInt64 dataToWrite;
            UInt64 translatedAddress;
            byte[] dataToWriteInBytes = null;

            try
            {
                if (data is byte)
                {
                    dataToWrite = ((byte)data);
                    dataToWrite &= 0xFF;
                }
                else if (data is Int32)
                {
                    dataToWrite = (UInt32)(Int32)data;
                    dataToWrite &= 0xFFFFFFFF;
                }
                else if (data is UInt32)
                {
                    dataToWrite = (UInt32)data;
                    dataToWrite &= 0xFFFFFFFF;
                }
                else if (data is Int64)
                    dataToWrite = (UInt64)((Int64)data);
                else if (data is UInt16)
                {
                    dataToWrite = (UInt16)data;
                    dataToWrite &= 0xFFFF;
                }
                else if (data is Int16)
                {
                    dataToWrite = (UInt32)((Int16)data);
                    dataToWrite &= 0xFFFF;
                }
                else
                    dataToWrite = (UInt64)data;

                // sign extend
                translatedAddress = PrepareValueUlong((UInt32)address);

                dataToWriteInBytes = BitConverter.GetBytes(dataToWrite);
                if (false == HalWriteInterfaceMemory(dataToWriteInBytes, size, translatedAddress))
                {
                    throw new Exception(String.Format("Can not wrtie to intergace memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }        
        }
        /// <summary>
        /// These interface members are not provided by this class and throw on every call.
        /// </summary>
        public uint GetMailBoxAddress()
        {
            throw new Exception("GetMailBoxAddress is not implemented !");
        }
        public byte  FinalizeLoading(uint resultAddress)
        {
            throw new Exception("FinalizeLoading is not implemented !");
        }
        public ulong GetHostBaseAddress(string devName, int baseAddressNum)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public uint ReadPciByte(byte bus, byte device, byte function, uint offset)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public uint ReadPciWord(byte bus, byte device, byte function, uint offset)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public uint ReadPciDword(byte bus, byte device, byte function, uint offset)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public void WritePciByte(byte bus, byte device, byte function, uint offset, uint data)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public void WritePciWord(byte bus, byte device, byte function, uint offset, uint data)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public void WritePciDword(byte bus, byte device, byte function, uint offset, uint data)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }


        /// <summary>
        /// Adds to pciexbar the bus times 32*32768 (1 MiB), the device times 32 KiB and the
        /// function times 4 KiB, the PCI Express enhanced configuration layout. Example: bus 1,
        /// device 2, function 3, offset 0x10 gives pciexbar + 0x113010.
        /// </summary>
        public uint ReadPciDword(uint pciexbar, uint bus, uint device, uint function, uint offset)
        {
            try
            {
                // The sum is computed in uint and wraps past 4 GiB in the default unchecked
                // context before being widened for HTreadUint.
                return HTreadUint(pciexbar + bus * 32 * 32768 + device * 32768 + function * 4096 + offset);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void WritePciDword(uint pciexbar, uint bus, uint device, uint function, uint offset, uint data)
        {
            try
            {
                // Uses the same address arithmetic as the read, so equal arguments reach the same
                // dword.
                HTwriteUint(pciexbar + bus * 32 * 32768 + device * 32768 + function * 4096 + offset, data);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Read and write are separate transfers, and the value written is the one read plus the
        /// single bit change, so any change to the register between the two transfers is
        /// overwritten.
        /// </summary>
        public void HTreadModifyWriteBitUint(ulong address, int bitNumber, bool polarity)
        {
            try
            {
                uint data = HTreadUint(address);
                // 1 << bitNumber is an int shift and C# uses only the low 5 bits of the count, so
                // bitNumber 32 acts like 0; bit 31 yields 0x80000000 after the uint cast.
                if (polarity)
                    HTwriteUint(address, data | (uint)(1 << bitNumber));
                else
                    HTwriteUint(address, data & ~((uint)(1 << bitNumber)));
            }
            catch (Exception e)
            {
                throw e;
            }
 
        }

        public bool HTisBitInHightLevelUint(ulong address, int bitNumber)
        {
           try
          {
                uint data = HTreadUint(address);
                // Tests against the single-bit mask; for bit 31 both sides become int.MinValue, so
                // the comparison still holds.
                if (((int)data & (1 << bitNumber)) == (1 << bitNumber))
                    return true;
                else
                    return false;
          }
           catch (Exception e)
           {
               throw e;
           }
        }
        
        /// <summary>
        /// AND runs before OR, so a bit set in orMask ends as 1 even if andMask clears it. Example:
        /// 0xF0F0 with andMask 0xFF00 and orMask 0x0005 is written back as 0xF005.
        /// </summary>
        public void HTreadModifyWriteMaskUint(ulong address, uint andMask, uint orMask)
        {
            try
            {
                uint data = HTreadUint(address);

                data &= andMask;
                data |= orMask;

                HTwriteUint(address, data);
            }
            catch (Exception e)
            {
                throw e;
            }
 
        }


        /// <summary>
        /// Returns bits fromBitLsb through toBitMsb inclusive, shifted down to bit 0.
        /// </summary>
        public uint HTgetSubValueUint(ulong address, int fromBitLsb, int toBitMsb)
        {
            uint data;
            uint mask = 1;
            uint temp;

            try
            {
                data = HTreadUint(address);

                // Builds toBitMsb - fromBitLsb + 1 ones; if toBitMsb is not above fromBitLsb the
                // loop never runs and the mask stays the single bit 1.
                for (int i = fromBitLsb; i < toBitMsb; i++)
                    mask = (mask << 1) | 1;
                
                temp = mask;

                for (int j = 0; j < fromBitLsb; j++)
                    mask = mask << 1;

                data = data & mask;

                for (int k = 0; k < fromBitLsb; k++)
                    data = data >> 1;

                // temp is the unshifted mask, so this AND removes anything above the field.
                // Example: data 0xABCD, bits 4 to 7: mask 0xF, shifted 0xF0, data & 0xF0 = 0xC0,
                // shifted down gives 0xC.
                return data & temp;
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        public void HTsetSubValueUint(ulong address, uint subVal, int fromBit)
        {
            try
            {
                uint data = HTreadUint(address);
                // The new value is ORed in without clearing the field first, so bits already 1
                // stay 1: a field holding 0b10 given subVal 0b01 becomes 0b11. Bits of subVal
                // wider than the field are ORed in as well.
                HTwriteUint(address, data | (subVal << fromBit));
            }
            catch (Exception e)
            {
                throw e;
            }
 
        }

 
        /// <summary>
        /// The two addresses are read one after the other through separate HTreadUint calls.
        /// </summary>
        public bool HTisDataEqualUint(ulong address1, ulong address2)
        {
            try
            {
                uint d1 = HTreadUint(address1);
                uint d2 = HTreadUint(address2);
                return d1 == d2;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Commands are accepted and ignored, and GetCommand returns null for any name.
        /// </summary>
        public void SetCommand(string commandName, params object[] args)
        { 
        }
        public Object GetCommand(string commandName)
        {
            return null;
        }

        public void HTwriteUshort(ulong address, ushort data)
        {
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // Converting through short keeps the same 16 bits, giving a 2-byte image in host
                // byte order.
                Byte[] dataToWrite = BitConverter.GetBytes((short)data);
                if (false == HalWriteTargetMemory(dataToWrite, uintMode, dataToWrite.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception e)
            {
                throw e;
            }        
        }


        public ushort HTreadUshort(ulong address)
        {
            byte[] readBytes = null;
            try
            {
                // sign extend
                address = PrepareValueUlong(address);

                // Reads 2 bytes and decodes them in the same byte order HTwriteUshort uses to
                // encode.
                if (false == HalReadTargetMemory(ref readBytes, uintMode, sizeof(UInt16), address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                
                return (BitConverter.ToUInt16(readBytes, 0));
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
