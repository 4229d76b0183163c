/*
 * Carries reads and writes between this host and a target's memory, its I/O space, port 80 and a
 * separate interface memory area by passing each call to a matching Hal routine. Init must run
 * before any transfer: it checks that the driver software is installed, then opens interface 0x01
 * or, if that fails, interface 6, and records which one opened in interfaceName and interfaceType.
 * UnInit closes the interface and clears both fields. Every address first goes through
 * PrepareValueUlong, typed values become byte arrays in machine byte order through BitConverter,
 * and a false Hal result becomes an exception naming the interface. The helper methods build PCI
 * configuration access, bit-field reads and read-modify-write updates out of HTreadUint and
 * HTwriteUint.
 */
using System;
using System.Collections;
using System.Text;
using Intel.SSR.Services.HostInterface;
using System.Runtime.InteropServices;
using System.IO;
using Intel.SSR.Common.Data;
using System.Reflection;

namespace Intel.SSR.Services.HostInterface
{
    /// <summary>
    /// Target-memory and target-I/O calls all pass the same two settings, uintMode and halVerify,
    /// to the Hal routines. Interface-memory calls pass only a buffer, a size and an address. Both
    /// settings are fixed in the constructor and no shown code changes them.
    /// </summary>
    public class KfirCMVInterface :CommonInterface,IHostInterface
    {
        #region Private Methods
        /// <summary>
        /// Constructor
        /// </summary>
        /// 

        private string interfaceName;
        /// <summary>
        /// Holds None until Init opens an interface, then Kfir, and goes back to None in UnInit.
        /// Callers can test GetInterfaceType to learn whether the interface is open.
        /// </summary>
        private HostInterfaceType interfaceType;
        /// <summary>
        /// Set to 1 in the constructor and passed as the mode argument to every HalReadTarget* and
        /// HalWriteTarget* call.
        /// </summary>
        private byte uintMode;
        /// <summary>
        /// Passed as the verify flag on every target memory or target I/O write; it stays false
        /// because nothing in the shown code assigns it again.
        /// </summary>
        private bool halVerify;

        /// <summary>
        /// Interface number that Init passes to HalOpenInterface as the fallback, after the attempt
        /// with 0x01 returns false.
        /// </summary>
        private const int KFIR_NT = 6;

        /// <summary>
        /// Leaves the object unopened, with type None and an empty name; no transfer method should
        /// be used until Init has succeeded.
        /// </summary>
        public KfirCMVInterface():base()
        {
            this.interfaceType = HostInterfaceType.None;
            this.interfaceName = string.Empty;
            this.uintMode = 1;
            this.halVerify = false;
        }


        /// <summary>
        /// Init interface
        /// </summary>
        public void Init(int hostInterfaceType, object special)
        {
            // Both arguments are ignored; this overload only runs the parameterless Init.
            this.Init();
        }

        
        /// <summary>
        /// Steps run in a fixed order: the install check, then building the ini path, then up to
        /// two open attempts. interfaceName and interfaceType are set only after an open succeeds.
        /// </summary>
        public void Init()
        {

            try
            {
//-----------------------------------------------------------
//It will never get to the catch since the install dir contents PCT specific files , but just in case.
                if ((!System.IO.Directory.Exists("c:\\plx")) && (!System.IO.File.Exists("C:\\Windows\\System32\\PlxApi620_x64.dll")))
                {
                    // Throws only when the directory and the DLL are both missing; either one
                    // alone passes the check. The exception is caught by this method's own catch
                    // and wrapped like any other failure.
                    throw new Exception("Cannot find required PLX software");
                }

//-----------------------------------------------------------

                string hal_file = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "OsirisHal.ini");
                // The ini file is looked up in the folder that holds the executing assembly, so it
                // must be deployed beside this DLL. Interface 0x01 is tried first, so when both
                // interfaces could open, the name becomes "Kfir-LB".
                if (HalOpenInterface(0x01, hal_file))   //0x01, HalOpenInterface(1)  for CMV LB INTERFACE
                {
                    this.interfaceName = "Kfir-LB";
                }
                else
                {    //HalOpenInterface(KFIR_NT) for CMV NT  INTERFACE
                    // Reached only when the first open returned false; a second false means
                    // neither interface is available.
                    if (!HalOpenInterface(KFIR_NT, hal_file))
                    {  // Failed opening both interfaces
                        // Carries only the default message; the catch below adds the context text.
                        throw new Exception();

                    }
                    this.interfaceName = "Kfir-NT";
                }
                
                // Set only after one of the two opens returned true, so a failed Init leaves the
                // type as it was before, which is None on a first call.
                this.interfaceType = HostInterfaceType.Kfir;
                
            }
            catch (Exception ex)
            {
                // Every failure inside Init, including the install check, leaves as a new
                // Exception whose message embeds ex.ToString(), stack text included, rather than
                // attaching ex as InnerException.
                throw new Exception(string.Format("Can not open Kfir host interface! Message{0}:", ex.ToString()));
            }
        }

