// Stand-in for TweenPosition (NGUI): a tween of the transform's local position from `from` to `to`.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float a_factor, bool a_isFinished)
    {
        transform.localPosition = Vector3.Lerp(from, to, a_factor);
    }
}
