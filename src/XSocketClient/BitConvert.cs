/*
 * Converts booleans, chars, shorts, ints, unsigned 64-bit values and length-prefixed strings to
 * and from big-endian bytes, most significant byte first. The ToBytes overloads return new arrays.
 * The MemoryCopy overloads write into a CustomerArray at an offset and return the number of bytes
 * written, so callers add that to a running offset. The Get readers take the offset by ref and
 * move it past what they read. Writers check the fit against CustomerArray.Length and write
 * nothing on a miss, returning 0; readers return 0, false or null when the buffer is too short.
 */
using System;

namespace XSocketClient
{
    /// <summary>
    /// 数据类型转换
    /// </summary>
    public class BitConvert
    {
        public BitConvert()
        {
        }

        /// <summary>
        /// Stores the low 8 bits of the char at buff[offset]. Unlike the MemoryCopy overloads, it
        /// reports a null buffer or an offset past the end with -1 rather than 0.
        /// </summary>
        public static int ToBytes(char value, ref byte[] buff, int offset)
        {
            if (buff == null || offset >= buff.Length)
            {
                return -1;
            }
            buff[offset] = (byte) value;
            return 1;
        }

        public static byte[] ToBytes(bool value)
        {
            byte[] bytes = new byte[1];
            bytes[0] = (byte)(value ? 1 : 0);
            return bytes;
        }

        /// <summary>
        /// Byte order is big-endian: 0x1234 gives {0x12, 0x34}. The masks work on the value after
        /// it is promoted to int, so a negative short such as -2 still yields {0xFF, 0xFE}.
        /// </summary>
        public static byte[] ToBytes(short value)
        {
            byte[] bytes = new byte[2];
            bytes[1] = (byte)(value & 0xff);
            bytes[0] = (byte)((value & 0xff00) >> 8);
            return bytes;
        }

        public static byte[] ToBytes(int value)
        {
            byte[] bytes = new byte[4];
            bytes[3] = (byte)(value & 0xff);
            bytes[2] = (byte)((value & 0xff00) >> 8);
            bytes[1] = (byte)((value & 0xff0000) >> 16);
            // The top mask is a long literal because 0xff000000 does not fit in an int. A negative
            // int is widened to long with its sign, so -1 still gives 0xFF in every byte.
            bytes[0] = (byte)((value & 0xff000000L) >> 24);
            return bytes;
        }

        /// <summary>
        /// Uses the same byte order as the int overload, spread over eight bytes: 1UL becomes seven
        /// zero bytes followed by 0x01.
        /// </summary>
        public static byte[] ToBytes(UInt64 value)
        {
            byte[] bytes = new byte[8];
            bytes[7] = (byte)(value & 0xffUL);
            bytes[6] = (byte)((value & 0xff00UL) >> 8);
            bytes[5] = (byte)((value & 0xff0000UL) >> 16);
            bytes[4] = (byte)((value & 0xff000000UL) >> 24);
            bytes[3] = (byte)((value & 0xff00000000UL) >> 32);
            bytes[2] = (byte)((value & 0xff0000000000UL) >> 40);
            bytes[1] = (byte)((value & 0xff000000000000UL) >> 48);
            bytes[0] = (byte)((value & 0xff00000000000000UL) >> 56);
            return bytes;
        }

        /// <summary>
        /// 内存拷贝 byte -> byte
        /// </summary>
        /// <param name="value"></param>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns>返回本次写入的数据长度</returns>
        public static int MemoryCopy(byte value, ref CustomerArray<byte> buff, int offset)
        {
            // CustomerArray.Length serves as the write limit here, so callers raise Length before
            // a run of writes. The indexer also lifts Length to offset + 1 when it writes at or
            // past it.
            if (buff == null || offset >= buff.Length)
            {
                 return 0;
            }
            buff[offset] = value;
            return 1;
        }

