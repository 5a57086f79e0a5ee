/// <summary>
/// A scene an encounter loads ahead of being played.
/// </summary>
public interface IPreloadScene
{
}
