/*
 * Named data holder, with hooks called on registration and removal.
 */
namespace PureMVC.Interfaces
{
    public interface IProxy
    {
        string ProxyName { get;}
        object Data { get; set; }

        void OnRegister();
        void OnRemove();
    }
}
