// Stand-in for GoTweenUtils (GoKit tween library): the easing function of each GoEaseType. Each
// takes (elapsed time t, start value b, change c, duration d) and gives the eased value.
using System;

public static class GoTweenUtils
{
    public static Func<float, float, float, float, float> easeFunctionForType(GoEaseType a_easeType)
    {
        switch (a_easeType)
        {
            case GoEaseType.SineInOut:
                return SineInOut;
            case GoEaseType.QuadIn:
                return QuadIn;
            case GoEaseType.QuadOut:
                return QuadOut;
            case GoEaseType.QuadInOut:
                return QuadInOut;
            case GoEaseType.CircOut:
                return CircOut;
            case GoEaseType.ExpoOut:
                return ExpoOut;
            case GoEaseType.BackOut:
                return BackOut;
            case GoEaseType.Punch:
                return Punch;
            case GoEaseType.ElasticPunch:
                return ElasticPunch;
            default:
                return Linear;
        }
    }

    private static float Linear(float t, float b, float c, float d)
    {
        return c * t / d + b;
    }

    private static float SineInOut(float t, float b, float c, float d)
    {
        return -c / 2f * ((float)Math.Cos(Math.PI * t / d) - 1f) + b;
    }

    private static float QuadIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t + b;
    }

    private static float QuadOut(float t, float b, float c, float d)
    {
        t /= d;
        return -c * t * (t - 2f) + b;
    }

    private static float QuadInOut(float t, float b, float c, float d)
    {
        t /= d / 2f;
        if (t < 1f)
        {
            return c / 2f * t * t + b;
        }
        t -= 1f;
        return -c / 2f * (t * (t - 2f) - 1f) + b;
    }

    private static float CircOut(float t, float b, float c, float d)
    {
        t = t / d - 1f;
        return c * (float)Math.Sqrt(Math.Max(0f, 1f - t * t)) + b;
    }

    private static float ExpoOut(float t, float b, float c, float d)
    {
        if (t >= d)
        {
            return b + c;
        }
        return c * (1f - (float)Math.Pow(2.0, -10.0 * t / d)) + b;
    }

    private static float BackOut(float t, float b, float c, float d)
    {
        const float overshoot = 1.70158f;
        t = t / d - 1f;
        return c * (t * t * ((overshoot + 1f) * t + overshoot) + 1f) + b;
    }

    /// <summary>
    /// Swings out towards b + c and back, with a quickly shrinking shake, ending at b.
    /// </summary>
    private static float Punch(float t, float b, float c, float d)
    {
        float progress = t / d;
        if (progress <= 0f || progress >= 1f)
        {
            return b;
        }
        const float period = 0.3f;
        return c * (float)(Math.Pow(2.0, -10.0 * progress) * Math.Sin(progress * 2.0 * Math.PI / period)) + b;
    }

    /// <summary>
    /// Springs out to b + c and swings back and forth about b with overshoots that shrink evenly
    /// to nothing, ending at b, so a looping tween runs on without a jump.
    /// </summary>
    private static float ElasticPunch(float t, float b, float c, float d)
    {
        float progress = t / d;
        if (progress <= 0f || progress >= 1f)
        {
            return b;
        }
        return c * (1f - progress) * (float)Math.Sin(3.0 * Math.PI * progress) + b;
    }
}
