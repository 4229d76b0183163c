/*
 * Runs the same read-back checks against each kind of link that HInterfaceFactory can open.
 * TestTarget.With opens each link as a caller would and closes it in finally, even when an
 * assertion fails. Each check writes through one overload and reads back through another, so a
 * pass shows the two paths agree on address, width and byte order. A kind is listed in a theory
 * only where it supports the members under test, and MembersALinkLacksThrow pins the members
 * particular kinds refuse.
 */
using System;
using System.Collections;
using Intel.SSR.Common.Data;
using Intel.SSR.Services.HostInterface;
using Xunit;

namespace HostInterface.Tests
{
    public class TargetAccessTests
    {
        [Theory]
        [InlineData(HostInterfaceType.Host)]
        [InlineData(HostInterfaceType.NC2282)]
        [InlineData(HostInterfaceType.Kfir)]
        [InlineData(HostInterfaceType.FX3)]
        [InlineData(HostInterfaceType.USBOTG)]
        [InlineData(HostInterfaceType.XDP)]
        [InlineData(HostInterfaceType.IPC)]
        [InlineData(HostInterfaceType.HwApiInterface)]
        public void MemoryReadsBackWhatEachWriteOverloadWrote(HostInterfaceType type)
        {
            // Each kind gets its own region, its enum value times 0x100000. The overloads' data
            // sit 0x10 bytes apart, so no write overlaps another.
            ulong a = 0x100000UL * (ulong)type;
            byte[] bytes = { 1, 2, 3, 4, 5, 6, 7, 8 };
            TestTarget.With(type, hif =>
            {
                hif.HTwriteByte(a, 0x5A);
                hif.HTwriteUshort(a + 0x10, 0xBEEF);
                hif.HTwriteUint(a + 0x20, 0xCAFEF00D);
                hif.HTwriteUlong(a + 0x30, 0x1122334455667788);
                hif.HTwriteBuffer(a + 0x40, bytes);
                // Offset and count select part of the array: index 2 for 4 bytes writes {3,4,5,6}.
                hif.HTwriteBuffer(a + 0x50, bytes, 2, 4);
                hif.HTwriteData(a + 0x60, new BitsData(bytes));
                // The boxed short -1 is written as its two bytes, so the ushort read gives 0xFFFF.
                hif.HTwrite((object)(short)-1, 2, a + 0x70);
                // Items from index 1 for a count of 2 are bytes 8 and 7; read back as a
                // little-endian ushort they give 0x0708.
                hif.HTwrite(new ArrayList { (byte)9, (byte)8, (byte)7 }, 1, 2, a + 0x80);
                // This all-ones dword is then overwritten by a 2-byte write of 0x12345678, which
                // stores only the low bytes 0x5678. The dword then reads 0xFFFF5678, showing that
                // a sized write leaves the upper bytes untouched.
                hif.HTwriteUint(a + 0x90, 0xFFFFFFFF);
                hif.HTwrite(0x12345678u, 2, a + 0x90);
                hif.HTwrite(0x0102030405060708UL, 8, a + 0xA0);
                hif.HTwrite((Array)bytes, a + 0xB0);
                hif.HTwrite(bytes, 3, a + 0xC0);
                // Index 5 for 3 bytes writes {6,7,8}.
                hif.HTwrite(bytes, 5, 3, a + 0xD0);

                Assert.Equal(0x5A, hif.HTreadByte(a));
                Assert.Equal(0xBEEF, hif.HTreadUshort(a + 0x10));
                Assert.Equal(0xCAFEF00Du, hif.HTreadUint(a + 0x20));
                Assert.Equal(0x1122334455667788UL, hif.HTreadUlong(a + 0x30));
                Assert.Equal(bytes, hif.HTreadBuffer(a + 0x40, 8));
                Assert.Equal(new byte[] { 3, 4, 5, 6 }, hif.HTreadBuffer(a + 0x50, 4));
                Assert.Equal(bytes, hif.HTreadData(a + 0x60, 8).Data);
                Assert.Equal(0xFFFF, hif.HTreadUshort(a + 0x70));
                Assert.Equal(0x0708, hif.HTreadUshort(a + 0x80));
                Assert.Equal(0xFFFF5678u, hif.HTreadUint(a + 0x90));
                Assert.Equal(0x0102030405060708UL, hif.HTreadUlong(a + 0xA0));
                Assert.Equal(bytes, hif.HTreadBuffer(a + 0xB0, 8));
                Assert.Equal(new byte[] { 1, 2, 3 }, hif.HTreadBuffer(a + 0xC0, 3));
                Assert.Equal(new byte[] { 6, 7, 8 }, hif.HTreadBuffer(a + 0xD0, 3));
            });
        }

