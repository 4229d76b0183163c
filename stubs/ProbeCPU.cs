// Stand-in for Intel.SSR.Services.ProbeCPU, the outside library that hands HInterfaceFactory a
// CPU probe object for the IPC or the ITP (DAL) probe software. Only the members that src/ calls.
using System;
using System.IO;
using System.Linq;

namespace Intel.SSR.Services.ProbeCPU
{
    public interface IProbeCPUInterface
    {
    }

    public class IpcProbe : IProbeCPUInterface
    {
    }

    public class ItpProbe : IProbeCPUInterface
    {
    }

    public static class ProbeCPUInterfaceControl
    {
        public static IProbeCPUInterface GetIpcProbe()
        {
            return new IpcProbe();
        }

        /// <summary>
        /// The ITP probe needs the DAL software, which is looked for where it installs.
        /// </summary>
        public static IProbeCPUInterface GetItpProbe()
        {
            if (!Directory.Exists(@"C:\Intel\DAL") || !Directory.GetFiles(@"C:\Intel\DAL").Any(f => f.ToLower().EndsWith(".exe")))
            {
                throw new InvalidOperationException("DAL software not found");
            }
            return new ItpProbe();
        }
    }
}
