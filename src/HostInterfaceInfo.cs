namespace Intel.SSR.Services.HostInterface
{
    using System;

    /// <summary>
    /// Description of HostInterfaceInfo.
    /// </summary>
    public class HostInterfaceInfo
    {
		/// <summary>
        /// A list of host interfaces.
        /// </summary>
        private static HostInterfaceInfo[] list;

        /// <summary>
        /// Gets the host interface type.
        /// </summary>
        public HostInterfaceType Type { get; private set; }

        /// <summary>
        /// Gets the host interface number.
        /// </summary>
        public int Number { get; private set; }

        /// <summary>
        /// Gets the host interface name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the interface supports automatic detection.
        /// </summary>
        public bool IsSupportsAutomaticDetection { get; private set; }

        /// <summary>
        /// Gets a value indicating whether interface is visible for users.
        /// </summary>
        public bool VisibleForUsers { get; private set; }

        /// <summary>
        /// Initializes a new instance of the HostInterfaceInfo class.
        /// </summary>
        /// <param name="type">The type of the host interface</param>
        /// <param name="number">The internal number.</param>
        /// <param name="name">The internal name.</param>
        /// <param name="isSupportAutomaticDetection">Indicates whether interface supports automatic detection.</param>
        /// <param name="visibleForUsers">Indicates whether interface is visible for users.</param>
        public HostInterfaceInfo(HostInterfaceType type, int number, string name, bool isSupportAutomaticDetection, bool visibleForUsers)
        {
            Type = type;
            Name = name;
            IsSupportsAutomaticDetection = isSupportAutomaticDetection;
            Number = number;
            VisibleForUsers = visibleForUsers;
        }

        /// <summary>
        /// Returns a list of host interfaces.
        /// </summary>
        /// <returns>Returns a list of host interfaces.</returns>
        public static HostInterfaceInfo[] GetHostInterfacesInfo()
        {
            // Must stay in step with the number of entries assigned below; an unassigned slot
            // would be null and break the lookups that read list[i] members.
            int length = 12;            
            // Built once and cached in a static field. The table is filled before it is stored,
            // so a caller never sees it half built; two threads calling this for the first time
            // could each build one, and the last stored is then handed to every later caller.
            if (list == null)
            {
                HostInterfaceInfo[] newList = new HostInterfaceInfo[length];                
                // Array order is not the Number order, so lookups match on a field and never on
                // the index. Number 5 is Host, which HostDeviceInterface.Init depends on.
                newList[0] = new HostInterfaceInfo(HostInterfaceType.None, -1, "None", false, false);
                newList[1] = new HostInterfaceInfo(HostInterfaceType.Automatic, 0, "Automatic", false, true);
                newList[2] = new HostInterfaceInfo(HostInterfaceType.Kfir, 1, "Kfir", true, true);
                newList[3] = new HostInterfaceInfo(HostInterfaceType.NC2282, 2, "Dishon", true, true);
                newList[4] = new HostInterfaceInfo(HostInterfaceType.IPC, 6, "IPC", false, true);
                newList[5] = new HostInterfaceInfo(HostInterfaceType.XDP, 4, "XDP", true, true);
                newList[6] = new HostInterfaceInfo(HostInterfaceType.CLI, 3, "CLI", false, false);
                newList[7] = new HostInterfaceInfo(HostInterfaceType.FX3, 9, "FX3", false, false);
                newList[8] = new HostInterfaceInfo(HostInterfaceType.USBOTG, 10, "USBOTG", false, false);
                newList[9] = new HostInterfaceInfo(HostInterfaceType.HwApiInterface, 7, "HwApiInterface", false, true);
                newList[10] = new HostInterfaceInfo(HostInterfaceType.Host, 5, "Host", false, false);
                newList[11] = new HostInterfaceInfo(HostInterfaceType.VplusInterface, 52, "VplusInterface", false, false);
                list = newList;
            }
            return list;
        }

        /// <summary>
        /// Returns a host interface object.
        /// </summary>
        /// <param name="list">List of supported interfaces.</param>
        /// <param name="number">Host interface number.</param>
        /// <returns>Returns a host interface object.</returns>
        public static HostInterfaceInfo GetHostInterfaceInfoObj(HostInterfaceInfo[] list, int number)
        {
            // A null or empty list gives null rather than throwing. With duplicates, the first
            // match in array order wins.
            if (list != null && list.Length > 0)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i].Number == number)
                    {
                        return list[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a host interface object.
        /// </summary>
        /// <param name="list">List of supported interfaces.</param>
        /// <param name="name">Host interface name (such as CLI, IPC, etc.).</param>
        /// <returns>Returns a host interface object.</returns>
        public static HostInterfaceInfo GetHostInterfaceInfoObj(HostInterfaceInfo[] list, string name)
        {
            if (list != null && list.Length > 0)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    // Matching ignores case using the current culture's ToLower. A null name
                    // throws a NullReferenceException.
                    if (list[i].Name.ToLower() == name.ToLower())
                    {
                        return list[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a host interface object.
        /// </summary>
        /// <param name="list">List of supported interfaces.</param>
        /// <param name="type">Host interface type.</param>
        /// <returns>Returns a host interface object.</returns>
        public static HostInterfaceInfo GetHostInterfaceInfoObj(HostInterfaceInfo[] list, HostInterfaceType type)
        {
            if (list != null && list.Length > 0)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    if (type == list[i].Type)
                    {
                        return list[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns an represented string for the specified host interface type.
        /// </summary>
        /// <param name="list">List of supported interfaces.</param>
        /// <param name="type">Host interface type.</param>
        /// <returns>Returns an represented string for the specified host interface type.</returns>
        public static string GetHostInterfaceName(HostInterfaceInfo[] list, HostInterfaceType type)
        {
            if (list != null && list.Length > 0)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    if (type == list[i].Type)
                    {
                        return list[i].Name;
                    }
                }
            }
            // An unknown type returns an empty string rather than null.
            return string.Empty;
        }

        /// <summary>
        /// Returns the host interface type by interface name.
        /// </summary>
        /// <param name="list">List of supported interfaces.</param>
        /// <param name="name">Host interface name.</param>
        /// <returns>Returns the host interface type.</returns>
        public static HostInterfaceType GetHostInterfaceType(HostInterfaceInfo[] list, string name)
        {
            if (list != null && list.Length > 0)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i].Name.ToLower() == name.ToLower())
                    {
                        return list[i].Type;                        
                    }
                }
            }
            // An unknown name maps to None, the same result as the None entry itself.
            return HostInterfaceType.None;
        }

        /// <summary>
        /// Returns an object of host interface information.
        /// </summary>
        /// <param name="type">Host interface type</param>
        /// <returns>Returns an object of host interface information.</returns>
        public static HostInterfaceInfo GetHostInterfaceInfo(HostInterfaceType type)
        {
            // Called only for its side effect of making sure the static list exists before it is
            // searched.
            HostInterfaceInfo.GetHostInterfacesInfo();
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].Type == type)
                {
                    return list[i];
                }
            }
            return null;
        }
    }
}
