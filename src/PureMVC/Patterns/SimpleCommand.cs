using PureMVC.Interfaces;

namespace PureMVC.Patterns {
    /// <summary>
	/// A base <c>ICommand</c> implementation.
	/// </summary>
	/// <remarks>
    /// <para>Your subclass should override the <code>execute</code> method where
    /// your business logic will handle the <c>INotification</c>.</para>
    /// </remarks>
	/// <see cref="MacroCommand"/>
	/// <see cref="Controller"/>	
    public class SimpleCommand : Notifier, ICommand {


		/// <summary>
        /// Fulfill the use-case initiated by the given <c>INotification</c>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// In the Command Pattern, an application use-case typically
        /// begins with some user action, which results in an 
        /// <c>INotification</c> being broadcast, which is 
        /// handled by business logic in the <c>execute</c> method of an
        /// <c>ICommand</c>.
        /// </para>
        /// <para>
        /// In your subclass, override this method to interact with the
        /// <c>IModel</c> and perform the actions necessary to handle 
        /// the use-case.</para>
        /// <para>
        /// Because the <c>Controller</c> constructs the <c>ICommand</c> and
        /// calls it's <c>execute</c> method, you can hold references to
        /// <c>Proxy</c> and <c>Mediator</c> classes, query Proxies, pass data to
        /// Proxies, send <c>INotifications</c>, and perform any other actions your
        /// use-case requires directly in this method.</para>
        /// </remarks>
        /// <see cref="Notifier">Notifier</see>
        /// <see cref="MacroCommand">MacroCommand</see>		
        public virtual void Execute( PureMVC.Interfaces.INotification notification )
        {
        }
    }
}
