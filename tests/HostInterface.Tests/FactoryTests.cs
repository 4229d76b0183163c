/*
 * Checks HInterfaceFactory and the HostInterfaceInfo catalogue only through their public calls.
 * The tests cover opening each kind by type, switching between kinds, closing and disposing,
 * refusals, automatic detection and ordered fallback lists, probe software discovery, name-to-type
 * mapping and catalogue lookups. Opened interfaces are closed through CloseInterface or Dispose
 * before a test ends. Tests that create folders or set environment variables remove them again in
 * finally blocks, so every test sees the same starting conditions.
 */
using System;
using System.IO;
using Intel.SSR.Services.HostInterface;
using Intel.SSR.Services.ProbeCPU;
using Xunit;

namespace HostInterface.Tests
{
    public class FactoryTests
    {
        /// <summary>
        /// Each row pairs a kind with the name its opened interface reports, and that name can
        /// differ from the enum name: NC2282 reports Dishon, XDP reports ITP2 and USBOTG reports
        /// USB-OTG.
        /// </summary>
        [Theory]
        [InlineData(HostInterfaceType.Host, "Host")]
        [InlineData(HostInterfaceType.NC2282, "Dishon")]
        [InlineData(HostInterfaceType.Kfir, "Kfir-LB")]
        [InlineData(HostInterfaceType.XDP, "ITP2")]
        [InlineData(HostInterfaceType.FX3, "FX3")]
        [InlineData(HostInterfaceType.USBOTG, "USB-OTG")]
        [InlineData(HostInterfaceType.HwApiInterface, "HwApiInterface")]
        [InlineData(HostInterfaceType.IPC, "IPC")]
        public void OpensEachKindByType(HostInterfaceType type, string name)
        {
            IHostInterface hif = TestTarget.Open(type);
            Assert.Equal(type, hif.GetInterfaceType());
            Assert.Equal(name, hif.GetInterfaceName());
            HInterfaceFactory.CloseInterface(hif);
        }

        [Fact]
        public void SwitchingKeepsTheSameKindAndClosesAnother()
        {
            // When the current interface is passed as the first argument, OpenInterface acts as a
            // switch, and asking again for the same kind is expected to return that very object
            // (Assert.Same, not just an equal type).
            IHostInterface first = HInterfaceFactory.OpenInterface(null, HostInterfaceType.FX3, null);
            Assert.Same(first, HInterfaceFactory.OpenInterface(first, HostInterfaceType.FX3, null));

            // A different kind is expected to close the old object, which then reports None, and
            // to return a new one, so only the new one is closed afterwards.
            IHostInterface second = HInterfaceFactory.OpenInterface(first, HostInterfaceType.NC2282, null);
            Assert.Equal(HostInterfaceType.None, first.GetInterfaceType());
            Assert.Equal(HostInterfaceType.NC2282, second.GetInterfaceType());
            HInterfaceFactory.CloseInterface(second);
        }

        [Fact]
        public void ClosedOrMissingInterfacesCountAsNone()
        {
            Assert.True(HInterfaceFactory.IsNullOrNone(null));
            Assert.True(HInterfaceFactory.CheckIfNullOrNone(null));

            // Casting null to object rules out any overload whose second parameter is a more
            // specific type.
            IHostInterface hif = HInterfaceFactory.OpenInterface(HostInterfaceType.NC2282, (object)null);
            Assert.False(HInterfaceFactory.IsNullOrNone(hif));
            Assert.False(HInterfaceFactory.CheckIfNullOrNone(hif));

            // The closed object is still referenced but counts as none, and a read through it must
            // throw exactly Exception, because Assert.Throws does not accept a subclass.
            HInterfaceFactory.CloseInterface(hif);
            Assert.True(HInterfaceFactory.IsNullOrNone(hif));
            Assert.True(HInterfaceFactory.CheckIfNullOrNone(hif));
            Assert.Throws<Exception>(() => hif.HTreadByte(0x1000));
        }

