/*
 * Holds the sign-in state from the server and a shared table of eight daily rewards, built once by
 * the static constructor.
 */
namespace XMVC
{
    public class SiginInfoVO
    {
        public static readonly ItemVO[] GiftDB;
        static SiginInfoVO()
        {
            GiftDB = new ItemVO[]{
                new ItemVO{ ID = TargetKind.Coin, Count = 5555},
                new ItemVO{ ID = TargetKind.Soul1, Count = 88},
                new ItemVO{ ID = TargetKind.Crystal, Count = 888},
                new ItemVO{ ID = TargetKind.ReviveCrystal, Count = 888},
                new ItemVO{ ID = TargetKind.Soul2, Count = 5},
                new ItemVO{ ID = TargetKind.Coin, Count = 20000},
                new ItemVO{ ID = TargetKind.Soul1, Count = 200},
                new ItemVO{ ID = TargetKind.Soul2, Count = 10}
            };
        }
        public int Count;
        public bool IsCanSigin;
        /// <summary>
        /// Every instance refers to the same static array, so changing an element changes it for
        /// all of them.
        /// </summary>
        public ItemVO[] Gifts = GiftDB;
        public SiginInfoVO()
        {
        }
    }
}
