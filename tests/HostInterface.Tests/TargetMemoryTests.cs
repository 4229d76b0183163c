/*
 * Opens a Host link for one device from a list, then writes and reads back a dword at that
 * device's BAR 0 base address. It then closes the link through the factory and checks that a
 * further read on the same object throws "Can not read target memory!".
 */
using System;
using System.Collections.Generic;
using Intel.SSR.Services.HostInterface;
using Xunit;

namespace HostInterface.Tests
{
    public class TargetMemoryTests
    {
        [Fact]
        public void HostDeviceMemoryReadsBackUntilClosed()
        {
            List<HostDevicesInformation> devices = new List<HostDevicesInformation>
            {
                new HostDevicesInformation("8086", 0, 0, 0, 31, 0)
            };
            IHostInterface hif = HInterfaceFactory.OpenInterface(HostInterfaceType.Host, devices);
            ulong baseAddress = hif.GetHostBaseAddress("8086", 0);

            hif.HTwriteUint(baseAddress, 0x12345678);
            Assert.Equal(0x12345678u, hif.HTreadUint(baseAddress));

            // The hif reference is kept after closing only to show that later reads fail.
            HInterfaceFactory.CloseInterface(hif);
            Exception ex = Assert.Throws<Exception>(() => hif.HTreadUint(baseAddress));
            Assert.StartsWith("Can not read target memory!", ex.Message);
        }
    }
}
