/*
 * Maps the IHostInterface contract onto a single HwApi wrapper object. Memory accesses become
 * ReadMemory and WriteMemory calls with a second argument of 0, I/O port accesses become PortRead
 * and PortWrite on a 16-bit port, and PCI configuration accesses become PCIRead and PCIWrite.
 * Typed reads and writes go through BitConverter, so the byte order is that of the running
 * machine. The bit and mask helpers read four bytes, change them and write all four back. Every
 * Init overload ignores its arguments and initializes the wrapper, UnInit terminates it, and the
 * HIF, mailbox and host-address members throw.
 */
using System;
using System.Collections;
using System.Linq;
using Intel.SSR.Common.Data;

namespace Intel.SSR.Services.HostInterface
{
    public class HwApiInterface : IHostInterface
    {
        /// <summary>
        /// Every member delegates to this one wrapper instance, which is created in the
        /// constructor; HWAPIInitialize runs on it only through Init.
        /// </summary>
        private Wrappers.HwApiInterface.HwApiInterface hwApiInterface;
        public HwApiInterface()
        {
            hwApiInterface = new Wrappers.HwApiInterface.HwApiInterface();
        }

        #region IHostInterface Members

        /// <summary>
        /// HWAPIInitialize runs on every call, and nothing here tracks whether it has already run.
        /// </summary>
        public void Init()
        {
            hwApiInterface.HWAPIInitialize();
        }

        /// <summary>
        /// The argument is ignored, and the two overloads below ignore theirs too, so all three
        /// behave exactly like Init().
        /// </summary>
        public void Init(object special)
        {
            Init();
        }

        public void Init(int hostInterfaceType, object special)
        {
            Init();
        }

        public void Init(HostInterfaceType hostInterfaceType, object special)
        {
            Init();
        }

        /// <summary>
        /// Only the wrapper is terminated and the same instance stays in place, so a later Init
        /// calls HWAPIInitialize on it again.
        /// </summary>
        public void UnInit()
        {
            hwApiInterface.HWAPITerminate();
        }

        public void HTwrite(uint data, int size, ulong address)
        {
            // BitConverter yields four bytes and the byte[] overload keeps the first size of them,
            // so size 2 with 0x11223344 on a little-endian machine writes 0x44 0x33; a size above
            // 4 makes Buffer.BlockCopy throw.
            HTwrite(BitConverter.GetBytes(data), size, address);
        }

        public void HTwrite(Array buffer, ulong address)
        {
            // The cast needs a byte[]; any other array type throws InvalidCastException before
            // anything is written.
            hwApiInterface.WriteMemory(address, 0, (byte[]) buffer);
        }

        public void HTwrite(ulong data, int size, ulong address)
        {
            // Works like the uint overload but starts from eight bytes, so size may go up to 8.
            HTwrite(BitConverter.GetBytes(data), size, address);
        }

        /// <summary>
        /// The value is widened to ulong as the sibling interfaces do it: signed values keep the
        /// unsigned pattern of their own width, so short -1 writes 0xFFFF.
        /// </summary>
        public void HTwrite(object data, int size, ulong address)
        {
            ulong value;
            if (data is byte)
            {
                value = (byte) data;
            }
            else if (data is int)
            {
                value = (uint) (int) data;
            }
            else if (data is uint)
            {
                value = (uint) data;
            }
            else if (data is long)
            {
                value = (ulong) (long) data;
            }
            else if (data is ushort)
            {
                value = (ushort) data;
            }
            else if (data is short)
            {
                value = (ushort) (short) data;
            }
            else
            {
                // Any other type must be a boxed ulong; unboxing something else, such as a boxed
                // sbyte or double, throws InvalidCastException.
                value = (ulong) data;
            }
            // The widened value goes through the ulong overload, so size may be up to 8 whatever
            // the source type.
            HTwrite(value, size, address);
        }

        public void HTwrite(byte[] bufferData, int size, ulong address)
        {
            // Copies exactly size bytes from the start so the wrapper gets a buffer of that
            // length; a bufferData shorter than size makes BlockCopy throw.
            byte[] bufData = new byte[size];
            Buffer.BlockCopy(bufferData, 0, bufData, 0, size);
            hwApiInterface.WriteMemory(address, 0, bufData);
        }

