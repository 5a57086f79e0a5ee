using System;
using UnityEngine;

/// <summary>
/// Shows the icon of the input bound to a button for the device class in use, and follows device
/// changes. OnUpdate is raised after each change of icon.
/// </summary>
[RequireComponent(typeof(UISprite))]
public class UIControlSprite : MonoBehaviour
{
    [SerializeField] private InputButton m_inputButton = InputButton.Count;
    [SerializeField] private UILabel m_keyLabel;

    public Action OnUpdate;

    private void OnEnable()
    {
        Fentera.InputManager.OnInputDeviceClassChanged += OnInputDeviceClassChanged;
        Refresh();
    }

    private void OnDisable()
    {
        Fentera.InputManager.OnInputDeviceClassChanged -= OnInputDeviceClassChanged;
    }

    private void OnInputDeviceClassChanged(InControl.InputDeviceClass a_deviceClass)
    {
        Refresh();
    }

    private void Refresh()
    {
        UIInputBinding.BindingData data = Fentera.InputManager.ActiveDeviceClass == InControl.InputDeviceClass.Controller
            ? UIManager.Instance.GetControllerBinding(m_inputButton)
            : UIManager.Instance.GetKMBinding(m_inputButton);

        GetComponent<UISprite>().spriteName = data != null ? data.SpriteName : string.Empty;
        if (m_keyLabel != null)
            m_keyLabel.text = data != null ? data.Text : string.Empty;

        if (OnUpdate != null)
            OnUpdate();
    }
}
