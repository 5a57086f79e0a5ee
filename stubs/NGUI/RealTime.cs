// Stand-in for RealTime (NGUI): time that ignores the time scale, read from the engine's unscaled
// time.
using UnityEngine;

public static class RealTime
{
    public static float time
    {
        get { return Time.unscaledTime; }
    }

    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}