        public void HTwrite(ArrayList bufferData, int from, int size, ulong address)
        {
            // OfType keeps only the elements that are boxed bytes, so from and size index into the
            // filtered sequence: an ArrayList holding byte 1, int 2 and byte 3 gives {1, 3}.
            byte[] bufData = Enumerable.OfType<byte>(bufferData).ToArray();
            byte[] buf = new byte[size];
            Buffer.BlockCopy(bufData, from, buf, 0, size);
            hwApiInterface.WriteMemory(address, 0, buf);
        }

        public void HTwrite(byte[] bufferData, int from, int size, ulong address)
        {
            byte[] bufData = new byte[size];
            Buffer.BlockCopy(bufferData, from, bufData, 0, size);
            hwApiInterface.WriteMemory(address, 0, bufData);
        }

        public void HTwriteUint(ulong address, uint data)
        {
            // Writes all four bytes of the value, with no size cut as in HTwrite.
            hwApiInterface.WriteMemory(address, 0, BitConverter.GetBytes(data));
        }

        public void HTwriteUshort(ulong address, ushort data)
        {
            hwApiInterface.WriteMemory(address, 0, BitConverter.GetBytes(data));
        }

        public void HTwriteByte(ulong address, byte data)
        {
            hwApiInterface.WriteMemory(address, 0, new[] {data});
        }

        public void HTwriteUlong(ulong address, ulong data)
        {
            hwApiInterface.WriteMemory(address, 0, BitConverter.GetBytes(data));
        }

        public void HTwriteBuffer(ulong address, byte[] buffer)
        {
            hwApiInterface.WriteMemory(address, 0, buffer);
        }

        public void HTwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            byte[] buf = new byte[size];
            Buffer.BlockCopy(buffer, startIndex, buf, 0, size);
            hwApiInterface.WriteMemory(address, 0, buf);
        }

        public void HTwriteData(ulong address, BitsData data)
        {
            // Writes data.Data as it is, so its length decides how many bytes reach memory.
            hwApiInterface.WriteMemory(address, 0, data.Data);
        }

        public void HTreadModifyWriteBitUint(ulong address, int bitNumber, bool polarity)
        {
            // bitNumber picks byte bitNumber/8 and bit bitNumber%8 of the four bytes read, so
            // bitNumber 10 sets or clears mask 0x04 in byte 1; bitNumber is expected in 0..31
            // because only four bytes are read.
            byte[] buf = hwApiInterface.ReadMemory(address, 0, 4);

            if (polarity)
            {
                buf[bitNumber/8] = (byte) (buf[bitNumber/8] | (1 << (bitNumber%8)));
            }
            else
            {
                buf[bitNumber/8] = (byte) (buf[bitNumber/8] & ~(1 << (bitNumber%8)));
            }

            // All four bytes are written back, so the other bits keep the values read just before.
            hwApiInterface.WriteMemory(address, 0, buf);
        }

        public bool HTisBitInHightLevelUint(ulong address, int bitNumber)
        {
            byte[] buf = hwApiInterface.ReadMemory(address, 0, 4);
            // True only when that single bit is 1, using the same byte and bit indexing as
            // HTreadModifyWriteBitUint.
            return (buf[bitNumber/8] & (1 << (bitNumber%8))) == (1 << (bitNumber%8));
        }

        public uint HTgetSubValueUint(ulong address, int fromBitLsb, int toBitMsb)
        {
            uint value = 0;
            byte[] buf = hwApiInterface.ReadMemory(address, 0, 4);
            int i;
            int j = 0;
            // Walks bits fromBitLsb..toBitMsb inclusive and packs them into value from bit 0
            // upward: over 0x000000A5, bits 4..7 give 0xA.
            for (i = fromBitLsb; i <= toBitMsb; ++i, ++j)
            {
                if ((buf[i/8] & (1 << (i%8))) == (1 << (i%8)))
                {
                    value |= (uint) 1 << j;
                }
            }
            return value;
        }

