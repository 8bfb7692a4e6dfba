/*
 * Records whether the player has rated, stores that flag, and grants a one-time crystal reward
 * before running the rating callback.
 */
using XUtility;

namespace XMVC
{
    public class RatingVO
    {
        public static CustomerAction RateFunction;

        static RatingVO()
        {
            IsRating = XUtility.XPlayerPrefs.GetInt("IsRating", 0) == 0 ? false : true;
        }

        public static bool IsRating { get; private set; }

        public static void Rate()
        {
            // The flag is stored even when no callback is set, so the 100 crystals are granted
            // only if a callback exists on the first call.
            if (!IsRating)
            {
                IsRating = true;
                XUtility.XPlayerPrefs.SetInt("IsRating", 1);

                if (RateFunction != null)
                {
                    PlayerInfoProxy proxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
                    proxy.UpdateItem(TargetKind.Crystal, 100);
                    XPlayerPrefs.SaveAll();
                }
            }
            if (RateFunction != null)
            {
                RateFunction();
            }
        }
    }
}
