// Stand-in for the PureMVC framework: base of the named listeners registered with the view.
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class Mediator : Notifier, IMediator
    {
        protected string m_mediatorName;

        public Mediator(string mediatorName)
        {
            m_mediatorName = mediatorName;
        }

        public virtual string MediatorName
        {
            get
            {
                return m_mediatorName;
            }
        }

        public virtual IList<string> ListNotificationInterests()
        {
            return new List<string>();
        }

        public virtual void HandleNotification(INotification notification)
        {
        }

        public virtual void OnRegister()
        {
        }

        public virtual void OnRemove()
        {
        }
    }
}
