// Stand-in for AbstractGoTween (GoKit tween library): what every tween has, its duration, whether
// Go drops it on completion, and destroy.
public abstract class AbstractGoTween
{
    private readonly float m_duration;

    protected AbstractGoTween(float a_duration)
    {
        m_duration = a_duration;
        autoRemoveOnComplete = true;
    }

    /// <summary>
    /// Seconds of one iteration.
    /// </summary>
    public float duration
    {
        get
        {
            return m_duration;
        }
    }

    /// <summary>
    /// When true (the default) a completed tween leaves Go; otherwise it stays, at rest on its end
    /// values, until destroyed.
    /// </summary>
    public bool autoRemoveOnComplete { get; set; }

    /// <summary>
    /// Stops the tween where it is and takes it out of Go.
    /// </summary>
    public void destroy()
    {
        isDestroyed = true;
        Go.removeTween(this);
    }

    internal bool isDestroyed { get; private set; }
}
