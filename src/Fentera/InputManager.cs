using System;
using System.Collections.Generic;
using InControl;
using UnityEngine;

namespace Fentera
{
    /// <summary>
    /// The game's input over InControl: the player's actions (the combat action set with its
    /// bindings, and the menus' Pause and Inspect), when each button was last pressed and released
    /// and how long it has been held, the axes, and whether the player is on a controller or on
    /// keyboard and mouse. Times are real time, so they run on while the game is paused. One
    /// instance lives for the whole session.
    /// </summary>
    public class InputManager : MonoBehaviour, IGlobalSingleton
    {
        public delegate void InputDeviceClassDelegate(InputDeviceClass a_deviceClass);

        /// <summary>
        /// The menu buttons outside the combat actions: pausing and inspecting, with their default
        /// bindings. They are not rebound. Escape is the interface's cancel (the interface camera
        /// sends it to the hovered button), so pausing has a key of its own.
        /// </summary>
        private sealed class MenuActionSet : PlayerActionSet
        {
            public MenuActionSet()
            {
                PlayerAction pause = CreatePlayerAction(InputButton.Pause.ToString());
                pause.AddDefaultBinding(Key.P);
                pause.AddDefaultBinding(InputControlType.Command);

                PlayerAction inspect = CreatePlayerAction(InputButton.Inspect.ToString());
                inspect.AddDefaultBinding(Key.Tab);
                inspect.AddDefaultBinding(InputControlType.RightStickButton);
            }
        }

        private const int k_buttonCount = (int)InputButton.Count;

        /// <summary>
        /// Raised when the player changes between controller and keyboard and mouse.
        /// </summary>
        public static InputDeviceClassDelegate OnInputDeviceClassChanged;

        private static InputManager m_instance;
        private static InputDeviceClass s_activeDeviceClass = InputDeviceClass.Mouse;

        private CombatActionSet m_combatActionSet;
        private readonly ButtonConsumer m_buttonConsumer = new ButtonConsumer();
        private List<string> m_defaultBindings;

        private readonly PlayerAction[] m_actions = new PlayerAction[k_buttonCount];
        private readonly float[] m_pressTime = new float[k_buttonCount];
        private readonly float[] m_releaseTime = new float[k_buttonCount];
        private readonly float[] m_holdStartTime = new float[k_buttonCount];
        private readonly bool[] m_held = new bool[k_buttonCount];
        private float m_anyButtonDownTime;
        private Vector2 m_move;
        private Vector2 m_lastMove;

        public static InputManager Instance
        {
            get { return m_instance; }
        }

        public bool HasInstance
        {
            get { return m_instance != null; }
        }

        /// <summary>
        /// Controller, or Mouse for keyboard and mouse.
        /// </summary>
        public static InputDeviceClass ActiveDeviceClass
        {
            get { return s_activeDeviceClass; }
        }

        public CombatActionSet CombatActionSet
        {
            get { return m_combatActionSet; }
        }

        public ButtonConsumer ButtonConsumer
        {
            get { return m_buttonConsumer; }
        }

