// Stand-in for the PureMVC framework: the single entry point to model, view and controller.
using System;

namespace PureMVC.Interfaces
{
    public interface IFacade : INotifier
    {
        void RegisterProxy(IProxy proxy);
        IProxy RetrieveProxy(string proxyName);
        void RegisterCommand(string notificationName, Type commandType);
        void RegisterMediator(IMediator mediator);
        IMediator RemoveMediator(string mediatorName);
    }
}
