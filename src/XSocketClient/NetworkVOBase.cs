/*
 * Base class for every network message. It writes and reads an 18-byte big-endian header of MsgID
 * (2), MsgType (2), MsgSeq (4), SourceType (1), DestType (1), player id (4) and RoomID (4), in the
 * same order both ways. Subclasses call the base methods first and continue at the returned length
 * or offset. GetVO builds a subclass and fills it from a received body.
 */
namespace XSocketClient
{
    /// <summary>
    /// 服务器传输对象
    /// </summary>
	public class NetworkVOBase : IDataWraper
    {
        public short MsgID;
        public short MsgType;
        public int MsgSeq;
        public byte SourceType;
        public byte DestType;
        public int RoomID;

        /// <summary>
        /// 构造消息VO
        /// </summary>
        public NetworkVOBase()
        {
            MsgType = GlobalConstantNet.MsgRequest;
            MsgSeq = 111;
            SourceType = 0;
            DestType = 4;
        }

        /// <summary>
        /// Static and shared by all messages: every Serialization writes it, and every
        /// Deserialization overwrites it from the header it reads.
        /// </summary>
        public static int PlayerID = 0;

       
        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns>字节包</returns>
        public virtual CustomerArray<byte> Serialization()
        {
            CustomerArray<byte> validValues = new CustomerArray<byte>();
            // Sets the write limit high enough for the header, since BitConvert writes nothing
            // past Length.
            validValues.Length = 1024;
            int len = 0;
            len += BitConvert.MemoryCopy(MsgID, ref validValues, len);
            len += BitConvert.MemoryCopy(MsgType, ref validValues, len);
            len += BitConvert.MemoryCopy(MsgSeq, ref validValues, len);
            len += BitConvert.MemoryCopy(SourceType, ref validValues, len);
            len += BitConvert.MemoryCopy(DestType, ref validValues, len);
            len += BitConvert.MemoryCopy(PlayerID, ref validValues, len);
            len += BitConvert.MemoryCopy(RoomID, ref validValues, len);

            // Trims Length to the 18 bytes written, which subclasses use as their starting offset.
            validValues.Length = len;
            return validValues;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="val"></param>
        /// <returns>读取的字节数</returns>
        public virtual int Deserialization(byte[] val, int offset)
        {
            if (val == null)
                return 0;

            // Past the end of a short buffer each read returns 0 without advancing, so missing
            // header fields come out as 0.
            MsgID = BitConvert.GetInt16(val, ref offset);
            MsgType = BitConvert.GetInt16(val, ref offset);
            MsgSeq = BitConvert.GetInt32(val, ref offset);
            SourceType = BitConvert.GetByte(val, ref offset);
            DestType = BitConvert.GetByte(val, ref offset);
            PlayerID = BitConvert.GetInt32(val, ref offset);
            RoomID = BitConvert.GetInt32(val, ref offset);

            return offset;
        }

        /// <summary>
        /// 由反序列化的改进，直接从流中获得指定的消息类
        /// </summary>
        /// <returns>The V.</returns>
        /// <param name="val">Value.</param>
        /// <param name="offset">Offset.</param>
        public static T GetVO<T>(byte[] val, int offset)
                where T : NetworkVOBase, new()
        {
            T t = new T();
            // The offset returned by Deserialization is dropped, so callers get only the filled
            // object.
            t.Deserialization(val, offset);
            return t;
        }

    }
}