        [Fact]
        public void DisposingUsbOtgClosesItOnce()
        {
            USBOTGInterface hif = (USBOTGInterface)HInterfaceFactory.OpenInterface(HostInterfaceType.USBOTG, (object)null);
            // Dispose is expected to close the interface as CloseInterface does, so its type
            // becomes None and reads throw.
            hif.Dispose();
            Assert.Equal(HostInterfaceType.None, hif.GetInterfaceType());
            Assert.Throws<Exception>(() => hif.HTreadByte(0x1000));
            // This call has no assertion, so the test passes only if disposing an already closed
            // interface does not throw.
            hif.Dispose();
        }

        [Fact]
        public void RefusesWhatCannotOpen()
        {
            // CLI is a defined type but is expected to fail with NotImplementedException rather
            // than the plain Exception used for the other failures.
            Assert.Throws<NotImplementedException>(() => HInterfaceFactory.OpenInterface(HostInterfaceType.CLI, (object)null));

            // 8 is a number with no catalogue entry (the catalogue test looks it up and gets
            // null), and this message is checked word for word.
            Exception wrongNumber = Assert.Throws<Exception>(() => HInterfaceFactory.OpenInterface(8, null));
            Assert.Equal("Requested wrong Host Interface number!", wrongNumber.Message);

            // Without TestTarget.PlxFolder on disk Kfir cannot open, so only the start of its
            // failure message is fixed.
            Exception noPlx = Assert.Throws<Exception>(() => HInterfaceFactory.OpenInterface(HostInterfaceType.Kfir, (object)null));
            Assert.StartsWith("Can not open Kfir host interface!", noPlx.Message);
        }

        [Fact]
        public void AutomaticDetectionTakesTheFirstKindThatOpens()
        {
            // Kfir cannot open without the folder, so detection settles on NC2282; once the folder
            // exists it picks Kfir, which shows that Kfir is tried before NC2282.
            IHostInterface withoutPlx = HInterfaceFactory.OpenInterface(HostInterfaceType.Automatic, null);
            Assert.Equal(HostInterfaceType.NC2282, withoutPlx.GetInterfaceType());
            HInterfaceFactory.CloseInterface(withoutPlx);

            Directory.CreateDirectory(TestTarget.PlxFolder);
            try
            {
                IHostInterface withPlx = HInterfaceFactory.OpenInterface(HostInterfaceType.Automatic, null);
                Assert.Equal(HostInterfaceType.Kfir, withPlx.GetInterfaceType());
                HInterfaceFactory.CloseInterface(withPlx);
            }
            finally
            {
                // The folder is deleted even when an assertion fails, so later tests again find
                // Kfir unable to open.
                Directory.Delete(TestTarget.PlxFolder);
            }
        }

        [Fact]
        public void OrderedListsFallBackAndNameEveryKindTried()
        {
            // Types given as separate arguments are tried in order: Kfir fails without the PLX
            // folder, so FX3 is opened.
            IHostInterface fx3 = HInterfaceFactory.OpenInterface(HostInterfaceType.Kfir, HostInterfaceType.FX3);
            Assert.Equal(HostInterfaceType.FX3, fx3.GetInterfaceType());
            HInterfaceFactory.CloseInterface(fx3);

            // With null as the only argument Host is expected not to open, so the list falls back
            // to USBOTG.
            IHostInterface usbOtg = HInterfaceFactory.OpenInterface(new[] { HostInterfaceType.Host, HostInterfaceType.USBOTG }, null);
            Assert.Equal(HostInterfaceType.USBOTG, usbOtg.GetInterfaceType());
            HInterfaceFactory.CloseInterface(usbOtg);

            // Each type takes the entry at the same position in the argument array, and with a
            // device list for 8086 Host opens and is returned.
            IHostInterface host = HInterfaceFactory.OpenInterface(new[] { HostInterfaceType.Host, HostInterfaceType.USBOTG },
                                                                  new object[] { TestTarget.Devices("8086"), null });
            Assert.Equal(HostInterfaceType.Host, host.GetInterfaceType());
            HInterfaceFactory.CloseInterface(host);

            // CLI, which alone throws NotImplementedException, does not stop the list here; the
            // failure is one plain Exception naming the kinds in the given order, and the two
            // spaces before interface are part of the checked text.
            Exception none = Assert.Throws<Exception>(() => HInterfaceFactory.OpenInterface(HostInterfaceType.Kfir, HostInterfaceType.CLI, HostInterfaceType.Host));
            Assert.Equal("Can not open Kfir CLI Host  interface", none.Message);
        }

