/*
 * Plain holder of an ID, a count and a float timer.
 */
namespace XMVC
{
    public class SymbolVo
    {
        public int ID;
        public int Count;
        public float Timer;
    }
}
