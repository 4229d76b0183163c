// Example: opens a host device through the factory, writes and reads a dword at its base address,
// reads one of its PCI configuration dwords, then lets the factory detect a host interface.
using System;
using Intel.SSR.Services.HostInterface;

namespace HostInterface.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string devID = args.Length > 0 ? args[0] : "8086";
            const byte bus = 0, device = 31, function = 0;

            IHostInterface hif = HInterfaceFactory.OpenInterface(HostInterfaceType.Host, devID, bus, device, function, 0, 0);
            ulong baseAddress = hif.GetHostBaseAddress(devID, 0);
            hif.HTwriteUint(baseAddress, 0xCAFEF00D);
            Console.WriteLine("Device {0}: base address 0x{1:X}, wrote 0xCAFEF00D, read 0x{2:X8}",
                              devID, baseAddress, hif.HTreadUint(baseAddress));
            Console.WriteLine("PCI {0:X2}:{1:X2}.{2} dword 0x00: 0x{3:X8}",
                              bus, device, function, hif.ReadPciDword(bus, device, function, 0));
            HInterfaceFactory.CloseInterface(hif);

            IHostInterface detected = HInterfaceFactory.OpenInterface(HostInterfaceType.Automatic, null);
            Console.WriteLine("Automatic detection opened: {0} ({1})", detected.GetInterfaceName(), detected.GetInterfaceType());
            HInterfaceFactory.CloseInterface(detected);
        }
    }
}
