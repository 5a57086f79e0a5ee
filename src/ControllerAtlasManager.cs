/*
 * Points the proxy NGUI atlas at the atlas mapped to the active controller's style, so widgets
 * that use the proxy draw from that atlas. On each InControl active-device change to a controller,
 * the style, after any settings override, is looked up in the mappings. If nothing matches, the
 * mapping for the Unknown style is tried. The most recently awakened instance is exposed through
 * Instance and cleared when it is destroyed.
 */
using Fentera.Settings;
using InControl;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ControllerAtlasManager : MonoBehaviour
{
    [Serializable]
    public class AtlasMapping
    {
        public UIAtlas atlas;

        public InputDeviceStyle[] ids;
    }

    [SerializeField]
    private UIAtlas m_proxyAtlas;

    [SerializeField]
    private List<AtlasMapping> m_atlasMappings;

    private static ControllerAtlasManager m_instance;

    public static ControllerAtlasManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        InputManager.OnActiveDeviceChanged -= InputManagerOnOnActiveDeviceChanged;
        InputManager.OnDeviceAttached -= InputManagerOnOnActiveDeviceChanged;
        InputManager.OnDeviceDetached -= InputManagerOnOnActiveDeviceChanged;
        m_instance = null;
    }

    private void OnEnable()
    {
        InputManager.OnActiveDeviceChanged += InputManagerOnOnActiveDeviceChanged;
    }

    private bool SetAtlas(InputDeviceStyle a_inputDeviceStyle)
    {
        SettingsManager instance = SettingsManager.Instance;
        if (instance != null)
        {
            a_inputDeviceStyle = instance.ControlSettings.GetOverrideInputDeviceStyle(a_inputDeviceStyle);
        }
        // Mappings are searched in list order and the first that lists the style wins; with no
        // match the replacement is left as it was.
        for (int i = 0; i < m_atlasMappings.Count; i++)
        {
            AtlasMapping atlasMapping = m_atlasMappings[i];
            for (int j = 0; j < atlasMapping.ids.Length; j++)
            {
                if (atlasMapping.ids[j] != a_inputDeviceStyle)
                {
                    continue;
                }
                m_proxyAtlas.replacement = atlasMapping.atlas;
                return true;
            }
        }
        return false;
    }

    public void InputManagerOnOnActiveDeviceChanged(InputDevice a_inputDevice)
    {
        // Non-controller devices leave the atlas unchanged, so the last controller's art remains.
        if (a_inputDevice.DeviceClass != InputDeviceClass.Controller)
        {
            return;
        }
        if (!SetAtlas(a_inputDevice.DeviceStyle))
        {
            // Unknown acts as the fallback style; if no mapping lists it either, the atlas is
            // untouched.
            SetAtlas(InputDeviceStyle.Unknown);
        }
    }
}