        /// <summary>
        /// True while an action waits for the input to bind to it.
        /// </summary>
        public bool IsListeningForBinding
        {
            get
            {
                foreach (PlayerAction action in m_combatActionSet.Actions)
                {
                    if (action.IsListeningForBinding)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public float TimeSinceAnyButtonDown
        {
            get { return Time.unscaledTime - m_anyButtonDownTime; }
        }

        private void Awake()
        {
            m_instance = this;

            m_combatActionSet = CombatActionSet.CreateWithDefaultBindings();
            m_defaultBindings = SaveBindings();
            List<PlayerAction> actions = new List<PlayerAction>(m_combatActionSet.Actions);
            actions.AddRange(new MenuActionSet().Actions);
            foreach (PlayerAction action in actions)
            {
                InputButton button = (InputButton)Enum.Parse(typeof(InputButton), action.Name);
                m_actions[(int)button] = action;
            }

            for (int i = 0; i < k_buttonCount; i++)
            {
                m_pressTime[i] = float.NegativeInfinity;
                m_releaseTime[i] = float.NegativeInfinity;
            }
            m_anyButtonDownTime = Time.unscaledTime;

            if (InControl.InputManager.ActiveDevice.DeviceClass == InputDeviceClass.Controller)
            {
                s_activeDeviceClass = InputDeviceClass.Controller;
            }
        }

        private void OnDestroy()
        {
            if (m_instance == this)
            {
                m_instance = null;
            }
        }

        private void Update()
        {
            float now = Time.unscaledTime;
            m_lastMove = m_move;
            m_move = m_combatActionSet.Move.Value;

            for (int i = 0; i < k_buttonCount; i++)
            {
                PlayerAction action = m_actions[i];
                if (action == null)
                {
                    continue;
                }

                if (action.WasPressed)
                {
                    m_pressTime[i] = now;
                    m_holdStartTime[i] = now;
                    m_held[i] = true;
                    m_anyButtonDownTime = now;
                    SetActiveDeviceClass(action.LastInputType == BindingSourceType.DeviceBindingSource ? InputDeviceClass.Controller : InputDeviceClass.Mouse);
                }
                else if (action.WasReleased)
                {
                    m_releaseTime[i] = now;
                    m_held[i] = false;
                }
            }
        }

        public PlayerAction GetPlayerAction(InputButton a_button)
        {
            return m_actions[(int)a_button];
        }

        public float GetTimeSinceButtonPressed(InputButton a_button)
        {
            return Time.unscaledTime - m_pressTime[(int)a_button];
        }

        public float GetTimeSinceButtonUp(InputButton a_button)
        {
            return Time.unscaledTime - m_releaseTime[(int)a_button];
        }

        /// <summary>
        /// How long the button has been held since it was pressed (or since ResetHold), 0 while it
        /// is up.
        /// </summary>
        public float GetHeldTime(InputButton a_button)
        {
            int index = (int)a_button;
            return m_held[index] ? Time.unscaledTime - m_holdStartTime[index] : 0f;
        }

        /// <summary>
        /// Takes the last press of the button, so it no longer counts as pressed lately.
        /// </summary>
        public void ClearButtonPressed(InputButton a_button)
        {
            m_pressTime[(int)a_button] = float.NegativeInfinity;
        }

        /// <summary>
        /// Takes the last release of the button, so it no longer counts as released lately.
        /// </summary>
        public void ClearButtonReleased(InputButton a_button)
        {
            m_releaseTime[(int)a_button] = float.NegativeInfinity;
        }

        /// <summary>
        /// Starts the button's hold again from now, so a held button repeats only after another
        /// delay.
        /// </summary>
        public void ResetHold(InputButton a_button)
        {
            m_holdStartTime[(int)a_button] = Time.unscaledTime;
        }

        public Vector2 GetAxis(InputAxis a_axis)
        {
            return m_move;
        }

        /// <summary>
        /// The axis as it was the frame before.
        /// </summary>
        public Vector2 GetLastAxis(InputAxis a_axis)
        {
            return m_lastMove;
        }

        /// <summary>
        /// Scrolling: the controller's right stick, up positive.
        /// </summary>
        public float GetFloat(InputFloat a_float)
        {
            return InControl.InputManager.ActiveDevice.RightStickY;
        }

        /// <summary>
        /// Binds the actions as the profile collection keeps them; actions it does not name keep
        /// their bindings.
        /// </summary>
        public void LoadBindings()
        {
            ProfileManager profileManager = ProfileManager.Instance;
            if (profileManager.ProfileCollection != null)
            {
                ApplyBindings(profileManager.ProfileCollection.ControlBindings);
            }
        }

        /// <summary>
        /// Every action's bindings, one line an action: "Action=Key:W,Device:LeftStickUp".
        /// </summary>
        public List<string> SaveBindings()
        {
            List<string> lines = new List<string>();
            foreach (PlayerAction action in m_combatActionSet.Actions)
            {
                List<string> sources = new List<string>();
                foreach (BindingSource binding in action.Bindings)
                {
                    KeyBindingSource key = binding as KeyBindingSource;
                    MouseBindingSource mouse = binding as MouseBindingSource;
                    DeviceBindingSource device = binding as DeviceBindingSource;
                    if (key != null)
                    {
                        sources.Add("Key:" + key.Control.GetInclude(0));
                    }
                    else if (mouse != null)
                    {
                        sources.Add("Mouse:" + mouse.Control);
                    }
                    else if (device != null)
                    {
                        sources.Add("Device:" + device.Control);
                    }
                }
                lines.Add(action.Name + "=" + string.Join(",", sources.ToArray()));
            }
            return lines;
        }

        /// <summary>
        /// Gives every action its default bindings back.
        /// </summary>
        public void ResetBindings()
        {
            ApplyBindings(m_defaultBindings);
        }

        private void ApplyBindings(List<string> a_lines)
        {
            foreach (string line in a_lines)
            {
                int separator = line.IndexOf('=');
                PlayerAction action = FindAction(line.Substring(0, separator));
                if (action == null)
                {
                    continue;
                }

                while (action.Bindings.Count > 0)
                {
                    action.RemoveFirstBindingOfType(action.Bindings[0].BindingSourceType);
                }

                string sources = line.Substring(separator + 1);
                if (sources.Length == 0)
                {
                    continue;
                }

                foreach (string source in sources.Split(','))
                {
                    string[] parts = source.Split(':');
                    switch (parts[0])
                    {
                        case "Key":
                            action.AddDefaultBinding((Key)Enum.Parse(typeof(Key), parts[1]));
                            break;
                        case "Mouse":
                            action.AddDefaultBinding((Mouse)Enum.Parse(typeof(Mouse), parts[1]));
                            break;
                        case "Device":
                            action.AddDefaultBinding((InputControlType)Enum.Parse(typeof(InputControlType), parts[1]));
                            break;
                    }
                }
            }
        }

        private PlayerAction FindAction(string a_name)
        {
            foreach (PlayerAction action in m_combatActionSet.Actions)
            {
                if (action.Name == a_name)
                {
                    return action;
                }
            }
            return null;
        }

        private static void SetActiveDeviceClass(InputDeviceClass a_deviceClass)
        {
            if (s_activeDeviceClass == a_deviceClass)
            {
                return;
            }

            s_activeDeviceClass = a_deviceClass;
            if (OnInputDeviceClassChanged != null)
            {
                OnInputDeviceClassChanged(a_deviceClass);
            }
        }
    }
}
