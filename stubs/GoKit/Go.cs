// Stand-in for Go (GoKit tween library): starts tweens and runs them. Like the library, it lives as
// a behaviour on a hidden object of its own, created on first use and kept across scene loads,
// whose Update advances every running tween by the frame's Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
    private static readonly List<GoTween> s_tweens = new List<GoTween>();
    private static Go s_instance;

    /// <summary>
    /// Starts a tween of the target's current values to the config's end values.
    /// </summary>
    public static GoTween to(object a_target, float a_duration, GoTweenConfig a_config)
    {
        EnsureInstance();
        GoTween tween = new GoTween(a_target, a_duration, a_config);
        s_tweens.Add(tween);
        return tween;
    }

    /// <summary>
    /// Destroys every tween of this target where it stands.
    /// </summary>
    public static void killAllTweensWithTarget(object a_target)
    {
        foreach (GoTween tween in s_tweens.ToArray())
        {
            if (ReferenceEquals(tween.target, a_target))
            {
                tween.destroy();
            }
        }
    }

    internal static void removeTween(AbstractGoTween a_tween)
    {
        s_tweens.Remove(a_tween as GoTween);
    }

    private static void EnsureInstance()
    {
        if (s_instance == null)
        {
            GameObject goObject = new GameObject("GoKit");
            DontDestroyOnLoad(goObject);
            s_instance = goObject.AddComponent<Go>();
        }
    }

    private void Update()
    {
        if (s_instance != this)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        foreach (GoTween tween in s_tweens.ToArray())
        {
            if (tween.isDestroyed)
            {
                continue;
            }
            if (tween.update(deltaTime) && tween.autoRemoveOnComplete)
            {
                s_tweens.Remove(tween);
            }
        }
    }
}
