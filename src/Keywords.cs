// Helper class for handling game-specific stuff
public static class Keywords
{
  public static KeywordData GetData(Keyword a_keyword)
  {
    return null;
  }

  /// <summary>
  /// Yields each keyword that has data once, after its ancestors that haven't been seen yet
  /// (nearest parent first). Null, data-less and repeated keywords are skipped, and the shared list
  /// stops an ancestor from being yielded twice.
  /// </summary>
  public static System.Collections.Generic.IEnumerable<Keyword> GetDistinctKeywords(IKeywordOwner a_owner)
  {
    System.Collections.Generic.List<Keyword> m_keywordList = new System.Collections.Generic.List<Keyword>();

    foreach (Keyword keyword in a_owner.Keywords)
    {
      KeywordData keywordData = Keywords.GetData(keyword);
      if (((keyword != null) && (keywordData != null)) && !m_keywordList.Contains(keyword))
      {
        m_keywordList.Add(keyword);
        foreach (Keyword keyword2 in GetParentKeywords(keywordData))
        {
          if (!m_keywordList.Contains(keyword2))
          {
            m_keywordList.Add(keyword2);
            yield return keyword2;
          }

        }

        yield return keyword;
      }
    }
  }

  private static System.Collections.Generic.IEnumerable<Keyword> GetParentKeywords(KeywordData a_data)
  {
    // Recurses up the Parent chain. Each parent needs data from GetData, because the next level
    // reads Parent from it.
    if (a_data.Parent != null)
    {
      yield return a_data.Parent;

      foreach (Keyword keyword in GetParentKeywords(Keywords.GetData(a_data.Parent)))
      {
        yield return keyword;
      }
    }
  }
}
