using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
	/// <summary>
	/// A base <c>INotifier</c> implementation.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <c>MacroCommand</c>, <c>SimpleCommand</c>, and <c>Mediator</c>
	/// are subclassed from <c>Notifier</c> due to their common need to send
	/// <c>Notifications</c>.</para>
	/// 
	/// <para>
	/// <c>Notifier</c> implements a send <c>Notification</c>
	/// method which is a convenience method to 
	/// retrieve the <i>Singleton</i> <c>Facade</c> and send the 
	/// <c>Notification</c>.</para>
	/// 
	/// <para>
	/// Simple Commands do not need to be multitons because they are
	/// <c>execute</c> handlers and do not need to store any state
	/// between subsequent executions.</para>
	/// </remarks>
	/// <see cref="MacroCommand"/>
	/// <see cref="SimpleCommand"/>
	/// <see cref="Mediator"/>
	/// <see cref="Proxy"/>
	public class Notifier : INotifier
	{	
		/// <summary>
		/// Local reference to the <c>Facade</c>.
		/// </summary>
		private IFacade m_facade = PureMVC.Patterns.Facade.Instance;
		/// <summary>
		/// Convenience method to send a <c>Notification</c>.
		/// </summary>
		public virtual void SendNotification( string notificationName )
	    {       
	        // Every send goes through the facade read from Facade.Instance when this object was
	        // constructed; a facade made the singleton later is not seen here.
	        m_facade.SendNotification( notificationName );
	    }
		
		/// <summary>
		/// Convenience method to send a <c>Notification</c>.
		/// </summary>		
	    public virtual void SendNotification( string notificationName, object body ) 
	    {
	        m_facade.SendNotification( notificationName, body );
	    }
		
		/// <summary>
		/// Convenience method to send a <c>Notification</c>.
		/// </summary>		
	    public virtual void SendNotification( string notificationName, object body, string type)
	    {
	        m_facade.SendNotification( notificationName, body, type );
	    }

		/// <summary>
		/// Return the instance of the <c>Facade</c>.
		/// </summary>
	    protected IFacade Facade
	    {
	    	// Subclasses get the same captured instance, not a fresh lookup of the singleton.
	    	get
	    	{
	    		return m_facade;
	    	}
	    }

	}
}
