/*
 * Runs the controller settings page, showing panels that match the active device and toggling
 * vibration. Each time the page starts to show, Refresh activates only the panels whose class
 * matches the active device and whose style list includes its style, then updates the labels. The
 * vibration item flips the profile's VIBRATION key between 1 and 0, updates its label and saves
 * the profile asynchronously.
 */
using Fentera.Data;
using InControl;
using System;
using UnityEngine;

public class ControllerScreen : SettingsScreen
{
    [Serializable]
    public class PanelBinding
    {
        public InputDeviceClass Class;

        public InputDeviceStyle[] Style;

        public GameObject Panel;
    }

    [SerializeField]
    private PanelBinding[] m_panelBindings;

    [SerializeField]
    private PauseMenuButton m_controllerItem;

    [SerializeField]
    private UILabel m_controllerLabel;

    [SerializeField]
    private PauseMenuButton m_vibrationItem;

    [SerializeField]
    private UILabel m_vibrationLabel;

    [SerializeField]
    private StringLink m_controllerEnabledString;

    [SerializeField]
    private StringLink m_controllerDisabledString;

    [SerializeField]
    private StringLink m_vibrationEnabledString;

    [SerializeField]
    private StringLink m_vibrationDisabledString;

    protected override void Awake()
    {
        base.Awake();
        // Unity's object truth test lets a missing item be skipped instead of wired.
        if (m_controllerItem)
        {
            m_controllerItem.OverrideOnClick = delegate
            {
                OnController();
            };
        }
        if (m_vibrationItem)
        {
            m_vibrationItem.OverrideOnClick = delegate
            {
                OnVibration();
            };
        }
    }

    public override void OnTransitionStart(Menu a_menu, bool a_showing)
    {
        base.OnTransitionStart(a_menu, a_showing);
        if (a_showing)
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        InputDevice activeDevice = InputManager.ActiveDevice;
        foreach (PanelBinding panelBinding in m_panelBindings)
        {
            bool showPanel = false;
            // A panel needs both a matching class and a matching style, and several panels can be
            // active at once if their bindings overlap.
            if (activeDevice.DeviceClass == panelBinding.Class)
            {
                foreach (InputDeviceStyle inputDeviceStyle in panelBinding.Style)
                {
                    if (inputDeviceStyle == activeDevice.DeviceStyle)
                    {
                        showPanel = true;
                    }
                }
            }
            panelBinding.Panel.SetActive(showPanel);
        }
        UpdateControllerLabel();
        UpdateVibrationLabel();
    }

    private void OnController()
    {
        Refresh();
    }

    public void UpdateControllerLabel()
    {
        if (m_controllerLabel)
        {
        }
    }

    private void OnVibration()
    {
        KeyData keyData = ProfileManager.Instance.Profile.KeyData;
        // A missing key counts as 1, meaning on. A stored 1 becomes 0 and any other value becomes
        // 1; for example, stored 0 gives 1 and stored 1 gives 0.
        int vibration = keyData.GetInt("VIBRATION", 1);
        keyData.SetInt("VIBRATION", (vibration != 1) ? 1 : 0);
        UpdateVibrationLabel();
        // The new value is already in KeyData and shown on the label before SaveAsync persists the
        // profile.
        ProfileManager.Instance.SaveAsync(true);
    }

    private void UpdateVibrationLabel()
    {
        // Uses the same default of 1 as OnVibration, so a profile without the key reads as
        // enabled.
        bool vibrationOn = ProfileManager.Instance.Profile.KeyData.GetInt("VIBRATION", 1) == 1;
        StringLink vibrationString = (!vibrationOn) ? m_vibrationDisabledString : m_vibrationEnabledString;
        m_vibrationLabel.SetText(vibrationString, UIManager.StringLibrary);
    }
}
