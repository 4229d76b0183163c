// Stand-in for Intel.SSR.Wrappers.HwApiInterface.HwApiInterface, the HwApi wrapper library that
// the HwApiInterface host interface drives. It works on its own simulated target (memory, IO and
// PCI configuration stores); calls while not initialized throw. Only the members that src/ calls.
using System;
using HostInterface.Stubs;

namespace Intel.SSR.Wrappers.HwApiInterface
{
    public class HwApiInterface
    {
        private static readonly SimulatedTarget target = new SimulatedTarget();
        private bool initialized;

        public void HWAPIInitialize()
        {
            initialized = true;
        }

        public void HWAPITerminate()
        {
            initialized = false;
        }

        public void WriteMemory(ulong address, int addressType, byte[] data)
        {
            CheckInitialized();
            target.Memory.Write(address, data, data.Length);
        }

        public byte[] ReadMemory(ulong address, int addressType, int size)
        {
            CheckInitialized();
            return target.Memory.Read(address, size);
        }

        public byte[] PortRead(ushort port, int size)
        {
            CheckInitialized();
            return target.IO.Read(port, size);
        }

        public void PortWrite(ushort port, byte[] data)
        {
            CheckInitialized();
            target.IO.Write(port, data, data.Length);
        }

        public byte[] PCIRead(byte bus, byte device, byte function, uint offset, int size)
        {
            CheckInitialized();
            return target.Pci.Read(ByteStore.PciAddress(bus, device, function, offset), size);
        }

        public void PCIWrite(byte bus, byte device, byte function, uint offset, byte[] data)
        {
            CheckInitialized();
            target.Pci.Write(ByteStore.PciAddress(bus, device, function, offset), data, data.Length);
        }

        private void CheckInitialized()
        {
            if (!initialized)
            {
                throw new InvalidOperationException("HwApi is not initialized");
            }
        }
    }
}
