/// <summary>
/// Anything that names a text by key and reads that text from a string library in the current
/// language.
/// </summary>
public interface IStringLibraryReader
{
    string Key { get; }

    /// <summary>
    /// False when no key is set, so there is nothing to read.
    /// </summary>
    bool HasKey { get; }

    string GetValue(StringLibrary a_library);
}