        public void HTsetSubValueUint(ulong address, uint subVal, int fromBit)
        {
            // Only ORs the shifted value into the register as read; bits outside the field are
            // kept. A subVal of 3 with fromBit 8 over 0x000000FF writes 0x000003FF.
            byte[] buf = hwApiInterface.ReadMemory(address, 0, 4);
            hwApiInterface.WriteMemory(address, 0, BitConverter.GetBytes(BitConverter.ToUInt32(buf, 0) | (subVal << fromBit)));
        }

        public bool HTisDataEqualUint(ulong address1, ulong address2)
        {
            byte[] buf1 = hwApiInterface.ReadMemory(address1, 0, 4);
            byte[] buf2 = hwApiInterface.ReadMemory(address2, 0, 4);

            // Compares the two four-byte reads byte by byte and is true only if all four bytes
            // match.
            for (int i = 0; i < buf1.Length; i++)
            {
                if (buf1[i] != buf2[i])
                {
                    return false;
                }
            }
            return true;
        }

        public void HTreadModifyWriteMaskUint(ulong address, uint andMask, uint orMask)
        {
            byte[] buf = hwApiInterface.ReadMemory(address, 0, 4);

            // The new value is (old & andMask) | orMask: old 0x12345678 with andMask 0xFFFF0000
            // and orMask 0x00000001 writes 0x12340001.
            hwApiInterface.WriteMemory(address, 0, BitConverter.GetBytes((BitConverter.ToUInt32(buf, 0) & andMask) | orMask));
        }

        /// <summary>
        /// Accepts any command name and arguments and does nothing with them.
        /// </summary>
        public void SetCommand(string commandName, params object[] args)
        {
        }

        /// <summary>
        /// No commands are kept, so the result is always null.
        /// </summary>
        public object GetCommand(string commandName)
        {
            return null;
        }

        public HostInterfaceType GetInterfaceType()
        {
            return HostInterfaceType.HwApiInterface;
        }

        public string GetInterfaceName()
        {
            return "HwApiInterface";
        }

        public byte HTreadByte(ulong address)
        {
            // Each typed read asks for exactly the bytes its type needs and converts from offset
            // 0.
            return hwApiInterface.ReadMemory(address, 0, 1)[0];
        }

        public uint HTreadUint(ulong address)
        {
            return BitConverter.ToUInt32(hwApiInterface.ReadMemory(address, 0, 4), 0);
        }

        public ushort HTreadUshort(ulong address)
        {
            return BitConverter.ToUInt16(hwApiInterface.ReadMemory(address, 0, 2), 0);
        }

        public ulong HTreadUlong(ulong address)
        {
            return BitConverter.ToUInt64(hwApiInterface.ReadMemory(address, 0, 8), 0);
        }

        public byte[] HTreadBuffer(ulong address, int size)
        {
            return hwApiInterface.ReadMemory(address, 0, size);
        }

        public BitsData HTreadData(ulong address, int size)
        {
            return new BitsData(hwApiInterface.ReadMemory(address, 0, size));
        }

        public byte HTIOreadByte(ulong address)
        {
            // The ulong address is cast to UInt16, which keeps only its low 16 bits: 0x10080
            // becomes port 0x0080.
            return hwApiInterface.PortRead((UInt16) address, 1)[0];
        }

        public ushort HTIOreadUshort(ulong address)
        {
            return BitConverter.ToUInt16(hwApiInterface.PortRead((UInt16) address, 2), 0);
        }

        public uint HTIOreadUint(ulong address)
        {
            return BitConverter.ToUInt32(hwApiInterface.PortRead((UInt16) address, 4), 0);
        }

        public ulong HTIOreadUlong(ulong address)
        {
            return BitConverter.ToUInt64(hwApiInterface.PortRead((UInt16) address, 8), 0);
        }

        public byte[] HTIOreadBuffer(ulong address, int size)
        {
            return hwApiInterface.PortRead((UInt16) address, size);
        }

        public byte ReadPort80()
        {
            // The port is fixed at 0x80 and one byte wide, for both the read and the write below.
            return hwApiInterface.PortRead(0x80, 1)[0];
        }

        public void WritePort80(byte data)
        {
            hwApiInterface.PortWrite(0x80, new byte[] {data});
        }

        public void HTIOwriteByte(ulong address, byte data)
        {
            hwApiInterface.PortWrite((UInt16) address, new[] {data});
        }

