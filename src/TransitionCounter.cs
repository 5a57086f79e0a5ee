/*
 * Reference-counts show requests for a shared transition: only the Show(true) that lifts the count
 * from zero plays the show, and only the Show(false) that brings it back to zero plays the hide.
 * Calls that change nothing return 0 seconds, the others the transition's duration.
 */
using UnityEngine;

public class TransitionCounter : MonoBehaviour
{
    [SerializeField] private Transition m_transition = null;

    private int m_referenceCount = 0;

    public float SetMenuShow()
    {
        return m_transition.SetMenuShow();
    }

    public float Show(bool a_tf)
    {
        float transitionDuration = 0f;
        if (a_tf)
        {
            if (m_referenceCount++ == 0)
            {
                transitionDuration = m_transition.SetAutoShow();
            }
        }
        else
        {
            if (--m_referenceCount == 0)
            {
                transitionDuration = m_transition.SetAutoHide(instant: false);
            }
        }
        return transitionDuration;
    }
}
