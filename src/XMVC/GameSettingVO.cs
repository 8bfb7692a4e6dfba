using UnityEngine;
using XUtility;
using XDB;

namespace XMVC
{/// <summary>
   /// MusicOpen　－音乐开关
   /// SoundOpen   －－声音开关
   /// Volume  －－－音量大小
   /// LeftHand    －－－左右手
   /// </summary>
    public class GameSettingVO
    {
        /// <summary>
        /// These are static, so one set of settings is shared everywhere; every flag starts true
        /// and Volume starts at 1.
        /// </summary>
        public static bool MusicOpen         = true;
        public static bool SoundOpen         = true;
        public static float Volume             = 1;
        public static bool LeftHand             = true;
    }
}
