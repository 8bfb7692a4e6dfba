/*
 * Routes settings notifications by name to the settings proxy, passing the notification body as
 * the new value.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace XMVC
{
    public class SettingCommand : Notifier, ICommand
    {
        #region ICommand 成员
        public void Execute(INotification notification)
        {
            // The proxy is fetched again on every execution.
            SettingProxy settingProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxySetting) as SettingProxy;
            // Unboxing casts need the exact type: Volume must carry a boxed float and the others a
            // bool, or an InvalidCastException is thrown.
            switch(notification.Name)
            {
                case "CommandSettingMusic":
                    settingProxy.OpenMusic((bool)notification.Body);
                    break;
                case "CommandSettingSound":
                    settingProxy.OpenSound((bool)notification.Body);
                    break;
                case "CommandSettingVolume":
                    settingProxy.SetVolume((float)notification.Body);
                    break;
                case "CommandSettingLeftHand":
                    settingProxy.SetLeftHand((bool)notification.Body);
                    break;



                // Names not listed here are ignored.
                default:
                    break;
            }
        }
        #endregion
    }
}
