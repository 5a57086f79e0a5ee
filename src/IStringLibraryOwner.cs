/// <summary>
/// An object whose texts are read from its own string library.
/// </summary>
public interface IStringLibraryOwner
{
    StringLibrary StringLibrary { get; }
}
