/// <summary>
/// An object whose texts may also come from string libraries other than its own.
/// </summary>
public interface IStringLibraryProxy
{
}
