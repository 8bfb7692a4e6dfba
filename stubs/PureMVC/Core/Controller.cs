// Stand-in for the PureMVC framework: runs a new command of the registered type for each notification.
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace PureMVC.Core
{
    public class Controller : IController
    {
        private static IController m_instance;

        private IView m_view = View.Instance;
        private Dictionary<string, Type> m_commandMap = new Dictionary<string, Type>();

        protected Controller()
        {
        }

        public static IController Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new Controller();
                }
                return m_instance;
            }
        }

        public void RegisterCommand(string notificationName, Type commandType)
        {
            if (!m_commandMap.ContainsKey(notificationName))
            {
                m_view.RegisterObserver(notificationName, new Observer(ExecuteCommand, this));
            }
            m_commandMap[notificationName] = commandType;
        }

        private void ExecuteCommand(INotification notification)
        {
            Type commandType;
            if (!m_commandMap.TryGetValue(notification.Name, out commandType))
            {
                return;
            }
            // A type that does not implement ICommand throws InvalidCastException here, while
            // PureMVC's controller checks with "is ICommand" and skips it.
            ICommand command = (ICommand)Activator.CreateInstance(commandType);
            command.Execute(notification);
        }
    }
}
