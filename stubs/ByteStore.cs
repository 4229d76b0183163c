// Part of the stand-ins in stubs/ (see README.md): the simulated target behind the probe
// stand-ins (ITP, IPC, HwApi). Memory, IO space and PCI configuration space are byte stores that
// keep what is written; unwritten bytes read 0.
using System.Collections.Generic;

namespace HostInterface.Stubs
{
    internal class ByteStore
    {
        private readonly Dictionary<ulong, byte> bytes = new Dictionary<ulong, byte>();

        public byte[] Read(ulong address, int size)
        {
            byte[] data = new byte[size];
            for (int i = 0; i < size; i++)
            {
                bytes.TryGetValue(address + (ulong)i, out data[i]);
            }
            return data;
        }

        public void Write(ulong address, byte[] data, int size)
        {
            for (int i = 0; i < size; i++)
            {
                bytes[address + (ulong)i] = data[i];
            }
        }

        /// <summary>
        /// Address of a PCI configuration register: bus, device and function as in a
        /// memory-mapped configuration window.
        /// </summary>
        public static ulong PciAddress(uint bus, uint device, uint function, uint offset)
        {
            return ((ulong)bus << 20) + ((ulong)device << 15) + ((ulong)function << 12) + offset;
        }
    }

    /// <summary>
    /// One simulated board per stand-in library, shared by all its instances as a real board is.
    /// </summary>
    internal class SimulatedTarget
    {
        public readonly ByteStore Memory = new ByteStore();
        public readonly ByteStore IO = new ByteStore();
        public readonly ByteStore Pci = new ByteStore();
    }
}
