// Stand-in for the PureMVC framework: the named proxies of the application.
namespace PureMVC.Interfaces
{
    public interface IModel
    {
        void RegisterProxy(IProxy proxy);
        IProxy RetrieveProxy(string proxyName);
    }
}
