/*
 * Contract for commands, each run with its triggering notification.
 */
using PureMVC.Interfaces;

namespace PureMVC.Interfaces
{
    public interface ICommand
    {
        void Execute(INotification notification);
    }
}
