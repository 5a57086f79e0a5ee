// Stand-in for TweenColor (NGUI): a tween of a widget's colour (the widget on its GameObject, else
// the first one under it) from `from` to `to`.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    private UIWidget m_widget;

    private UIWidget Widget
    {
        get
        {
            if (m_widget == null)
            {
                m_widget = GetComponent<UIWidget>();
                if (m_widget == null)
                {
                    m_widget = GetComponentInChildren<UIWidget>();
                }
            }
            return m_widget;
        }
    }

    protected override void OnUpdate(float a_factor, bool a_isFinished)
    {
        UIWidget widget = Widget;
        if (widget != null)
        {
            widget.color = Color.Lerp(from, to, a_factor);
        }
    }

    /// <summary>
    /// Tweens the GameObject's widget from its current colour to a_color over a_duration seconds,
    /// reusing the GameObject's TweenColor or adding one. A zero duration sets the colour at once.
    /// </summary>
    public static TweenColor Begin(GameObject a_go, float a_duration, Color a_color)
    {
        TweenColor tween = a_go.GetComponent<TweenColor>();
        if (tween == null)
        {
            tween = a_go.AddComponent<TweenColor>();
        }

        UIWidget widget = tween.Widget;
        tween.from = widget != null ? widget.color : a_color;
        tween.to = a_color;
        tween.duration = a_duration;
        tween.PlayFromStart();
        return tween;
    }
}