        /// <summary>
        /// 内存拷贝 char -> byte
        /// </summary>
        /// <param name="value"></param>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns>返回本次写入的数据长度</returns>
        public static int MemoryCopy(char value, ref CustomerArray<byte> buff, int offset)
        {
            if (buff == null || offset >= buff.Length)
            {
                return 0;
            }
            buff[offset] = (byte) value;
            return 1;
        }

        /// <summary>
        /// 内存拷贝 bool -> byte
        /// </summary>
        /// <param name="value"></param>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns>返回本次写入的数据长度</returns>
        public static int MemoryCopy(bool value, ref CustomerArray<byte> buff, int offset)
        {
            if (buff == null || offset >= buff.Length)
            {
                return 0;
            }
            if (value)
            {
                buff[offset] = 1;
            }
            else
            {
                buff[offset] = 0;
            }
            return 1;
        }

        /// <summary>
        /// 内存拷贝 short -> byte[2]
        /// </summary>
        /// <param name="value"></param>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns>返回本次写入的数据长度</returns>
        public static int MemoryCopy(short value, ref CustomerArray<byte> buff, int offset)
        {
            // The test offset > Length - 2 rejects any position where both bytes would not fit.
            // With Length 18, offset 16 is accepted and offset 17 returns 0.
            if (buff == null || offset > buff.Length-2)
            {
                return 0;
            }
            
            // The high byte goes at offset and the low byte at offset + 1, the same order GetInt16
            // reads back.
            buff[offset+1] = (byte)(value & 0xff);
            buff[offset] = (byte)((value & 0xff00)>>8);
            return 2;
        }

        /// <summary>
        /// 内存拷贝 int -> byte[4]
        /// </summary>
        /// <param name="value"></param>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns>返回本次写入的数据长度</returns>
        public static int MemoryCopy(int value, ref CustomerArray<byte> buff, int offset)
        {
            if (buff == null || offset > buff.Length-4)
            {
                return 0;
            }
            
            buff[offset+ 3] = (byte)(value & 0xff);
            buff[offset+2] = (byte)((value & 0xff00) >> 8);
            buff[offset+1] = (byte)((value & 0xff0000) >> 16);
            buff[offset] = (byte)((value & 0xff000000L) >> 24);
            return 4;
        }

        /// <summary>
        ///  内存拷贝 ulong -> byte[8]
        /// </summary>
        /// <param name="value"></param>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns>返回本次写入的数据长度</returns>
        public static int MemoryCopy(UInt64 value, ref CustomerArray<byte> buff, int offset)
        {
            if (buff == null || offset > buff.Length-8)
            {
                return 0;
            }
            
            buff[offset+ 7] = (byte)(value & 0xffUL);
            buff[offset+6] = (byte)((value & 0xff00UL) >> 8);
            buff[offset+5] = (byte)((value & 0xff0000UL) >> 16);
            buff[offset+4] = (byte)((value & 0xff000000UL) >> 24);
            buff[offset+3] = (byte)((value & 0xff00000000UL) >> 32);
            buff[offset+2] = (byte)((value & 0xff0000000000UL) >> 40);
            buff[offset+1] = (byte)((value & 0xff000000000000UL) >> 48);
            buff[offset] = (byte)((value & 0xff00000000000000UL) >> 56);
            return 8;
        }

        /// <summary>
        /// 内存拷贝 string -> byte[2+]
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="value"></param>
        /// <returns>返回本次写入的数据长度</returns>
        public static int MemoryCopy(string value, ref CustomerArray<byte> buff, int offset)
        {
            // A null or empty string writes nothing at all, not even a zero length prefix, and
            // returns 0.
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            char[] chars = value.ToCharArray();
            // The whole string must fit before anything is written: 2 bytes of length plus one
            // byte per char. A string that doesn't fit leaves the buffer untouched.
            if (buff == null || offset > buff.Length - 2 - chars.Length || chars.Length < 1)
            {
                return 0;
            }
            // The char count is written as a 2-byte prefix and the offset moves past it, so the
            // chars start at offset + 2. For example, "bob" becomes 00 03 followed by its three
            // chars.
            offset += MemoryCopy((short)chars.Length,ref buff,offset);
            for (int i = 0, max = chars.Length; i < max; i++)
            {
                // Each char keeps only its low 8 bits, so characters above 0xFF do not come back
                // unchanged from GetString.
                buff[offset + i] = (byte)chars[i];
            }
            return 2 + chars.Length;
        }

