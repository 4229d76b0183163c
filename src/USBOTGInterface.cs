/*
 * Drives a target over a USB-OTG link by carrying out the IHostInterface calls through Hal
 * methods. Init opens the link from an ini file beside the running assembly and records name, type
 * and number; UnInit closes it and clears them, and Dispose calls UnInit only while that number
 * still marks the link open. Each memory or IO transfer passes its address through
 * PrepareValueUlong, moves the data as a byte array, and hands it with the shared uintMode
 * setting, plus halVerify for writes, to a Hal read or write, turning a false result into an
 * Exception. The bit, mask and pciexbar PCI helpers are built from HTreadUint and HTwriteUint; the
 * HIF, mailbox and other PCI members only throw.
 */
using System;
using System.Linq;
using System.Text;
using Intel.SSR.Services.ProbeCPU;

using System.Reflection;
using System.IO;
using System.Collections;
using Intel.SSR.Common.Data;


#pragma warning disable 0162

namespace Intel.SSR.Services.HostInterface
{
    /// <_summary>
    /// USBOTG host interface class
    /// </_summary>
    public class USBOTGInterface : CommonInterface, IHostInterface, IDisposable
    {
        /// <_summary>
        /// host interface number
        /// if it is -1 host interface object is not accesable
        /// </_summary>
        private int			interfaceNumber;

        /// <_summary>
        /// interface name
        /// </_summary>
        private string			interfaceName;
        

        /// <_summary>
        /// 'host interface type
        /// </_summary>
        private HostInterfaceType	interfaceType;


        /// <_summary>
        /// uint mode
        /// </_summary>
        private byte uintMode;

        /// <_summary>
        /// use halVerify flag
        /// </_summary>
        private bool halVerify;

        /// <_summary>
        /// default constructor USBOTGInterface
        /// </_summary>
        public USBOTGInterface()
        {
            // Starting as -1, None and an empty name means Dispose does nothing on an object whose
            // Init never succeeded.
            interfaceNumber            = -1;
            interfaceType              = HostInterfaceType.None;
            interfaceName              = string.Empty;
            // Neither value changes after construction: uintMode goes to every memory and IO Hal
            // call and halVerify to every such write.
            uintMode = 1;
            halVerify = false;
        }

        /// <_summary>
        /// init host interface
        /// </_summary>
        public void Init(int hostInterfaceType, object special)
        {
            // The requested type and special argument are ignored; every Init overload runs the
            // parameterless one, so a USB-OTG link is opened whatever type is asked for.
            Init();
        }

