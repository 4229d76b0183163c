/*
 * Checks the INI-backed registry of host devices and the Host link built on it. The registry tests
 * point the static HostControlINIOperations.PathToIni at a fresh temporary file and restore it in
 * finally, because every later registry call reads that process-wide path. The open tests go
 * through HInterfaceFactory and close each link they open. The enumeration test copies a device's
 * 256-byte PCI configuration space through memory, a file and a direct set.
 */
using System;
using System.IO;
using Intel.SSR.Formats.Ini;
using Intel.SSR.Services.HostInterface;
using Xunit;

namespace HostInterface.Tests
{
    public class HostDeviceRegistryTests
    {
        [Fact]
        public void AddNewDeviceWritesOneSectionPerBar()
        {
            // PathToIni is static, so the old value is saved here and put back in finally; without
            // that, later tests would use this deleted temp file.
            string saved = HostControlINIOperations.PathToIni;
            HostControlINIOperations.PathToIni = Path.GetTempFileName();
            try
            {
                // The ini reader is opened on the same path, so each assertion sees what
                // AddNewDevice wrote to disk.
                ini file = new ini(HostControlINIOperations.PathToIni);
                // On an empty file with the flag true, BARs 0 through 2 become sections
                // HostDevice0 to HostDevice2, each named HostDevice{n}_{id}. DeviceID gets a 0x
                // prefix and totalDevices becomes 3.
                HostControlINIOperations.AddNewDevice("8086", 0, 2, true);
                Assert.Equal("3", file.IniReadValue("General", "totalDevices"));
                Assert.Equal("HostDevice2_8086", file.IniReadValue("HostDevice2", "DeviceName"));
                Assert.Equal("0x8086", file.IniReadValue("HostDevice2", "DeviceID"));
                Assert.Equal("2", file.IniReadValue("HostDevice2", "BAR"));

                // UInt32.MaxValue as both ends yields a single section whose BAR reads -1. Its
                // name keeps the ID as given, HostDevice3_0x1234, as the lookup below shows.
                HostControlINIOperations.AddNewDevice("0x1234", UInt32.MaxValue, UInt32.MaxValue, false);
                Assert.Equal("-1", file.IniReadValue("HostDevice3", "BAR"));

                // The info overload writes bus and function as two-digit lowercase hex: 1 becomes
                // 0x01 and 31 becomes 0x1f.
                HostControlINIOperations.AddNewDevice(new HostDevicesInformation("abcd", 5, 5, 1, 2, 31), false);
                Assert.Equal("5", file.IniReadValue("HostDevice4", "BAR"));
                Assert.Equal("0x01", file.IniReadValue("HostDevice4", "Bus"));
                Assert.Equal("0x1f", file.IniReadValue("HostDevice4", "Function"));

                // A default-constructed entry with only an ID set gets BAR -1 and no Bus key, so
                // reading Bus yields an empty string.
                HostDevicesInformation noLocation = new HostDevicesInformation();
                noLocation.deviceID = "ef01";
                HostControlINIOperations.AddNewDevice(noLocation, false);
                Assert.Equal("-1", file.IniReadValue("HostDevice5", "BAR"));
                Assert.Equal(string.Empty, file.IniReadValue("HostDevice5", "Bus"));
                // Six sections in all: three from the first call plus one from each later call.
                Assert.Equal("6", file.IniReadValue("General", "totalDevices"));

                Assert.Equal("HostDevice1_8086", HostControlINIOperations.GetDeviceNameByDeviceID("8086", 1));
                // The unprefixed 1234 matches the stored 0x1234 entry, which has BAR -1.
                Assert.Equal("HostDevice3_0x1234", HostControlINIOperations.GetDeviceNameByDeviceID("1234", -1));
                // No 8086 entry has BAR 3, so the lookup returns an empty string rather than
                // throwing.
                Assert.Equal(string.Empty, HostControlINIOperations.GetDeviceNameByDeviceID("8086", 3));
            }
            finally
            {
                File.Delete(HostControlINIOperations.PathToIni);
                HostControlINIOperations.PathToIni = saved;
            }
        }

        [Fact]
        public void RegistryRefusesBadRangesAndMissingCounts()
        {
            string saved = HostControlINIOperations.PathToIni;
            HostControlINIOperations.PathToIni = Path.GetTempFileName();
            try
            {
                HostControlINIOperations.AddNewDevice("8086", 0, 0, true);
                string before = File.ReadAllText(HostControlINIOperations.PathToIni);
                // A start BAR above the end BAR (3 over 2) throws from both overloads. The
                // byte-for-byte comparison afterwards shows that neither call wrote anything.
                Assert.Throws<Exception>(() => HostControlINIOperations.AddNewDevice("8086", 3, 2, false));
                Assert.Throws<Exception>(() => HostControlINIOperations.AddNewDevice(new HostDevicesInformation("8086", 3, 2, 0, 0, 0), false));
                Assert.Equal(before, File.ReadAllText(HostControlINIOperations.PathToIni));

                // After FlushFile the device count can no longer be found, so the lookup throws
                // instead of returning an empty name.
                HostControlINIOperations.FlushFile();
                Exception noCount = Assert.Throws<Exception>(() => HostControlINIOperations.GetDeviceNameByDeviceID("8086", 0));
                Assert.StartsWith("Can not find devices in", noCount.Message);
            }
            finally
            {
                File.Delete(HostControlINIOperations.PathToIni);
                HostControlINIOperations.PathToIni = saved;
            }
        }

