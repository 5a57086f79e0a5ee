// Stand-in for UISprite (NGUI): a widget showing a named sprite of an atlas. It keeps the sprite
// name set on it; nothing is rendered.
public class UISprite : UIWidget
{
    [UnityEngine.SerializeField] private string m_spriteName;

    public string spriteName
    {
        get { return m_spriteName; }
        set { m_spriteName = value; }
    }
}