        [Fact]
        public void ProbeSoftwareIsDiscoveredAndKept()
        {
            // The first discovery that finds probe software is cached for the process, so the
            // cases that find nothing or throw come first.
            const string dal = @"C:\Intel\DAL", openIpc = @"C:\Intel\OpenIPC\Bin";
            try
            {
                // With no probe folders and no variables set, discovery gives None, opening a
                // probe interface fails and an XDP request still gives an IpcProbe.
                Assert.Equal(HostInterfaceType.None, HInterfaceFactory.AutoProbeTypeDiscover());
                Assert.Throws<Exception>(() => HInterfaceFactory.OpenProbeInterface());
                Assert.IsType<IpcProbe>(HInterfaceFactory.GetProbeInterface(HostInterfaceType.XDP));

                // Forcing DAL while no DAL software exists is expected to throw, with the variable
                // and its value in the message.
                Environment.SetEnvironmentVariable("OPENIPC_OR_DAL", "DAL");
                Assert.Contains("OPENIPC_OR_DAL = DAL", Assert.Throws<Exception>(() => HInterfaceFactory.AutoProbeTypeDiscover()).Message);
                // Only the OpenIPC folder is created, with no file in it, and forcing openipc
                // still throws; the message shows the value as OPENIPC although it was set as
                // openipc.
                Directory.CreateDirectory(openIpc);
                Environment.SetEnvironmentVariable("OPENIPC_OR_DAL", "openipc");
                Assert.Contains("OPENIPC_OR_DAL = OPENIPC", Assert.Throws<Exception>(() => HInterfaceFactory.AutoProbeTypeDiscover()).Message);
                // The variable is cleared so that only the install path variables are in play for
                // the next case.
                Environment.SetEnvironmentVariable("OPENIPC_OR_DAL", null);

                Environment.SetEnvironmentVariable("DALINSTALLDIR", @"C:\Intel\DAL\");
                Environment.SetEnvironmentVariable("IPC_PATH", @"C:\Intel\OpenIPC\");
                // With both install variables set but no DAL executable, discovery still throws
                // and names IPC_PATH in its message.
                Assert.Contains("IPC_PATH = C:\\Intel\\OpenIPC", Assert.Throws<Exception>(() => HInterfaceFactory.AutoProbeTypeDiscover()).Message);

                Directory.CreateDirectory(dal);
                // A file with an upper-case .EXE extension in the DAL folder is enough for
                // discovery to report XDP.
                File.WriteAllText(Path.Combine(dal, "dal.EXE"), "");
                Assert.Equal(HostInterfaceType.XDP, HInterfaceFactory.AutoProbeTypeDiscover());
                // Once DAL has been found, Automatic is expected to give an ItpProbe, while an
                // explicit IPC request still gives an IpcProbe.
                Assert.IsType<ItpProbe>(HInterfaceFactory.GetProbeInterface(HostInterfaceType.Automatic));
                Assert.IsType<IpcProbe>(HInterfaceFactory.GetProbeInterface(HostInterfaceType.IPC));

                // The cached XDP result is expected to win over this variable, so the probe
                // interface that opens is XDP.
                Environment.SetEnvironmentVariable("OPENIPC_OR_DAL", "openipc");
                IHostInterface probe = HInterfaceFactory.OpenProbeInterface();
                Assert.Equal(HostInterfaceType.XDP, probe.GetInterfaceType());
                HInterfaceFactory.CloseInterface(probe);
            }
            finally
            {
                Environment.SetEnvironmentVariable("OPENIPC_OR_DAL", null);
                Environment.SetEnvironmentVariable("DALINSTALLDIR", null);
                Environment.SetEnvironmentVariable("IPC_PATH", null);
                if (Directory.Exists(dal))
                {
                    // The DAL folder holds a file, so it is deleted recursively; the OpenIPC
                    // folder stays empty and is deleted plainly.
                    Directory.Delete(dal, true);
                }
                if (Directory.Exists(openIpc))
                {
                    Directory.Delete(openIpc);
                }
            }
        }

        [Fact]
        public void InterfaceNamesMapToTypesBySubstring()
        {
            // Mapping goes by substring, and a name that contains both ITP and IPC maps to XDP,
            // which shows ITP is matched first.
            Assert.Equal(HostInterfaceType.XDP, HInterfaceFactory.HifNameToHifType("ITP over IPC"));
            Assert.Equal(HostInterfaceType.IPC, HInterfaceFactory.HifNameToHifType("OpenIPC"));
            Assert.Equal(HostInterfaceType.Automatic, HInterfaceFactory.HifNameToHifType("Automatic"));
            Assert.Equal(HostInterfaceType.HwApiInterface, HInterfaceFactory.HifNameToHifType("HwApi"));
            // Kfir is a known kind but is not a name this mapping recognizes, so it gives None,
            // while an empty name throws.
            Assert.Equal(HostInterfaceType.None, HInterfaceFactory.HifNameToHifType("Kfir"));
            Assert.Throws<Exception>(() => HInterfaceFactory.HifNameToHifType(""));
        }

        [Fact]
        public void CatalogueLooksUpByNumberNameAndType()
        {
            HostInterfaceInfo[] list = HostInterfaceInfo.GetHostInterfacesInfo();
            // The catalogue is expected to be the very array the factory exposes, not a copy.
            Assert.Same(list, HInterfaceFactory.HostInterfaceInfoList);
            // Lookups by number (2 is Dishon), by the upper-case name KFIR, and by type (FX3 has
            // number 9).
            Assert.Equal("Dishon", HostInterfaceInfo.GetHostInterfaceInfoObj(list, 2).Name);
            Assert.Equal(HostInterfaceType.Kfir, HostInterfaceInfo.GetHostInterfaceInfoObj(list, "KFIR").Type);
            Assert.Equal(9, HostInterfaceInfo.GetHostInterfaceInfoObj(list, HostInterfaceType.FX3).Number);
            // Number 8 has no entry, so lookup by it gives null, and the name for type 8 comes
            // back empty rather than as an exception.
            Assert.Null(HostInterfaceInfo.GetHostInterfaceInfoObj(list, 8));
            Assert.Equal("XDP", HostInterfaceInfo.GetHostInterfaceName(list, HostInterfaceType.XDP));
            Assert.Equal(string.Empty, HostInterfaceInfo.GetHostInterfaceName(list, (HostInterfaceType)8));
            // The lower-case name ipc is expected to find IPC, while Dal is not a catalogue name
            // and gives None.
            Assert.Equal(HostInterfaceType.IPC, HostInterfaceInfo.GetHostInterfaceType(list, "ipc"));
            Assert.Equal(HostInterfaceType.None, HostInterfaceInfo.GetHostInterfaceType(list, "Dal"));
            Assert.Equal(5, HostInterfaceInfo.GetHostInterfaceInfo(HostInterfaceType.Host).Number);
            // HostIFname is indexed by the enum's numeric value, and its entry USBOTG differs from
            // the USB-OTG that an opened interface reports.
            Assert.Equal("USBOTG", HostInterfaceName.HostIFname[(int)HostInterfaceType.USBOTG]);
        }
    }
}