        /// <summary>
        /// 读取 byte
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static byte GetByte(byte[] buff, ref int offset)
        {
             // Readers check against the array's real length. On failure they return the default
             // value without moving offset, so a caller reading several fields in a row gets zeros
             // for everything past the end.
             if (buff == null || offset >= buff.Length)
            {
                 return 0;
            }
            offset = offset + 1;
            return buff[offset-1];
        }

        /// <summary>
        /// byte 转 bool
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static bool GetBool(byte[] buff, ref int offset)
        {
             if (buff == null || offset >= buff.Length)
            {
                 return false;
            }
            // Only a byte equal to 1 reads as true; any other value, such as 2, reads as false.
            // The offset moves by one either way.
            if (buff[offset] == 1)
            {
                offset = offset + 1;
                return true;
            }
             offset = offset + 1;
            return false;
        }

        /// <summary>
        /// byte[2] 转 short
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static short GetInt16(byte[] buff, ref int offset)
        {
            if (buff == null || offset > buff.Length -2)
            {
                return 0;
            }
            offset = offset + 2;
            // The bytes 0xFF 0xFE give 65534 as an int, which the cast to short turns into -2.
            return (short)((buff[offset - 2] << 8) + buff[offset - 1]);
        }

        /// <summary>
        /// byte[4] 转 int
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static int GetInt32(byte[] buff, ref int offset)
        {
            if (buff == null || offset >buff.Length-4)
            {
                 return 0;
            }
            offset = offset + 4;
            // A first byte of 0x80 or more shifts into the int sign bit, so 0xFF 0xFF 0xFF 0xFF
            // reads back as -1, matching what MemoryCopy(int) wrote.
            return (buff[offset-4]<<24)+(buff[offset-3]<<16) + (buff[offset - 2] << 8) + buff[offset - 1];
        }

        /// <summary>
        /// byte[8] 转 ulong
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static UInt64 GetUInt64(byte[] buff, ref int offset)
        {
            if (buff == null || offset > buff.Length - 8)
            {
                return 0;
            }
            offset = offset + 8;
            // Each byte is widened to UInt64 before shifting, because a shift on an int uses only
            // the low five bits of a count of 32 or more.
            return (((UInt64)buff[offset - 8]) << 56) + (((UInt64)buff[offset - 7]) << 48) + (((UInt64)buff[offset-6])<<40)+((UInt64)buff[offset-5]<<32) + ((UInt64)buff[offset - 4] << 24) +((UInt64)buff[offset-3]<<16)+((UInt64)buff[offset-2]<<8)+ (UInt64)buff[offset - 1];
        }

        /// <summary>
        /// byte[2+] 转 string
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static string GetString(byte[] buff, ref int offset)
        {
            if (buff == null || offset>buff.Length-2)
            {
                return null;
            }
           // Reading the prefix already advances offset by 2. If the length is then rejected, the
           // method returns null with offset left just after the prefix.
           short length   = GetInt16(buff,ref offset);
           // The length must be non-negative and fit in the bytes remaining after the prefix. A
           // prefix of 0 gives an empty string, not null.
           if (length < 0 || length > buff.Length - offset)
           {
               return null;
           }
           char[] chars=new char[length];
           for (int i = 0, max = length; i < max; i++)
           {
               // Each byte becomes the char with the same code, the reverse of the truncation in
               // MemoryCopy(string).
               chars[i]= (char) buff[offset +i];
           }
            offset = offset + length;
            return new string(chars);
        }
    }
}
