/*
 * Singleton that fans PureMVC notifications out to UI mediators. The first Register call for an
 * event name subscribes one PureMVC observer for that name. NotifyToMediator then passes each
 * notification's name and body to every mediator listed under it, in registration order.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using XUtility;

namespace XMVC
{
	/// <summary>
	/// UI中介者.
	/// </summary>
	public class XMediator : Mediator
	{
		private static XMediator instance;
		private Dictionary<string, List<IXMediator>> observer;

		private LogWraper log;

		public XMediator() : base("XMediator")
		{
			observer = new Dictionary<string, List<IXMediator>>();
			log = LogWraper.GetLog<XMediator>();
		}
		static XMediator()
		{
			// Runs before the first access, so Instance is never null.
			instance = new XMediator();
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static XMediator Instance
		{
			get
			{
				return instance;
			}
		}
		
		/// <summary>
		/// 注册UI中介者
		/// </summary>
		public void Register(IXMediator mediator, string eventName)
		{
			if (mediator == null || string.IsNullOrEmpty(eventName))
			{
				return;
			}
			if (!observer.ContainsKey(eventName))
			{
				observer.Add(eventName, new List<IXMediator>());
				// Registered once per name, so each notification reaches each listed mediator
				// once; registering the same mediator twice results in two calls.
				PureMVC.Core.View.Instance.RegisterObserver(eventName,	new Observer(NotifyToMediator, this));
			}
			observer[eventName].Add(mediator);
		}
		
		/// <summary>
		/// 查询监听事件UI中介者
		/// </summary>
		/// <returns>The retrieve.</returns>
		/// <param name="eventName">Event name.</param>
		public List<IXMediator> Retrieve(string eventName)
		{
			if (string.IsNullOrEmpty(eventName) || !observer.ContainsKey(eventName))
			{
				return null;
			}
			return observer[eventName];
		}

		/// <summary>
		/// 通知事件到中介者
		/// </summary>
		public void NotifyToMediator(INotification notification)
		{
			if (notification == null)
			{
				return;
			}
			List<IXMediator> mediators = null;
			mediators = Retrieve(notification.Name);
			if (mediators != null)
			{
				// iMax is taken before the loop, so mediators added during dispatch are not called
				// this time.
				for (int i = 0, iMax = mediators.Count; i < iMax; i++)
				{
					mediators[i].RefreshMediator(notification.Name, notification.Body);
				} 
			}
		}
	}
}
