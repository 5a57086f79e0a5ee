// Stand-in for UITexture (NGUI): a widget showing a texture with a material. It keeps the texture
// set on it; nothing is rendered.
using UnityEngine;

public class UITexture : UIWidget
{
    [SerializeField] private Texture m_texture;

    public Texture mainTexture
    {
        get { return m_texture; }
        set { m_texture = value; }
    }
}
