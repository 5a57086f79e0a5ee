using System;

namespace Fentera.News
{
    /// <summary>
    /// Where the start screen's news comes from. GetNewsFeedAsync reports through one of the two
    /// events; IsOperationInProgress is true until it has.
    /// </summary>
    public interface INewsFeedService
    {
        Action<string> OnGetNewsFailedEvent { get; set; }

        Action<NewsFeed> OnGetNewsSucceededEvent { get; set; }

        bool IsOperationInProgress { get; }

        void GetNewsFeedAsync();
    }
}
