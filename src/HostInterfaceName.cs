/*
 * Exposes a fixed, ordered table of eleven host interface name strings through a static property.
 */
namespace Intel.SSR.Services.HostInterface
{
    public struct HostInterfaceName
    {
        private static string[] hostIFname = new[]
                                                 {
                                                     "Automatic", "Kfir", "Dishon", "CLI", "XDP", "Host", "IPC",
                                                     "HwApiInterface", string.Empty, "FX3", "USBOTG"
                                                 };

        #region Properties

        /// <summary>
        /// Returns the shared static array itself, so a write into one of its entries is seen by
        /// every later caller.
        /// </summary>
        public static string[] HostIFname
        {
            get { return HostInterfaceName.hostIFname; }
        }

        #endregion
    }
}
