/// <summary>
/// A singleton made once for the whole run from a global singleton prefab. HasInstance tells
/// whether one already exists, so a second is not made.
/// </summary>
public interface IGlobalSingleton
{
    bool HasInstance { get; }
}
