/*
 * Record of one goods entry with owner, price and count.
 */
using XUtility;

namespace XMVC
{
    public class GoodsVO
    {
        public string Name;
        public string Id;
        public double Price;
        public int Num = 1;
        /// <summary>
        /// Recomputed on each read: Num 3 at Price 2.5 gives 7.5.
        /// </summary>
        public double TotalPrice
        {
            get
            {
                return Num * Price;
            }
        }
        public string PlayerId;
    }
}
