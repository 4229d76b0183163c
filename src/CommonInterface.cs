using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace Intel.SSR.Services.HostInterface
{
   /// <summary>
   /// Library declaration.
   /// </summary>
   public class CommonInterface
   {
      /// <summary>
      /// Every native entry point below is resolved from this library at the first call.
      /// </summary>
      public const string DLL_PATH = "HifInterface.dll";

      #region DllImport
      [DllImport(DLL_PATH, EntryPoint = "OpenInterface", CharSet = CharSet.Auto)]
      static private extern int OpenInterface(int interfaceNumber, [MarshalAs(UnmanagedType.LPStr)]StringBuilder pathToIni);

      [DllImport(DLL_PATH, EntryPoint = "CloseInterface", CharSet = CharSet.Auto)]
      static private extern void CloseInterface();

      [DllImport(DLL_PATH, EntryPoint = "WritePciCfgMemory", CharSet = CharSet.Auto)]
      static private extern bool WritePciCfgMemory(IntPtr voidPointer, uint bus, uint device, uint function, uint offset, uint size);

      [DllImport(DLL_PATH, EntryPoint = "ReadPciCfgMemory", CharSet = CharSet.Auto)]
      static private extern bool ReadPciCfgMemory(IntPtr voidPointer, uint bus, uint device, uint function, uint offset, uint size);

      [DllImport(DLL_PATH, EntryPoint = "WriteTargetMemory", CharSet = CharSet.Auto)]
      static private extern bool WriteTargetMemory(IntPtr voidPointer, byte unitMode, uint size, ulong address, bool verify);

      [DllImport(DLL_PATH, EntryPoint = "ReadTargetMemory", CharSet = CharSet.Auto)]
      static private extern bool ReadTargetMemory(IntPtr voidPointer, byte unitMode, uint size, ulong address);

      [DllImport(DLL_PATH, EntryPoint = "WriteTargetIO", CharSet = CharSet.Auto)]
      static private extern bool WriteTargetIO(IntPtr voidPointer, byte unitMode, uint size, ulong address, bool verify);

      [DllImport(DLL_PATH, EntryPoint = "ReadTargetIO", CharSet = CharSet.Auto)]
      static private extern bool ReadTargetIO(IntPtr voidPointer, byte unitMode, uint size, ulong address);

      [DllImport(DLL_PATH, EntryPoint = "WriteInterfaceMemory", CharSet = CharSet.Auto)]
      static private extern bool WriteInterfaceMemory(IntPtr voidPointer, uint size, ulong address);

      [DllImport(DLL_PATH, EntryPoint = "ReadInterfaceMemory", CharSet = CharSet.Auto)]
      static private extern bool ReadInterfaceMemory(IntPtr voidPointer, uint size, ulong address);

      [DllImport(DLL_PATH, EntryPoint = "WritePort80", CharSet = CharSet.Auto)]
      static private extern bool WritePort80(byte data);

      [DllImport(DLL_PATH, EntryPoint = "ReadPort80", CharSet = CharSet.Auto)]
      static private extern bool ReadPort80(ref byte data);

      [DllImport(DLL_PATH, EntryPoint = "InterfaceControl", CharSet = CharSet.Auto)]
      static private extern bool InterfaceControl([MarshalAs(UnmanagedType.LPStr)]StringBuilder command,
                                                  [MarshalAs(UnmanagedType.LPStr)]StringBuilder device,
                                                  ref ulong address, uint paramSize);
      #endregion DllImport

      #region HalOpenInterface
      /// <summary>
      /// Open HIF with specified simics enviroinment.
      /// </summary>
      /// <param name="interfaceNumber">Number of interface that we want to use.<param name>
      /// <param name="pathToIni">Path to SIMICS ini file.<param name>
      /// <returns>True if method succed or false if method fall.</returns>
      public bool HalOpenInterface(int interfaceNumber, string pathToIni)
      {
         // The native open call reports success as 0 and any other value as failure.
         StringBuilder constStringBuilder = new StringBuilder(pathToIni);
         if (OpenInterface(interfaceNumber, constStringBuilder) != 0)
         {
            return false;
         }

         return true;
      }
      #endregion HalOpenInterface

      #region HalCloseInterface
      /// <summary>
      /// Close HIF.
      /// </summary>
      public void HalCloseInterface()
       {
          CloseInterface();
       }
      #endregion HalCloseInterface

      #region HalWritePciCfgMemory
      /// <summary>
      /// Method can be use for writing data in PCI config space.
      /// </summary>
      /// <param name="buffer">Data that we want to write.</param>
      /// <param name="bus">Bus address</param>
      /// <param name="device">Device address</param>
      /// <param name="function">Function</param>
      /// <param name="offset">From where we want to write.</param>
      /// <param name="size">Size of data.</param>
      /// <returns>True if our data is sucessfuly writen or false 
      /// if method fall.</returns>
       public bool HalWritePciCfgMemory(Byte[] buffer, Byte bus,
                                      Byte device, Byte function,
                                      UInt32 offset,
                                      Int32 size)
      {
          try
          {
               // The unmanaged copy is freed in finally on every path, including a false return.
               // FreeHGlobal on IntPtr.Zero does nothing, so a failed allocation is also covered.
               IntPtr pnt = IntPtr.Zero;

               try
               {
                   pnt = Marshal.AllocHGlobal(size);
                   // Copies exactly size bytes, so buffer must hold at least size elements or Copy
                   // throws before the native call.
                   Marshal.Copy(buffer, 0, pnt, size);
                   // The byte parameters are widened to uint for the native call. Size has to be
                   // non-negative for the allocation to succeed.
                   if (WritePciCfgMemory(pnt, bus, device, function, offset, (uint)size) == false)
                   {
                       return false;
                   }
               }
               catch (Exception exception)
               {
                   throw exception;
               }
               finally
               {
                   Marshal.FreeHGlobal(pnt);
               }
          }
          catch (Exception exception)
          {
              throw exception;
          }
         return true;
      }
      #endregion HalWritePciCfgMemory

      #region HalReadReadPciCfgMemory
      /// <summary>
      /// Method can be use for reading data from PCI config space.
      /// </summary>
      /// <param name="buffer">Data that we want to write.</param>
      /// <param name="bus">Bus address</param>
      /// <param name="device">Device address</param>
      /// <param name="function">Function</param>
      /// <param name="offset">From where we want to write.</param>
      /// <param name="size">Size of data.</param>
      /// <returns>True if our data is sucessfuly writen or false 
      /// if method fall.</returns>
       public bool HalReadReadPciCfgMemory(ref Byte[] buffer, Byte bus,
                                         Byte device, Byte function,
                                         UInt32 offset,
                                         Int32 size)
      {
          // The caller's buffer is replaced only after a successful read. On a false return the
          // reference stays as it was.
          Byte[] localByte = null;
          IntPtr pnt = IntPtr.Zero;

          try
          {
               localByte = new Byte[size];
               pnt = Marshal.AllocHGlobal(size);

               if (ReadPciCfgMemory(pnt, bus, device, function, offset, (uint)size) == false)
               {
                   return false;
               }

               // Data is copied out of the native buffer before finally frees it.
               Marshal.Copy(pnt, localByte, 0, size);
               buffer = localByte;

          }
          catch (Exception exception)
          {
              throw exception;
          }
          finally
          {
               Marshal.FreeHGlobal(pnt);
          }
         return true;
      }
      #endregion HalReadReadPciCfgMemory

      #region HalWriteTargetMemory
      /// <summary>
      /// Method can be use for writing data into target memmory.
      /// </summary>
      /// <param name="buffer">Data that we want to write.</param>
      /// <param name="unitMode">This parameter can take values from UnitAccessType.</param>
      /// <param name="size">Size of data.</param>
      /// <param name="address">Address where we want to write.</param>
      /// <param name="verify">Verify data.</param>
      /// <returns>True if our data is sucessfuly writen or false 
      /// if method fall.</returns>
       public bool HalWriteTargetMemory(Byte[] buffer,byte unitMode, Int32 size, UInt64 address, bool verify)
      {
          try
          {
               IntPtr pnt = IntPtr.Zero;

               try
               {
                    // The same allocate, copy and free pattern as the PCI write. unitMode is
                    // passed through to the native call as it is.
                    pnt = Marshal.AllocHGlobal(size);
                    Marshal.Copy(buffer, 0, pnt, size);
                    if (WriteTargetMemory(pnt, unitMode, (uint)size, address, verify) == false)
                    {
                        return false;
                    }
                }
                catch (Exception exception)
                {
                    throw exception;
                }
                finally
                {
                    Marshal.FreeHGlobal(pnt);
                }
          }
          catch (Exception exception)
          {
              throw exception;
          }

         return true;
      }
      #endregion HalWriteTargetMemory

      #region HalReadTargetMemory
      /// <summary>
      /// Method can be use for reading data from target memmory.
      /// </summary>
      /// <param name="buffer">Data that we want to write.</param>
      /// <param name="unitMode">This parameter can take values from UnitAccessType.</param>
      /// <param name="size">Size of data.</param>
      /// <param name="address">Address where we want to write.</param>
      /// <returns>True if our data is sucessfuly writen or false 
      /// if method fall.</returns>
       public bool HalReadTargetMemory(ref Byte[] buffer, byte unitMode, Int32 size, UInt64 address)
      {
          // This follows the same read pattern as the PCI read, and buffer is replaced only on
          // success.
          Byte[] localByte = null;
          IntPtr pnt = IntPtr.Zero;

          try
          {
               localByte = new Byte[size];
               pnt = Marshal.AllocHGlobal(size);

               if (ReadTargetMemory(pnt, unitMode, (uint)size, address) == false)
               {
                   return false;
               }

                Marshal.Copy(pnt, localByte, 0, size);
                buffer = localByte;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                Marshal.FreeHGlobal(pnt);
            }
         return true;
      }
      #endregion HalReadTargetMemory

      #region HalWriteTargetIO
      /// <summary>
      /// Method can be use for writing data into target IO memmory.
      /// </summary>
      /// <param name="buffer">Data that we want to write.</param>
      /// <param name="unitMode">This parameter can take values from UnitAccessType.</param>
      /// <param name="size">Size of data.</param>
      /// <param name="address">Address where we want to write.</param>
      /// <param name="verify">Verify data.</param>
      /// <returns>True if our data is sucessfuly writen or false 
      /// if method fall.</returns>
       public bool HalWriteTargetIO(Byte[] buffer,byte unitMode, Int32 size, UInt64 address, bool verify)
      {
          try
          {
               IntPtr pnt = IntPtr.Zero;

               try
               {
                   // The same allocate, copy and free pattern as the target memory write, but
                   // aimed at the I/O space.
                   pnt = Marshal.AllocHGlobal(size);
                   Marshal.Copy(buffer, 0, pnt, size);
                   if (WriteTargetIO(pnt, unitMode, (uint)size, address, verify) == false)
                   {
                       return false;
                   }
               }
               catch (Exception exception)
               {
                   throw exception;
               }
               finally
               {
                   Marshal.FreeHGlobal(pnt);
               }
          }
          catch (Exception exception)
          {
              throw exception;
          }

         return true;
      }
      #endregion HalWriteTargetIO

       #region HalReadTargetIO
         /// <summary>
         /// Method can be use for reading data from target IO memmory.
         /// </summary>
         /// <param name="buffer">Data that we want to write.</param>
         /// <param name="unitMode">This parameter can take values from UnitAccessType.</param>
         /// <param name="size">Size of data.</param>
         /// <param name="address">Address where we want to write.</param>
         /// <returns>True if our data is sucessfuly writen or false 
         /// if method fall.</returns>
       public bool HalReadTargetIO(ref Byte[] buffer, byte unitMode, Int32 size, UInt64 address)
         {
             // buffer is reassigned only when the native I/O read reports success.
             Byte[] localByte = null;
             IntPtr pnt = IntPtr.Zero;

             try
             {
                 localByte = new Byte[size];
                 pnt = Marshal.AllocHGlobal(size);

                 if (ReadTargetIO(pnt, unitMode, (uint)size, address) == false)
                 {
                     return false;
                 }

                 Marshal.Copy(pnt, localByte, 0, size);
                 buffer = localByte;
             }
             catch (Exception exception)
             {
                 throw exception;
             }
             finally
             {
                 Marshal.FreeHGlobal(pnt);
             }

             return true;
         }
       #endregion HalReadTargetIO

       #region HalWriteInterfaceMemory
       /// <summary>
       /// Method can be use for writing data into HIF memmory.
       /// </summary>
       /// <param name="buffer">Data that we want to write.</param>
       /// <param name="size">Size of data.</param>
       /// <param name="address">Address where we want to write.</param>
       /// <returns>True if our data is sucessfuly writen or false 
       /// if method fall.</returns>
       public bool HalWriteInterfaceMemory(Byte[] buffer, Int32 size, UInt64 address)
       {
           try
           {
               IntPtr pnt = IntPtr.Zero;

               try
               {
                   // Writes to the interface's own memory rather than the target's. The buffer
                   // handling is the same as the other writes.
                   pnt = Marshal.AllocHGlobal(size);
                   Marshal.Copy(buffer, 0, pnt, size);
                   if (WriteInterfaceMemory(pnt, (uint)size, address) == false)
                   {
                       return false;
                   }
               }
               catch (Exception exception)
               {
                   throw exception;
               }
               finally
               {
                   Marshal.FreeHGlobal(pnt);
               }
           }
           catch (Exception exception)
           {
               throw exception;
           }

           return true;
       }
       #endregion HalWriteInterfaceMemory

       #region HalReadInterfaceMemory
       /// <summary>
       /// Method can be use for reading data from HIF memmory.
       /// </summary>
       /// <param name="buffer">Where this method should put readed data.</param>
       /// <param name="size">Size of data.</param>
       /// <param name="address">Address where we want to read data.</param>
       /// <returns>True if our data is sucessfuly writen or false 
       /// if method fall.</returns>
       public bool HalReadInterfaceMemory(ref Byte[] buffer, Int32 size, UInt64 address)
       {
           // Takes a new array of size bytes. Any array passed in is not filled in place.
           Byte[] localByte = null;
           IntPtr pnt = IntPtr.Zero;

           try
           {
               localByte = new Byte[size];
               pnt = Marshal.AllocHGlobal(size);

               if (ReadInterfaceMemory(pnt, (uint)size, address) == false)
               {
                   return false;
               }

               Marshal.Copy(pnt, localByte, 0, size);
               buffer = localByte;
           }
           catch (Exception exception)
           {
               throw exception;
           }
           finally
           {
               Marshal.FreeHGlobal(pnt);
           }

           return true;
       }
       #endregion HalReadInterfaceMemory

       #region HalWritePort80
       /// <summary>
       /// Method can be use for writing data into port 80.
       /// </summary>
       /// <param name="data">Data that we want to write.</param>
       /// <returns>True if our data is sucessfuly writen or false 
       /// if method fall.</returns>
       public bool HalWritePort80(byte data)
       {
           try
           {
               if (WritePort80(data) == false)
               {
                   return false;
               }
           }
           catch (Exception exception)
           {
               throw exception;
           }

           return true;
       }
       #endregion HalWritePort80

       #region HalReadPort80
       /// <summary>
       /// Method can be use for reading data from port 80.
       /// </summary>
       /// <param name="data">Where we want to put readed data.</param>
       /// <returns>True if our data is sucessfuly writen or false 
       /// if method fall.</returns>
       public bool HalReadPort80(ref Byte data)
       {
           try
           {
               // The byte is passed by reference so the native call can write the port value
               // directly into data.
               if (ReadPort80(ref data) == false)
               {
                   return false;
               }
           }
           catch (Exception exception)
           {
               throw exception;
           }

           return true;
       }
       #endregion HalReadPort80

       #region HalInterfaceControl
       /// <summary>
       /// Method can be use for comunication with interface.
       /// </summary>
       /// <param name="command">Command that we want to send to interface.</param>
       /// <param name="device">On what device we want to send command.</param>
       /// <param name="address">Reffenrence to 8 bytes u_int64.</param>
       /// <param name="paramSize">Size of reffkenrence passed to interface.</param>
       /// <returns>True if our data is sucessfuly writen or false 
       /// if method fall.</returns>
       public bool HalInterfaceControl(string command, string device, ref UInt64 address, uint paramSize)
       {
           try
           {
               // Both strings are marshalled as ANSI, so non-ANSI characters in the command or
               // device name do not survive the call.
               StringBuilder dev = new StringBuilder(device);
               StringBuilder comm = new StringBuilder(command);

               // address is passed by reference, so the native call can read from and write to the
               // caller's 64-bit value. paramSize gives its size.
               if (InterfaceControl(comm, dev, ref address, paramSize) == false)
               {
                   return false;
               }
           }
           catch (Exception exception)
           {
               throw exception;
           }

           return true;
       }
       #endregion HalInterfaceControl
   }
}