        [Theory]
        [InlineData(HostInterfaceType.Host)]
        [InlineData(HostInterfaceType.NC2282)]
        [InlineData(HostInterfaceType.Kfir)]
        [InlineData(HostInterfaceType.FX3)]
        [InlineData(HostInterfaceType.USBOTG)]
        [InlineData(HostInterfaceType.XDP)]
        public void SignExtendedAddressesReachThe32BitAddress(HostInterfaceType type)
        {
            TestTarget.With(type, hif =>
            {
                // Every upper bit of this address is set, and the test expects it to reach the
                // same place as its low 32 bits, 0x80001000. Adding the enum value to the data
                // keeps each kind's result distinct.
                hif.HTwriteUint(0xFFFFFFFF80001000, 0x600D0000u + (uint)type);
                Assert.Equal(0x600D0000u + (uint)type, hif.HTreadUint(0x80001000));
            });
        }

        [Fact]
        public void IpcTransfersCoverExactlyTheSize()
        {
            TestTarget.With(HostInterfaceType.IPC, hif =>
            {
                // Sizes 16 and 12 are whole dwords while 6 and 5 are not, so transfers that end
                // partway through a dword are covered.
                foreach (int size in new[] { 16, 12, 6, 5 })
                {
                    byte[] data = new byte[size];
                    // Seeding with the size makes each buffer the same on every run.
                    new Random(size).NextBytes(data);
                    // A sentinel dword sits right after each buffer. Finding it still all ones
                    // after the write shows the transfer covered exactly size bytes.
                    hif.HTwriteUint(0x9000 + (ulong)size * 0x20 + (ulong)size, 0xFFFFFFFF);
                    hif.HTwrite(data, size, 0x9000 + (ulong)size * 0x20);
                    Assert.Equal(data, hif.HTreadBuffer(0x9000 + (ulong)size * 0x20, size));
                    Assert.Equal(0xFFFFFFFFu, hif.HTreadUint(0x9000 + (ulong)size * 0x20 + (ulong)size));
                }
            });
        }

        [Theory]
        [InlineData(HostInterfaceType.NC2282)]
        [InlineData(HostInterfaceType.XDP)]
        [InlineData(HostInterfaceType.HwApiInterface)]
        public void RegisterBitOperations(HostInterfaceType type)
        {
            const ulong a = 0x7000, b = 0x7010;
            TestTarget.With(type, hif =>
            {
                hif.HTwriteUint(a, 0x0000ABCD);
                // Setting bit 31 and clearing bit 0 turns 0x0000ABCD into 0x8000ABCC.
                hif.HTreadModifyWriteBitUint(a, 31, true);
                hif.HTreadModifyWriteBitUint(a, 0, false);
                Assert.Equal(0x8000ABCCu, hif.HTreadUint(a));
                Assert.True(hif.HTisBitInHightLevelUint(a, 31));
                Assert.False(hif.HTisBitInHightLevelUint(a, 0));
                // Bits 4 through 7 of 0xABCC are the nibble 0xC.
                Assert.Equal(0xCu, hif.HTgetSubValueUint(a, 4, 7));

                // Placing 0x3 at bit 16 gives 0x8003ABCC, the same value then written at b, so the
                // equality check passes.
                hif.HTsetSubValueUint(a, 0x3, 16);
                Assert.Equal(0x8003ABCCu, hif.HTreadUint(a));

                hif.HTwriteUint(b, 0x8003ABCC);
                Assert.True(hif.HTisDataEqualUint(a, b));
                // The mask marks the bits kept: 0x8003ABCC AND 0xFFFF0000 is 0x80030000. The new
                // value 0x1 fills the rest, giving 0x80030001.
                hif.HTreadModifyWriteMaskUint(a, 0xFFFF0000, 0x1);
                Assert.Equal(0x80030001u, hif.HTreadUint(a));
                Assert.False(hif.HTisDataEqualUint(a, b));
            });
        }

