// Stand-in for the PureMVC framework: a named message with an optional body and type.
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class Notification : INotification
    {
        private string m_name;

        public Notification(string name, object body = null, string type = null)
        {
            m_name = name;
            Body = body;
            Type = type;
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public object Body { get; set; }

        public string Type { get; set; }
    }
}
