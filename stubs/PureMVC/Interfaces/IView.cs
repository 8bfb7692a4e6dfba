// Stand-in for the PureMVC framework: the observers and mediators notifications are sent to.
namespace PureMVC.Interfaces
{
    public interface IView
    {
        void RegisterObserver(string notificationName, IObserver observer);
        void NotifyObservers(INotification notification);
        void RegisterMediator(IMediator mediator);
        IMediator RemoveMediator(string mediatorName);
    }
}
