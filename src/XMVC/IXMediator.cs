/*
 * Lets a mediator refresh for a given key and optional parameter.
 */
using PureMVC.Patterns;

namespace XMVC
{
    public interface IXMediator
    {
        void RefreshMediator(string key, object param = null);
    }
}
