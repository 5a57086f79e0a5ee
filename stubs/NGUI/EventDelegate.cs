// Stand-in for EventDelegate (NGUI): a callback kept in a UI event list (a button's onClick, a
// tween's onFinished) and run by Execute.
using System;
using System.Collections.Generic;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    private Callback m_callback;

    public EventDelegate(Callback a_callback)
    {
        m_callback = a_callback;
    }

    public void Execute()
    {
        if (m_callback != null)
        {
            m_callback();
        }
    }

    /// <summary>
    /// Runs every delegate of a list in order. A delegate that changes the list does not change
    /// this run.
    /// </summary>
    internal static void Execute(List<EventDelegate> a_list)
    {
        if (a_list == null)
        {
            return;
        }

        EventDelegate[] delegates = a_list.ToArray();
        for (int i = 0; i < delegates.Length; i++)
        {
            if (delegates[i] != null)
            {
                delegates[i].Execute();
            }
        }
    }
}
