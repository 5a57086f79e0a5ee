// Stand-in for UIButtonColor (NGUI): gives the widget of tweenTarget a colour per state (Normal:
// defaultColor, Hover, Pressed, Disabled), tweening to it over `duration` seconds, or at once when
// asked. The default colour is the widget's colour when the component wakes, unless set.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    /// <summary>
    /// The GameObject whose widget is coloured; this GameObject when left empty.
    /// </summary>
    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public float duration = 0.2f;

    private bool m_initDone;
    private Color m_defaultColor = Color.white;
    private State m_state = State.Normal;

    public Color defaultColor
    {
        get
        {
            Init();
            return m_defaultColor;
        }
        set
        {
            Init();
            m_defaultColor = value;
        }
    }

    /// <summary>
    /// Setting it tweens to the new state's colour.
    /// </summary>
    public State state
    {
        get { return m_state; }
        set { SetState(value, false); }
    }

    protected virtual void Awake()
    {
        Init();
    }

    /// <summary>
    /// Moves to a_state and, if it changed, to its colour (at once when a_immediate).
    /// </summary>
    public virtual void SetState(State a_state, bool immediate)
    {
        Init();
        if (m_state != a_state)
        {
            m_state = a_state;
            UpdateColor(immediate);
        }
    }

    /// <summary>
    /// Goes to the current state's colour, at once when a_instant.
    /// </summary>
    public void UpdateColor(bool a_instant)
    {
        Init();
        TweenColor.Begin(tweenTarget, a_instant ? 0f : duration, StateColor(m_state));
    }

    private Color StateColor(State a_state)
    {
        switch (a_state)
        {
            case State.Hover:
                return hover;
            case State.Pressed:
                return pressed;
            case State.Disabled:
                return disabledColor;
            default:
                return m_defaultColor;
        }
    }

    private void Init()
    {
        if (m_initDone)
        {
            return;
        }
        m_initDone = true;

        if (tweenTarget == null)
        {
            tweenTarget = gameObject;
        }
        UIWidget widget = tweenTarget.GetComponent<UIWidget>();
        if (widget != null)
        {
            m_defaultColor = widget.color;
        }
    }
}
