/*
 * Converts between integers and byte arrays, and strips or adds a hex prefix on strings. The
 * ArrayTo readers treat the first element as most significant. The ToArray writers put the least
 * significant byte in slot 0 and write only as many low slots as the value needs, leaving higher
 * slots untouched. So 0x0102 written into a zeroed four-byte array and read back with ArrayToUint
 * gives 0x02010000. ByteArrayToInt32 instead follows the machine byte order through BitConverter.
 */
using System;

namespace Intel.SSR.Services.HostInterface
{
    class HConverter
    {
        #region ArrayToUint
        public static uint ArrayToUint(Array array)
        {
            uint result;
            try
            {
                result = 0;
                foreach (byte b in array)
                {
                    // Big-endian fold: [0x12, 0x34] gives (0x12 << 8) + 0x34 = 0x1234. With more
                    // than four bytes, the earliest bytes shift out of the uint. A non-byte
                    // element fails the foreach cast, which surfaces as the generic exception
                    // below.
                    result = (result << 8) + b;
                }
            }
            catch
            {
                throw new Exception("Error occurred while run ArrayToUint func.");
            }
            return result;
        }
        #endregion ArrayToUint

        #region ArrayToLong
        public static long ArrayToLong(Array array)
        {
            long result;
            try
            {
                result = 0;
                foreach (byte b in array)
                {
                    // Same fold. With eight bytes, a first byte of 0x80 or more makes the result
                    // negative.
                    result = (result << 8) + b;
                }
            }
            catch
            {
                throw new Exception("Error occurred while run ArrayToUint func.");
            }
            return result;
        }
        #endregion ArrayToLong

        #region ArrayToUlong
        public static ulong ArrayToUlong(Array array)
        {
            ulong result;
            try
            {
                result = 0;
                foreach (byte b in array)
                {
                    result = (result << 8) + b;
                }
            }
            catch
            {
                throw new Exception("Error occurred while run ArrayToUint func.");
            }
            return result;
        }
        #endregion ArrayToUlong

        #region UintToArray
        public static void UintToArray(Array array, uint data)
        {
            int i = 0;

            // The do-while writes slot 0 even for 0. 0x1234 puts 0x34 in slot 0 and 0x12 in slot
            // 1. An array too short for the value's bytes makes SetValue throw.
            do
            {
                array.SetValue((byte)(data % 256), i);
                data /= 256;
                i++;
            } while (data != 0);
        }
        #endregion UintToArray

        #region UlongToArray
        public static void UlongToArray(Array array, ulong data)
        {
            int i = 0;

            do
            {
                // Same scheme, using up to eight slots for a ulong.
                array.SetValue((byte)(data % 256), i);
                data /= 256;
                i++;
            } while (data != 0);
        }
        #endregion UlongToArray

        #region ShortToArray
        public static void ShortToArray(Array array, short data)
        {
            int i = 0;
            // Taken as unsigned, so a negative value writes its two's complement bytes.
            ushort value = (ushort)data;

            do
            {
                array.SetValue((byte)(value % 256), i);
                value /= 256;
                i++;
            } while (value != 0);
        }
        #endregion ShortToArray

        #region ByteToArray
        public static void ByteToArray(Array array, byte data)
        {
            // Writes only slot 0; any other slots keep their contents.
            array.SetValue(data, 0);
        }
        #endregion ByteToArray

        #region ByteArrayToInt32
        public static Int32 ByteArrayToInt32(Byte[] data)
        {
            Int32 number_of_padded_bytes = 0;
            Int32 ret_val = 0;

            try
            {
                // Short input is zero-padded at the end to a multiple of four, so [0x01, 0x02]
                // becomes [0x01, 0x02, 0, 0] and yields 0x0201 on a little-endian machine. Only
                // the first four bytes are ever read. An empty or null array throws.
                if ((data.Length % 4) != 0)
                    number_of_padded_bytes = 4 - (data.Length % 4);

                Byte[] padded_buffer = new Byte[data.Length + number_of_padded_bytes];
                Buffer.BlockCopy(data, 0, padded_buffer, 0, data.Length);

                ret_val = BitConverter.ToInt32(padded_buffer, 0);

            }
            catch (System.Exception SysException)
            {
                throw SysException;
            }

            return ret_val;
        }

        public static Int32 ByteArrayToInt32(Array data)
        {
            Int32 number_of_padded_bytes = 0;
            Int32 ret_val = 0;

            try
            {
                // Expects a byte array: Buffer.BlockCopy counts bytes while data.Length counts
                // elements, so the two match only when each element is one byte.
                if ((data.Length % 4) != 0)
                    number_of_padded_bytes = 4 - (data.Length % 4);

                Byte[] padded_buffer = new Byte[data.Length + number_of_padded_bytes];
                Buffer.BlockCopy(data, 0, padded_buffer, 0, data.Length);

                ret_val = BitConverter.ToInt32(padded_buffer, 0);

            }
            catch (System.Exception SysException)
            {
                throw SysException;
            }

            return ret_val;
        }
        #endregion ByteArrayToInt32

        #region Int32ToByteArray
        public static Array Int32ToByteArray(int data)
        {
            Array res = Array.CreateInstance(Type.GetType("System.Byte"), 4);
            try
            {
                int i = 0;
                // Taken as unsigned, so a negative value fills all four bytes, -1 giving 0xFF each.
                uint value = (uint)data;

                // Stops once the remaining value is 0, so 0 leaves all four slots zero and 0x0102
                // gives [0x02, 0x01, 0, 0].
                while (value != 0)
                {
                    res.SetValue((byte)(value % 256), i++);
                    value /= 256;
                }
            }
            catch (System.Exception SysException)
            {
                throw SysException;
            }

            return res;
        }
        #endregion Int32ToByteArray

        #region Remove0x
        public static string Remove0x(string str)
        {
            try
            {
                // The prefix test ignores case, so "0X1F" becomes "1F". A null string throws.
                if (str.ToLower().StartsWith("0x"))
                    return str.Remove(0, 2);

                return str;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion Remove0x

        #region Add0x
        public static string Add0x(string str)
        {
            try
            {
                // A prefix in either case is kept as given, so "0X1F" stays "0X1F" and will not
                // equal "0x1F" in an exact string comparison.
                if (str.ToLower().StartsWith("0x"))
                    return str;

                return "0x" + str;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion Add0x
    }
}
