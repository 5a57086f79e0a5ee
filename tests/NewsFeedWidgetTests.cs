using System.IO;
using System.Linq;
using Fentera.News;
using UnityEngine;
using Xunit;

/// <summary>
/// The start screen's news panel as its scene holds it (a table for the entries and an entry
/// label to copy into it), with the news of the desktop service: the feed file of the news bucket,
/// which the S3 stand-in keeps in the data folder, and the feed cached from it.
/// </summary>
public class NewsFeedWidgetTests
{
    private static string FeedPath
    {
        get { return Path.Combine(Application.persistentDataPath, "your-news-bucket", "NewsFeed", "STEAM", "News_" + NewsFeedLanguage.GetCodeForCurrentLanguage() + ".json"); }
    }

    /// <summary>
    /// The entries that the panel shows once the start screen has run a few frames.
    /// </summary>
    private static string[] ShowStartScreen()
    {
        TestEngine.Fresh();
        NewsFeedWidget widget = SceneLoader.Add<NewsFeedWidget>(SceneLoader.Root("NewsFeedWidget"));
        UITable table = SceneLoader.Add<UITable>(widget.gameObject, "Entries");
        SceneLoader.Set(widget, "m_entryPrefab", SceneLoader.Add<UILabel>(SceneLoader.Prefab("Entry")));
        SceneLoader.Set(widget, "m_table", table);
        SceneLoader.Load();
        EngineLoop.RunFrames(3);
        return table.GetComponentsInChildren<UILabel>().Select(a_label => a_label.text).ToArray();
    }

    [Fact]
    public void TheStartScreenShowsTheFeedFileItsCacheOnceTheFileIsGoneAndNothingWithoutEither()
    {
        TestEngine.Fresh();
        File.Delete(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
        Directory.CreateDirectory(Path.GetDirectoryName(FeedPath));
        File.Delete(FeedPath);
        Assert.Empty(ShowStartScreen());

        File.WriteAllText(FeedPath, "{ \"Entries\": [ { \"Title\": \"Patch 2\", \"Contents\": \"New cards\" }, { \"Title\": \"Sale\", \"Contents\": \"Half price\" } ], \"LanguageCode\": \""
            + NewsFeedLanguage.GetCodeForCurrentLanguage() + "\", \"Version\": 1 }");
        string[] entries = { "Patch 2\nNew cards", "Sale\nHalf price" };
        Assert.Equal(entries, ShowStartScreen());

        File.Delete(FeedPath);
        Assert.Equal(entries, ShowStartScreen());
    }
}
