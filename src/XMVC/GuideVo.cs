using System;
using System.Text;
using XUtility;

namespace XMVC
{
    public class GuideVo
    {
        public static int[] IsGuide;
        /// <summary>
        /// Progress is stored as comma-separated integers, for example "1,0,1". A stored list with
        /// more than 15 entries would overflow the array.
        /// </summary>
        static GuideVo()
        {
            IsGuide = new int[15];
            string result = XPlayerPrefs.GetString("IsGuide", "");
            if (string.IsNullOrEmpty(result))
                return;
            string[] arr = result.Split(new char[] { ',' });
            for (int i = 0; i < arr.Length; i++)
            {
                IsGuide[i] = Convert.ToInt32(arr[i]);
            }
        }

        /// <summary>
        /// All 15 slots are always written, including ones still at zero.
        /// </summary>
        public static void Save()
        {
            string result = "" + IsGuide[0];
            for (int i = 1; i < IsGuide.Length; i++)
            {
                result += "," + IsGuide[i];
            }
            XPlayerPrefs.SetString("IsGuide", result);
        }
    }
}
