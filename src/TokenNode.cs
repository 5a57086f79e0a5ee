/*
 * Plays named animations on a token prop and exposes its animation transform and node index.
 * PlayAnimationAndWait is meant to run as a coroutine: it starts the animation and then waits one
 * frame at a time until the helper reports completion.
 */
using UnityEngine;
using System.Collections;

public class TokenNode : AnimatedProp
{
    [SerializeField]
    private Transform m_AnimationTransform = null;
    public Transform AnimationTransform { get { return m_AnimationTransform; } }
    private int m_nodeIndex;
    public int NodeIndex { get { return m_nodeIndex; }
        set { m_nodeIndex = value; } }

    public IEnumerator PlayAnimationAndWait(string a_animationName, AnimatorEvents.AnimationEventDelegate a_onAnimationEvent = null)
    {
        AnimationMecanimHelper helper = PlayAnimation(a_animationName, a_onAnimationEvent);
        // The helper comes from PlayAnimation, and its Completed flag is polled once per frame.
        // The coroutine therefore ends on the frame after the flag is set.
        while (!helper.Completed)
            yield return null;
    }
}
