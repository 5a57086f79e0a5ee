/// <summary>
/// A format parameter that is itself a text of a string library, given in the current language
/// when the text it goes into is formatted. Its own parameters are localised with its library.
/// </summary>
public class StringReaderParam
{
    private readonly IStringLibraryReader m_reader;
    private readonly StringLibrary m_library;
    private readonly object[] m_params;

    public StringReaderParam(IStringLibraryReader a_reader, StringLibrary a_library)
        : this(a_reader, a_library, null)
    {
    }

    public StringReaderParam(IStringLibraryReader a_reader, StringLibrary a_library, object[] a_params)
    {
        m_reader = a_reader;
        m_library = a_library;
        m_params = a_params;
    }

    /// <summary>
    /// The text of the reader, formatted with the parameters when there are any.
    /// </summary>
    public override string ToString()
    {
        string text = m_reader.GetValue(m_library);
        if (m_params == null || m_params.Length == 0)
        {
            return text;
        }

        return string.Format(text, LocalisationManager.LocaliseParameters(m_params, m_library));
    }
}
