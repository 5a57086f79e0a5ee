/*
 * A settings screen with two buttons: reset calls Game.Instance.Restart, and cancel goes through
 * the base screen's OnControlCancel.
 */
using UnityEngine;

public class ResetProfileScreen : SettingsScreen
{
    [SerializeField] private UISelectable m_resetSelectable;
    [SerializeField] private UISelectable m_cancelSelectable;

    protected override void Awake() 
    {
        base.Awake();

        m_resetSelectable.SelectAction = (s) => OnReset();
        m_cancelSelectable.SelectAction = (s) => OnCancel();
    }

    void OnReset()
    {
        Game.Instance.Restart();
    }

    void OnCancel()
    {
        OnControlCancel();
    }
}
