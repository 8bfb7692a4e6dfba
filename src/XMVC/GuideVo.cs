/*
 * Keeps fifteen integer flags in a static array, loaded from player preferences on first use and
 * written back as one comma-separated string by Save.
 */
using System;
using System.Text;
using XUtility;

namespace XMVC
{
    public class GuideVo
    {
        public static int[] IsGuide;
        static GuideVo()
        {
            IsGuide = new int[15];
            string saved = XPlayerPrefs.GetString("IsGuide", "");
            // With no saved entry, all flags stay at zero.
            if (string.IsNullOrEmpty(saved))
                return;
            string[] values = saved.Split(new char[] { ',' });
            for (int i = 0; i < values.Length; i++)
            {
                IsGuide[i] = Convert.ToInt32(values[i]);
            }
        }

        public static void Save()
        {
            // Flags 1, 0, 2 and so on produce "1,0,2,...".
            string result = "" + IsGuide[0];
            for (int i = 1; i < IsGuide.Length; i++)
            {
                result += "," + IsGuide[i];
            }
            XPlayerPrefs.SetString("IsGuide", result);
        }
    }
}
