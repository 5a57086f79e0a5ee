using System;
using UnityEngine;

namespace Fentera.News
{
	// Stub - fallback in case some weird thing happens where we cant find news that is also default
	[global::Fentera.IOC.DependencyService(typeof(INewsFeedService))]
	public class NullNewsFeedService : INewsFeedService
	{
		#region INewsFeedService implementation

		public Action<string> OnGetNewsFailedEvent { get; set; }
		public Action<NewsFeed> OnGetNewsSucceededEvent { get; set; }

		public bool IsOperationInProgress { get; private set; }

		/// <summary>
		/// The busy flag is never set, so each call reports the failure again.
		/// </summary>
		public void GetNewsFeedAsync()
		{
			if (OnGetNewsFailedEvent != null)
			{
				OnGetNewsFailedEvent.Invoke("News not available on this platform");
			}	
		}

		#endregion
	}
}