        /// <summary>
        /// The argument is ignored; this overload runs the parameterless Init.
        /// </summary>
        public void Init(object special)
        {
            this.Init();
        }


        /// <summary>
        /// Constructor in use for real
        /// </summary>
        /// <param name="hostInterfaceType">In this case is expected to be KFIR</param>
        /// <param name="special"></param>
        public void Init(HostInterfaceType hostInterfaceType, object special)
        {
            // hostInterfaceType is not checked, so any value leads to the same open sequence.
            this.Init();
        }

               /// <summary>
        /// UnInit
        /// </summary>
        public void UnInit()
        {
            try
            {
                // The interface is closed first and the fields are cleared afterwards. If
                // HalCloseInterface throws, interfaceType and interfaceName keep their open
                // values.
                HalCloseInterface();

                this.interfaceType = HostInterfaceType.None;
                this.interfaceName = string.Empty;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Get interface type
        /// </summary>
        /// <returns></returns>
        /// 
        public HostInterfaceType GetInterfaceType()
        {
            // Returns None before a successful Init and after UnInit, and Kfir while an interface
            // is open.
            return this.interfaceType;
        }

        /// <summary>
        /// Get interface name
        /// </summary>
        /// <returns></returns>
        public string GetInterfaceName()
        {
            // Returns "Kfir-LB" or "Kfir-NT" while open, and an empty string otherwise; every
            // failure message below includes this value.
            return this.interfaceName;
        }

        /// <summary>
        /// Retain least significant 32 bits if address has upper bits all on. (Quick fix for Bootstrap address)
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        private ulong PrepareValueUlong(ulong value)
        {

            // Clears the upper half only when all 32 upper bits are ones, which is the form a
            // negative 32-bit value takes after sign extension. For example, 0xFFFFFFFF80001234
            // becomes 0x80001234, while 0xFFFFFFFE00001234 and 0x0000000100000000 are returned
            // unchanged.
            if ((value & 0xFFFFFFFF00000000) == 0xFFFFFFFF00000000) {
                value &= 0xFFFFFFFFu;
            }
            return value;
        }
        #endregion Private Methods
     
        #region Public methods

            #region Write target memory
        /// <summary>
        /// Write byte to target memory
        /// </summary>
        /// <param name="address">Target memory address</param>
        /// <param name="data">Data to write</param>
        public void HTwriteByte(ulong address, byte data)
        {
            // Single-element array, so exactly one byte is sent.
            byte[] buffer = new byte[] { data };
            try
            {
                address = PrepareValueUlong(address);
                // A false return becomes an exception; the catch below passes it, and any other
                // exception from this block, on to the caller.
                if (HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write uint to target memory
        /// </summary>
        /// <param name="address">Target memory address</param>
        /// <param name="data">Data to write</param>
        
        public void HTwriteUint(ulong address, UInt32 data)
        {
            try
            {
                address = PrepareValueUlong(address);
                // Four bytes in machine byte order, so on a little-endian host 0x11223344 is sent
                // as 44 33 22 11 to address, address+1, and so on.
                byte[] buffer = BitConverter.GetBytes(data);
                if (HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write ulong to target memory
        /// </summary>
        /// <param name="address">Target memory address</param>
        /// <param name="data">Data to write</param>
        public void HTwriteUlong(ulong address, UInt64 data)
        {
            try
            {
                address = PrepareValueUlong(address);
                // Eight bytes in machine byte order; the length passed to the Hal call is
                // buffer.Length, which is 8.
                byte[] buffer = BitConverter.GetBytes(data);
                if (HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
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
                // The byte count sent is data.SizeInBytes, not data.Data.Length, so BitsData's own
                // size field decides how much of its array is written.
                if (HalWriteTargetMemory(data.Data, uintMode, data.SizeInBytes, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Write byte buffer to target memory
        /// </summary>
        /// <param name="address">Target memory address</param>
        /// <param name="buffer">Buffer to write</param>
        public void HTwriteBuffer(ulong address, byte[] buffer)
        {
            try
            {
                address = PrepareValueUlong(address);
                // A null buffer fails on buffer.Length before any Hal call is made. An empty
                // buffer reaches the Hal call with length 0.
                if (HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// HTwriteBuffer for testPortion()
        /// </summary>
        /// <param name="address"></param>
        /// <param name="buffer"></param>
        /// <param name="buffer index"></param>
        /// <param name="data packet's size"></param>
        public void HTwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                address = PrepareValueUlong(address);
                // Copies the requested slice into a new array of exactly size bytes, so only that
                // slice is sent. For example, a 10-byte buffer with startIndex 4 and size 3 writes
                // bytes 4, 5 and 6 to address. BlockCopy throws if the slice runs past the end of
                // buffer or either number is negative.
                byte[] tempBuffer = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, tempBuffer, 0, size);

                if (HalWriteTargetMemory(tempBuffer, uintMode, tempBuffer.Length, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTwrite(UInt32 data, Int32 size, UInt64 address)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);

                // The buffer always holds 4 bytes, but the caller's size is the count sent. With
                // data 0x11223344 and size 2 on a little-endian host, only 44 33 are written.
                if (HalWriteTargetMemory(buffer, uintMode, size, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

        public void HTwrite(UInt64 data, Int32 size, UInt64 address)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);
                // Same as the 32-bit overload, but the buffer holds 8 bytes, so size can select
                // from 1 to 8 of the low-order bytes.
                if (HalWriteTargetMemory(buffer, uintMode, size, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        ///  Write array to target memory 
        /// </summary>
        /// <param name="buffer">Buffer to write</param>
        /// <param name="address">Target memory address</param>
        public void HTwrite(Array buffer, UInt64 address)
        {
            try
            {
                address = PrepareValueUlong(address);
                // The cast works only when the Array is really a byte[]; any other element type
                // throws InvalidCastException, which is passed on to the caller. The length sent
                // is the element count.
                if (HalWriteTargetMemory((Byte[])buffer, uintMode, buffer.Length, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Turns the boxed value into an unsigned 64-bit pattern, then sends size bytes of its
        /// 8-byte little-endian form. This conversion runs outside the try, so a bad type fails
        /// before the address is touched.
        /// </summary>
        public void HTwrite(object data, Int32 size, UInt64 address)
        {
            UInt64 write_data;
            if (data is byte)
            {
                write_data = (byte)data;
                write_data &= 0xFF;
            }
            else if (data is int)
            {
                // An int is reinterpreted as unsigned before it is widened, so -1 becomes
                // 0x00000000FFFFFFFF rather than sixty-four ones.
                write_data = (UInt32)(int)data;
                write_data &= 0xFFFFFFFF;
            }
            else if (data is UInt32)
            {
                write_data = (UInt32)data;
                write_data &= 0xFFFFFFFF;
            }
            else if (data is Int64)
            {
                // An Int64 keeps all 64 bits; -1 becomes 0xFFFFFFFFFFFFFFFF.
                write_data = (UInt64)(Int64)data;
            }
            else if (data is UInt16)
            {
                write_data = (UInt16)data;
                write_data &= 0xFFFF;
            }

            else if (data is Int16)
            {
                // -2 as Int16 becomes 0xFFFFFFFE as uint, and the mask cuts it to 0xFFFE. The
                // buffer then starts FE FF 00, so size 2 writes FE FF.
                write_data = (UInt32)(Int16)data;
                write_data &= 0xFFFF;
            }

            else
            {
                // An unboxing cast: it succeeds only when data is a boxed UInt64. sbyte, a string
                // or any other type throws InvalidCastException, and null throws
                // NullReferenceException.
                write_data = (UInt64)data;

            }

            try
            {
                address = PrepareValueUlong(address);
                // Always 8 bytes whatever the source type, so size decides how many of the
                // low-order bytes reach the target.
                byte[] buffer = BitConverter.GetBytes(write_data);

                if (HalWriteTargetMemory(buffer, uintMode, size, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public void HTwrite(byte[] bufferData, Int32 size, UInt64 address)
        {
            
            try
            {
                address = PrepareValueUlong(address);
                // Sends size bytes taken from the start of bufferData, not its whole length.
                if (HalWriteTargetMemory(bufferData, uintMode, size, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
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
                // A new byte[] of length size, filled with zeros, so the cast at the Hal call
                // succeeds and any slots the loop skips stay 0.
                Array data = Array.CreateInstance(System.Type.GetType("System.Byte"), size);
                int temp = from, j = 0;
                // temp and j move together, so temp always equals from + j. The loop copies at
                // most size items and stops early at the end of the list.
                while (temp < size + from)
                {
                    if (from + j > bufferData.Count - 1)
                        break;
                    // The cast unboxes, so every list element in range must be a boxed byte; a
                    // boxed int throws InvalidCastException. For example, a 5-item list with from
                    // 3 and size 4 copies items 3 and 4, leaves data[2] and data[3] at 0, and
                    // still writes 4 bytes.
                    data.SetValue((byte)bufferData[from + j], j);
                    temp++; j++;
                }

                // The count sent is size, even when the list ran out early and the tail is zero
                // padding.
                if (HalWriteTargetMemory((Byte[])data, uintMode, size, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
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
                // Same padding rule as the ArrayList overload: when from + size goes past the end
                // of bufferData, the missing bytes are sent as zeros instead of causing an error.
                Array data = Array.CreateInstance(System.Type.GetType("System.Byte"), size);
                int temp = from, j = 0;
                while (temp < size + from)
                {
                    if (from + j > bufferData.Length - 1)
                        break;
                    data.SetValue(bufferData[from + j], j);
                    temp++; j++;
                }

                if (HalWriteTargetMemory((Byte[])data, uintMode, size, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

            #endregion

            #region External HOST I/ O space

        /// <summary>
        ///read port80 value (in case BIOS used this port for diagnotics purposes)
        /// </summary>
        /// <returns> the port valu  80 has been read</returns>
        public byte ReadPort80()
        {
            // Starts at 0 and is filled through the ref argument; the value read is returned only
            // when HalReadPort80 reports success.
            byte data = 0x00;

            try
            {
                if (HalReadPort80(ref data) == false)
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", this.interfaceName));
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
                // A false return means the byte was not written, and it is reported as an
                // exception.
                if (HalWritePort80(data) == false)
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", this.interfaceName));
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

            #endregion

            #region Target memory read

        public byte HTreadByte(UInt64 address)
        {
            // Left null for the Hal call to fill through ref; data[0] is read only after a true
            // return.
            byte[] data = null;

            try
            {
                address = PrepareValueUlong(address);
                if (HalReadTargetMemory(ref data, uintMode, sizeof(byte), address) == false)
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", this.interfaceName));
                }
                // Returns the first of the sizeof(byte) bytes that were requested, which is one
                // byte.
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
                if (HalReadTargetMemory(ref data, uintMode, sizeof(UInt32), address) == false)
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", this.interfaceName));
                }

                // Reads the first 4 bytes in machine byte order, so 44 33 22 11 gives 0x11223344
                // on a little-endian host.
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
                if (HalReadTargetMemory(ref data, uintMode, sizeof(UInt64), address) == false)
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", this.interfaceName));
                }

                // Combines the first 8 returned bytes in machine byte order.
                return BitConverter.ToUInt64(data, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public BitsData HTreadData(ulong address, int size)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if (HalReadTargetMemory(ref data, uintMode, size, address) == false)
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", this.interfaceName));
                }

                // Wraps the array the Hal call returned, without copying or checking its length
                // against size.
                return new BitsData(data);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public byte[] HTreadBuffer(UInt64 address, Int32 size)
        {
            byte[] returnData = null;

            try
            {
                address = PrepareValueUlong(address);
                if (HalReadTargetMemory(ref returnData, uintMode, size, address) == false)
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", this.interfaceName));
                }
                // Returns the array exactly as the Hal call produced it.
                return returnData;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
            #endregion

            #region Target IO space 

        public byte HTIOreadByte(ulong address)
        {
            byte[] data = null;

            try
            {
                address = PrepareValueUlong(address);
                // I/O-space reads follow the same pattern as memory reads but use HalReadTargetIO;
                // the address still passes through PrepareValueUlong.
                if (HalReadTargetIO(ref data, uintMode, sizeof(byte), address) == false)
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", this.interfaceName));
                }
                return data[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public UInt16 HTIOreadUshort(ulong address)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if (HalReadTargetIO(ref data, uintMode, sizeof(UInt16), address) == false)
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", this.interfaceName));
                }
                // Decodes 2 bytes in machine byte order, so 34 12 gives 0x1234.
                return BitConverter.ToUInt16(data,0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public UInt32 HTIOreadUint(ulong address)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if (HalReadTargetIO(ref data,uintMode, sizeof(UInt32), address) == false)
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", this.interfaceName));
                }
                // Decodes 4 bytes from the I/O read in machine byte order.
                return BitConverter.ToUInt32(data,0);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public UInt64 HTIOreadUlong(ulong address)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);
                if (HalReadTargetIO(ref data, uintMode, sizeof(UInt64), address) == false)
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", this.interfaceName));
                }
                // Decodes 8 bytes from the I/O read in machine byte order.
                return BitConverter.ToUInt64(data,0);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public byte[] HTIOreadBuffer(UInt64 address, Int32 size)
        {
            byte[] returnData = null;
            try
            {
                address = PrepareValueUlong(address);

                if (HalReadTargetIO(ref returnData, uintMode, size, address) == false)
                {
                    throw new Exception(string.Format("Can not read target IO memory! Host Interface: {0}", this.interfaceName));
                }

                // Returns the Hal-filled array as is; its length is whatever HalReadTargetIO
                // produced.
                return returnData;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteByte(ulong address, byte data)
        {
            byte[] buffer = null;
            try
            {
                address = PrepareValueUlong(address);
                // Widening to Int16 makes a 2-byte buffer, but only sizeof(byte), which is 1, is
                // sent. On a little-endian host that is the data byte itself: 0xAB becomes AB 00
                // and only AB is written.
                buffer = System.BitConverter.GetBytes((Int16)data);

                if (!HalWriteTargetIO(buffer, uintMode, sizeof(byte), address, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", this.interfaceName));

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteUshort(ulong address, UInt16 data)
        {
            byte[] buffer = null;
            try
            {
                address = PrepareValueUlong(address);
                buffer = System.BitConverter.GetBytes(data);

                // The count sent is fixed at 2, which matches the buffer from GetBytes.
                if (!HalWriteTargetIO(buffer, uintMode, sizeof(UInt16), address, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", this.interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteUint(ulong address, UInt32 data)
        {

            byte[] buffer = null;
            try
            {
                address = PrepareValueUlong(address);
                buffer = System.BitConverter.GetBytes(data);

                // The count sent is fixed at 4 bytes.
                if (!HalWriteTargetIO(buffer, uintMode, sizeof(UInt32), address, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", this.interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public void HTIOwriteUlong(ulong address, UInt64 data)
        {

            byte[] buffer = null;
            try
            {
                address = PrepareValueUlong(address);
                buffer = System.BitConverter.GetBytes(data);

                // The count sent is fixed at 8 bytes.
                if (!HalWriteTargetIO(buffer, uintMode, sizeof(UInt64), address, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", this.interfaceName));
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
                // Sends the whole array; a null buffer fails on buffer.Length before any Hal call.
                if (!HalWriteTargetIO(buffer, uintMode, buffer.Length, address, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", this.interfaceName));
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
                // Same slicing as the memory overload of HTwriteBuffer: only buffer[startIndex ..
                // startIndex+size-1] is copied and sent, and BlockCopy throws when that range is
                // out of bounds.
                UInt64 addr = PrepareValueUlong(address);
                byte[] tempbuffer = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, tempbuffer, 0, size);
                if (!HalWriteTargetIO(tempbuffer, uintMode, size, addr, halVerify))
                {
                    throw new Exception(string.Format("Can not write to target IO memory! Host Interface: {0}", this.interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

            #endregion

            #region Interface memory 

        public Int32 HIFread(Int32 size, Int32 address)
        {
            byte[] data = null;
            UInt64 addr;
            byte[] temp = new byte[4];

            try
            {
                // Interface-memory addresses are cast to UInt32 before widening, so no sign
                // extension happens. -4 becomes 0xFFFFFFFC, and PrepareValueUlong leaves it
                // unchanged.
                addr = PrepareValueUlong((UInt32)address);
                
                // Interface-memory calls take no mode or verify argument, unlike the target calls.
                if (HalReadInterfaceMemory(ref data, size, addr) == false)
                {
                    throw new Exception(string.Format("Can not read intergace memory! Host Interface: {0}", this.interfaceName));

                }

                // Copies size bytes into a zeroed 4-byte array, so smaller reads are
                // zero-extended: size 2 with 34 12 gives 0x00001234. A size above 4 makes
                // BlockCopy throw.
                System.Buffer.BlockCopy(data, 0, temp, 0, size);
                return System.BitConverter.ToInt32(temp, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public UInt32 HIFreadUint(ulong address)
        {
            byte[] data = null;

            try
            {
                UInt64 addr = PrepareValueUlong(address);
                // The count is fixed at 4 bytes, and the result is decoded in machine byte order.
                if (HalReadInterfaceMemory(ref data, 4, addr) == false)
                {
                    throw new Exception(string.Format("Can not read intergace memory! Host Interface: {0}", this.interfaceName));
                }

                return System.BitConverter.ToUInt32(data, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public byte[] HIFreadBuffer(ulong address, int size)
        {
            byte[] data = null;
            try
            {
                address = PrepareValueUlong(address);

                if (HalReadInterfaceMemory(ref data, size, address) == false)
                {
                    throw new Exception(string.Format("Can not read intergace memory! Host Interface: {0}", this.interfaceName));
                }

                // Returns the Hal-filled array without checking that its length matches size.
                return data;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public void HIFwrite(Int32 data, Int32 size, Int32 address)
        {
            byte[] buffer = null;
            try
            {
                UInt64 addr = PrepareValueUlong((UInt32)address);
                // GetBytes gives 4 bytes, and size picks how many leading bytes are sent; with
                // size 1 only the lowest byte of data goes out on a little-endian host.
                buffer = System.BitConverter.GetBytes(data);

                if (HalWriteInterfaceMemory(buffer, size, addr) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to intergace memory! Host Interface: {0}", this.interfaceName));

                }
            }
            catch (Exception ex)
            {
                throw ex;

            }

        }
        ///<summary>
        ///Write an array to interface memory
        ///</summary>
        /// <param name="buffer">Buffer to write</param>
        /// <param name="address">Target memory address</param>
        /// <returns></returns>
        public void HIFwrite(Array buffer, Int32 address)
        {
            try 
            {
                UInt64 addr = PrepareValueUlong((UInt32)address);
                // Only a byte[] passes the cast; any other array type throws InvalidCastException.
                if (HalWriteInterfaceMemory((Byte[])buffer, buffer.Length, addr) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to intergace memory! Host Interface: {0}", this.interfaceName));

                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }

        public void HIFwrite(Int64 data, Int32 size, Int32 address)
        {
            byte[] buffer = null;
            try
            {
                UInt64 addr = PrepareValueUlong((UInt32)address);
                // 8-byte buffer, so size can be from 1 to 8; the low-order bytes come first on a
                // little-endian host.
                buffer = System.BitConverter.GetBytes(data);

                if (HalWriteInterfaceMemory(buffer, size, addr) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to intergace memory! Host Interface: {0}", this.interfaceName));

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public void HIFwrite(byte[] bufferData, Int32 size, Int32 address)
        {
            try
            {
                UInt64 addr = PrepareValueUlong((UInt32)address);

                // Sends size bytes from the start of bufferData, not its whole length.
                if (HalWriteInterfaceMemory(bufferData, size, addr) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to intergace memory! Host Interface: {0}", this.interfaceName));

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HIFwrite(byte[] bufferData, int from, int size, int address)
        {
            try
            {
                UInt64 addr = PrepareValueUlong((UInt32)address);
                // The destination array has exactly size bytes; the loop fills each of them from
                // bufferData starting at from.
                Array data = Array.CreateInstance(System.Type.GetType("System.Byte"), size);
                int temp = from, j = 0;
                while (temp < size + from)
                {
                    // There is no check against the end of bufferData, unlike the target-memory
                    // overload: a slice past the end throws IndexOutOfRangeException, and nothing
                    // is written.
                    data.SetValue(bufferData[from + j], j);
                    temp++; j++;
                }

                if (!HalWriteInterfaceMemory((Byte[])data, size, addr))
                {
                    throw new Exception(string.Format("Can not wrtie to intergace memory! Host Interface: {0}", this.interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        public void HIFwriteUint(ulong address, UInt32 data)
        {
            try
            {
                // Takes a full ulong address, so it gets the sign-extension strip rather than the
                // 32-bit cast used by the int-address overloads.
                UInt64 addr = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);

                if (HalWriteInterfaceMemory(buffer, sizeof(UInt32), addr) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to intergace memory! Host Interface: {0}", this.interfaceName));

                }
            }
            catch (Exception ex)
            {
                throw ex;

            }

        }

        public void HIFwriteBuffer(UInt64 address, byte[] buffer, int startIndex, int size)
        {
            try
            {
                address = PrepareValueUlong(address);
                Array data = Array.CreateInstance(System.Type.GetType("System.Byte"), size);
                int temp = startIndex, j = 0;
                while (temp < size + startIndex)
                {
                    // Indexes buffer without a bounds check, so a slice past its end throws
                    // IndexOutOfRangeException before any write.
                    data.SetValue(buffer[startIndex + j], j);
                    temp++; j++;
                }

                if (HalWriteInterfaceMemory((Byte[])data, size, address) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to intergace memory! Host Interface: {0}", this.interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HIFwrite(ArrayList bufferData, int from, int size, int address)
        {
            try
            {
                UInt64 addr = PrepareValueUlong((UInt32)address);
                Array data = Array.CreateInstance(System.Type.GetType("System.Byte"), size);
                int temp = from, j = 0;
                while (temp < size + from)
                {
                    // Elements must be values that SetValue can store in a byte array, such as
                    // boxed bytes; anything else throws. Reading past the end of the list throws
                    // ArgumentOutOfRangeException.
                    data.SetValue(bufferData[from + j], j);
                    temp++; j++;
                }

                if (HalWriteInterfaceMemory((Byte[])data, size, addr) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to intergace memory! Host Interface: {0}", this.interfaceName));
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }

        /// <summary>
        /// Uses the same type normalization as the target-memory HTwrite(object) overload: -2 as
        /// Int16 becomes 0xFFFE, an int is reinterpreted as uint, and any type outside the listed
        /// ones must be a boxed UInt64.
        /// </summary>
        public void HIFwrite(object data, Int32 size, Int32 address)
        {
            UInt64 write_data, addr;
            byte[] buffer = null;

            if (data is byte)
            {
                write_data = (byte)data;
                write_data &= 0xFF;
            }
            else if (data is int)
            {
                write_data = (uint)(int)data;
                write_data &= 0xFFFFFFFF;
            }
            else if (data is uint)
            {
                write_data = (uint)data;
                write_data &= 0xFFFFFFFF;
            }
            else if (data is Int64)
            {
                write_data = (UInt64)(Int64)data;
            }
            else if (data is UInt16)
            {
                write_data = (UInt16)data;
                write_data &= 0xFFFF;
            }

            else if (data is Int16)
            {
                write_data = (uint)(Int16)data;
                write_data &= 0xFFFF;
            }

            else
            {
                write_data = (UInt64)data;

            }


            try
            {
                 addr = PrepareValueUlong((uint)address);
                // Always 8 bytes; size selects how many of the low-order bytes go to interface
                // memory.
                buffer = System.BitConverter.GetBytes(write_data);

                if (HalWriteInterfaceMemory(buffer, size, addr) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to intergace memory! Host Interface: {0}", this.interfaceName));

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
            #endregion
        #region Unused Interface
        /// <summary>
        /// Each member of this region throws on every call, so code reaching this class through
        /// IHostInterface must not depend on them.
        /// </summary>
        public UInt32 GetMailBoxAddress()
        {
            throw new Exception("GetMailBoxAddress is not implemented !");
        }

        public byte FinalizeLoading(UInt32 resultAddress)
        {
            throw new Exception("FinalizeLoading is not implemented !");
        }


        public ulong GetHostBaseAddress(string devName, int baseAddressNum)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// The PCI access through bus, device and function numbers is not available here; the
        /// five-argument ReadPciDword and WritePciDword in the helper region reach configuration
        /// space through memory instead.
        /// </summary>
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

        #endregion

            #region Helper functions
        #region PCI
        public UInt32 ReadPciDword(uint pciexbar, uint bus, uint device, uint function, uint offset)
        {
            try
            {
                // Uses the PCI Express memory-mapped layout: 1 MB per bus, 32 KB per device and 4
                // KB per function. Bus 1, device 2, function 3 and offset 0x10 give pciexbar +
                // 0x100000 + 0x10000 + 0x3000 + 0x10, which is pciexbar + 0x113010. The sum is
                // uint arithmetic, so in an unchecked context it wraps at 32 bits.
                return this.HTreadUint(pciexbar + (bus * 32 * 32768) + (device * 32768) + function * 4096 + offset);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void WritePciDword(uint pciexbar, uint bus, uint device, uint function, uint offset, UInt32 data)
        {
            try
            {
                // Uses the same address formula as the read, and the write goes through
                // HTwriteUint, so target memory mode and verify apply.
                HTwriteUint(pciexbar + (bus * 32 * 32768) + (device * 32768) + function * 4096 + offset, data);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        #endregion

        }
        public void HTreadModifyWriteBitUint(UInt64 address, Int32 bitNumber, bool polarity)
        {
            try
            {
                // The read and the write are two separate Hal transfers; nothing holds the
                // register between them.
                uint data = HTreadUint(address);

                if (polarity)
                {
                    // Sets one bit and keeps the others: 0x0F with bit 4 becomes 0x1F. C# takes
                    // only the low 5 bits of a uint shift count, so bit 32 acts as bit 0.
                    HTwriteUint(address, data | ((uint)1 << bitNumber));

                }
                else
                {
                    // Clears one bit: 0x0F with bit 0 becomes 0x0E.
                    HTwriteUint(address, data & (~((uint)1 << bitNumber)));
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }

        public bool HTisBitInHightLevelUint(UInt64 address, Int32 bitNumber)
        {
            try
            {
                uint data = HTreadUint(address);
                // True when the bit is 1. Because the shift count is masked to 5 bits, bitNumber
                // 33 tests bit 1.
                if ((data & ((uint)1 << bitNumber)) == ((uint)1 << bitNumber))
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

        public uint HTgetSubValueUint(UInt64 address, Int32 fromBitLsb, Int32 toBitMsb)
        {
            try
            {
                // Both bit limits are inclusive. With data 0xABCD, from 4 and to 7, the first loop
                // turns temp into 0xF after three shifts, and res keeps 0xF.
                uint data = HTreadUint(address), temp = 1, res;

                for (Int32 j = fromBitLsb; j < toBitMsb; j++)
                    temp = ((temp << 1) | 1);
                res = temp;

                // Moves the mask up to fromBitLsb: 0xF becomes 0xF0 in the example.
                for (Int32 j = 0; j < fromBitLsb; j++)
                {
                    temp = temp << 1;
                }

                data = data & temp;

                // 0xABCD & 0xF0 is 0xC0, and shifting right by 4 gives 0xC. When toBitMsb is below
                // fromBitLsb, the first loop does not run and a single bit is returned.
                for (Int32 j = 0; j < fromBitLsb; j++)
                {
                    data = data >> 1;
                }

                return data & res;
            }
            catch (Exception ex)
            {
                throw ex;

            }

        }

        public void HTreadModifyWriteMaskUint(UInt64 address, UInt32 andMask, UInt32 orMask)
        {
            try
            {

                uint bufferDword = HTreadUint(address);
                // Computes (value & andMask) | orMask, so bits clear in andMask are cleared before
                // orMask sets bits. For example, 0x1234 with andMask 0xFF00 and orMask 0x56
                // becomes 0x1256.
                bufferDword &= andMask;
                bufferDword |= orMask;
                HTwriteUint(address, bufferDword);
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }

        public void HTsetSubValueUint(UInt64 address, UInt32 subVal, int fromBit)
        {
            try
            {
                uint res = HTreadUint(address);
                // Combines by OR only, so no register bit is ever cleared. Register 0x30 with
                // subVal 1 at bit 4 stays 0x30, and the result equals subVal only where the field
                // was zero beforehand.
                HTwriteUint(address, res | (subVal << fromBit));
            }

            catch (Exception ex)
            {
                throw ex;

            }
        }

        public bool HTisDataEqualUint(UInt64 address1, UInt64 address2)
        {

            try
            {
                // Two separate 32-bit reads, address1 first; either one failing throws, and no
                // comparison is made.
                uint data1 = HTreadUint(address1), data2 = HTreadUint(address2);
                return data1 == data2;
            }
            catch (Exception ex)
            {
                throw ex;

            }

        }

        /// <summary>
        /// Does nothing with any command name or arguments.
        /// </summary>
        public void SetCommand(string commandName, params object[] args)
        {
            //not in use ATM
        }

        /// <summary>
        /// Returns null for every command name.
        /// </summary>
        public object GetCommand(string commandName)
        {
            //not in use ATM
            return null;
        }

        public void HTwriteUshort(ulong address, ushort data)
        {
            try
            {
                address = PrepareValueUlong(address);
                byte[] buffer = BitConverter.GetBytes(data);
                // Sends 2 bytes in machine byte order.
                if (HalWriteTargetMemory(buffer, uintMode, buffer.Length, address, halVerify) == false)
                {
                    throw new Exception(string.Format("Can not wrtie to target memory! Host Interface: {0}", this.interfaceName));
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
                if (HalReadTargetMemory(ref data, uintMode, sizeof(UInt16), address) == false)
                {
                    throw new Exception(string.Format("Can not read target memory! Host Interface: {0}", this.interfaceName));
                }

                // Decodes the first 2 returned bytes in machine byte order; 34 12 gives 0x1234.
                return BitConverter.ToUInt16(data, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion Helper functions

        #endregion Public methods



    }
}
