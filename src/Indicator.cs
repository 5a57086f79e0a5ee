using UnityEngine;

/// <summary>
/// The marker shown over a creature; its colour tints every renderer under it.
/// </summary>
public class Indicator : MonoBehaviour
{
    public Color Color
    {
        set
        {
            foreach (Renderer indicatorRenderer in GetComponentsInChildren<Renderer>(true))
                indicatorRenderer.material.color = value;
        }
    }
}
