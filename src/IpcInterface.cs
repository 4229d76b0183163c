/*
 * Reads and writes target memory, I/O ports and PCI configuration space through an IPC debug
 * connection, acting on one hardware logical thread. Init (or Go) connects, picks the thread and
 * stores its id in deviceId, which every later access uses; Init also halts that thread. The typed
 * and offset helpers all end in four primitives: HTwrite(byte[], size, address), HTreadBuffer,
 * HTIOwriteBuffer and HTIOreadBuffer. Each primitive issues an IPC operation, flushes or reads its
 * receipt, then destroys the receipt. PCI helpers use either the 0xCF8/0xCFC port pair or memory
 * reads at a base address. UnInit resumes the thread and disconnects.
 */
namespace Intel.SSR.Services.HostInterface
{
    using System;
    using Intel.SSR.Common.Data;

    public partial class IpcInterface : IHostInterface
    {
        /// <summary>
        /// Standard PCI configuration mechanism ports: a dword written to 0xCF8 selects
        /// bus/device/function/register, and 0xCFC..0xCFF then carry the data.
        /// </summary>
        private const UInt64 CONFIG_ADDRESS = 0xCF8;
        private const UInt64 CONFIG_DATA    = 0xCFC;
        /// <summary>
        /// Target thread used by every memory and I/O operation. It keeps its default 0 until Init
        /// or Go has run GetDeviceId.
        /// </summary>
        private UInt32 deviceId;
        /// <summary>
        /// Name and type reported when no HostInterfaceInfo was supplied; the constructor sets
        /// them, and GetInterfaceName/GetInterfaceType prefer hostInterfaceInfo when it is
        /// non-null.
        /// </summary>
        private String interfaceName;
        private HostInterfaceType interfaceType;
        private HostInterfaceInfo hostInterfaceInfo;

