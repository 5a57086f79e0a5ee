using Fentera.IOC;
using Fentera.News;
using UnityEngine;

/// <summary>
/// The start screen's news panel: asks the news service of this platform for the feed and shows
/// each of its entries, its title over its contents. When there is no feed it shows nothing.
/// </summary>
public class NewsFeedWidget : MonoBehaviour
{
    /// <summary>
    /// An entry's label; the table gets a copy for each entry.
    /// </summary>
    [SerializeField] private UILabel m_entryPrefab;
    [SerializeField] private UITable m_table;

    private void Start()
    {
        INewsFeedService service = DependencyResolver.Resolve<INewsFeedService>();
        service.OnGetNewsSucceededEvent = ShowFeed;
        service.GetNewsFeedAsync();
    }

    private void ShowFeed(NewsFeed a_feed)
    {
        foreach (NewsFeedEntry entry in a_feed.Entries)
        {
            UILabel label = Instantiate(m_entryPrefab, m_table.transform);
            label.text = entry.Title + "\n" + entry.Contents;
        }
        m_table.Reposition();
    }
}
