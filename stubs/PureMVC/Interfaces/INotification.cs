// Stand-in for the PureMVC framework: the message passed from notifiers to observers.
namespace PureMVC.Interfaces
{
    public interface INotification
    {
        string Name { get; }
        object Body { get; set; }
        string Type { get; set; }
    }
}