        public void HTIOwriteUshort(ulong address, ushort data)
        {
            hwApiInterface.PortWrite((UInt16) address, BitConverter.GetBytes(data));
        }

        public void HTIOwriteUint(ulong address, uint data)
        {
            hwApiInterface.PortWrite((UInt16) address, BitConverter.GetBytes(data));
        }

        public void HTIOwriteUlong(ulong address, ulong data)
        {
            hwApiInterface.PortWrite((UInt16) address, BitConverter.GetBytes(data));
        }

        public void HTIOwriteBuffer(ulong address, byte[] buffer)
        {
            hwApiInterface.PortWrite((UInt16) address, buffer);
        }

        public void HTIOwriteBuffer(ulong address, byte[] buffer, int startIndex, int size)
        {
            // Copies the slice so that only size bytes starting at startIndex reach the port.
            byte[] buf = new byte[size];
            Buffer.BlockCopy(buffer, startIndex, buf, 0, size);
            hwApiInterface.PortWrite((UInt16) address, buf);
        }

        public uint ReadPciByte(byte bus, byte device, byte function, uint offset)
        {
            // The result is widened to uint, so a byte read gives 0..0xFF and a word read gives
            // 0..0xFFFF.
            return hwApiInterface.PCIRead(bus, device, function, offset, 1)[0];
        }

        public uint ReadPciWord(byte bus, byte device, byte function, uint offset)
        {
            return BitConverter.ToUInt16(hwApiInterface.PCIRead(bus, device, function, offset, 2), 0);
        }

        public uint ReadPciDword(byte bus, byte device, byte function, uint offset)
        {
            return BitConverter.ToUInt32(hwApiInterface.PCIRead(bus, device, function, offset, 4), 0);
        }

        public void WritePciByte(byte bus, byte device, byte function, uint offset, uint data)
        {
            // Only the low byte of data is written; WritePciWord likewise keeps the low 16 bits,
            // so data 0x12345678 writes 0x5678.
            hwApiInterface.PCIWrite(bus, device, function, offset, new[] {(byte) data});
        }

        public void WritePciWord(byte bus, byte device, byte function, uint offset, uint data)
        {
            hwApiInterface.PCIWrite(bus, device, function, offset, BitConverter.GetBytes((ushort) data));
        }

        public void WritePciDword(byte bus, byte device, byte function, uint offset, uint data)
        {
            hwApiInterface.PCIWrite(bus, device, function, offset, BitConverter.GetBytes(data));
        }

        /// <summary>
        /// Memory-mapped form: pciexbar + bus*1 MiB + device*32 KiB + function*4 KiB + offset,
        /// computed in uint as the sibling interfaces do.
        /// </summary>
        public uint ReadPciDword(uint pciexbar, uint bus, uint device, uint function, uint offset)
        {
            // With pciexbar 0xE0000000, bus 1, device 2, function 3 and offset 0x10, the address
            // is 0xE0000000 + 0x100000 + 0x10000 + 0x3000 + 0x10 = 0xE0113010; the uint sum is
            // widened to ulong for HTreadUint.
            return HTreadUint(pciexbar + bus * 32 * 32768 + device * 32768 + function * 4096 + offset);
        }

        public void WritePciDword(uint pciexbar, uint bus, uint device, uint function, uint offset, uint data)
        {
            // Uses the same address arithmetic as the read form, then does a four-byte memory
            // write through HTwriteUint.
            HTwriteUint(pciexbar + bus * 32 * 32768 + device * 32768 + function * 4096 + offset, data);
        }

        #region Unsupported on this link
        /// <summary>
        /// The HwApi wrapper has no interface memory, mailbox or host device registry, so these members always throw.
        /// </summary>
        public ulong GetHostBaseAddress(string devName, int baseAddressNum)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// This member and FinalizeLoading name themselves in the exception text, while the others
        /// share a generic message.
        /// </summary>
        public uint GetMailBoxAddress()
        {
            throw new Exception("GetMailBoxAddress is not implemented !");
        }

        public byte FinalizeLoading(uint resultAddress)
        {
            throw new Exception("FinalizeLoading is not implemented !");
        }

        /// <summary>
        /// The HIF overloads have the same shapes as the HT ones but throw without calling the
        /// wrapper.
        /// </summary>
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
        #endregion
    }
}
