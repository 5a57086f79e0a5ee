/*
 * An ITransition that never skips and always allows proceeding. Its waits poll the scaled
 * Time.time once per frame until the time has passed, and DelayedCallback then runs its action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CutsceneTransitionDummy : MonoBehaviour, ITransition
{
	public IEnumerator DelayedCallback(float a_time, Action a_action)
    {
        // Set the start time
        float _startTime = Time.time;
        while (Time.time - _startTime < a_time)
        {
            yield return null;
        }

        // When we finish invoke our action
        a_action();
    }

    public bool Skip { get { return false; } }
    public IEnumerator WaitForSeconds(float a_time)
    {
        float _startTime = Time.time;
        while (!Skip && Time.time - _startTime < a_time)
        {
            yield return null;
        }
    }

    public bool CanProceed
    {
        get
        {
            return true;
        }
    }
}