        [Theory]
        [InlineData(HostInterfaceType.XDP)]
        [InlineData(HostInterfaceType.IPC)]
        [InlineData(HostInterfaceType.HwApiInterface)]
        [InlineData(HostInterfaceType.NC2282)]
        [InlineData(HostInterfaceType.Kfir)]
        [InlineData(HostInterfaceType.FX3)]
        [InlineData(HostInterfaceType.USBOTG)]
        public void IoPortsAndPort80ReadBack(HostInterfaceType type)
        {
            TestTarget.With(type, hif =>
            {
                hif.HTIOwriteByte(0x60, 0x5A);
                hif.HTIOwriteUshort(0x62, 0xBEEF);
                hif.HTIOwriteUint(0x64, 0xCAFEF00D);
                hif.HTIOwriteBuffer(0x68, new byte[] { 1, 2, 3, 4 });
                // Index 1 for 2 bytes writes {2,3}.
                hif.HTIOwriteBuffer(0x6C, new byte[] { 1, 2, 3, 4 }, 1, 2);
                hif.WritePort80(0x42);

                Assert.Equal(0x5A, hif.HTIOreadByte(0x60));
                Assert.Equal(0xBEEF, hif.HTIOreadUshort(0x62));
                Assert.Equal(0xCAFEF00Du, hif.HTIOreadUint(0x64));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, hif.HTIOreadBuffer(0x68, 4));
                Assert.Equal(new byte[] { 2, 3 }, hif.HTIOreadBuffer(0x6C, 2));
                Assert.Equal(0x42, hif.ReadPort80());
                // Port 80 is read both through ReadPort80 and as I/O port 0x80, so the two must
                // reach the same port.
                Assert.Equal(0x42, hif.HTIOreadByte(0x80));
                // IPC is left out of the 64-bit port access.
                if (type != HostInterfaceType.IPC)
                {
                    hif.HTIOwriteUlong(0x70, 0x1122334455667788);
                    Assert.Equal(0x1122334455667788UL, hif.HTIOreadUlong(0x70));
                }
            });
        }

        [Fact]
        public void IpcRepeatsByteAccessesOnOnePortForOtherSizes()
        {
            TestTarget.With(HostInterfaceType.IPC, hif =>
            {
                // On IPC a buffer goes byte by byte to the single port 0x71 rather than to
                // consecutive ports. The port keeps the last byte, 3, port 0x72 stays 0, and a
                // 3-byte read returns 3 three times.
                hif.HTIOwriteBuffer(0x71, new byte[] { 1, 2, 3 });
                Assert.Equal(3, hif.HTIOreadByte(0x71));
                Assert.Equal(0, hif.HTIOreadByte(0x72));
                Assert.Equal(new byte[] { 3, 3, 3 }, hif.HTIOreadBuffer(0x71, 3));
            });
        }

        [Theory]
        [InlineData(HostInterfaceType.XDP)]
        [InlineData(HostInterfaceType.HwApiInterface)]
        [InlineData(HostInterfaceType.IPC)]
        public void PciConfigurationReadsBackPerDevice(HostInterfaceType type)
        {
            TestTarget.With(type, hif =>
            {
                // Three widths are written to device 0/2/0 and a dword to device 1/3/1, so each
                // read must pick the right device as well as the right offset.
                hif.WritePciDword(0, 2, 0, 0x10, 0x11223344);
                hif.WritePciWord(0, 2, 0, 0x16, 0xBEEF);
                hif.WritePciByte(0, 2, 0, 0x19, 0x7F);
                hif.WritePciDword(1, 3, 1, 0x10, 0x55667788);

                Assert.Equal(0x11223344u, hif.ReadPciDword(0, 2, 0, 0x10));
                // A word read at 0x10 returns the low half of the dword written there, 0x3344.
                Assert.Equal(0x3344u, hif.ReadPciWord(0, 2, 0, 0x10));
                Assert.Equal(0xBEEFu, hif.ReadPciWord(0, 2, 0, 0x16));
                Assert.Equal(0x7Fu, hif.ReadPciByte(0, 2, 0, 0x19));
                Assert.Equal(0x55667788u, hif.ReadPciDword(1, 3, 1, 0x10));
            });
        }

