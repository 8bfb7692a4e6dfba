using System;
using System.Collections;
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    /// <summary>
	/// A base <c>ICommand</c> implementation that executes other <c>ICommand</c>s.
	/// </summary>
	/// <remarks>
    /// <para>
    ///  A <c>MacroCommand</c> maintains an list of 
    ///  <c>ICommand</c> Class references called <i>SubCommands</i>.</para>
    ///  
    /// <para>
    /// When <c>execute</c> is called, the <c>MacroCommand</c> 
    /// instantiates and calls <c>execute</c> on each of its <i>SubCommands</i> turn.
    /// Each <i>SubCommand</i> will be passed a reference to the original
    /// <c>INotification</c> that was passed to the <c>MacroCommand</c>'s 
    /// <c>execute</c> method.</para>
    /// 
    /// <para>
    /// Unlike <c>SimpleCommand</c>, your subclass
    /// should not override <c>execute</c>, but instead, should 
    /// override the <c>initializeMacroCommand</c> method, 
    /// calling <c>addSubCommand</c> once for each <i>SubCommand</i>
    /// to be executed.</para>
	/// </remarks>
	/// <see cref="Controller"/>
    /// <see cref="SimpleCommand"/>	
    public class MacroCommand : Notifier, ICommand, INotifier
    {
        /// <summary>
        /// List of subcommands to execute. The subcommands within must
        /// derive from ICommand.
        /// </summary>
        private IList<Type> m_subCommands;

        /// <summary>
        /// <c>MacroCommand</c> constructor.
        /// <para>
        /// You should not need to define a constructor,
        /// instead, override the <c>initializeMacroCommand</c>
        /// method.</para>
        /// <para>
        /// If you <i>do</i> override the constructor, you
        /// <b>must</b> still call the base class constructor.</para>
        /// </summary>
        public MacroCommand()
            :base()
        {
            // The list must exist before InitializeMacroCommand runs, because overrides call
            // AddSubCommand from inside this base constructor, before the subclass constructor
            // body has run.
            m_subCommands = new List<Type>();
            this.InitializeMacroCommand();
        }
		
		/// <summary>
		/// Execute this <c>MacroCommand</c>'s sub-<c>ICommand</c>s.
		/// <para>
		/// The sub-<c>ICommand</c>s will be called in First In/First Out(FIFO)
		/// order.</para>
		/// </summary>
		/// <param name="notification">
		/// The <c>INotification</c> object to be passed to each 
		/// sub-<c>ICommand's</c> <c>Execute</c> method.</param>
        public virtual void Execute( INotification notification )
        {
            // Each sub-command is removed once it has run, so an instance runs its list only once;
            // a second Execute finds it empty and does nothing.
            while( m_subCommands.Count > 0 )
            {
				Type commandType = m_subCommands[0];
                // The type needs a public parameterless constructor or this throws. A type that
                // does not implement ICommand is still created, then skipped.
                object commandInstance = Activator.CreateInstance( commandType );
                if( commandInstance is ICommand )
                { 
                    ( commandInstance as ICommand ).Execute( notification );
                }
                // Removal comes after execution, so if a sub-command throws, its type stays at the
                // head and the rest are not run.
                m_subCommands.RemoveAt( 0 );
            }
        }
		
		/// <summary>
		/// Initialize the <c>MacroCommand</c>.
		/// <para>
		/// In your subclass, override this method to 
		/// initialize the <c>MacroCommand</c>'s <i>SubCommand</i>
		/// list with <see cref="System.Type">Type</see></para>
		/// 
		/// <para>
		/// Note that <c>SubCommand</c>s may be any 
		/// <c>ICommand</c> implementor, <c>MacroCommands</c> 
		/// or <c>SimpleCommands</c> are both acceptable.</para>
		/// </summary>
		/// <see cref="Controller"/>
		/// <see cref="SimpleCommand"/>			
        protected virtual void InitializeMacroCommand()
        {
        }

		/// <summary>
		/// Add a <i>SubCommand</i>.
		/// <para>
		/// The <i>SubCommands</i> will be called in First In/First Out(FIFO)
		/// order.</para>
		/// <para>
		/// <param name="commandType">
		/// <see cref="System.Type">Type</see>
		/// of the
		/// sub-<c>ICommand</c>s <c>execute</c> method.</param>
		protected void AddSubCommand(Type commandType)
        {
            // Null and duplicate types are accepted. A repeated type runs once per entry, and a
            // null type only fails when Execute reaches it.
            m_subCommands.Add(commandType);
        }
    }
}
