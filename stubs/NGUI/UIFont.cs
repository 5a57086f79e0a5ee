// Stand-in for UIFont (NGUI): a bitmap font with its material. It keeps the replacement font set
// on it; a font with a replacement reports the replacement's material, as NGUI's proxy fonts do.
using UnityEngine;

public class UIFont : MonoBehaviour
{
    [SerializeField] private Material m_material;
    [SerializeField] private UIFont m_replacement;

    public UIFont replacement
    {
        get { return m_replacement; }
        set { m_replacement = value; }
    }

    public Material material
    {
        get { return m_replacement != null ? m_replacement.material : m_material; }
    }
}
