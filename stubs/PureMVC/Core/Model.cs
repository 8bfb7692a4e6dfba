// Stand-in for the PureMVC framework: the process-wide store of named proxies.
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Core
{
    public class Model : IModel
    {
        private static IModel m_instance;

        private Dictionary<string, IProxy> m_proxyMap = new Dictionary<string, IProxy>();

        protected Model()
        {
        }

        public static IModel Instance
        {
            get
            {
                // No lock here; PureMVC locks so that concurrent first calls get one instance.
                if (m_instance == null)
                {
                    m_instance = new Model();
                }
                return m_instance;
            }
        }

        public void RegisterProxy(IProxy proxy)
        {
            m_proxyMap[proxy.ProxyName] = proxy;
            proxy.OnRegister();
        }

        public IProxy RetrieveProxy(string proxyName)
        {
            IProxy proxy;
            m_proxyMap.TryGetValue(proxyName, out proxy);
            return proxy;
        }
    }
}
