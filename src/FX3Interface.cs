/*
 * Reads and writes target memory, IO space and port 80 through the FX3 host interface by wrapping
 * the HAL calls inherited from CommonInterface. Init opens the interface and records its name and
 * type, and UnInit closes it and resets those fields. Every memory and IO access method first
 * passes its address through PrepareValueUlong, then converts values to or from byte arrays with
 * BitConverter. It calls the HAL with the shared uintMode and halVerify fields, and turns a false
 * HAL result into an Exception naming the interface. The bit and field helpers near the end are
 * built from HTreadUint and HTwriteUint, so each one takes one or two separate HAL transactions.
 */
using System;
using System.Collections;
using System.Text;
using Intel.SSR.Common.Data;
using Intel.SSR.Wrappers;

namespace Intel.SSR.Services.HostInterface
{
    /// <summary>
    /// The class has methods for work with the FX3  host interface. 
    /// It lets to read and  to write the bytes, the words (2 bytes each) 
    /// The class is derived from  the base abstract class CommonInterface
    /// and implements the interface IHostInterface for work with host interface. 
    /// </summary>
    public class FX3Interface : CommonInterface, IHostInterface 
    {

        #region Fields

        /// <summary>
        /// Passed as the final argument of every HAL memory and IO write call; nothing in this
        /// class assigns it, so it keeps the default value false.
        /// </summary>
        bool halVerify;
        /// <summary>
        /// Holds the FX3 enum value as an int after a successful Init and returns to -1, its
        /// initial value, after UnInit.
        /// </summary>
        int interfaceNumber = -1;
        /// <summary>
        /// Inserted into every error message, so failures raised before Init succeeds show an empty
        /// interface name.
        /// </summary>
        string interfaceName = String.Empty;
        /// <summary>
        /// Returned by GetInterfaceType; it stays None until Init has opened the interface, and
        /// UnInit sets it back to None.
        /// </summary>
        HostInterfaceType interfaceType = HostInterfaceType.None;
        /// <summary>
        /// Mode argument handed unchanged to every HAL read and write of target memory and IO.
        /// </summary>
        byte uintMode = 1;
        
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs FX3Interface object
        /// </summary>
        public FX3Interface()
		{
		}
        #endregion

        #region Interface initialization methods
        /// <summary>
        /// Opens the FX3 interface and records its identity only after the open succeeds, so a
        /// failed open leaves the fields as they were.
        /// </summary>
        public void Init()
        {
            try
            {
                // The HAL reports failure through its bool result; false is turned into an
                // exception so that it reaches the catch below.
                if (!HalOpenInterface((int)HostInterfaceType.FX3, String.Empty))
                {
                    throw new Exception("");
                }
                interfaceName = "FX3";
                interfaceType = HostInterfaceType.FX3;
                interfaceNumber = (int)HostInterfaceType.FX3;
            }
            catch (Exception )
            {
                // Both a false result from the open and any exception thrown by the HAL end here,
                // so callers get the same fixed message for either failure and the inner exception
                // is not attached.
                throw new Exception(String.Format("Can not open FX3 host interface!"));
            }
        }

        /// <summary>
        /// The argument is ignored and the call goes to Init(), so it always opens FX3.
        /// </summary>
        public void Init(Object special)
        {
            Init();
        }

        /// <summary>
        /// Neither the requested type nor the extra object changes anything; the call always opens
        /// FX3 through Init().
        /// </summary>
        public void Init(int hostInterfaceType, Object special)
        {
            Init();
        }

        /// <summary>
        /// The enum argument is ignored as well, so asking for any other interface type still opens
        /// FX3.
        /// </summary>
        public void Init(HostInterfaceType hostInterfaceType, Object special)
        {
            Init();
        }

