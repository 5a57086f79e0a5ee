/// <summary>
/// Where a key was found: the entry and the library, possibly a nested one, that holds it.
/// </summary>
public class StringLibraryEntryInfo
{
    private readonly StringLibraryEntry m_entry;
    private readonly StringLibrary m_library;

    public StringLibraryEntryInfo(StringLibraryEntry a_entry, StringLibrary a_library)
    {
        m_entry = a_entry;
        m_library = a_library;
    }

    public StringLibraryEntry Entry
    {
        get { return m_entry; }
    }

    public StringLibrary Library
    {
        get { return m_library; }
    }
}
