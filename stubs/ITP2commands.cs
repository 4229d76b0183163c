// Stand-in for Intel.SSR.Wrappers.XDPWrapper.ITP2commands, the DAL/ITP probe library that
// DALInterface drives. No probe is attached: it works on its own simulated target (memory, IO and
// PCI configuration stores). Only the members that src/ calls.
using System;
using System.Collections.Generic;
using HostInterface.Stubs;

namespace Intel.SSR.Wrappers.XDPWrapper
{
    public class ITP2commands
    {
        private static readonly SimulatedTarget target = new SimulatedTarget();
        private List<string> lThreads = new List<string>();

        /// <summary>
        /// The target's logical threads; empty until Initialize.
        /// </summary>
        public List<string> LThreads
        {
            get { return lThreads; }
        }

        public void Initialize()
        {
            lThreads = new List<string> { "GLT0", "GLT1" };
        }

        public void Halt(string thread)
        {
            CheckInitialized();
            if (!lThreads.Contains(thread))
            {
                throw new ArgumentException("Unknown logical thread: " + thread);
            }
        }

        /// <summary>
        /// Sticky mode keeps probe settings across target resets; the simulated target never
        /// resets, so only the probe's state is checked.
        /// </summary>
        public void EnableStickyMode()
        {
            CheckInitialized();
        }

        public void DisableStickyMode()
        {
            CheckInitialized();
        }

        public byte ReadPciByte(byte bus, byte device, byte function, uint offset)
        {
            return ReadPci(bus, device, function, offset, 1)[0];
        }

        public ushort ReadPciWord(byte bus, byte device, byte function, uint offset)
        {
            return BitConverter.ToUInt16(ReadPci(bus, device, function, offset, 2), 0);
        }

        public uint ReadPciDword(byte bus, byte device, byte function, uint offset)
        {
            return BitConverter.ToUInt32(ReadPci(bus, device, function, offset, 4), 0);
        }

        public void WritePciByte(byte bus, byte device, byte function, uint offset, uint data)
        {
            WritePci(bus, device, function, offset, data, 1);
        }

        public void WritePciWord(byte bus, byte device, byte function, uint offset, uint data)
        {
            WritePci(bus, device, function, offset, data, 2);
        }

        public void WritePciDword(byte bus, byte device, byte function, uint offset, uint data)
        {
            WritePci(bus, device, function, offset, data, 4);
        }

        public void WriteTargetMemory(ulong address, byte[] data, int size)
        {
            CheckInitialized();
            target.Memory.Write(address, data, size);
        }

        public byte[] ReadTargetMemory(ulong address, int size)
        {
            CheckInitialized();
            return target.Memory.Read(address, size);
        }

        public byte[] ReadTargetIO(uint address, int size)
        {
            CheckInitialized();
            return target.IO.Read(address, size);
        }

        public void WriteTargetIO(uint address, byte[] data, int size)
        {
            CheckInitialized();
            target.IO.Write(address, data, size);
        }

        private byte[] ReadPci(byte bus, byte device, byte function, uint offset, int size)
        {
            CheckInitialized();
            return target.Pci.Read(ByteStore.PciAddress(bus, device, function, offset), size);
        }

        private void WritePci(byte bus, byte device, byte function, uint offset, uint data, int size)
        {
            CheckInitialized();
            target.Pci.Write(ByteStore.PciAddress(bus, device, function, offset), BitConverter.GetBytes(data), size);
        }

        private void CheckInitialized()
        {
            if (lThreads.Count == 0)
            {
                throw new InvalidOperationException("The probe is not initialized");
            }
        }
    }
}