        /// <summary>
        /// Closes the interface, then resets the three identity fields to their initial values. If
        /// HalCloseInterface throws, the reset is skipped, the fields keep their open-state values,
        /// and the exception reaches the caller.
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
            catch (Exception ex)
            {
                            
                throw ex;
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
        #endregion [Init methods]

        #region Memory read write methods
        #region Direct access reload
        /// <summary>
        /// Clears the high 32 bits only when all of them are set. For example, 0xFFFFFFFF12345678
        /// becomes 0x12345678, while 0xFFFFFFFE12345678 and 0x0000000112345678 pass through
        /// unchanged.
        /// </summary>
        private ulong PrepareValueUlong(ulong value)
        {
            if ((value & 0xffffffff00000000) == 0xffffffff00000000)
            {
                //in case only low part of address defined - high part masked as ffffffff need to be cleared
                value &= 0x00000000ffffffff;
            }
            return value;
        }
        /// <summary>
        /// Wraps the byte in a one-element array so the same HAL buffer write used everywhere else
        /// writes a single byte at the prepared address.
        /// </summary>
        public void HTwriteByte(ulong address, byte data)
        {
            byte[] buffer = new byte[] { data };
            try
            {
                address = PrepareValueUlong(address); // in case address is 0xffffffffxxxxxxxx, cut out ff's to prevent access violation while r/w on xdp
                if (!HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// BitConverter.GetBytes produces 4 bytes in host byte order. On a little-endian machine
        /// 0x11223344 becomes 44 33 22 11, and all four bytes are written starting at the prepared
        /// address.
        /// </summary>
        public void HTwriteUint(ulong address, uint data)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);
                if (!HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Same path as HTwriteUint with an 8-byte buffer; on a little-endian machine the lowest
        /// byte of data lands at the lowest address.
        /// </summary>
        public void HTwriteUlong(ulong address, ulong data)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);
                if (!HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }           
        }

        /// <summary>
        /// The byte count comes from data.SizeInBytes rather than from the length of data.Data, so
        /// the BitsData object decides how much is written.
        /// </summary>
        public void HTwriteData(ulong address, BitsData data)
        {
            try
            {
                address = PrepareValueUlong(address);
                if (!HalWriteTargetMemory(data.Data, uintMode, data.SizeInBytes, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// The whole array is written, with its length as the count; a null buffer fails with
        /// NullReferenceException at buffer.Length before any HAL call is made.
        /// </summary>
        public void HTwriteBuffer(ulong address, byte[] buffer)
        {
            try
            {
                address = PrepareValueUlong(address);
                if (!HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Writes only a slice of the caller's array.
        /// </summary>
        public void HTwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The slice is copied into a new array because the HAL call takes a buffer and a
                // count but no start offset. For example, a 10-byte buffer with startIndex 4 and
                // size 3 sends bytes 4 to 6. A slice that runs past the end, or a negative index
                // or size, makes Buffer.BlockCopy or the allocation throw before anything is
                // written.
                byte[] buf = new byte[size];
                
                Buffer.BlockCopy(buffer, startIndex, buf, 0, size);
                if (!HalWriteTargetMemory(buf, uintMode, buf.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region Accessing Target Memory (HT)

        /// <summary>
        /// Writes buffer with specified size to the specified address using HAL byte write
        /// </summary>
        /// <param name="data">buffer to write data</param>
        /// <param name="size">buffer size</param>
        /// <param name="address">address to rite</param>
        public void HTwrite(uint data, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The buffer always holds the 4 bytes of data, but the HAL receives the caller's
                // size as the count. For example, data 0x11223344 with size 2 passes bytes 44 33
                // 22 11 on a little-endian machine and a count of 2.
                byte[] buf = BitConverter.GetBytes(data);
                if (!HalWriteTargetMemory(buf, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Writes buffer with specified size to the specified address using HAL byte write
        /// </summary>
        /// <param name="data">buffer to write data</param>
        /// <param name="size">buffer size</param>
        /// <param name="address">address to rite</param>
        public void HTwrite(ulong data, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The buffer here is always 8 bytes, and the count handed to the HAL is the
                // caller's size, not 8.
                byte[] buf = BitConverter.GetBytes(data);
                if (!HalWriteTargetMemory(buf, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Writes Array with specified size to the specified address using HAL byte write
        /// </summary>
        /// <param name="buffer">buffer to write</param>
        /// <param name="address">address to write</param>
        public void HTwrite(Array buffer, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The Array is cast to byte[], so any other element type, such as int[], throws
                // InvalidCastException. That exception is rethrown like a HAL failure.
                if (!HalWriteTargetMemory((byte[])buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Writes buffer with specified size to the specified address using HAL byte write
        /// </summary>
        /// <param name="data">buffer to write data</param>
        /// <param name="size">buffer size</param>
        /// <param name="address">address to rite</param>
        public void HTwrite(object data, int size, ulong address)
        {
            // Widens the boxed value to a ulong, turns it into 8 bytes and writes size of them.
            ulong convertedValue = 0;

            try
            {
                // Each branch unboxes to the exact boxed type first, because unboxing an object to
                // a different numeric type throws even when the value would fit.
                if (data is byte)
                {
                    convertedValue = (byte)data;
                    convertedValue &= 0xFF;
                }
                else if (data is int)
                {
                    // A negative int goes through uint, so its bits are kept rather than
                    // sign-extended to 64 bits. For example, -1 becomes 0x00000000FFFFFFFF.
                    convertedValue = (uint)(int)data;
                    convertedValue &= 0xFFFFFFFF;
                }
                else if (data is uint)
                {
                    convertedValue = (uint)data;
                    convertedValue &= 0xFFFFFFFF;
                }
                else if (data is long)
                {
                    // A long keeps all 64 bits, so -1 becomes 0xFFFFFFFFFFFFFFFF.
                    convertedValue = (ulong)(long)data;
                }
                else if (data is ushort)
                {
                    convertedValue = (ushort)data;
                    convertedValue &= 0xFFFF;
                }
                else if (data is short)
                {
                    // The cast through uint sign-extends a negative short, and the mask then keeps
                    // only 16 bits. For example, -2 becomes 0xFFFFFFFE and then 0xFFFE.
                    convertedValue = (uint)(short)data;
                    convertedValue &= 0xFFFF;
                }
                else
                {
                    // Only a boxed ulong reaches here successfully. Any other type, for example
                    // sbyte or string, throws InvalidCastException, and null throws
                    // NullReferenceException on unboxing.
                    convertedValue = (ulong)data;
                }

                address = PrepareValueUlong(address);
                // The buffer is always 8 bytes. Short -2 with size 2 gives FE FF 00 00 00 00 00 00
                // on a little-endian machine, and only the count of 2 is passed with it.
                byte[] buf = BitConverter.GetBytes(convertedValue);
                if (!HalWriteTargetMemory(buf, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Writes buffer with specified size to the specified address using HAL byte write
        /// </summary>
        /// <param name="data">buffer to write data</param>
        /// <param name="size">buffer size</param>
        /// <param name="address">address to rite</param>
        public void HTwrite(byte[] bufferData, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // Both the array and size are passed as given, so the count sent to the HAL does
                // not depend on bufferData.Length.
                if (!HalWriteTargetMemory(bufferData, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }           
        }

        /// <summary>
        /// Writes buffer with specified size to the specified address using HAL byte write
        /// </summary>
        /// <param name="data">buffer to write data</param>
        /// <param name="size">buffer size</param>
        /// <param name="address">address to rite</param>
        public void HTwrite(ArrayList bufferData, int from, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // Array.CreateInstance with System.Byte yields a byte[] of size zeroed entries,
                // which is why the later cast to byte[] succeeds; a negative size throws here.
                Array newByteArray = Array.CreateInstance(Type.GetType("System.Byte"), size);
                int i = from;
                int j = 0;

                // i and j advance together, so i only bounds the loop to size iterations while j
                // indexes both the source offset and the target slot.
                while (i < size + from)
                {
                    // Copying stops at the end of the list, leaving the rest of the new array
                    // zero. For example, with Count 5, from 3 and size 4, elements 3 and 4 fill
                    // slots 0 and 1, and slots 2 and 3 stay 0.
                    if ((from + j) > (bufferData.Count - 1))
                    {
                        break;
                    }
                    // Each element must be a boxed byte; a boxed int, for example, throws
                    // InvalidCastException. A negative from makes the list indexer throw
                    // ArgumentOutOfRangeException.
                    newByteArray.SetValue(((byte)(bufferData[from + j])), j);
                    i++;
                    j++;
                }

                // The count is size, not the number of elements copied, so any zero padding from a
                // short list is written too.
                if (!HalWriteTargetMemory((byte[])newByteArray, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Writes buffer with specified size to the specified address using HAL byte write
        /// </summary>
        /// <param name="data">buffer to write data</param>
        /// <param name="size">buffer size</param>
        /// <param name="address">address to rite</param>
        public void HTwrite(byte[] bufferData, int from, int size, ulong address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // Same copy as the ArrayList overload, but over a byte array, so no unboxing is
                // involved. A source that ends early again leaves the remaining slots zero while
                // size bytes are still written.
                Array newByteArray = Array.CreateInstance(Type.GetType("System.Byte"), size);
                int i = from;
                int j = 0;

                while (i < size + from)
                {
                    // For example, a 6-byte array with from 4 and size 4 copies elements 4 and 5
                    // into slots 0 and 1 and stops here.
                    if ((from + j) > (bufferData.Length - 1))
                    {
                        break;
                    }
                    newByteArray.SetValue(bufferData[from + j], j);
                    i++;
                    j++;
                }

                if (!HalWriteTargetMemory((byte[])newByteArray, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Reads byte from the specified address using HAL byte write
        /// </summary>
        /// <param name="address">Address to read</param>
        public byte HTreadByte(ulong address)
        {
            // The buffer starts as null and is passed by ref; the code relies on the HAL call
            // replacing it with the bytes it read.
            byte[] dataBuffer = null;

            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref dataBuffer, uintMode, 1, address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // Only the first element is returned, and one byte was requested.
                return dataBuffer[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Reads uint from the specified address using HAL byte write
        /// </summary>
        /// <param name="address">Address to read</param>
        public uint HTreadUint(ulong address)
        {
            byte[] dataBuffer = null;

            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref dataBuffer, uintMode, 4, address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // Builds the value from the first 4 bytes in host byte order. On a little-endian
                // machine, bytes 44 33 22 11 give 0x11223344, and a buffer shorter than 4 bytes
                // makes BitConverter throw.
                return BitConverter.ToUInt32(dataBuffer, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Reads ulong from the specified address using HAL byte write
        /// </summary>
        /// <param name="address">Address to read</param>
        public ulong HTreadUlong(ulong address)
        {
            byte[] dataBuffer = null;

            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref dataBuffer, uintMode, 8, address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // Combines the first 8 bytes in host byte order; fewer than 8 bytes makes
                // BitConverter throw.
                return BitConverter.ToUInt64(dataBuffer, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Reads data from the specified address using HAL byte write
        /// </summary>
        /// <param name="address">Address to read</param>
        public BitsData HTreadData(ulong address, int size)
        {
            byte[] buffer = null;

            try
            {
                address = PrepareValueUlong(address);
                // size is passed straight through as the number of bytes to read.
                if (!HalReadTargetMemory(ref buffer, uintMode, size, address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // The array returned by the HAL is handed to the BitsData constructor, and that
                // object is returned.
                BitsData res = new BitsData(buffer);

                return res;
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Reads buffer from the specified address using HAL byte write
        /// </summary>
        /// <param name="address">Address to read</param>
        public byte[] HTreadBuffer(ulong address, int size)
        {
            byte[] dataBuffer = null;

            try
            {
                address = PrepareValueUlong(address);
                if (!HalReadTargetMemory(ref dataBuffer, uintMode, size, address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                // Returns the array the HAL placed in the ref parameter, without copying or
                // checking its length.
                return dataBuffer;
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        #endregion

        #region Accessing Target IO (HT)
        /// <summary>
        /// IO reads and writes go through the HAL IO calls, with the same address preparation as
        /// the memory methods.
        /// </summary>
        public byte HTIOreadByte(ulong address)
        {
            byte[] dataBuffer = null;
            try
            {
                address = PrepareValueUlong(address);
                // A one-byte IO read; the HAL fills the ref buffer and only its first byte is
                // returned.
                if (!HalReadTargetIO(ref dataBuffer, uintMode, 1, address))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return dataBuffer[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public ushort HTIOreadUshort(ulong address)
        {
            byte[] dataBuffer = null;
            try
            {
                address = PrepareValueUlong(address);
                // Reads 2 bytes of IO space and combines them in host byte order, so on a
                // little-endian machine bytes 34 12 give 0x1234.
                if (!HalReadTargetIO(ref dataBuffer, uintMode, 2, address))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return BitConverter.ToUInt16(dataBuffer, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public uint HTIOreadUint(ulong address)
        {
            byte[] dataBuffer = null;
            try
            {
                address = PrepareValueUlong(address);
                // Reads 4 IO bytes; as with memory reads, a shorter returned buffer makes
                // BitConverter.ToUInt32 throw.
                if (!HalReadTargetIO(ref dataBuffer, uintMode, 4, address))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return BitConverter.ToUInt32(dataBuffer, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public ulong HTIOreadUlong(ulong address)
        {
            byte[] dataBuffer = null;
            try
            {
                address = PrepareValueUlong(address);
                // Reads 8 IO bytes and combines them in host byte order.
                if (!HalReadTargetIO(ref dataBuffer, uintMode, 8, address))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return BitConverter.ToUInt64(dataBuffer, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public byte[] HTIOreadBuffer(ulong address, int size)
        {
            byte[] dataBuffer = null;
            try
            {
                address = PrepareValueUlong(address);
                // Returns the array from the HAL as is, with size passed straight through as the
                // byte count.
                if (!HalReadTargetIO(ref dataBuffer, uintMode, size, address))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return dataBuffer;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteByte(ulong address, byte data)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] buffer = new byte[] { data };
                // The single byte goes through the same buffer-based IO write as the wider writes.
                if (!HalWriteTargetIO(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteUshort(ulong address, ushort data)
        {
            try
            {
                address = PrepareValueUlong(address);
                // GetBytes yields 2 bytes, so buffer.Length is the count; 0x1234 goes out as 34 12
                // on a little-endian machine.
                byte[] buffer = BitConverter.GetBytes(data);
                if (!HalWriteTargetIO(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteUint(ulong address, uint data)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);
                // Writes the 4 bytes of data in host byte order starting at the prepared IO
                // address.
                if (!HalWriteTargetIO(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteUlong(ulong address, ulong data)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);
                // Writes all 8 bytes of data in host byte order at the prepared IO address.
                if (!HalWriteTargetIO(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteBuffer(ulong address, byte[] buffer)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The whole array is written with its own length as the count.
                if (!HalWriteTargetIO(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The slice is copied for the same reason as in HTwriteBuffer: the HAL IO write
                // takes no start offset. An out-of-range startIndex or size throws before any IO
                // access.
                byte[] tempBuffer = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, tempBuffer, 0, size);
                if (!HalWriteTargetIO(tempBuffer, uintMode, size, address, halVerify))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Port 80
        public byte ReadPort80()
        {
            // Port 80 has no address, so PrepareValueUlong is not involved. The byte starts at 0
            // and is passed by ref for the HAL to fill.
            byte data = 0;
            try
            {
                if (!HalReadPort80(ref data))
                {
                    throw new Exception(String.Format("Can not read target IO memory! Host Interface: {0}", interfaceName));
                }
                return data;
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
                // A false result from the HAL is raised with the same message text that the IO
                // writes use.
                if (!HalWritePort80(data))
                {
                    throw new Exception(String.Format("Can not write to target IO memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Access to Real Mode Target Memory using INT 15h calls (HIF)
        public uint GetMailBoxAddress()
        {
            throw new Exception("GetMailBoxAddress is not implemented !");
        }

        public byte FinalizeLoading(uint resultAddress)
        {
            throw new Exception("FinalizeLoading is not implemented !");
        }

        public int HIFread(int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public uint HIFreadUint(ulong address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public byte[] HIFreadBuffer(ulong address, int size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void HIFwrite(int data, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void HIFwrite(Array buffer, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void HIFwrite(long data, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void HIFwrite(byte[] bufferData, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void HIFwrite(byte[] bufferData, int from, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void HIFwrite(ArrayList bufferData, int from, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void HIFwrite(object data, int size, int address)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void HIFwriteUint(ulong address, uint data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void HIFwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region Access PCI registers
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
            throw new Exception("The method or operation is not implemented.");
        }

        public void WritePciDword(uint pciexbar, uint bus, uint device, uint function, uint offset, uint data)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
        #endregion

        #region Complex operations on memory & registers

        /// <summary>
        /// Sets the bit when polarity is true and clears it otherwise. For example, 0x10 with bit 0
        /// set becomes 0x11, and 0x10 with bit 4 cleared becomes 0x00. The read and the write are
        /// separate HAL calls, so a change made to the location between them is overwritten. C#
        /// uses only the low 5 bits of a uint shift count, so bitNumber 32 acts like bit 0.
        /// </summary>
        public void HTreadModifyWriteBitUint(ulong address, int bitNumber, bool polarity)
        {
            try
            {
                uint dataUInt = HTreadUint(address);

                if (polarity)
                {
                    HTwriteUint(address, dataUInt | (((uint)1) << bitNumber));
                }
                else
                {
                    HTwriteUint(address, dataUInt & (~(((uint)1) << bitNumber)));
                }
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
                uint dataUInt = HTreadUint(address);

                // The masked value equals the one-bit mask only when that bit is set. For example,
                // 0x8 with bitNumber 3 returns true, and 0x7 with bitNumber 3 returns false.
                if ((dataUInt & (((uint)1) << bitNumber)) == (((uint)1) << bitNumber))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the inclusive bit field from fromBitLsb to toBitMsb, shifted down to bit 0. For
        /// example, 0x0000ABCD with bits 4 to 7 gives mask2 0xF and mask 0xF0. The masked value is
        /// 0xC0, and shifting it right 4 gives 0xC.
        /// </summary>
        public uint HTgetSubValueUint(ulong address, int fromBitLsb, int toBitMsb)
        {
            try
            {
                uint dataUInt = HTreadUint(address);

                uint mask2 = 1;
                // Builds a mask of toBitMsb - fromBitLsb + 1 ones. If toBitMsb is below
                // fromBitLsb, the loop does not run and mask2 stays a single 1 bit, so one bit is
                // extracted.
                for (int i = fromBitLsb; i < toBitMsb; i++)
                {
                    mask2 = (mask2 << 1) | 1;
                }

                uint mask = mask2;
                // Shifting one bit per iteration avoids C#'s masking of shift counts. A fromBitLsb
                // of 32 or more therefore pushes the mask to 0 and returns 0, instead of wrapping
                // around.
                for (int i = 0; i < fromBitLsb; i++)
                {
                    mask = mask << 1;
                }
                dataUInt &= mask;

                for (int i = 0; i < fromBitLsb; i++)
                {
                    dataUInt = dataUInt >> 1;
                }
                dataUInt &= mask2;

                return dataUInt;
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
                // Computes (old & andMask) | orMask and writes it back. For example, old 0xFF00
                // with andMask 0x0FFF and orMask 0x0003 gives 0x0F00 and then 0x0F03. The AND is
                // applied before the OR, so a bit set in both masks ends up set.
                uint dataUInt = HTreadUint(address);

                dataUInt &= andMask;
                dataUInt |= orMask;

                HTwriteUint(address, dataUInt);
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
                // ORs subVal shifted left by fromBit into the current value, so bits already set
                // in the target stay set. For example, old 0x0000000F with subVal 0x5 at fromBit 8
                // becomes 0x0000050F.
                uint dataUInt = HTreadUint(address);
                HTwriteUint(address, dataUInt | (subVal << fromBit));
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
                // Two independent reads, each with its own address preparation, so the comparison
                // reflects two separate moments of target memory.
                uint dataUInt1 = HTreadUint(address1);
                uint dataUInt2 = HTreadUint(address2);

                return (dataUInt1 == dataUInt2);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        public void SetCommand(string commandName, params object[] args)
        {
            
        }

        public object GetCommand(string commandName)
        {
            return null;
        }

        #endregion// Memory read write methods

        public void HTwriteUshort(ulong address, ushort data)
        {
            try
            {
                // Writes the 2 bytes of data in host byte order through the same HAL memory write
                // as the other sizes.
                address = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);
                if (!HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(String.Format("Can not wrtie to target memory! Host Interface: {0}", interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }     
        }

        public ushort HTreadUshort(ulong address)
        {
            byte[] dataBuffer = null;

            try
            {
                address = PrepareValueUlong(address);
                // Requests 2 bytes and combines them in host byte order; a returned buffer shorter
                // than 2 bytes makes BitConverter throw.
                if (!HalReadTargetMemory(ref dataBuffer, uintMode, 2, address))
                {
                    throw new Exception(String.Format("Can not read target memory! Host Interface: {0}", interfaceName));
                }
                return BitConverter.ToUInt16(dataBuffer, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }  
        }
    }
}
