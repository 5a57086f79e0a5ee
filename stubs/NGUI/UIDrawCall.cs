// Stand-in for UIDrawCall (NGUI): one batch of a panel's widgets that share a material and
// texture. It owns the copy of the material that the batch draws with (dynamicMaterial), which
// callers set shader values on. Created and destroyed by UIPanel; nothing is rendered.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    /// <summary>
    /// The material the widgets asked for.
    /// </summary>
    internal Material baseMaterial { get; private set; }

    /// <summary>
    /// The texture the widgets draw, if any.
    /// </summary>
    internal Texture baseTexture { get; private set; }

    /// <summary>
    /// This draw call's own copy of the base material.
    /// </summary>
    public Material dynamicMaterial { get; private set; }

    internal static UIDrawCall Create(Material a_material, Texture a_texture)
    {
        GameObject go = new GameObject("_UIDrawCall [" + a_material.name + "]");
        UIDrawCall drawCall = go.AddComponent<UIDrawCall>();
        drawCall.baseMaterial = a_material;
        drawCall.baseTexture = a_texture;
        drawCall.dynamicMaterial = new Material(a_material);
        return drawCall;
    }
}
