// Stand-in for UILabel (NGUI): a widget showing text. It keeps the text set on it (null becomes
// empty, as in NGUI); nothing is rendered.
public class UILabel : UIWidget
{
    [UnityEngine.SerializeField] private string m_text = string.Empty;

    public string text
    {
        get { return m_text; }
        set { m_text = value ?? string.Empty; }
    }
}
