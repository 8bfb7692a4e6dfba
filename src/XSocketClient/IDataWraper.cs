namespace XSocketClient
{
    /// <summary>
    /// 数据
    /// </summary>
    public interface IDataWraper
    {
        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns>序列化后的数据</returns>
        CustomerArray<byte> Serialization();
        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="val">序列化数据</param>
        int Deserialization(byte[] val, int offset);
    }
}
