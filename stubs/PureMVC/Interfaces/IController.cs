// Stand-in for the PureMVC framework: maps notification names to command types.
using System;

namespace PureMVC.Interfaces
{
    public interface IController
    {
        void RegisterCommand(string notificationName, Type commandType);
    }
}
