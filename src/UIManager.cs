/*
 * Singleton that maps InControl PlayerAction bindings to the sprite data the UI shows for them,
 * and plays UI effects. Each lookup takes the first binding source of a given type from the action
 * (device, mouse or key) and matches it against the serialized controller, mouse or key table. The
 * InputButton overloads first resolve the action through InputManager.Instance. Mouse left, right
 * and middle buttons index the mouse table, and any other mouse control is shown as the key sprite
 * with the source's own name. Awake builds a dummy Model that TriggerEffect uses as the effect
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentera;
using Fentera.Settings;
using InControl;
using UnityEngine;
using NodeCanvas.Framework;
using InputManager = Fentera.InputManager;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Initialised in Awake and triggered by event name through TriggerEffect.
    /// </summary>
    [SerializeField]
    private EffectSet m_uiEffects = null;
    /// <summary>
    /// Instantiated once in Awake as a child of this object; the instance only serves as the target
    /// handed to the effect set.
    /// </summary>
    [SerializeField]
    private Model m_dummyModelPrefab = null;
    
    /// <summary>
    /// The controller table is matched by InputControlType; the mouse table is indexed 0, 1, 2 for
    /// left, right and middle button.
    /// </summary>
    [SerializeField]
    private UIInputBinding m_controllerBindings = null;
    [SerializeField]
    private UIInputBinding m_mouseBindings = null;
    [SerializeField]
    private UIInputKeyBinding m_keyBindings = null;

    [SerializeField]
    private LocalStringLibrary m_stringLibrary = null;
    
    [SerializeField]
    private Blackboard m_blackboard = null;
    
    private static UIManager m_instance;
    
    /// <summary>
    /// Sprite name for keyboard-style labels, also used for mouse controls other than the three
    /// buttons and for the empty fallback.
    /// </summary>
    public static readonly string KeySpriteName = "key";
    private const string m_subtitleKey = "SUBTITLES";
    
	private Model m_dummyModelInstance;

    public bool ShowSubs;
    
    public static UIManager Instance
    {
        get { return m_instance; }
    }
    
    public static LocalStringLibrary StringLibrary
    {
        // Static shortcut that reads through Instance, so it needs a live UIManager.
        get { return Instance.m_stringLibrary; }
    }
    
    public Blackboard Blackboard
    {
        get { return m_blackboard; }
    }
    
    void Awake()
    {
        m_instance = this;

		// Created before any effect can be triggered; TriggerEffect passes this instance to the
		// effect set.
		m_dummyModelInstance = Model.Create(m_dummyModelPrefab, transform, null, null);
        m_uiEffects.Init();

    }
    
	void OnDestroy()
    {
        m_instance = null;
    }

    /// <summary>
    /// Unlike the PlayerAction overload of the same name, this returns BindingData. It returns null
    /// when the button is Count, there is no InputManager or action, or no controller entry
    /// matches.
    /// </summary>
    public UIInputBinding.BindingData GetControllerBinding(InputButton a_inputButton)
    {
        if(a_inputButton == InputButton.Count)
        {
            return null;
        }
        
        InputManager inputManager = InputManager.Instance;
        if(inputManager == null)
        {
            return null;
        }
        
        PlayerAction action = inputManager.GetPlayerAction(a_inputButton);
        if(action == null)
        {
            return null;
        }
        
        return GetControllerBindingData(action);
    }

	/// <summary>
	/// Scans the controller table in order and returns the first entry whose InputControlType
	/// equals the action's first device control. Returns null if there is no device source or no
	/// match.
	/// </summary>
	public UIInputBinding.Binding GetControllerBinding(PlayerAction a_action)
    {
        var source = GetBindingSource<DeviceBindingSource>(a_action);
		if(source == null)
		{
			return null;
		}
		var control = source.Control;
        
		var bindings = m_controllerBindings.Bindings;
		for(int ii = 0, count = bindings.Length; ii < count; ++ii)
		{
			var binding = bindings[ii];
			if(binding.InputControlType == control)
			{
				return binding;
			}
		}
		return null;
	}

    /// <summary>
    /// Same search as the Binding overload, but it returns the entry's Data.
    /// </summary>
    public UIInputBinding.BindingData GetControllerBindingData(PlayerAction a_action)
    {
        var source = GetBindingSource<DeviceBindingSource>(a_action);
        if(source == null)
        {
            return null;
        }
        var control = source.Control;

        var bindings = m_controllerBindings.Bindings;
        for(int ii = 0, count = bindings.Length; ii < count; ++ii)
        {
            var binding = bindings[ii];
            if(binding.InputControlType == control)
            {
                return binding.Data;
            }
        }
        return null;
	}

    /// <summary>
    /// Static, so callers without a UIManager can resolve actions; Count is rejected because it
    /// marks the end of the enum, not a button.
    /// </summary>
    public static PlayerAction GetPlayerAction(InputButton a_inputButton)
    {
        if(a_inputButton == InputButton.Count)
        {
            return null;
        }

        InputManager inputManager = InputManager.Instance;
        if(inputManager == null)
        {
            return null;
        }

        return inputManager.GetPlayerAction(a_inputButton);
    }

    public UIInputBinding.BindingData GetKMBinding(InputButton a_inputButton)
    {
        var action = UIManager.GetPlayerAction(a_inputButton);

		if(action == null)
		{
			return null;
		}

        return GetKMBinding(action);
    }
    
    /// <summary>
    /// A mouse source takes precedence over a key source. A key source is looked up by the first
    /// key of its Control via GetInclude(0). When neither gives data, the key sprite with an empty
    /// name is returned, so the result is never null.
    /// </summary>
    public UIInputBinding.BindingData GetKMBinding(PlayerAction a_action)
    {
		var mouseSource = GetBindingSource<MouseBindingSource>(a_action);
        if(mouseSource != null)
        {
			if(MouseButtonIndex(mouseSource) == -1)
			{
                return new UIInputBinding.BindingData(KeySpriteName, mouseSource.Name);
            }
			return m_mouseBindings.Bindings[MouseButtonIndex(mouseSource)].Data;
		}
        
		var keySource = GetBindingSource<KeyBindingSource>(a_action);
        if(keySource != null)
        {
            var key = keySource.Control.GetInclude(0);
            var binding = m_keyBindings.GetBinding(key);
            if(binding != null)
            {
                return binding.Data;
            }
		}

        return new UIInputBinding.BindingData(KeySpriteName, string.Empty);
	}

    /// <summary>
    /// Lazily yields data for every mouse source and then every key source, in binding order. Key
    /// sources with no table entry are skipped, while every mouse source yields something.
    /// </summary>
    public IEnumerable<UIInputBinding.BindingData> GetAllKMBinding(PlayerAction a_action)
    {
		var mouseSources = GetBindingSources<MouseBindingSource>(a_action);
        if(mouseSources != null)
        {
            foreach(MouseBindingSource mouseSource in mouseSources)
            {
                if(MouseButtonIndex(mouseSource) == -1)
                {
                    yield return new UIInputBinding.BindingData(KeySpriteName, mouseSource.Name);
                }
                else
                {
                    yield return m_mouseBindings.Bindings[MouseButtonIndex(mouseSource)].Data;
                }
            }
        }
        
		var keySources = GetBindingSources<KeyBindingSource>(a_action);
        if(keySources != null)
        {
            foreach(KeyBindingSource keySource in keySources)
            {
                var key = keySource.Control.GetInclude(0);
                var binding = m_keyBindings.GetBinding(key);
                if(binding != null)
                {
                    yield return binding.Data;
                }
            }
		}
	}
    
    /// <summary>
    /// Mouse-only variant of GetKMBinding that returns null instead of a fallback.
    /// </summary>
    public UIInputBinding.BindingData GetMouseBinding(PlayerAction a_action)
    {
        var mouseSource = GetBindingSource<MouseBindingSource>(a_action);
        if(mouseSource != null)
        {
			if(MouseButtonIndex(mouseSource) == -1)
			{
				return new UIInputBinding.BindingData(KeySpriteName, mouseSource.Name);
            }
			return m_mouseBindings.Bindings[MouseButtonIndex(mouseSource)].Data;
        }

        return null;
	}

    /// <summary>
    /// Keyboard-only variant; null when there is no key source or its first key has no table entry.
    /// </summary>
    public UIInputBinding.BindingData GetKeyBinding(PlayerAction a_action)
    {
        var keySource = GetBindingSource<KeyBindingSource>(a_action);
        if(keySource != null)
        {
            var key = keySource.Control.GetInclude(0);
            var binding = m_keyBindings.GetBinding(key);
            if(binding != null)
            {
                return binding.Data;
            }
        }

        return null;
	}
	
    public UIInputBinding.BindingData GetInputBinding(InputButton a_inputButton)
	{
        if(a_inputButton == InputButton.Count)
        {
            return null;
        }
        
        InputManager inputManager = InputManager.Instance;
        if(inputManager == null)
        {
            return null;
        }
        
        PlayerAction action = inputManager.GetPlayerAction(a_inputButton);
        if(action == null)
        {
            return null;
        }

		// The active device class picks the source: a controller uses the first device source, and
		// any other class uses the first mouse source.
		if(InputManager.ActiveDeviceClass == InputDeviceClass.Controller)
        {
            var source = GetBindingSource<DeviceBindingSource>(action);
            if(source == null)
            {
                return null;
            }
            
            var binding = m_controllerBindings.Bindings.FirstOrDefault(b => b.InputControlType == source.Control);
            if(binding == null)
            {
                return null;
            }
            
            return binding.Data;
		}

        // Outside controller mode only mouse sources are consulted; without one, the key sprite
        // with an empty name is returned.
        var mouseSource = GetBindingSource<MouseBindingSource>(action);
		if(mouseSource != null && MouseButtonIndex(mouseSource) == -1)
		{
			return new UIInputBinding.BindingData(KeySpriteName, mouseSource.Name);
		}
		return mouseSource != null ? m_mouseBindings.Bindings[MouseButtonIndex(mouseSource)].Data : new UIInputBinding.BindingData(KeySpriteName, string.Empty);
	}
    
    /// <summary>
    /// Plays the effect on the dummy model instance with no effect channel; a_context is passed
    /// through unchanged.
    /// </summary>
    public void TriggerEffect(string a_event, EffectContext? a_context = null)
    {
		m_uiEffects.Trigger(a_event, m_dummyModelInstance, a_context, EffectController.EffectChannel.None);
    }

    /// <summary>
    /// Returns the first source of type T in the action's binding order, so the order of an
    /// action's bindings decides which one is displayed.
    /// </summary>
    private T GetBindingSource<T>(PlayerAction a_action) where T : BindingSource
    {
        System.Collections.ObjectModel.ReadOnlyCollection<BindingSource> bindings = a_action.Bindings;
        int count = bindings.Count;
        for(int ii = 0; ii < count; ++ii)
        {
            var target = bindings[ii] as T;
            if(target != null)
            {
                return target;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Iterator, so the action's bindings are read only when the result is enumerated.
    /// </summary>
    private IEnumerable<T> GetBindingSources<T>(PlayerAction a_action) where T : BindingSource
    {
        System.Collections.ObjectModel.ReadOnlyCollection<BindingSource> bindings = a_action.Bindings;
        int count = bindings.Count;
        for(int ii = 0; ii < count; ++ii)
        {
            var target = bindings[ii] as T;
            if(target != null)
            {
                yield return target;
            }
        }
    }

    /// <summary>
    /// Maps the three standard buttons to mouse table indexes 0, 1, 2; -1 tells callers to fall
    /// back to the source's name.
    /// </summary>
    private int MouseButtonIndex(MouseBindingSource a_source)
    {
        switch (a_source.Control)
        {
            case Mouse.LeftButton:
            {
                return 0;
            }
            case Mouse.RightButton:
            {
                return 1;
            }
            case Mouse.MiddleButton:
            {
                return 2;
            }
            default:
            {
                return -1;
            }
        }
    }
}
