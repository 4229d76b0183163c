/*
 * Holds one host device's identity string, a base address split into low and high 32-bit halves,
 * and a bus, device and function triple, and makes shallow copies through Clone.
 */
using System;
namespace Intel.SSR.Services.HostInterface
{
    public class HostDevicesInformation : ICloneable
    {
        #region Constructor

        /// <summary>
        /// Runs the parameterless constructor first and then overwrites all six values, so none of
        /// its defaults survive; the byte bus, device and function arguments widen into uint
        /// properties.
        /// </summary>
        public HostDevicesInformation(string deviceID, uint baseAddressLow, uint baseAddressHigh, byte bus, byte device,
                                      byte function)
            : this()
        {
            this.deviceID = deviceID;
            this.baseAddressLow = baseAddressLow;
            this.baseAddressHigh = baseAddressHigh;
            this.bus = bus;
            this.device = device;
            this.function = function;
        }

        /// <summary>
        /// Unset values are all-ones sentinels: uint.MaxValue for both address halves and 0xff for
        /// bus, device and function.
        /// </summary>
        public HostDevicesInformation()
        {
            deviceID = string.Empty;
            baseAddressLow = uint.MaxValue;
            baseAddressHigh = uint.MaxValue;
            bus = 0xff;
            device = 0xff;
            function = 0xff;
        }

        #endregion

        #region Public Properties

        public string deviceID { get; set; }
        public uint baseAddressLow { get; set; }
        public uint baseAddressHigh { get; set; }
        public uint bus { get; set; }
        public uint device { get; set; }
        public uint function { get; set; }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
