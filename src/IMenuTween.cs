/// <summary>
/// A piece of interface that animates in and out.
/// </summary>
public interface IMenuTween
{
    void Show();

    void Hide();

    /// <summary>
    /// Hides at once, without animating.
    /// </summary>
    void SnapHide();
}
