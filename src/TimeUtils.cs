/*
 * A coroutine that waits a_seconds of Game.RealTime, polling once per frame. A value of zero or
 * less returns without yielding.
 */
using UnityEngine;
using System.Collections;

public class TimeUtils : MonoBehaviour
{
    public static IEnumerator WaitTimeScaleIndependant(float a_seconds)
    {
        float start = Game.RealTime;
        while (Game.RealTime - start < a_seconds)
        {
            yield return null;
        }
    }
}
