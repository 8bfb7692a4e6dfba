// Stand-in for the PureMVC framework: a callback with the object it belongs to.
namespace PureMVC.Interfaces
{
    public interface IObserver
    {
        void NotifyObserver(INotification notification);
        bool CompareNotifyContext(object obj);
    }
}
