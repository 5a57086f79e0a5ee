// Stand-in for UIAnchor (NGUI, with this game's screen-safe margin): only the shared screen-safe
// margin is used, a fraction of the screen's size kept clear at its edges. It starts at 0 (no
// margin); a run or a test may set it.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public static float GlobalScreenSafeOffset = 0f;
}
