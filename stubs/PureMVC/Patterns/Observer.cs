// Stand-in for the PureMVC framework: calls a method of its context object with each notification.
using System;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class Observer : IObserver
    {
        private Action<INotification> m_notifyMethod;
        private object m_notifyContext;

        public Observer(Action<INotification> notifyMethod, object notifyContext)
        {
            m_notifyMethod = notifyMethod;
            m_notifyContext = notifyContext;
        }

        public void NotifyObserver(INotification notification)
        {
            m_notifyMethod(notification);
        }

        public bool CompareNotifyContext(object obj)
        {
            return ReferenceEquals(m_notifyContext, obj);
        }
    }
}
