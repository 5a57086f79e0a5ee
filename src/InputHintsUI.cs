using UnityEngine;

/// <summary>
/// An on-screen hint of which input to use. The hint enabled last is the active one;
/// StopActiveHint takes it off the screen.
/// </summary>
public class InputHintsUI : MonoBehaviour
{
    private static InputHintsUI s_activeHint;

    public static void StopActiveHint()
    {
        if (s_activeHint != null)
            s_activeHint.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        s_activeHint = this;
    }

    private void OnDisable()
    {
        if (s_activeHint == this)
            s_activeHint = null;
    }
}
