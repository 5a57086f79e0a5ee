using System.Collections;

/// <summary>
/// A scripted sequence that others pace themselves by: its waits end early once it is skipped, and
/// CanProceed holds the flow back while it is not ready to go on.
/// </summary>
public interface ITransition
{
    bool Skip { get; }

    bool CanProceed { get; }

    IEnumerator WaitForSeconds(float a_time);
}
