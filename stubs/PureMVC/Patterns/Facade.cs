// Stand-in for the PureMVC framework: the singleton facade over the shared model, view and controller.
using System;
using PureMVC.Core;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class Facade : IFacade
    {
        protected static IFacade m_instance;

        protected IModel m_model;
        protected IView m_view;
        protected IController m_controller;

        /// <summary>
        /// The instance is published before the parts are built, so proxies and commands created
        /// while a subclass initializes already find this facade through Instance.
        /// </summary>
        protected Facade()
        {
            m_instance = this;
            InitializeFacade();
        }

        public static IFacade Instance
        {
            get
            {
                // No lock here; PureMVC locks so that concurrent first calls get one instance.
                if (m_instance == null)
                {
                    new Facade();
                }
                return m_instance;
            }
        }

        public static IFacade GetInstance()
        {
            return Instance;
        }

        protected virtual void InitializeFacade()
        {
            InitializeModel();
            InitializeController();
            InitializeView();
        }

        protected virtual void InitializeModel()
        {
            if (m_model == null)
            {
                m_model = Model.Instance;
            }
        }

        protected virtual void InitializeController()
        {
            if (m_controller == null)
            {
                m_controller = Controller.Instance;
            }
        }

        protected virtual void InitializeView()
        {
            if (m_view == null)
            {
                m_view = View.Instance;
            }
        }

        public void RegisterProxy(IProxy proxy)
        {
            m_model.RegisterProxy(proxy);
        }

        public IProxy RetrieveProxy(string proxyName)
        {
            return m_model.RetrieveProxy(proxyName);
        }

        public void RegisterCommand(string notificationName, Type commandType)
        {
            m_controller.RegisterCommand(notificationName, commandType);
        }

        public void RegisterMediator(IMediator mediator)
        {
            m_view.RegisterMediator(mediator);
        }

        public IMediator RemoveMediator(string mediatorName)
        {
            return m_view.RemoveMediator(mediatorName);
        }

        public void SendNotification(string notificationName)
        {
            SendNotification(notificationName, null, null);
        }

        public void SendNotification(string notificationName, object body)
        {
            SendNotification(notificationName, body, null);
        }

        public void SendNotification(string notificationName, object body, string type)
        {
            m_view.NotifyObservers(new Notification(notificationName, body, type));
        }
    }
}
