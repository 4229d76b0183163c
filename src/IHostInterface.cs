/*
 * Defines the calls a host-side driver offers for reaching a target system: opening and closing a
 * link, memory and IO reads and writes by fixed width or by buffer, port 80, PCI configuration
 * access, named commands, and helpers that pair a read with a write. HostInterfaceType names the
 * link kinds, and two of the Init overloads take one either as the enum or as its raw int. In the
 * USB-OTG implementation, Init opens the link that every transfer uses and UnInit closes it.
 */
using System;
using Intel.SSR.Common.Data;
using System.Collections;

namespace Intel.SSR.Services.HostInterface
{
    #region Enums
    /// <_summary>
    /// Host interface types
    /// </_summary>
    public enum HostInterfaceType : int
    {
        /// <_summary>
        /// None host int
        /// </_summary>
        None = -1,

        /// <_summary>
        /// automatic connection
        /// </_summary>
        Automatic = 0,

        /// <_summary>
        /// Kfir host interface
        /// </_summary>
        Kfir		= 1,


        NC2282		= 2,

        /// <_summary>
        /// CLI host interface
        /// </_summary>
        CLI			= 3,

        XDP			= 4,	//XDP USB host interface

        /// <_summary>
        /// Host host interface
        /// </_summary>
        Host		= 5,

        /// <_summary>
        /// IPC/COM host interface
        /// </_summary>
        IPC			= 6,

        /// <_summary>
        /// HwApiInterface host interface
        /// </_summary>
        HwApiInterface = 7,

        /// <_summary>
        /// FX3 host interface
        /// </_summary>
        FX3 = 9,

        /// <summary>
        /// USB-OTG host interface
        /// </summary>
        USBOTG = 10,


        /// <summary>
        /// No member takes the value 8, and these numbers must stay fixed because Init(int, object)
        /// receives them as plain ints.
        /// </summary>
        VplusInterface = 52,


    }

    /// <_summary>
    /// Memory access types
    /// </_summary>
    public enum MEMORY_TYPE : int
    {
        TARGET_MEMORY = 0,
        TARGET_IO = 1,
        TARGET_CFG = 2,
        INTERFACE_MEMORY = 3,
        HOST_MEMORY = 4,
        HOST_IO = 5,
        HOST_CFG = 6,
        MEMORY = 7,
        IO = 8,
        CFG = 9,
    }
    #endregion
    #region Interfaces

    /// <summary>
    /// Errors are reported by throwing rather than by return codes; the USB-OTG implementation
    /// turns each false result from its Hal calls into an Exception that names the interface.
    /// </summary>
    public interface IHostInterface
    {
        
        #region Init/Uninit methods

        /// <_summary>
        /// init host interface
        /// </_summary>
        void Init();

        /// <_summary>
        /// init host interface
        /// </_summary>
        void Init(object special);
        /// <_summary>
        /// init host interface
        /// </_summary>
        void Init(int hostInterfaceType,object special);
        /// <_summary>
        /// init host interface
        /// </_summary>
        void Init(HostInterfaceType hostInterfaceType, object special);

        /// <_summary>
        /// uninit host interface
        /// </_summary>
        void UnInit();

        #endregion

        #region Memory/IO/PCI operations
        /// <summary>
        /// In these overloads the address comes last and size is a byte count handed down with the
        /// data; the typed writers below take the address first instead.
        /// </summary>
        void HTwrite(UInt32 data, int size, UInt64 address);
        void HTwrite(Array buffer, UInt64 address);
        void HTwrite(UInt64 data, int size, UInt64 address);
        void HTwrite(object data, int size, UInt64 address);
        void HTwrite(byte[] bufferData, int size, UInt64 address);
        /// <summary>
        /// from is the index of the first source element; in the USB-OTG version a source that ends
        /// before from + size leaves the rest of the written block zero.
        /// </summary>
        void HTwrite(ArrayList bufferData, int from, int size, UInt64 address);
        void HTwrite(byte[] bufferData, int from, int size, UInt64 address);

        /// <summary>
        /// Each sends exactly the width of its value type, 4, 2, 1 or 8 bytes, while the buffer and
        /// BitsData forms send their whole length.
        /// </summary>
        void HTwriteUint(ulong address, uint data);
        void HTwriteUshort(ulong address, ushort data);
        void HTwriteByte(ulong address, byte data);
        void HTwriteUlong(ulong address, ulong data);
        void HTwriteBuffer(ulong address, byte[] buffer);
        void HTwriteBuffer(ulong address, byte[] buffer, int startIndex, int size);
        void HTwriteData(ulong address, BitsData data);

        #endregion

