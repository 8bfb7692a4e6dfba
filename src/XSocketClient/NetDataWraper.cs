/*
 * Expands an IDataWraper's serialized bytes into a caller's buffer, where each byte becomes a
 * three-byte group: 3, then 1, then the byte itself.
 */
using System;
using XUtility;

namespace XSocketClient
{
   

    public class NetDataWraper
    {
        public NetDataWraper()
        {
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="data"></param>
        /// <param name="buf"></param>
        /// <returns></returns>
        public static int Serialization(IDataWraper data, ref byte[] buf)
        {
            if (data == null)
            {
                return 0;
            }
            CustomerArray<byte> bytes = data.Serialization();
            // Nothing is written for a null result or a zero Length.
            if (bytes == null || bytes.Length < 1)
            {
                return 0;
            }
            int count = 0;
            // buf is indexed without bounds checks and must hold three times bytes.Length; 18
            // serialized bytes need 54.
            for (int i = 0, max = bytes.Length; i < max; i++)
            {
                // Every element of a CustomerArray<byte> is a byte, so this test passes for each
                // of them.
                if (bytes[i].GetType() == typeof (byte))
                {//byte 类型数据
                    buf[count] = 3;
                    buf[count + 1] = 1;
                    buf[count + 2] = Convert.ToByte(bytes[i]);
                    count += 3;
                }
            }

           return count;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        public static IDataWraper Deserialization(byte[] buf)
        {
            return null;
        }

    }
}