        public IpcInterface()
            : base()
        {
            this.interfaceName = "IPC";
            this.interfaceType = HostInterfaceType.IPC;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the default name and type are set even
        /// though hostInterfaceInfo then takes precedence in the getters.
        /// </summary>
        public IpcInterface(HostInterfaceInfo hostInterfaceInfo) : this() {
            this.hostInterfaceInfo = hostInterfaceInfo;
        }

        /// <summary>
        /// Connects only when the library reports IPC_NOTCONNECTED, so it can be called before
        /// every Init, Go and device lookup without opening a second connection.
        /// </summary>
        private void Connect()
        {
            UInt32 CurrentConnections = 0;
            Intel.Ipc.Interop.IPC_ConnectStatus ConnectionStatus = Intel.Ipc.IpcConnection.IPC_GetConnectionStatus(ref CurrentConnections);
            if (ConnectionStatus == Intel.Ipc.Interop.IPC_ConnectStatus.IPC_NOTCONNECTED)
            {
                Intel.Ipc.IpcConnection.Connect(null);
            }
        }

        /// <summary>
        /// Returns the ids of all hardware logical threads under the first domain device the
        /// library lists; any further domain devices are not searched.
        /// </summary>
        private UInt32[] GetLogicalThreadDevices()
        {
            UInt32[] ListOfTargets;
            UInt32[] HwLogicalIDevices;
            UInt32 DomainDevice;
            Intel.Ipc.DeviceTypes[] DeviceTypesArray = { Intel.Ipc.DeviceTypes.HardwareLogicalThread };

            Connect();

            ListOfTargets = Intel.Ipc.IpcConnection.DeviceService.GetTargetDomainDeviceIds();
            // An empty target list or an empty thread list both end in a plain Exception, so Init
            // and Go fail before deviceId is changed.
            if (ListOfTargets.Length == 0)
            {
                throw (new Exception("No Domain Devices detected"));
            }

            DomainDevice = ListOfTargets[0];
            Intel.Ipc.IpcConnection.DeviceService.GetDeviceIdsOfTypes(DomainDevice, DeviceTypesArray);

            HwLogicalIDevices = Intel.Ipc.IpcConnection.DeviceService.GetDeviceIdsOfTypes(DomainDevice, DeviceTypesArray);
            if (HwLogicalIDevices.Length == 0)
            {
                throw (new Exception("No Logical Thread detected"));
            }

            return HwLogicalIDevices;
        }

        /// <summary>
        /// Selection rule: the first thread whose type is HardwareLogicalThread, whose CoreId
        /// property is non-empty, whose Enabled property is exactly "true" and whose CoreGroup is
        /// exactly "GPC". If none matches, the first listed thread is returned instead of an error.
        /// </summary>
        private uint GetDeviceId()
        {
            uint deviceId;
            uint[] HwLogicalIDevices = GetLogicalThreadDevices();
            deviceId = HwLogicalIDevices[0];
            foreach (uint assignedDeviceId in HwLogicalIDevices)
            {                
                Intel.Ipc.IpcConnection.DeviceService.GetDevicePropertyNames(assignedDeviceId);

                if ((Intel.Ipc.IpcConnection.DeviceService.GetDeviceType(assignedDeviceId) == Intel.Ipc.DeviceTypes.HardwareLogicalThread) &&
                    (Intel.Ipc.IpcConnection.DeviceService.GetDeviceProperty(assignedDeviceId, "CoreId") != "")                          &&
                    (Intel.Ipc.IpcConnection.DeviceService.GetDeviceProperty(assignedDeviceId, "Enabled") == "true")                  &&
                    (Intel.Ipc.IpcConnection.DeviceService.GetDeviceProperty(assignedDeviceId, "CoreGroup") == "GPC"))
                {
                    deviceId = assignedDeviceId;
                    break;
                }
            }

            return deviceId;
        }

        /// <summary>
        /// Halts the chosen thread unless it already reports IPC_RUNSTATE_HALTED, so memory and I/O
        /// accesses run against a stopped thread. Calling Init twice re-selects the device and
        /// leaves a halted thread halted.
        /// </summary>
        public void Init()
        {
            UInt64 operationId = 0;
            try
            {
                this.Connect();
                this.deviceId = GetDeviceId();

                Intel.Ipc.Interop.IPC_RunStates deviceRunStatus = Intel.Ipc.IpcConnection.RunControlService.GetRunStatus(deviceId);
                if (deviceRunStatus != Intel.Ipc.Interop.IPC_RunStates.IPC_RUNSTATE_HALTED)
                {
                    // Halt returns an operation id; Flush waits on that receipt and Destroy
                    // releases it. The same Halt/Go–Flush–Destroy order is used for every
                    // run-control and write operation in this class.
                    operationId = Intel.Ipc.IpcConnection.RunControlService.Halt(this.deviceId);
                    Intel.Ipc.IpcConnection.OperationReceiptService.Flush(operationId);
                    Intel.Ipc.IpcConnection.OperationReceiptService.Destroy(operationId);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Mirror of Init: resumes the thread only when it is halted, so calling Go on a running
        /// thread issues no operation. It also refreshes deviceId, so it can be used before any
        /// Init.
        /// </summary>
        public void Go()
        {
            UInt64 operationId = 0;
            try
            {
                this.Connect();
                this.deviceId = GetDeviceId();

                Intel.Ipc.Interop.IPC_RunStates deviceRunStatus = Intel.Ipc.IpcConnection.RunControlService.GetRunStatus(deviceId);
                if (deviceRunStatus == Intel.Ipc.Interop.IPC_RunStates.IPC_RUNSTATE_HALTED)
                {
                    operationId = Intel.Ipc.IpcConnection.RunControlService.Go(this.deviceId);
                    Intel.Ipc.IpcConnection.OperationReceiptService.Flush(operationId);
                    Intel.Ipc.IpcConnection.OperationReceiptService.Destroy(operationId);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The three Init overloads ignore their arguments and behave exactly like Init().
        /// </summary>
        public void Init(Object special)
        {
            this.Init();
        }

        public void Init(Int32 hostInterfaceType, Object special)
        {
            this.Init();
        }

        public void Init(HostInterfaceType hostInterfaceType, Object special)
        {
            this.Init();
        }

        /// <summary>
        /// Resumes the thread through Go, then disconnects if still connected. Any exception from
        /// either step is swallowed, so UnInit never reports a failure and the disconnect is
        /// skipped when Go throws.
        /// </summary>
        public void UnInit()
        {
            try
            {
                uint CurrentConnections = 0;
                this.Go();
                if (Intel.Ipc.IpcConnection.IPC_GetConnectionStatus(ref CurrentConnections) != Intel.Ipc.Interop.IPC_ConnectStatus.IPC_NOTCONNECTED)
                {
                    Intel.Ipc.IpcConnection.IPC_Disconnect();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// GetBytes gives the four bytes of data, least significant first on a little-endian host;
        /// size is passed on unchanged and chooses the access width in the byte[] overload.
        /// </summary>
        public void HTwrite(UInt32 data, Int32 size, UInt64 address)
        {
            try
            {
                byte[] arrayData = BitConverter.GetBytes(data);
                this.HTwrite(arrayData, size, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The Array is cast to byte[], so any other element type ends in InvalidCastException; its
        /// whole length is written.
        /// </summary>
        public void HTwrite(Array buffer, UInt64 address)
        {
            try
            {
                this.HTwrite((byte[])buffer, buffer.Length, address);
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
                byte[] arrayData = BitConverter.GetBytes(data);
                this.HTwrite(arrayData, size, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Widens the boxed value to 64 bits, then writes the first size bytes of its eight-byte
        /// image. Example: a boxed short -1 becomes (uint)0xFFFFFFFF and the 0xFFFF mask leaves
        /// 0xFFFF, so size 2 writes FF FF. Any type not listed falls to the unboxing cast to ulong,
        /// which only succeeds for a boxed ulong.
        /// </summary>
        public void HTwrite(Object data, Int32 size, UInt64 address)
        {
            UInt64 uLongData = 0;

            try
            {
                if (data is byte)
                {
                    uLongData = (byte)data;
                    uLongData &= 0xFF;
                }
                else if (data is int)
                {
                    uLongData = (uint)(int)(data);
                    uLongData &= 0xFFFFFFFF;
                }
                else if (data is uint)
                {
                    uLongData = (uint)data;
                    uLongData &= 0xFFFFFFFF;
                }
                else if (data is long)
                {
                    uLongData = (ulong)(long)data;
                }
                else if (data is ushort)
                {
                    uLongData = (ushort)data;
                    uLongData &= 0xFFFF;
                }
                else if (data is short)
                {
                    uLongData = (uint)(short)data;
                    uLongData &= 0xFFFF;
                }
                else
                {
                    uLongData = (ulong)data;
                }

                byte[] arrayData = BitConverter.GetBytes(uLongData);
                this.HTwrite(arrayData, size, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Central memory write: size is a byte count that must match what bufferData holds. The
        /// widest access that divides size evenly is chosen. For example, 16 bytes give two 64-bit
        /// accesses, 12 give three 32-bit accesses, 6 give three 16-bit accesses and 3 give three
        /// 8-bit accesses.
        /// </summary>
        public void HTwrite(byte[] bufferData, Int32 size, UInt64 address)
        {
            UInt64 operationId = 0;
            Intel.Ipc.Interop.IPC_MemoryAccessWidths accessSize = Intel.Ipc.Interop.IPC_MemoryAccessWidths.IPC_MEMORYACCESSWIDTH_8BIT;
            try
            {
                Intel.Ipc.Interop.IPC_BitData bitData = new Intel.Ipc.Interop.IPC_BitData();
                bitData.structureSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Intel.Ipc.Interop.IPC_BitData));
                // The bit count is size * 8, so the raw-bits object describes exactly size bytes
                // of bufferData.
                bitData = Intel.Ipc.IpcConnection.BitDataService.CreateFromRawBits(bufferData, size * 8, size);

                Intel.Ipc.Interop.IPC_Address scopedAddress = new Intel.Ipc.Interop.IPC_Address();

                // Addresses are always passed as virtual, so the offset is resolved in the
                // selected thread's current address space.
                scopedAddress.addressType = Intel.Ipc.Interop.IPC_AddressTypes.IPC_ADDRESSTYPE_VIRTUAL;
                scopedAddress.offset = address;
                scopedAddress.structureSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Intel.Ipc.Interop.IPC_Address));

                int accessCount = 1;

                if ((size % 8) == 0)
                {
                    accessSize = Intel.Ipc.Interop.IPC_MemoryAccessWidths.IPC_MEMORYACCESSWIDTH_64BIT;
                    accessCount = size / 8;
                }
                else if ((size % 4) == 0)
                {
                    accessSize = Intel.Ipc.Interop.IPC_MemoryAccessWidths.IPC_MEMORYACCESSWIDTH_32BIT;
                    accessCount = size / 4;
                }
                else if ((size % 2) == 0)
                {
                    accessSize = Intel.Ipc.Interop.IPC_MemoryAccessWidths.IPC_MEMORYACCESSWIDTH_16BIT;
                    accessCount = size / 2;
                }
                else
                {
                    accessSize = Intel.Ipc.Interop.IPC_MemoryAccessWidths.IPC_MEMORYACCESSWIDTH_8BIT;
                    accessCount = size;
                }

                // Write, then flush and destroy the receipt, then destroy the bit data. Flushing
                // before the method returns means the write has completed when the caller
                // continues.
                operationId = Intel.Ipc.IpcConnection.MemoryService.WriteMemoryWithAccessWidth(this.deviceId, scopedAddress, accessCount, accessSize, bitData);
                Intel.Ipc.IpcConnection.OperationReceiptService.Flush(operationId);
                Intel.Ipc.IpcConnection.OperationReceiptService.Destroy(operationId);
                Intel.Ipc.IpcConnection.BitDataService.Destroy(bitData);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Copies elements from..from+size-1 into a zeroed size-byte array and writes it. If the
        /// list ends early, the remaining bytes stay 0. Example: Count 5, from 3, size 4 copies
        /// items 3 and 4 and writes two trailing zeros. Each element must be a boxed byte for the
        /// unboxing cast.
        /// </summary>
        public void HTwrite(System.Collections.ArrayList bufferData, Int32 from, Int32 size, UInt64 address)
        {
            try
            {
                // CreateInstance with System.Byte produces an actual byte[], which is what makes
                // the later (byte[]) cast valid.
                Array buffer = Array.CreateInstance(Type.GetType("System.Byte"), size);
                for (int bufferIndex = from, i = 0; bufferIndex < (size + from); bufferIndex++, i++)
                {
                    if ((from + i) > (bufferData.Count - 1)) { break; }
                        buffer.SetValue((byte)bufferData[from + i], i);
                }
                this.HTwrite((byte[])buffer, size, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same copy-and-pad rule as the ArrayList overload: bytes past the end of bufferData are
        /// written as zero, so a window that runs off the array still writes size bytes.
        /// </summary>
        public void HTwrite(byte[] bufferData, Int32 from, Int32 size, UInt64 address)
        {
            try
            {
                Array buffer = Array.CreateInstance(Type.GetType("System.Byte"), size);
                for (int bufferIndex = from, i = 0; bufferIndex < (size + from); bufferIndex++, i++)
                {
                    if ((from + i) > (bufferData.Length - 1)) { break; }
                    buffer.SetValue(bufferData[from + i], i);
                }
                this.HTwrite((byte[])buffer, size, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The typed writers below each pass a buffer whose length equals the value's size, so a
        /// uint gives one 32-bit access, a ushort one 16-bit access, a byte one 8-bit access and a
        /// ulong one 64-bit access.
        /// </summary>
        public void HTwriteUint(UInt64 address, UInt32 data)
        {
            try
            {
                byte[] arrayData = BitConverter.GetBytes(data);
                this.HTwrite(arrayData, arrayData.Length, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTwriteUshort(UInt64 address, UInt16 data)
        {
            try
            {
                byte[] arrayData = BitConverter.GetBytes(data);
                this.HTwrite(arrayData, arrayData.Length, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTwriteByte(UInt64 address, Byte data)
        {
            byte[] arrayData = { data };

            try
            {
                this.HTwrite(arrayData, arrayData.Length, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTwriteUlong(UInt64 address, UInt64 data)
        {
            try
            {
                byte[] arrayData = BitConverter.GetBytes(data);
                this.HTwrite(arrayData, arrayData.Length, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTwriteBuffer(UInt64 address, byte[] buffer)
        {
            try
            {
                this.HTwrite(buffer, buffer.Length, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Buffer.BlockCopy throws when startIndex + size runs past the source, so this overload
        /// does not pad, unlike HTwrite(byte[], from, size, address).
        /// </summary>
        public void HTwriteBuffer(UInt64 address, byte[] buffer, Int32 startIndex, Int32 size)
        {
            try
            {
                byte[] tempBuffer = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, tempBuffer, 0, size);
                this.HTwrite(tempBuffer, tempBuffer.Length, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTwriteData(UInt64 address, BitsData data)
        {
            try
            {
                this.HTwrite(data.Data, data.SizeInBytes, address);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Read-modify-write of one bit in a 32-bit word, done as two separate target accesses. The
        /// int shift uses only the low five bits of bitNumber, so bitNumber 33 acts on bit 1.
        /// Example: value 0x0F, bit 4, polarity true writes 0x1F.
        /// </summary>
        public void HTreadModifyWriteBitUint(UInt64 address, Int32 bitNumber, Boolean polarity)
        {
            try
            {
                UInt32 valueUint = this.HTreadUint(address);

                if (polarity)
                {
                    this.HTwriteUint(address, valueUint | (UInt32)(1 << bitNumber));
                }
                else
                {
                    this.HTwriteUint(address, valueUint & ~(UInt32)(1 << bitNumber));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// True when the given bit of the 32-bit word at address is 1. Like the write helper, the
        /// shift count is taken modulo 32.
        /// </summary>
        public Boolean HTisBitInHightLevelUint(UInt64 address, Int32 bitNumber)
        {
            try
            {
                UInt32 valueUint = this.HTreadUint(address);

                if ((valueUint & (UInt32)(1 << bitNumber)) == (UInt32)(1 << bitNumber))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Extracts the inclusive bit range fromBitLsb..toBitMsb, shifted down to bit 0. Example:
        /// 0xABCD with 4..7 builds mask 0xF, shifts it to 0xF0, gives 0xC0, then shifts right 4 to
        /// return 0xC. When toBitMsb is at or below fromBitLsb, the mask stays 1 and a single bit
        /// is returned.
        /// </summary>
        public UInt32 HTgetSubValueUint(UInt64 address, Int32 fromBitLsb, Int32 toBitMsb)
        {
            UInt32 value, mask;
            UInt32 TempMask = 1;

            try
            {
                value = this.HTreadUint(address);

                for (int i = fromBitLsb; i < toBitMsb; i++)
                    TempMask = (TempMask << 1) | 1;

                mask = TempMask;

                for (int i = 0; i < fromBitLsb; i++)
                    TempMask = TempMask << 1;

                value &= TempMask;

                for (int i = 0; i < fromBitLsb; i++)
                    value >>= 1;

                return value & mask;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// ORs subVal, shifted left by fromBit, into the current word and writes it back. Bits
        /// already 1 in the target field stay 1. Example: 0xF0 with subVal 0x3 at bit 0 writes
        /// 0xF3.
        /// </summary>
        public void HTsetSubValueUint(UInt64 address, UInt32 subVal, Int32 fromBit)
        {
            try
            {
                UInt32 value = this.HTreadUint(address);
                this.HTwriteUint(address, value | (subVal << fromBit));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Two independent 32-bit reads, so the two locations are sampled at different moments.
        /// </summary>
        public Boolean HTisDataEqualUint(UInt64 address1, UInt64 address2)
        {
            try
            {
                UInt32 val1 = this.HTreadUint(address1);
                UInt32 val2 = this.HTreadUint(address2);

                return (val1 == val2);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Clears with andMask, then sets with orMask, so orMask wins where both touch a bit.
        /// Example: 0x12345678 with andMask 0xFFFF00FF and orMask 0x0000AB00 writes 0x1234AB78.
        /// </summary>
        public void HTreadModifyWriteMaskUint(UInt64 address, UInt32 andMask, UInt32 orMask)
        {
            try
            {
                UInt32 val = this.HTreadUint(address);

                val &= andMask;
                val |= orMask;

                this.HTwriteUint(address, val);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region IHostInterface Members
        public void SetCommand(String commandName, params Object[] args)
        {
            // not supported in this layer
        }

        public Object GetCommand(String commandName)
        {
            // not supported in this layer
            return null;
        }

        /// <summary>
        /// A supplied HostInterfaceInfo overrides the built-in IPC type and name; otherwise the
        /// constructor defaults are returned.
        /// </summary>
        public HostInterfaceType GetInterfaceType()
        {
            if (hostInterfaceInfo == null) {
                return this.interfaceType;
            }
            else {
                return hostInterfaceInfo.Type;
            }
        }

        public String GetInterfaceName()
        {
            if (hostInterfaceInfo == null) {
                return this.interfaceName;
            }
            else {
                return hostInterfaceInfo.Name;
            }
            
        }

        /// <summary>
        /// The typed readers decode the buffer from index 0 with BitConverter. They therefore
        /// depend on HTreadBuffer returning at least as many bytes as they asked for.
        /// </summary>
        public Byte HTreadByte(UInt64 address)
        {
            Byte[] readVal = null;

            try
            {
                readVal = this.HTreadBuffer(address, 1);
                return readVal[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public UInt32 HTreadUint(UInt64 address)
        {
            Byte[] readVal = null;

            try
            {
                readVal = this.HTreadBuffer(address, 4);
                return BitConverter.ToUInt32(readVal, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public ushort HTreadUshort(UInt64 address)
        {
            Byte[] readVal = null;

            try
            {
                readVal = this.HTreadBuffer(address, 2);
                return BitConverter.ToUInt16(readVal, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public UInt64 HTreadUlong(UInt64 address)
        {
            Byte[] readVal = null;

            try
            {
                readVal = this.HTreadBuffer(address, 8);
                return BitConverter.ToUInt64(readVal, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Central memory read, using the same width choice as the write path. Example: 8 bytes
        /// give one 64-bit read and 6 bytes give three 16-bit reads. The receipt is read with
        /// GetValueAsRawBytes and destroyed without a Flush.
        /// </summary>
        public Byte[] HTreadBuffer(UInt64 address, Int32 numBytes)
        {
            UInt64 operationId = 0;
            Intel.Ipc.Interop.IPC_MemoryAccessWidths accessSize = Intel.Ipc.Interop.IPC_MemoryAccessWidths.IPC_MEMORYACCESSWIDTH_8BIT;
            Int32 accessCount = 1;

            try
            {
                Intel.Ipc.Interop.IPC_Address scopedAddress = new Intel.Ipc.Interop.IPC_Address();

                scopedAddress.addressType = Intel.Ipc.Interop.IPC_AddressTypes.IPC_ADDRESSTYPE_VIRTUAL;
                scopedAddress.offset = address;
                scopedAddress.structureSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Intel.Ipc.Interop.IPC_Address));

                // Same width selection as the write path; returnValue is replaced by whatever raw
                // bytes the receipt holds.
                if ((numBytes % 8) == 0)
                {
                    accessSize = Intel.Ipc.Interop.IPC_MemoryAccessWidths.IPC_MEMORYACCESSWIDTH_64BIT;
                    accessCount = numBytes / 8;
                }
                else if ((numBytes % 4) == 0)
                {
                    accessSize = Intel.Ipc.Interop.IPC_MemoryAccessWidths.IPC_MEMORYACCESSWIDTH_32BIT;
                    accessCount = numBytes / 4;
                }
                else if ((numBytes % 2) == 0)
                {
                    accessSize = Intel.Ipc.Interop.IPC_MemoryAccessWidths.IPC_MEMORYACCESSWIDTH_16BIT;
                    accessCount = numBytes / 2;
                }
                else
                {
                    accessSize = Intel.Ipc.Interop.IPC_MemoryAccessWidths.IPC_MEMORYACCESSWIDTH_8BIT;
                    accessCount = numBytes;
                }

                Byte[] returnValue = new byte[numBytes];

                operationId = Intel.Ipc.IpcConnection.MemoryService.ReadMemoryWithAccessWidth(this.deviceId, scopedAddress, accessCount, accessSize);
                // The length of the returned array comes from the receipt, not from numBytes.
                returnValue = Intel.Ipc.IpcConnection.OperationReceiptService.GetValueAsRawBytes(operationId);
                Intel.Ipc.IpcConnection.OperationReceiptService.Destroy(operationId);

                return returnValue;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Wraps the bytes HTreadBuffer returns in a BitsData.
        /// </summary>
        public BitsData HTreadData(UInt64 address, Int32 size)
        {
            try
            {
                return new BitsData(this.HTreadBuffer(address, size));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The I/O readers ask HTIOreadBuffer for 1, 2, 4 or 8 bytes and decode from index 0.
        /// Because 8 is not a single port width, HTIOreadUlong ends up with eight byte reads of the
        /// same port.
        /// </summary>
        public Byte HTIOreadByte(UInt64 address)
        {
            Byte[] buffer = null;

            try
            {
                buffer = this.HTIOreadBuffer(address, 1);
                return buffer[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public UInt16 HTIOreadUshort(UInt64 address)
        {
            Byte[] buffer = null;

            try
            {
                buffer = this.HTIOreadBuffer(address, 2);
                return BitConverter.ToUInt16(buffer, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public UInt32 HTIOreadUint(UInt64 address)
        {
            Byte[] buffer = null;

            try
            {
                buffer = this.HTIOreadBuffer(address, 4);
                return BitConverter.ToUInt32(buffer, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public UInt64 HTIOreadUlong(UInt64 address)
        {
            Byte[] buffer = null;

            try
            {
                buffer = this.HTIOreadBuffer(address, 8);
                return BitConverter.ToUInt64(buffer, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Port reads: sizes 1, 2 and 4 use a single read of that width. Any other size, 0
        /// included, does size separate 8-bit reads of the same port, not of consecutive ports, so
        /// size 0 returns an empty array. The address is cut to its low 32 bits and passed as an
        /// int.
        /// </summary>
        public Byte[] HTIOreadBuffer(UInt64 address, Int32 size)
        {
            UInt64 operationId = 0;
            UInt32 value = 0;
            byte[] buffer = null;

            try
            {
                buffer = new byte[size];

                if (size == 1)
                {
                    operationId = Intel.Ipc.IpcConnection.MemoryService.ReadIO(this.deviceId, (int)(UInt32)address, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_8BIT);
                    value = Intel.Ipc.IpcConnection.OperationReceiptService.GetValueAsUInt8(operationId);
                }
                else if (size == 2)
                {
                    operationId = Intel.Ipc.IpcConnection.MemoryService.ReadIO(this.deviceId, (int)(UInt32)address, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_16BIT);
                    value = Intel.Ipc.IpcConnection.OperationReceiptService.GetValueAsUInt16(operationId);
                }
                else if (size == 4)
                {
                    operationId = Intel.Ipc.IpcConnection.MemoryService.ReadIO(this.deviceId, (int)(UInt32)address, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_32BIT);
                    value = Intel.Ipc.IpcConnection.OperationReceiptService.GetValueAsUInt32(operationId);
                }
                else
                {
                    for (int i = 0; i < size; i++)
                    {
                        operationId = Intel.Ipc.IpcConnection.MemoryService.ReadIO(this.deviceId, (int)(UInt32)address, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_8BIT);
                        value = Intel.Ipc.IpcConnection.OperationReceiptService.GetValueAsUInt8(operationId);
                        Intel.Ipc.IpcConnection.OperationReceiptService.Destroy(operationId);

                        // Each loop pass destroys its own receipt. That is why the shared Destroy
                        // after the if-chain is reached only by the single-read cases.
                        buffer[i] = (byte)(value & 0xFF);
                    }
                    return buffer;
                }

                Intel.Ipc.IpcConnection.OperationReceiptService.Destroy(operationId);
                // The value is held in a UInt32, so GetBytes gives four bytes; only the first size
                // of them are copied. On a little-endian host these are the low-order bytes, e.g.
                // 0x1234 read with size 2 yields 34 12.
                byte[] numBuffer = BitConverter.GetBytes(value);
                System.Buffer.BlockCopy(numBuffer, 0, buffer, 0, size);
                return buffer;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Port 0x80 helpers: one 8-bit read or write at I/O address 0x80.
        /// </summary>
        public byte ReadPort80()
        {
            try
            {
                return this.HTIOreadByte(0x80);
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
                this.HTIOwriteByte(0x80, data);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteByte(UInt64 address, Byte data)
        {
            try
            {
                byte[] buffer = { data };
                this.HTIOwriteBuffer(address, buffer);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// GetBytes gives 2, 4 and 8 bytes respectively, so ushort and uint go to single 16- and
        /// 32-bit port writes. A ulong becomes eight byte writes to the same port, low byte first
        /// on a little-endian host.
        /// </summary>
        public void HTIOwriteUshort(UInt64 address, UInt16 data)
        {
            try
            {
                this.HTIOwriteBuffer(address, BitConverter.GetBytes(data));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteUint(UInt64 address, UInt32 data)
        {
            try
            {
                this.HTIOwriteBuffer(address, BitConverter.GetBytes(data));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void HTIOwriteUlong(UInt64 address, UInt64 data)
        {
            try
            {
                this.HTIOwriteBuffer(address, BitConverter.GetBytes(data));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Port writes: lengths 1, 2 and 4 issue one write of that width. Any other length writes
        /// each byte to the same port in order. An empty buffer writes nothing, and a null buffer
        /// fails at buffer.Length.
        /// </summary>
        public void HTIOwriteBuffer(UInt64 address, byte[] buffer)
        {
            UInt64 operationId = 0;

            try
            {
                // Only the low 32 bits of the address are kept, then reinterpreted as int, because
                // the port API takes an int.
                int scopedAddress = (int)(UInt32)address;
                int bufLen = buffer.Length;

                if (bufLen == 1)
                {
                    operationId = Intel.Ipc.IpcConnection.MemoryService.WriteIO(this.deviceId, scopedAddress, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_8BIT, buffer[0]);
                    Intel.Ipc.IpcConnection.OperationReceiptService.Flush(operationId);
                    Intel.Ipc.IpcConnection.OperationReceiptService.Destroy(operationId);
                }
                else if (bufLen == 2)
                {
                    UInt16 val = BitConverter.ToUInt16(buffer, 0);
                    operationId = Intel.Ipc.IpcConnection.MemoryService.WriteIO(this.deviceId, scopedAddress, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_16BIT, val);
                    Intel.Ipc.IpcConnection.OperationReceiptService.Flush(operationId);
                    Intel.Ipc.IpcConnection.OperationReceiptService.Destroy(operationId);
                }
                else if (bufLen == 4)
                {
                    UInt32 val = BitConverter.ToUInt32(buffer, 0);
                    operationId = Intel.Ipc.IpcConnection.MemoryService.WriteIO(this.deviceId, scopedAddress, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_32BIT, val);
                    Intel.Ipc.IpcConnection.OperationReceiptService.Flush(operationId);
                    Intel.Ipc.IpcConnection.OperationReceiptService.Destroy(operationId);
                }
                else
                {
                    for (int i = 0; i < bufLen; i++)
                    {
                        operationId = Intel.Ipc.IpcConnection.MemoryService.WriteIO(this.deviceId, scopedAddress, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_8BIT, buffer[i]);
                        Intel.Ipc.IpcConnection.OperationReceiptService.Flush(operationId);
                        Intel.Ipc.IpcConnection.OperationReceiptService.Destroy(operationId);
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// BlockCopy throws when startIndex + size exceeds the source, so no partial window is
        /// written.
        /// </summary>
        public void HTIOwriteBuffer(UInt64 address, byte[] buffer, Int32 startIndex, Int32 size)
        {
            try
            {
                byte[] tempBuffer = new byte[size];
                Buffer.BlockCopy(buffer, startIndex, tempBuffer, 0, size);
                this.HTIOwriteBuffer(address, tempBuffer);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region PCI-Accesses
        /// <summary>
        /// Config-mechanism read. The register offset is rounded down to a dword for the address
        /// port, and the low two bits choose the data port byte. Example: bus 0, device 31,
        /// function 0, offset 0x42 writes 0x8000F840 to 0xCF8 and reads from 0xCFE. An unlisted
        /// dataSize returns 0 without reading.
        /// </summary>
        private UInt32 ReadPCI(Byte bus, Byte device, Byte function, UInt32 offset, Intel.Ipc.Interop.IPC_PortDataSizes dataSize)
        {
            UInt32 ulData = 0, ulAddr1, ulAddr2, ulAlign;
            try
            {
                ulAlign = offset & 0x3;
                // Bit 31 is the enable bit. The bus, device and function fields are shifted in but
                // not masked, so out-of-range device or function values spill into neighbouring
                // fields.
                ulAddr1 = (UInt32)(0x80000000 | (bus << 16) | (device << 11) | (function << 8) | (int)(offset - ulAlign));

                // The address port must be written before the data port is touched; the data
                // access reads or writes whichever register was last selected.
                this.HTIOwriteUint(CONFIG_ADDRESS, ulAddr1);
                switch (dataSize)
                {
                    case Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_8BIT:
                        ulData = this.HTIOreadByte(CONFIG_DATA + ulAlign);
                        break;
                    case Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_16BIT:
                        ulData = this.HTIOreadUshort(CONFIG_DATA + ulAlign);
                        break;
                    case Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_32BIT:
                        ulData = this.HTIOreadUint(CONFIG_DATA + ulAlign);
                        break;
                }

                return ulData;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Write counterpart of ReadPCI, with the same address encoding. Data is masked down to the
        /// requested width. Unlike the other members it has no try/catch, which makes no difference
        /// since the catches there only rethrow.
        /// </summary>
        private void WritePCI(Byte bus, Byte device, Byte function, UInt32 offset, UInt32 data, Intel.Ipc.Interop.IPC_PortDataSizes dataSize)
        {
            UInt32 ulAlign = offset & 0x3;
            UInt32 ulAddr = (UInt32)(0x80000000 | (bus << 16) | (device << 11) | (function << 8) | (int)(offset - ulAlign));

            this.HTIOwriteUint(CONFIG_ADDRESS, ulAddr);

            // write data port
            switch (dataSize)
            {
                case Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_8BIT:
                    this.HTIOwriteByte(CONFIG_DATA + ulAlign, (byte)(data & 0xFF));
                    break;
                case Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_16BIT:
                    this.HTIOwriteUshort(CONFIG_DATA + ulAlign, (UInt16)(data & 0xFFFF));
                    break;
                case Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_32BIT:
                    this.HTIOwriteUint(CONFIG_DATA + ulAlign, data);
                    break;
            }
        }

        /// <summary>
        /// The six bus/device/function helpers fix the access width and pass everything else
        /// through to ReadPCI or WritePCI unchanged.
        /// </summary>
        public UInt32 ReadPciByte(Byte bus, Byte device, Byte function, UInt32 offset)
        {
            try
            {
                return this.ReadPCI(bus, device, function, offset, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_8BIT);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public UInt32 ReadPciWord(Byte bus, Byte device, Byte function, UInt32 offset)
        {
            try
            {
                return this.ReadPCI(bus, device, function, offset, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_16BIT);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public UInt32 ReadPciDword(Byte bus, Byte device, Byte function, UInt32 offset)
        {
            try
            {
                return this.ReadPCI(bus, device, function, offset, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_32BIT);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void WritePciByte(Byte bus, Byte device, Byte function, UInt32 offset, UInt32 data)
        {
            try
            {
                this.WritePCI(bus, device, function, offset, data, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_8BIT);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void WritePciWord(Byte bus, Byte device, Byte function, UInt32 offset, UInt32 data)
        {
            try
            {
                this.WritePCI(bus, device, function, offset, data, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_16BIT);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void WritePciDword(Byte bus, Byte device, Byte function, UInt32 offset, UInt32 data)
        {
            try
            {
                this.WritePCI(bus, device, function, offset, data, Intel.Ipc.Interop.IPC_PortDataSizes.IPC_PORTDATASIZE_32BIT);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Memory-mapped config read: (bus &lt;&lt; 5) * 32 KiB is bus * 1 MiB, each device adds 32
        /// KiB and each function 4 KiB. Example: bus 1, device 2, function 3, offset 0x10 reads
        /// pciexbar + 0x113010. The sum is formed in 32-bit arithmetic before becoming the 64-bit
        /// address.
        /// </summary>
        public UInt32 ReadPciDword(UInt32 pciexbar, UInt32 bus, UInt32 device, UInt32 function, UInt32 offset)
        {
            return (HTreadUint(pciexbar + (bus << 5) * 32 * 1024 + (device) * 32 * 1024 + (function * 4 * 1024) + offset));
        }

        /// <summary>
        /// Same address arithmetic as the memory-mapped read, followed by one 32-bit memory write.
        /// </summary>
        public void WritePciDword(UInt32 pciexbar, UInt32 bus, UInt32 device, UInt32 function, UInt32 offset, UInt32 data)
        {
            HTwriteUint(pciexbar + (bus << 5) * 32 * 1024 + (device) * 32 * 1024 + (function * 4 * 1024) + offset, data);
        }
        #endregion

        #region Unsupported on this link
        /// <summary>
        /// The IPC probe has no interface memory, mailbox or host device registry, so these members always throw.
        /// </summary>
        public ulong GetHostBaseAddress(string devName, int baseAddressNum)
        {
            // These members throw System.Exception rather than NotImplementedException, so callers
            // catching only NotImplementedException will not catch them.
            throw new Exception("The method or operation is not implemented.");
        }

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

        public void HIFwrite(System.Collections.ArrayList bufferData, int from, int size, int address)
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
    }
}