        /// <summary>
        /// init host interface
        /// </summary>
        public void Init()
        {
            try
            {
                // The ini path comes from the folder of the assembly that holds this class, so it
                // does not depend on the process's working directory.
                bool loadFromHalIni = HalOpenInterface(1,	Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),"OsirisHal.ini"));
                // A false result is thrown so it lands in the same catch as an exception raised
                // inside the Hal call.
                if (!loadFromHalIni)
                    throw new Exception();
                // These fields change only after the open succeeds, so a failed Init leaves the
                // object in its closed state.
                interfaceName = "USB-OTG";
                interfaceType = HostInterfaceType.USBOTG;
                // Dispose tests for this exact value to decide whether the link is open.
                interfaceNumber = (int)HostInterfaceType.USBOTG;

            }
            catch (Exception)
            {
                // Whatever the cause, the caller sees this one message; the original exception is
                // not attached as the inner exception.
                throw new Exception(string.Format("Can not open USB-OTG host interface!"));
                
            }
        }
        /// <summary>
        /// init host interface
        /// </summary>
        public void Init(object special)
        {
            Init();
        }
        /// <summary>
        /// init host interface
        /// </summary>
        public void Init(HostInterfaceType hostInterfaceType, object special)
        {
            Init();
        }


        /// <_summary>
        /// uninit host interface
        /// </_summary>
        public void UnInit()
        {
            try
            {
                // The fields are reset only if the close returns; if it throws they still mark the
                // link open, so a later Dispose will call UnInit again.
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
        /// Clears the upper 32 bits only when all of them are set, as they are after a negative
        /// 32-bit value is sign-extended. For example 0xFFFFFFFF_FED00000 becomes 0xFED00000, while
        /// 0x00000001_00000000 and 0xFFFF0000_00000000 pass unchanged because their upper halves
        /// are not all ones.
        /// </summary>
        private ulong PrepareValueUlong(ulong value)
        {
            const ulong mask = 0xFFFFFFFF00000000; //masking 
            if ((value & mask) == mask) //check masking 
                value = value & 0xFFFFFFFF;
            return value;

        }

        /// <_summary>
        /// get internal HostInterfaceType enum
        /// </_summary>
        public HostInterfaceType GetInterfaceType()
        {
            return interfaceType;
        }


        /// <_summary>
        /// get interface name
        /// </_summary>
        public string GetInterfaceName()
        {
            return interfaceName;
        }

        #region Special methods
        
        public void HTwriteByte(ulong address, byte data)
        {
            // The byte is wrapped in a one-element array because each Hal write takes an array and
            // a count.
            byte[] buffer = new byte[]{ data };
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


        public void HTwriteUint(ulong address, uint data)
        {
            try
            {
                address = PrepareValueUlong(address);
                // BitConverter lays the value out in the host's byte order; the count is the
                // array's length, 4 here and 8 in HTwriteUlong.
                byte[] buffer = BitConverter.GetBytes(data);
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
        public void HTwriteUlong(ulong address, ulong data)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);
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
        public void HTwriteData(ulong address, BitsData data)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The count comes from SizeInBytes rather than from the length of the Data array.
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
        public void HTwriteBuffer(ulong address, byte[] buffer)
        {
            try
            {
                address = PrepareValueUlong(address);
                // A null buffer throws NullReferenceException at buffer.Length before any
                // transfer, and an empty one is sent with a count of zero.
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
        public void HTwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The slice gets its own array because the Hal write takes only an array and a
                // count, with no start index. Buffer.BlockCopy throws ArgumentException when
                // startIndex + size runs past the source, unlike HTwrite(byte[], from, size,
                // address), which pads a short source with zeros.
                byte[] buff = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, buff, 0, size);
                if (!HalWriteTargetMemory(buff, uintMode, buff.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTwrite(UInt32 data, int size, UInt64 address)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);
                // Unlike HTwriteUint, the count here is size as given, not the 4-byte length of
                // the buffer.
                if (!HalWriteTargetMemory(buffer, uintMode, size, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public void HTwrite(UInt64 data, int size, UInt64 address)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);
                if (!HalWriteTargetMemory(buffer, uintMode, size, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public void HTwrite(Array buffer, UInt64 address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The Array must really be a byte[]: the cast throws InvalidCastException for any
                // other element type.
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

        public void HTwrite(object data, int size, UInt64 address)
        {
            UInt64 dataOneLongInt = 0;
            try
            {
                // Each recognised type is widened to 64 bits. Signed int and short go through
                // uint, so -1 as an int becomes 0xFFFFFFFF and -1 as a short becomes 0xFFFF after
                // its mask, with no sign bits in the upper half.
                if (data is byte)
                {
                    dataOneLongInt = (byte)data;
                    dataOneLongInt &= 0xff;
                }
                else if (data is int)
                {
                    dataOneLongInt = (uint)(int)data;
                    dataOneLongInt &= 0xffffffff;
                }
                else if (data is uint)
                {
                    dataOneLongInt = (uint)data;
                    dataOneLongInt &= 0xffffffff;
                }
                else if (data is long)
                {
                    // A long keeps all 64 bits, so -1 here becomes 0xFFFFFFFFFFFFFFFF.
                    dataOneLongInt = (ulong)(long)data;
                }
                else if (data is ushort)
                {
                    dataOneLongInt = (ushort)data;
                    dataOneLongInt &= 0xffff;
                }
                else if (data is short)
                {
                    dataOneLongInt = (uint)(short)data;
                    dataOneLongInt &= 0xffff;
                }
                else
                {
                    // Any other value is unboxed straight to ulong, which works only for a boxed
                    // ulong; sbyte, float or string throw InvalidCastException here and null
                    // throws NullReferenceException.
                    dataOneLongInt = (ulong)data;
                }
                address = PrepareValueUlong(address);
                // The buffer is always 8 bytes; size is passed on as the count.
                byte[] buffer = BitConverter.GetBytes(dataOneLongInt);
                if (!HalWriteTargetMemory(buffer, uintMode, size, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public void HTwrite(byte[] bufferData, int size, UInt64 address)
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

        public void HTwrite(ArrayList bufferData, int from, int size, UInt64 address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The block is always size bytes long and starts zeroed. The loop copies from
                // index from onward and stops at the end of the list, so missing elements are sent
                // as zero: a 5-element list with from 3 and size 4 fills slots 0 and 1 from
                // elements 3 and 4 and leaves slots 2 and 3 at 0. Each element must be a boxed
                // byte, or the cast throws InvalidCastException.
                Array buffer = Array.CreateInstance(Type.GetType("System.Byte"), size);
                int i = from;
                int j = 0;
                // i and j advance together; i only limits the loop to size steps, while j picks
                // both the source and target slot.
                while (i < size + from)
                {
                    if ((from + j) > (bufferData.Count - 1))
                    {
                        break;
                    }
                    buffer.SetValue((byte)bufferData[(from + j)], j);
                    i++;
                    j++;
                }
                if (!HalWriteTargetMemory((byte[])buffer, uintMode, size, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTwrite(byte[] bufferData, int from, int size, UInt64 address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // Same padding rule as the ArrayList overload: reaching the end of bufferData
                // stops the copy instead of throwing, and a from at or beyond its length sends
                // size zero bytes.
                Array buffer = Array.CreateInstance(Type.GetType("System.Byte"), size);
                int i = from;
                int j = 0;
                while (i < size + from)
                {
                    if ((from + j) > (bufferData.Length - 1))
                    {
                        break;
                    }
                    buffer.SetValue(bufferData[(from + j)], j);
                    i++;
                    j++;
                }
                if (!HalWriteTargetMemory((byte[])buffer, uintMode, size, address, halVerify))
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region Port 80
        public byte ReadPort80()
        {
            byte result = 0;
            try
            {
                // Port 80 uses its own Hal calls, with no address, uintMode or halVerify; the
                // value comes back through the ref argument.
                bool res = HalReadPort80(ref result);
                if (!res)
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void WritePort80(byte data)
        {
            try
            {
                bool res = HalWritePort80(data);
                if (!res)
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        public byte HTreadByte(UInt64 address)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                // On a true result the Hal read has set data through the ref argument, and the
                // value is taken from its first byte.
                if (!HalReadTargetMemory(ref data, uintMode, 1, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                return data[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public UInt32 HTreadUint(UInt64 address)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref data, uintMode, 4, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // BitConverter reads the first 4 bytes in the host's byte order, matching how the
                // writers lay values out.
                return BitConverter.ToUInt32(data, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public UInt64 HTreadUlong(UInt64 address)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref data, uintMode, 8, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                return BitConverter.ToUInt64(data, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public BitsData HTreadData(UInt64 address, int size)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref data, uintMode, size, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // BitsData wraps whatever array the Hal read set; its length is not compared with
                // size here.
                return new BitsData(data);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public byte[] HTreadBuffer(UInt64 address, int size)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                // The array returned is the one the Hal read set through ref, not a copy made
                // here.
                if (!HalReadTargetMemory(ref data, uintMode, size, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                return data;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }


        public Byte HTIOreadByte(UInt64 address)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                // IO reads mirror the memory reads but go through HalReadTargetIO, with the same
                // address preparation and widths.
                if (!HalReadTargetIO(ref data, uintMode, 1, address))
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return data[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public UInt16 HTIOreadUshort(UInt64 address)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetIO(ref data,uintMode, 2, address))
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return BitConverter.ToUInt16(data, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public uint HTIOreadUint(ulong address)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if(!HalReadTargetIO(ref data,uintMode, 4, address))
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return BitConverter.ToUInt32(data, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public UInt64 HTIOreadUlong(UInt64 address)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetIO(ref data, uintMode, 8, address))
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return BitConverter.ToUInt64(data, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public byte[] HTIOreadBuffer(UInt64 address, int size)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetIO(ref data, uintMode, size, address))
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return data;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }


        public void HTIOwriteByte(UInt64 address, byte data)
        {
            byte[] buffer = null;
            try
            {
                address = PrepareValueUlong(address);
                // GetBytes on a short yields two bytes; the count of 1 passed below sends only the
                // first, which on a little-endian host is data itself.
                buffer = BitConverter.GetBytes((short)data);
                if (!HalWriteTargetIO(buffer, uintMode, 1, address, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        public void HTIOwriteUshort(UInt64 address, UInt16 data)
        {
            byte[] buffer = null;
            try
            {
                address = PrepareValueUlong(address);
                // The width comes from BitConverter: 2 bytes here, 4 in HTIOwriteUint and 8 in
                // HTIOwriteUlong.
                buffer = BitConverter.GetBytes(data);
                if (!HalWriteTargetIO(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public void HTIOwriteUint(UInt64 address, UInt32 data)
        {
            byte[] buffer = null;
            try
            {
                address = PrepareValueUlong(address);
                buffer = BitConverter.GetBytes(data);
                if (!HalWriteTargetIO(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        public void HTIOwriteUlong(UInt64 address, UInt64 data)
        {
            byte[] buffer = null;
            try
            {
                address = PrepareValueUlong(address);
                buffer = BitConverter.GetBytes(data);
                if (!HalWriteTargetIO(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public void HTIOwriteBuffer(UInt64 address, byte[] buffer)
        {
            try
            {
                address = PrepareValueUlong(address);
                if (!HalWriteTargetIO( buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public void HTIOwriteBuffer(UInt64 address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                // The prepared address goes into address_ instead of back into the parameter; the
                // slice is copied for the same reason as in HTwriteBuffer.
                ulong address_ = PrepareValueUlong(address);
                byte[] buff = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, buff, 0, size);
                if (!HalWriteTargetIO(buff,uintMode, size, address_, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        #endregion


        #region IHostInterface Members
        #region Not implemented methods

        /// <summary>
        /// Each HIF member throws NotImplementedException whatever its arguments.
        /// </summary>
        public int HIFread(int size, int address)
        {
            throw new NotImplementedException();
        }

        public uint HIFreadUint(ulong address)
        {
            throw new NotImplementedException();
        }
        public byte[] HIFreadBuffer(ulong address, int size)
        {
            throw new NotImplementedException();
        }


        public void HIFwrite(int data, int size, int address)
        {
            throw new NotImplementedException();
        }
        public void HIFwrite(System.Array buffer, int address)
        {
            throw new NotImplementedException();
        }
        public void HIFwrite(long data, int size, int address)
        {
            throw new NotImplementedException();
        }

        public void HIFwrite(byte[] bufferData, int size, int address)
        {
            throw new NotImplementedException();
        }

        public void HIFwrite(byte[] bufferData, int from, int size, int address)
        {
            throw new NotImplementedException();
        }


        public void HIFwriteUint(ulong address, uint data)
        {
            throw new NotImplementedException();
        }

        public void HIFwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            throw new System.NotImplementedException();
        }

        public void HIFwrite(ArrayList bufferData, int from, int size, int address)
        {
            throw new NotImplementedException();
        }

        public void HIFwrite(object data, int size, int address)
        {
            throw new NotImplementedException();
        }



        #endregion
        #region Mailbox and Flush


        /// <summary>
        /// The mailbox, base-address and byte-addressed PCI members throw a plain Exception rather
        /// than NotImplementedException, so a handler for NotImplementedException alone will not
        /// catch them.
        /// </summary>
        public uint GetMailBoxAddress()
        {
            throw new Exception("GetMailBoxAddress is not implemented !");
        }

        public byte FinalizeLoading(uint resultAddress)
        {
            throw new Exception("FinalizeLoading is not implemented !");
        }


        #endregion
        #region PCI operations


        public ulong GetHostBaseAddress(string devName, int baseAddressNum)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public uint ReadPciByte(byte bus, byte device, byte function, uint offset)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public uint ReadPciWord(byte bus, byte device, byte function, uint offset)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public uint ReadPciDword(byte bus, byte device, byte function, uint offset)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void WritePciByte(byte bus, byte device, byte function, uint offset, uint data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void WritePciWord(byte bus, byte device, byte function, uint offset, uint data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void WritePciDword(byte bus, byte device, byte function, uint offset, uint data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public uint ReadPciDword(uint pciexbar, uint bus, uint device, uint function, uint offset)
        {
            try
            {
                // The address is pciexbar plus 1 MiB per bus, 32 KiB per device and 4 KiB per
                // function, plus offset, summed in uint. For example bus 1, device 2, function 3
                // and offset 0x10 add 0x100000 + 0x10000 + 0x3000 + 0x10 = 0x113010. In the
                // default unchecked context a sum past 4 GiB wraps instead of throwing, and since
                // the widened value never has upper bits set, PrepareValueUlong leaves it alone.
                return HTreadUint(pciexbar + (bus * 32 * 32 * 1024) + (device * 32 * 1024) + (function * 4 * 1024) + (offset));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void WritePciDword(uint pciexbar, uint bus, uint device, uint function, uint offset, uint data)
        {
            try
            {
                // Uses the same address formula as the pciexbar read overload, then writes the 4
                // bytes with HTwriteUint.
                HTwriteUint(pciexbar + (bus * 32 * 32 * 1024) + (device * 32 * 1024) + (function * 4 * 1024) + (offset), data);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #region ADVANCED MemIO


        public void HTreadModifyWriteBitUint(ulong address, int bitNumber, bool polarity)
        {
            try
            {
                // The read and the write are two separate transfers, so the target can change
                // between them. Example: with val 0x0F, bitNumber 4 and polarity true the write is
                // 0x1F; with bitNumber 0 and polarity false it is 0x0E.
                uint val = HTreadUint(address);

                // 1 << bitNumber is an int shift, so C# uses only the low five bits of bitNumber
                // and 32 acts like 0.
                if (polarity == true)
                    HTwriteUint(address, (uint)(val | (1 << bitNumber)));
                else
                    HTwriteUint(address, (uint)(val & (~(1 << bitNumber))));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public bool HTisBitInHightLevelUint(ulong address, int bitNumber)
        {
            try
            {
                uint val = HTreadUint(address);
                // Comparing against 1 << bitNumber in int keeps bit 31 working, where the mask is
                // negative.
                if (((int)val & (1 << bitNumber)) == (1 << bitNumber))
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public uint HTgetSubValueUint(ulong address, int fromBitLsb, int toBitMsb)
        {
            try
            {
                uint temp;

                uint val = HTreadUint(address);
                // Builds toBitMsb - fromBitLsb + 1 ones, moves them up to fromBitLsb, masks, then
                // shifts the field back down. Example: 0xABCD with bits 4 to 7 gives mask 0xF,
                // then 0xF0, masked value 0xC0 and result 0xC. If toBitMsb is below fromBitLsb the
                // first loop never runs and a single bit is returned.
                uint mask = 1;
                for (int i = fromBitLsb; i < toBitMsb; i++)
                    mask = (mask << 1) | 1;

                temp = mask;
                // The shifts move one bit per pass, so a fromBitLsb of 0 skips both loops and the
                // field is already at bit 0.
                for (int i = 0; i < fromBitLsb; i++)
                    mask = mask << 1;

                val = val & mask;

                for (int i = 0; i < fromBitLsb; i++)
                    val = val >> 1;

                val = val & temp;
                return val;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public void HTreadModifyWriteMaskUint(ulong address, uint andMask, uint orMask)
        {
            try
            {
                // andMask clears bits before orMask sets them: 0xFF with andMask 0xF0 and orMask
                // 0x01 is written back as 0xF1.
                uint val = HTreadUint(address);
                val = val & andMask;
                val = val | orMask;
                HTwriteUint(address, val);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public void HTsetSubValueUint(ulong address, uint subVal, int fromBit)
        {
            try
            {
                uint register = HTreadUint(address);
                HTwriteUint(address, register | subVal << fromBit);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public bool HTisDataEqualUint(ulong address1, ulong address2)
        {
            try
            {
                // address1 is read before address2, as two separate transfers, so the two values
                // are not taken at the same moment.
                uint dataRead1 = HTreadUint(address1);
                uint dataRead2 = HTreadUint(address2);
                if (dataRead1 == dataRead2)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion


        #region Commands


        /// <summary>
        /// Any command is accepted and dropped, and GetCommand always returns null, so commands
        /// have no effect on this interface.
        /// </summary>
        public void SetCommand(string commandName, params object[] args)
        {

            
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
                // A ushort gives a 2-byte array, so exactly 2 bytes are sent.
                byte[] buffer = BitConverter.GetBytes(data);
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

        public ushort HTreadUshort(ulong address)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref data, uintMode, 2, address))
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // ToInt16 and the ushort cast keep the same 16 bits, so 0xFFFF comes back as
                // 65535.
                return (ushort)BitConverter.ToInt16(data, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Closes the link only while interfaceNumber is USBOTG. After a successful UnInit, or before
        /// Init, this does nothing, so calling it more than once is harmless. If UnInit throws, the
        /// exception propagates out of Dispose.
        /// </summary>
        public void Dispose()
        {

            if (interfaceNumber == (int)HostInterfaceType.USBOTG)
            {
                try
                {
                    UnInit();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        #endregion
    }
}
