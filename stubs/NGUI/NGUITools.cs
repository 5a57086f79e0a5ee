// Stand-in for NGUITools (NGUI): the helper that src/ calls, AdjustDepth, working on the engine's
// objects.
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// Moves a hierarchy up or down in draw order: when the GameObject carries a panel, every panel
    /// under it (inactive ones too) is shifted by a_adjustment; otherwise every widget under it is.
    /// </summary>
    public static void AdjustDepth(GameObject a_go, int a_adjustment)
    {
        if (a_go == null)
        {
            return;
        }

        if (a_go.GetComponent<UIPanel>() != null)
        {
            UIPanel[] panels = a_go.GetComponentsInChildren<UIPanel>(true);
            for (int i = 0; i < panels.Length; i++)
            {
                panels[i].depth += a_adjustment;
            }
            return;
        }

        UIWidget[] widgets = a_go.GetComponentsInChildren<UIWidget>(true);
        for (int i = 0; i < widgets.Length; i++)
        {
            widgets[i].depth += a_adjustment;
        }
    }
}
