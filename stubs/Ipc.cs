// Stand-in for the Intel.Ipc probe library (OpenIPC) that IpcInterface drives. No probe is
// attached: one domain device with two logical threads, a run state per thread, receipts that hold
// each operation's result until destroyed, and a simulated target whose IO space decodes ports
// 0xCF8 and 0xCFC-0xCFF into PCI configuration space as a PC chipset does. Only the members that
// src/ calls, and the fields their data needs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using HostInterface.Stubs;

namespace Intel.Ipc
{
    public static class Interop
    {
        public enum IPC_ConnectStatus { IPC_NOTCONNECTED, IPC_CONNECTED }

        public enum IPC_RunStates { IPC_RUNSTATE_RUNNING, IPC_RUNSTATE_HALTED }

        /// <summary>Values are the width in bits.</summary>
        public enum IPC_MemoryAccessWidths
        {
            IPC_MEMORYACCESSWIDTH_8BIT = 8,
            IPC_MEMORYACCESSWIDTH_16BIT = 16,
            IPC_MEMORYACCESSWIDTH_32BIT = 32,
            IPC_MEMORYACCESSWIDTH_64BIT = 64
        }

        public enum IPC_AddressTypes { IPC_ADDRESSTYPE_PHYSICAL, IPC_ADDRESSTYPE_VIRTUAL }

        /// <summary>Values are the size in bits.</summary>
        public enum IPC_PortDataSizes
        {
            IPC_PORTDATASIZE_8BIT = 8,
            IPC_PORTDATASIZE_16BIT = 16,
            IPC_PORTDATASIZE_32BIT = 32
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IPC_BitData
        {
            public uint structureSize;
            public ulong handle;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IPC_Address
        {
            public uint structureSize;
            public IPC_AddressTypes addressType;
            public ulong offset;
        }
    }

    public enum DeviceTypes { Domain, HardwareLogicalThread }

    public static class IpcConnection
    {
        internal const uint DomainDevice = 0x1000;
        internal static readonly uint[] LogicalThreads = { 0x1001, 0x1002 };
        internal static readonly SimulatedTarget Target = new SimulatedTarget();
        private static bool connected;

        public static readonly DeviceServiceStub DeviceService = new DeviceServiceStub();
        public static readonly RunControlServiceStub RunControlService = new RunControlServiceStub();
        public static readonly OperationReceiptServiceStub OperationReceiptService = new OperationReceiptServiceStub();
        public static readonly MemoryServiceStub MemoryService = new MemoryServiceStub();
        public static readonly BitDataServiceStub BitDataService = new BitDataServiceStub();

        public static Interop.IPC_ConnectStatus IPC_GetConnectionStatus(ref uint currentConnections)
        {
            currentConnections = connected ? 1u : 0u;
            return connected ? Interop.IPC_ConnectStatus.IPC_CONNECTED : Interop.IPC_ConnectStatus.IPC_NOTCONNECTED;
        }

        public static void Connect(string options)
        {
            connected = true;
        }

        public static void IPC_Disconnect()
        {
            connected = false;
        }

        internal static void CheckDevice(uint deviceId)
        {
            if (!connected)
            {
                throw new InvalidOperationException("IPC is not connected");
            }
            if (deviceId != DomainDevice && !LogicalThreads.Contains(deviceId))
            {
                throw new ArgumentException("Unknown device id " + deviceId);
            }
        }
    }

    public class DeviceServiceStub
    {
        private static readonly string[] propertyNames = { "CoreId", "Enabled", "CoreGroup" };

        public uint[] GetTargetDomainDeviceIds()
        {
            IpcConnection.CheckDevice(IpcConnection.DomainDevice);
            return new[] { IpcConnection.DomainDevice };
        }