        [Theory]
        [InlineData(HostInterfaceType.NC2282)]
        [InlineData(HostInterfaceType.Kfir)]
        [InlineData(HostInterfaceType.USBOTG)]
        [InlineData(HostInterfaceType.XDP)]
        [InlineData(HostInterfaceType.IPC)]
        [InlineData(HostInterfaceType.HwApiInterface)]
        public void MemoryMappedPciLandsAtItsAddress(HostInterfaceType type)
        {
            TestTarget.With(type, hif =>
            {
                // The memory-mapped form adds bus<<20, device<<15, function<<12 and the offset to
                // the base, as in PCI Express configuration space. Here 0xE0000000 + 0x100000 +
                // 0x10000 + 0x3000 + 0x10 = 0xE0113010, so a plain memory read at that address
                // sees the same dword.
                hif.WritePciDword(0xE0000000, 1, 2, 3, 0x10, 0xA0000000u + (uint)type);
                Assert.Equal(0xA0000000u + (uint)type, hif.HTreadUint(0xE0113010));
                // This is the reverse direction: a memory write at offset 0x14 is read back
                // through the configuration call.
                hif.HTwriteUint(0xE0113014, 0x12345678);
                Assert.Equal(0x12345678u, hif.ReadPciDword(0xE0000000, 1, 2, 3, 0x14));
            });
        }

        [Theory]
        [InlineData(HostInterfaceType.Kfir)]
        [InlineData(HostInterfaceType.NC2282)]
        public void InterfaceMemoryReadsBack(HostInterfaceType type)
        {
            byte[] bytes = { 1, 2, 3, 4, 5, 6, 7, 8 };
            TestTarget.With(type, hif =>
            {
                // The HIF members reach interface memory, and the same overload shapes as for
                // target memory are checked against it.
                hif.HIFwriteUint(0x100, 0xDEADBEEF);
                hif.HIFwrite(0x1234, 2, 0x110);
                hif.HIFwrite(0x1122334455667788L, 8, 0x120);
                hif.HIFwrite(bytes, 3, 0x130);
                hif.HIFwrite(bytes, 4, 2, 0x140);
                hif.HIFwrite((Array)bytes, 0x150);
                // Offset 6 for 2 bytes writes {7,8}, just as the array overload above with index 4
                // and count 2 wrote {5,6}.
                hif.HIFwriteBuffer(0x160, bytes, 6, 2);
                hif.HIFwrite(new ArrayList { (byte)9, (byte)8, (byte)7 }, 1, 2, 0x170);
                hif.HIFwrite((object)(ushort)0xABCD, 2, 0x180);

                Assert.Equal(0xDEADBEEFu, hif.HIFreadUint(0x100));
                Assert.Equal(0x1234, hif.HIFread(2, 0x110));
                Assert.Equal(BitConverter.GetBytes(0x1122334455667788L), hif.HIFreadBuffer(0x120, 8));
                Assert.Equal(new byte[] { 1, 2, 3 }, hif.HIFreadBuffer(0x130, 3));
                Assert.Equal(new byte[] { 5, 6 }, hif.HIFreadBuffer(0x140, 2));
                Assert.Equal(bytes, hif.HIFreadBuffer(0x150, 8));
                Assert.Equal(new byte[] { 7, 8 }, hif.HIFreadBuffer(0x160, 2));
                Assert.Equal(new byte[] { 8, 7 }, hif.HIFreadBuffer(0x170, 2));
                Assert.Equal(0xABCD, hif.HIFread(2, 0x180));
            });
        }

        [Fact]
        public void StickyModeCommandsReachTheProbe()
        {
            // A DALInterface that was never opened accepts Reset but throws NullReferenceException
            // on EnableStickyMode. An opened XDP link takes both sticky commands without throwing.
            DALInterface unopened = new DALInterface();
            unopened.SetCommand("Reset");
            Assert.Throws<NullReferenceException>(() => unopened.SetCommand("EnableStickyMode"));

            TestTarget.With(HostInterfaceType.XDP, hif =>
            {
                hif.SetCommand("EnableStickyMode");
                hif.SetCommand("DisableStickyMode");
            });
        }

        [Fact]
        public void MembersALinkLacksThrow()
        {
            TestTarget.With(HostInterfaceType.FX3, hif =>
            {
                // FX3 throws on interface memory reads and on memory-mapped PCI reads. Each later
                // line pins one member that another kind refuses.
                Assert.Throws<Exception>(() => hif.HIFread(4, 0x100));
                Assert.Throws<Exception>(() => hif.ReadPciDword(0xE0000000, 0, 0, 0, 0));
            });
            TestTarget.With(HostInterfaceType.HwApiInterface, hif => Assert.Throws<Exception>(() => hif.GetMailBoxAddress()));
            TestTarget.With(HostInterfaceType.IPC, hif => Assert.Throws<Exception>(() => hif.GetHostBaseAddress("8086", 0)));
            TestTarget.With(HostInterfaceType.Host, hif => Assert.Throws<Exception>(() => hif.ReadPciByte(0, 0, 0, 0)));
        }
    }
}
