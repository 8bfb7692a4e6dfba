// Stand-in for the PureMVC framework: base of the named listeners registered with the view.
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class Mediator : Notifier, IMediator
    {
        protected string m_mediatorName;
        protected object m_viewComponent;

        public Mediator(string mediatorName, object viewComponent = null)
        {
            m_mediatorName = mediatorName;
            m_viewComponent = viewComponent;
        }

        public virtual string MediatorName
        {
            get
            {
                return m_mediatorName;
            }
        }

        public virtual object ViewComponent
        {
            get
            {
                return m_viewComponent;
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