        public uint[] GetDeviceIdsOfTypes(uint domainDevice, DeviceTypes[] types)
        {
            IpcConnection.CheckDevice(domainDevice);
            return types.Contains(DeviceTypes.HardwareLogicalThread) ? (uint[])IpcConnection.LogicalThreads.Clone() : new uint[0];
        }

        public string[] GetDevicePropertyNames(uint deviceId)
        {
            IpcConnection.CheckDevice(deviceId);
            return deviceId == IpcConnection.DomainDevice ? new string[0] : propertyNames;
        }

        public DeviceTypes GetDeviceType(uint deviceId)
        {
            IpcConnection.CheckDevice(deviceId);
            return deviceId == IpcConnection.DomainDevice ? DeviceTypes.Domain : DeviceTypes.HardwareLogicalThread;
        }

        public string GetDeviceProperty(uint deviceId, string name)
        {
            IpcConnection.CheckDevice(deviceId);
            int core = Array.IndexOf(IpcConnection.LogicalThreads, deviceId);
            if (core < 0)
            {
                return "";
            }
            switch (name)
            {
                case "CoreId": return core.ToString();
                case "Enabled": return "true";
                case "CoreGroup": return "GPC";
                default: return "";
            }
        }
    }

    public class RunControlServiceStub
    {
        private static readonly HashSet<uint> halted = new HashSet<uint>();

        public Interop.IPC_RunStates GetRunStatus(uint deviceId)
        {
            IpcConnection.CheckDevice(deviceId);
            return halted.Contains(deviceId) ? Interop.IPC_RunStates.IPC_RUNSTATE_HALTED : Interop.IPC_RunStates.IPC_RUNSTATE_RUNNING;
        }

        public ulong Halt(uint deviceId)
        {
            IpcConnection.CheckDevice(deviceId);
            halted.Add(deviceId);
            return OperationReceiptServiceStub.Create(new byte[0]);
        }

        public ulong Go(uint deviceId)
        {
            IpcConnection.CheckDevice(deviceId);
            halted.Remove(deviceId);
            return OperationReceiptServiceStub.Create(new byte[0]);
        }
    }

    public class OperationReceiptServiceStub
    {
        private static readonly Dictionary<ulong, byte[]> receipts = new Dictionary<ulong, byte[]>();
        private static ulong nextId = 1;

        internal static ulong Create(byte[] result)
        {
            receipts[nextId] = result;
            return nextId++;
        }

        public void Flush(ulong operationId)
        {
            Get(operationId);
        }

        public void Destroy(ulong operationId)
        {
            Get(operationId);
            receipts.Remove(operationId);
        }

        public byte[] GetValueAsRawBytes(ulong operationId)
        {
            return (byte[])Get(operationId).Clone();
        }

        public byte GetValueAsUInt8(ulong operationId)
        {
            return (byte)GetValue(operationId);
        }

        public ushort GetValueAsUInt16(ulong operationId)
        {
            return (ushort)GetValue(operationId);
        }

        public uint GetValueAsUInt32(ulong operationId)
        {
            return (uint)GetValue(operationId);
        }

        private static ulong GetValue(ulong operationId)
        {
            byte[] value = new byte[8];
            byte[] result = Get(operationId);
            Buffer.BlockCopy(result, 0, value, 0, Math.Min(result.Length, 8));
            return BitConverter.ToUInt64(value, 0);
        }

        private static byte[] Get(ulong operationId)
        {
            byte[] result;
            if (!receipts.TryGetValue(operationId, out result))
            {
                throw new ArgumentException("Unknown operation receipt " + operationId);
            }
            return result;
        }
    }

    public class MemoryServiceStub
    {
        private const int ConfigAddress = 0xCF8;
        private const int ConfigData = 0xCFC;
        private static uint configAddress;

