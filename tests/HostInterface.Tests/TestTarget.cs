using System;
using System.Collections.Generic;
using System.IO;
using Intel.SSR.Services.HostInterface;

namespace HostInterface.Tests
{
    /// <summary>
    /// Opens each kind of link through the factory, as a caller does.
    /// </summary>
    internal static class TestTarget
    {
        public const string PlxFolder = @"c:\plx";

        public static List<HostDevicesInformation> Devices(string devID)
        {
            return new List<HostDevicesInformation> { new HostDevicesInformation(devID, 0, 1, 0, 2, 0) };
        }

        /// <summary>
        /// Opens a kind; Host devices get a device list, and Kfir gets the folder its Init requires.
        /// </summary>
        public static IHostInterface Open(HostInterfaceType type)
        {
            if (type != HostInterfaceType.Kfir)
            {
                return HInterfaceFactory.OpenInterface(type, type == HostInterfaceType.Host ? Devices("8086") : null);
            }
            Directory.CreateDirectory(PlxFolder);
            try
            {
                return HInterfaceFactory.OpenInterface(type, null);
            }
            finally
            {
                Directory.Delete(PlxFolder);
            }
        }

        /// <summary>
        /// Runs a check on an opened kind and closes it after.
        /// </summary>
        public static void With(HostInterfaceType type, Action<IHostInterface> check)
        {
            IHostInterface hif = Open(type);
            try
            {
                check(hif);
            }
            finally
            {
                HInterfaceFactory.CloseInterface(hif);
            }
        }
    }
}