        [Fact]
        public void HostDevicesOpenWithTheirOwnBaseAddresses()
        {
            // Opens device 1111 over BARs 0 and 1. Each BAR's base address is stable across calls
            // and differs from the other BAR's.
            IHostInterface first = HInterfaceFactory.OpenInterface(HostInterfaceType.Host, "1111", 0, 1);
            ulong bar0 = first.GetHostBaseAddress("1111", 0);
            Assert.Equal(bar0, first.GetHostBaseAddress("1111", 0));
            Assert.NotEqual(bar0, first.GetHostBaseAddress("1111", 1));
            // An ID that was never opened throws, and so does a BAR past the opened range (2 when
            // the range is 0 to 1).
            Exception unknown = Assert.Throws<Exception>(() => first.GetHostBaseAddress("9999", 0));
            Assert.StartsWith("Can not find defined BaseAddress", unknown.Message);
            Assert.Throws<Exception>(() => first.GetHostBaseAddress("1111", 2));
            ulong value = 0;
            // The control call resolves the section name HostDevice0_1111 and reports success; an
            // unknown command returns false without throwing.
            Assert.True(((CommonInterface)first).HalInterfaceControl("GetBaseAddress", "HostDevice0_1111", ref value, 8));
            Assert.False(((CommonInterface)first).HalInterfaceControl("NoSuchCommand", "HostDevice0_1111", ref value, 8));
            HInterfaceFactory.CloseInterface(first);

            // The longer overload also takes location values; the second device's BAR 0 gets a
            // base distinct from the first device's.
            IHostInterface second = HInterfaceFactory.OpenInterface(HostInterfaceType.Host, "2222", 0, 3, 0, 0, 0);
            Assert.Equal(HostInterfaceType.Host, second.GetInterfaceType());
            Assert.NotEqual(bar0, second.GetHostBaseAddress("2222", 0));
            HInterfaceFactory.CloseInterface(second);
        }

        [Fact]
        public void HostDevicesNeedADeviceList()
        {
            // A null device argument and a lone ID string with no BAR range both fail with the
            // same message.
            Exception missing = Assert.Throws<Exception>(() => HInterfaceFactory.OpenInterface(HostInterfaceType.Host, (object)null));
            Assert.Equal("Can not open Host devices interface!", missing.Message);
            Exception wrong = Assert.Throws<Exception>(() => HInterfaceFactory.OpenInterface(HostInterfaceType.Host, "8086"));
            Assert.Equal("Can not open Host devices interface!", wrong.Message);
        }

        [Fact]
        public void EnumerationIsStoredRestoredAndSet()
        {
            string path = Path.GetTempFileName();
            TestTarget.With(HostInterfaceType.Host, hif =>
            {
                // Each dword holds its own offset in its low byte, so a shifted or truncated copy
                // would show. The last dword, at offset 252 (0xFC), reads 0xA50000FC.
                for (uint offset = 0; offset < 256; offset += 4)
                {
                    hif.WritePciDword(0, 2, 0, offset, 0xA5000000 | offset);
                }
                byte[] source = HInterfaceFactory.GetEnumeration(hif, 0, 2, 0);
                Assert.Equal(0xA50000FCu, BitConverter.ToUInt32(source, 252));

                // Store saves device 2's exact bytes, Restore loads them into device 3, and Set
                // writes the array straight to device 4, function 1. Each copy is compared with
                // the source.
                HInterfaceFactory.StoreEnumeration(hif, 0, 2, 0, path);
                Assert.Equal(source, File.ReadAllBytes(path));
                HInterfaceFactory.RestoreEnumeration(hif, 0, 3, 0, path);
                Assert.Equal(source, HInterfaceFactory.GetEnumeration(hif, 0, 3, 0));

                HInterfaceFactory.SetEnumeration(hif, 0, 4, 1, source);
                Assert.Equal(source, HInterfaceFactory.GetEnumeration(hif, 0, 4, 1));

                // With the file deleted, Restore throws a message that quotes the path.
                File.Delete(path);
                Exception missing = Assert.Throws<Exception>(() => HInterfaceFactory.RestoreEnumeration(hif, 0, 3, 0, path));
                Assert.Equal(string.Format("RestoreEnumeration File:{0} does not exist", path), missing.Message);
            });
        }
    }
}
