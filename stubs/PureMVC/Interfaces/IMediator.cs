// Stand-in for the PureMVC framework: a named listener for a list of notifications.
using System.Collections.Generic;

namespace PureMVC.Interfaces
{
    public interface IMediator
    {
        string MediatorName { get; }
        IList<string> ListNotificationInterests();
        void HandleNotification(INotification notification);
        void OnRegister();
        void OnRemove();
    }
}
