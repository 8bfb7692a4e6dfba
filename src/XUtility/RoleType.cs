namespace XUtility
{
    /// <summary>
    /// Kind of a RoleInit row (its Type column).
    /// </summary>
    public enum RoleType
    {
        Role = 0,
        Pet = 1,
    }
}
