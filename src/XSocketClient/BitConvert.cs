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
            byte[] _b = new byte[1];
            _b[0] = (byte)(value ? 1 : 0);
            return _b;
        }

        public static byte[] ToBytes(short value)
        {
            byte[] _b = new byte[2];
            _b[1] = (byte)(value & 0xff);
            _b[0] = (byte)((value & 0xff00) >> 8);
            return _b;
        }

        public static byte[] ToBytes(int value)
        {
            byte[] _b = new byte[4];
            _b[3] = (byte)(value & 0xff);
            _b[2] = (byte)((value & 0xff00) >> 8);
            _b[1] = (byte)((value & 0xff0000) >> 16);
            _b[0] = (byte)((value & 0xff000000L) >> 24);
            return _b;
        }

        public static byte[] ToBytes(UInt64 value)
        {
            byte[] _b = new byte[8];
            _b[7] = (byte)(value & 0xffUL);
            _b[6] = (byte)((value & 0xff00UL) >> 8);
            _b[5] = (byte)((value & 0xff0000UL) >> 16);
            _b[4] = (byte)((value & 0xff000000UL) >> 24);
            _b[3] = (byte)((value & 0xff00000000UL) >> 32);
            _b[2] = (byte)((value & 0xff0000000000UL) >> 40);
            _b[1] = (byte)((value & 0xff000000000000UL) >> 48);
            _b[0] = (byte)((value & 0xff00000000000000UL) >> 56);
            return _b;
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
            if (buff == null || offset > buff.Length-2)
            {
                return 0;
            }
            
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
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            char[] val = value.ToCharArray();
            if (buff == null || offset > buff.Length - 2 - val.Length || val.Length < 1)
            {
                return 0;
            }
            offset += MemoryCopy((short)val.Length,ref buff,offset);
            for (int i = 0, max = val.Length; i < max; i++)
            {
                buff[offset + i] = (byte)val[i];
            }
            return 2 + val.Length;
        }

        /// <summary>
        /// 读取 byte
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static byte GetByte(byte[] buff, ref int offset)
        {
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
           short num   = GetInt16(buff,ref offset);
           if (num < 0 || num > buff.Length - offset)
           {
               return null;
           }
           char[] ret=new char[num];
           for (int i = 0, max = num; i < max; i++)
           {
               ret[i]= (char) buff[offset +i];
           }
            offset = offset + num;
            return new string(ret);
        }
    }
}
