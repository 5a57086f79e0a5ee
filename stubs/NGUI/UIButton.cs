// Stand-in for UIButton (NGUI): a button with an onClick list and an enabled flag. Disabling it
// shows the Disabled colour and enabling it the Normal one. It runs onClick when it receives the
// OnClick message (NGUI's UICamera sends it on a click; a run or a test may send it) while enabled.
using System.Collections.Generic;

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    private bool m_isEnabled = true;

    public bool isEnabled
    {
        get { return enabled && m_isEnabled; }
        set
        {
            if (m_isEnabled == value)
            {
                return;
            }
            m_isEnabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    protected virtual void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}
