// Stand-in for UIAtlas (NGUI): a sprite atlas. It keeps the replacement atlas set on it (a proxy
// atlas points at the atlas that it stands for).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [SerializeField] private UIAtlas m_replacement;

    public UIAtlas replacement
    {
        get { return m_replacement; }
        set { m_replacement = value; }
    }
}
