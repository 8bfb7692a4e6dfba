using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
	/// <summary>
	/// A base <c>IProxy</c> implementation.
	/// </summary>
	/// <remarks>
	/// <para>
	/// In PureMVC, <c>Proxy</c> classes are used to manage parts of the 
	/// application's data model.</para>
	/// 
	/// <para>
	/// A <c>Proxy</c> might simply manage a reference to a local data object,
	/// in which case interacting with it might involve setting and
	/// getting of its data in synchronous fashion.</para>
	/// 
	/// <para>
	/// <c>Proxy</c> classes are also used to encapsulate the application's 
	/// interaction with remote services to save or retrieve data, in which case,
	/// we adopt an asynchronous idiom; setting data (or calling a method) on the
	/// <c>Proxy</c> and listening for a <c>Notification</c> to be sent 
	/// when the <c>Proxy</c> has retrieved the data from the service.
	/// </para>
	/// </remarks>
	/// <see cref="Mediator">Mediator</see>
	public class Proxy : Notifier, IProxy
	{
		/// <summary>
		/// The default <c>Proxy</c> name.
		/// </summary>
		public static string NAME = "Proxy";
		
		/// <summary>
		/// The name of this <c>Proxy</c> instance
		/// </summary>
		protected string m_proxyName;
		/// <summary>
		/// The data managed by this <c>Proxy</c>.
		/// </summary>		
		protected object m_data;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Proxy() : this(NAME, null)
		{}
		/// <summary>
		/// Constructor.
		/// </summary>
		public Proxy(string proxyName) : this(proxyName, null)
		{}
		/// <summary>
		/// Constructor.
		/// </summary>
		public Proxy(string proxyName, object data)
		{
			// A null name falls back to NAME, which is a writable static. Proxies built without a
			// name share that value, and changing NAME alters the default only for proxies built
			// afterwards.
			m_proxyName = (proxyName != null) ? proxyName : NAME;
			if (data != null)
			{
				m_data = data;
			}
		}
		
		/// <summary>
		/// Called by the Model when the <c>Proxy</c> is registered
		/// </summary>
		public virtual void OnRegister()
		{
		}
		
		/// <summary>
		/// Called by the Model when the <c>Proxy</c> is removed.
		/// </summary>
		public virtual void OnRemove()
		{
		}
		
		/// <summary>
		/// Get the name of the <c>Proxy</c> instance.
		/// </summary>
	    public virtual string ProxyName 
	    {
	    	// The name is fixed at construction; there is no setter.
	    	get
	    	{
	    		return m_proxyName;
	    	}
	    }
		
        /// <summary>
        /// Get or set the data object
        /// </summary>
        virtual public object Data 
        {
            // Setting Data sends no notification and accepts null; anything depending on the value
            // has to be told separately.
            set 
            {
                m_data = value;
            }
            get 
            {
                return m_data;
            }
        }
	}
}
