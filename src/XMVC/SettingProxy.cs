/*
 * Holds game settings in GameSettingVO. It loads them from player preferences when constructed.
 * Each setter updates the shared value, applies it to the core facade where relevant, and writes
 * it back to preferences at once.
 */
using PureMVC.Patterns;
using XDB;
using XSocket.MessageDefine;
using XUtility;

namespace XMVC
{
    public class SettingProxy : Proxy
    {

        public SettingProxy(string name)
            : base(name)
        {
            // Reading here means the settings are in place as soon as the proxy exists.
            Read();
        }

        public void OpenMusic(bool open)
        {
            GameSettingVO.MusicOpen = open;
            XApplication.GetInstance().CoreFacade.OpenMusic(open);
            XUtility.XPlayerPrefs.SetInt("Music", GameSettingVO.MusicOpen ? 1 : 0);
        }

        public void OpenSound(bool open)
        {
            GameSettingVO.SoundOpen = open;
            XApplication.GetInstance().CoreFacade.OpenSound(open);
            XUtility.XPlayerPrefs.SetInt("Sound", GameSettingVO.SoundOpen ? 1 : 0);
        }

        public void SetVolume(float val)
        {
            // Clamps the value to 0..1: 1.5 stores 1, and -0.2 stores 0.
            if (val < 0) val = 0;
            else if (val > 1) val = 1;
            GameSettingVO.Volume = val;
            XApplication.GetInstance().CoreFacade.SetVolume(val);
            XUtility.XPlayerPrefs.SetFloat("Volume", GameSettingVO.Volume);
        }

        public void SetLeftHand(bool left)
        {
            // Only stored; nothing else is told of the change.
            GameSettingVO.LeftHand = left;
            XUtility.XPlayerPrefs.SetInt("LeftHand", GameSettingVO.LeftHand ? 1 : 0);
        }

        /// <summary>
        /// Writes music, sound and volume from the shared values.
        /// </summary>
        void Save()
        {
            XUtility.XPlayerPrefs.SetInt("Music", GameSettingVO.MusicOpen ? 1 : 0);
            XUtility.XPlayerPrefs.SetInt("Sound", GameSettingVO.SoundOpen ? 1 : 0);
            XUtility.XPlayerPrefs.SetFloat("Volume", GameSettingVO.Volume);
        }

        void Read()
        {
            // Missing keys default to on; any stored value other than 1 reads as off.
            GameSettingVO.MusicOpen = XUtility.XPlayerPrefs.GetInt("Music", 1) == 1 ? true : false;
            GameSettingVO.SoundOpen = XUtility.XPlayerPrefs.GetInt("Sound", 1) == 1 ? true : false;
            GameSettingVO.LeftHand = XUtility.XPlayerPrefs.GetInt("LeftHand", 1) == 1 ? true : false;
            // Volume defaults to full, 1.
            GameSettingVO.Volume = XUtility.XPlayerPrefs.GetFloat("Volume", 1f);
        }

    }
}