        #region ADVANCED MemIO
        /// <summary>
        /// In the USB-OTG version each helper combines HTreadUint with at most one HTwriteUint, so
        /// a read-modify-write is two transfers, not one atomic step.
        /// </summary>
        void HTreadModifyWriteBitUint(ulong address, int bitNumber, bool polarity);
        bool HTisBitInHightLevelUint(ulong address, int bitNumber);
        /// <summary>
        /// The bit range includes both ends, and the field comes back shifted down to bit 0.
        /// </summary>
        uint HTgetSubValueUint(ulong address, int fromBitLsb, int toBitMsb);
        void HTsetSubValueUint(ulong address, uint subVal, int fromBit);
        bool HTisDataEqualUint(ulong address1, ulong address2);
        void HTreadModifyWriteMaskUint(ulong address, uint andMask, uint orMask);
        #endregion
        #region Command operations
        /// <summary>
        /// Commands are looked up by name with free-form arguments; the USB-OTG version accepts and
        /// ignores every one.
        /// </summary>
        void SetCommand(string commandName, params  object[] args);
        object GetCommand(string commandName);
        #endregion


        #region Misc methods
        /// <_summary>
        /// get internal HostInterfaceType enum
        /// </_summary>
        HostInterfaceType GetInterfaceType();
        /// <_summary>
        /// get interface name
        /// </_summary>
        string GetInterfaceName();


        ulong GetHostBaseAddress(String devName, int baseAddressNum);
        #endregion

        #region Read memory

        /// <summary>
        /// Memory-space reads, kept apart from the IO-space reads below; each typed form reads
        /// exactly its return type's width.
        /// </summary>
        byte HTreadByte(UInt64 address);
        UInt32 HTreadUint(UInt64 address);
        UInt16 HTreadUshort(UInt64 address);
        UInt64 HTreadUlong(UInt64 address);
        byte[] HTreadBuffer(UInt64 address, int size);
        BitsData HTreadData(UInt64 address, int size);
        #endregion

        #region Read IO

        Byte HTIOreadByte(UInt64 address);
        UInt16 HTIOreadUshort(UInt64 address);
        UInt32 HTIOreadUint(UInt64 address);
        UInt64 HTIOreadUlong(UInt64 address);
        byte[] HTIOreadBuffer(UInt64 address, int size);

        #endregion

        #region Port 80
        /// <summary>
        /// Port 80 has its own read and write pair that takes no address.
        /// </summary>
        byte ReadPort80();

        void WritePort80(byte data);
        #endregion
        #region Write IO

        void HTIOwriteByte(UInt64 address, byte data);
        void HTIOwriteUshort(UInt64 address, UInt16 data);
        void HTIOwriteUint(UInt64 address, UInt32 data);
        void HTIOwriteUlong(UInt64 address, UInt64 data);
        void HTIOwriteBuffer(UInt64 address, byte[] buffer);
        void HTIOwriteBuffer(UInt64 address, byte[] buffer, int startIndex, int size);

        #endregion

        #region ADVANCED opeartions
        /// <summary>
        /// Some of these take an int address and others a ulong, so an address above int.MaxValue
        /// fits only the ulong forms.
        /// </summary>
        int HIFread(int size, int address);
        UInt32 HIFreadUint(UInt64 address);
        byte[] HIFreadBuffer(UInt64 address, int size);


        void HIFwrite(int data, int size, int address);
        void HIFwrite(Array buffer, int address);
        void HIFwrite(long data, int size, int address);
        void HIFwrite(byte[] bufferData, int size, int address);
        void HIFwrite(byte[] bufferData, int from, int size, int address);

        void HIFwrite(ArrayList bufferData, int from, int size, int address);
        void HIFwrite(object data, int size, int address);


        void HIFwriteUint(ulong address, uint data);
        void HIFwriteBuffer(ulong address, byte[] buffer, int startIndex, int size);

        #endregion


        #region Mail Box and IMR

        UInt32 GetMailBoxAddress();

        /// <summary>
        /// Final loading to target
        /// </summary>
        /// <param name="resultAddress">Mailbox address</param>
        /// <returns>COMMAND result in byte</returns>
        byte FinalizeLoading(UInt32 resultAddress);

        #endregion

        #region PCI
        /// <summary>
        /// Every width returns or takes a uint, whatever number of bytes the access covers.
        /// </summary>
        uint ReadPciByte(byte bus, byte device, byte function, uint offset);
        uint ReadPciWord(byte bus, byte device, byte function, uint offset);
        uint ReadPciDword(byte bus, byte device, byte function, uint offset);

        void WritePciByte(byte bus, byte device, byte function, uint offset, uint data);
        void WritePciWord(byte bus, byte device, byte function, uint offset, uint data);
        void WritePciDword(byte bus, byte device, byte function, uint offset, uint data);

        /// <summary>
        /// In the USB-OTG version this is the only PCI access that works: it turns pciexbar, bus,
        /// device, function and offset into one memory address and goes through HTreadUint or
        /// HTwriteUint.
        /// </summary>
        UInt32 ReadPciDword(UInt32 pciexbar, UInt32 bus, UInt32 device, UInt32 function, UInt32 offset);
        void WritePciDword(UInt32 pciexbar, UInt32 bus, UInt32 device, UInt32 function, UInt32 offset, UInt32 data);

        #endregion

    }


    #endregion



}