        public ulong WriteMemoryWithAccessWidth(uint deviceId, Interop.IPC_Address address, int accessCount, Interop.IPC_MemoryAccessWidths width, Interop.IPC_BitData data)
        {
            IpcConnection.CheckDevice(deviceId);
            int size = accessCount * (int)width / 8;
            byte[] bytes = BitDataServiceStub.Get(data);
            if (bytes.Length < size)
            {
                throw new ArgumentException("Bit data holds fewer bytes than the access covers");
            }
            IpcConnection.Target.Memory.Write(address.offset, bytes, size);
            return OperationReceiptServiceStub.Create(new byte[0]);
        }

        public ulong ReadMemoryWithAccessWidth(uint deviceId, Interop.IPC_Address address, int accessCount, Interop.IPC_MemoryAccessWidths width)
        {
            IpcConnection.CheckDevice(deviceId);
            return OperationReceiptServiceStub.Create(IpcConnection.Target.Memory.Read(address.offset, accessCount * (int)width / 8));
        }

        public ulong ReadIO(uint deviceId, int port, Interop.IPC_PortDataSizes size)
        {
            IpcConnection.CheckDevice(deviceId);
            int count = (int)size / 8;
            byte[] value;
            if (port == ConfigAddress && count == 4)
            {
                value = BitConverter.GetBytes(configAddress);
            }
            else if (IsConfigData(port, count))
            {
                value = IpcConnection.Target.Pci.Read(ConfigRegister(port), count);
            }
            else
            {
                value = IpcConnection.Target.IO.Read((uint)port, count);
            }
            return OperationReceiptServiceStub.Create(value);
        }

        public ulong WriteIO(uint deviceId, int port, Interop.IPC_PortDataSizes size, uint value)
        {
            IpcConnection.CheckDevice(deviceId);
            int count = (int)size / 8;
            if (port == ConfigAddress && count == 4)
            {
                configAddress = value;
            }
            else if (IsConfigData(port, count))
            {
                IpcConnection.Target.Pci.Write(ConfigRegister(port), BitConverter.GetBytes(value), count);
            }
            else
            {
                IpcConnection.Target.IO.Write((uint)port, BitConverter.GetBytes(value), count);
            }
            return OperationReceiptServiceStub.Create(new byte[0]);
        }

        /// <summary>
        /// The data window is decoded only while the latched address has its enable bit set.
        /// </summary>
        private static bool IsConfigData(int port, int count)
        {
            return (configAddress & 0x80000000) != 0 && port >= ConfigData && port + count <= ConfigData + 4;
        }

        private static ulong ConfigRegister(int port)
        {
            return ByteStore.PciAddress((configAddress >> 16) & 0xFF, (configAddress >> 11) & 0x1F, (configAddress >> 8) & 0x7,
                                        (configAddress & 0xFC) + (uint)(port - ConfigData));
        }
    }

    public class BitDataServiceStub
    {
        private static readonly Dictionary<ulong, byte[]> bitData = new Dictionary<ulong, byte[]>();
        private static ulong nextHandle = 1;

        public Interop.IPC_BitData CreateFromRawBits(byte[] rawBits, int bitCount, int byteCount)
        {
            if (bitCount > byteCount * 8 || byteCount > rawBits.Length)
            {
                throw new ArgumentException("Raw bits do not hold the requested bit count");
            }
            byte[] bytes = new byte[byteCount];
            Buffer.BlockCopy(rawBits, 0, bytes, 0, byteCount);
            bitData[nextHandle] = bytes;
            Interop.IPC_BitData data = new Interop.IPC_BitData();
            data.structureSize = (uint)Marshal.SizeOf(typeof(Interop.IPC_BitData));
            data.handle = nextHandle++;
            return data;
        }

        public void Destroy(Interop.IPC_BitData data)
        {
            Get(data);
            bitData.Remove(data.handle);
        }

        internal static byte[] Get(Interop.IPC_BitData data)
        {
            byte[] bytes;
            if (!bitData.TryGetValue(data.handle, out bytes))
            {
                throw new ArgumentException("Unknown bit data");
            }
            return bytes;
        }
    }
}
