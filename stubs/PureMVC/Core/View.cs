// Stand-in for the PureMVC framework: the process-wide list of observers and mediators.
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace PureMVC.Core
{
    public class View : IView
    {
        private static IView m_instance;

        private Dictionary<string, List<IObserver>> m_observerMap = new Dictionary<string, List<IObserver>>();
        private Dictionary<string, IMediator> m_mediatorMap = new Dictionary<string, IMediator>();

        protected View()
        {
        }

        public static IView Instance
        {
            get
            {
                // No lock here; PureMVC locks so that concurrent first calls get one instance.
                if (m_instance == null)
                {
                    m_instance = new View();
                }
                return m_instance;
            }
        }

        public void RegisterObserver(string notificationName, IObserver observer)
        {
            List<IObserver> observers;
            if (!m_observerMap.TryGetValue(notificationName, out observers))
            {
                observers = new List<IObserver>();
                m_observerMap.Add(notificationName, observers);
            }
            observers.Add(observer);
        }

        public void NotifyObservers(INotification notification)
        {
            List<IObserver> observers;
            if (!m_observerMap.TryGetValue(notification.Name, out observers))
            {
                return;
            }
            // A copy, so observers added or removed while notifying do not disturb this pass.
            foreach (IObserver observer in observers.ToArray())
            {
                observer.NotifyObserver(notification);
            }
        }

        public void RegisterMediator(IMediator mediator)
        {
            if (m_mediatorMap.ContainsKey(mediator.MediatorName))
            {
                return;
            }
            m_mediatorMap.Add(mediator.MediatorName, mediator);
            foreach (string interest in mediator.ListNotificationInterests())
            {
                RegisterObserver(interest, new Observer(mediator.HandleNotification, mediator));
            }
            mediator.OnRegister();
        }

        public IMediator RemoveMediator(string mediatorName)
        {
            IMediator mediator;
            if (!m_mediatorMap.TryGetValue(mediatorName, out mediator))
            {
                return null;
            }
            foreach (string interest in mediator.ListNotificationInterests())
            {
                List<IObserver> observers;
                if (m_observerMap.TryGetValue(interest, out observers))
                {
                    observers.RemoveAll(observer => observer.CompareNotifyContext(mediator));
                    if (observers.Count == 0)
                    {
                        m_observerMap.Remove(interest);
                    }
                }
            }
            m_mediatorMap.Remove(mediatorName);
            mediator.OnRemove();
            return mediator;
        }
    }
}
