namespace XUtility
{
    // Callbacks of the game: no result, zero to three arguments.
    public delegate void CustomerAction();
    public delegate void CustomerAction<T>(T arg);
    public delegate void CustomerAction<T1, T2>(T1 arg1, T2 arg2);
    public delegate void CustomerAction<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
}
