namespace XDB
{
    /// <summary>
    /// Base of every config row: the ID column is the key a table is looked up by.
    /// </summary>
    public class DBVOBase
    {
        public int ID;
    }
}
