using System.Collections;
using UnityEngine;

/// <summary>
/// Intro transition class.
/// Inherit from this to handle skipping the intro.
/// </summary>
public abstract class IntroCutscene : MonoBehaviour, ITransition
{
    #region Coroutines

    /// <summary>
    /// Called before the UI loads.
    /// </summary>
    public virtual IEnumerator PreIntro()
    {
        // By default each stage waits one frame and does nothing else.
        yield return null;
    }

    /// <summary>
    /// Called after the UI has been set up.
    /// </summary>
    public virtual IEnumerator Play()
    {
        yield return null;
    }

    /// <summary>
    /// Called after the intro has finished.
    /// </summary>
    public virtual IEnumerator PostIntro()
    {
        yield return null;
    }

    #endregion

    #region ITransition

    public bool Skip
    {
        // The base cutscene never reports a skip and always lets the transition proceed.
        get { return false; }
    }

    public bool CanProceed
    {
        get { return true; }
    }

    public IEnumerator WaitForSeconds(float a_time)
    {
        // Uses scaled time. A time of zero or less ends without yielding.
        float startTime = Time.time;
        while (Time.time - startTime < a_time)
        {
            yield return null;
        }
    }

    #endregion
}
