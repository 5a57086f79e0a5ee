// Stand-in for InControl.InputManager (InControl input library): the attached devices, the active
// device and its events, and the once-a-frame update of every PlayerActionSet. Keyboard keys and
// mouse buttons are set through SetKeyPressed and SetMouseButtonPressed (stand-in only), controllers
// through InputDevice.SetControlValue after AttachDevice. The update runs from a hidden
// InControlManager that is created on first use, or from a direct call to Update.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        private static readonly List<InputDevice> s_devices = new List<InputDevice>();
        private static readonly ReadOnlyCollection<InputDevice> s_readOnlyDevices = new ReadOnlyCollection<InputDevice>(s_devices);
        private static readonly InputDevice s_nullDevice = new InputDevice(InputDeviceClass.Unknown, InputDeviceStyle.Unknown);
        private static readonly List<PlayerActionSet> s_playerActionSets = new List<PlayerActionSet>();
        private static readonly HashSet<Key> s_keysPressed = new HashSet<Key>();
        private static readonly HashSet<Mouse> s_mouseButtonsPressed = new HashSet<Mouse>();
        private static InputDevice s_activeDevice = s_nullDevice;
        private static ulong s_inputTick;
        private static InControlManager s_manager;

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;
        public static event Action<InputDevice> OnActiveDeviceChanged;

        /// <summary>
        /// The device that last gave input, or a device of class Unknown with no input while none
        /// is attached.
        /// </summary>
        public static InputDevice ActiveDevice
        {
            get
            {
                return s_activeDevice;
            }
        }

        public static ReadOnlyCollection<InputDevice> Devices
        {
            get
            {
                return s_readOnlyDevices;
            }
        }

        /// <summary>
        /// Adds a device. The first device attached while none is active becomes the active one.
        /// </summary>
        public static void AttachDevice(InputDevice a_device)
        {
            EnsureManager();
            if (s_devices.Contains(a_device))
            {
                return;
            }
            s_devices.Add(a_device);
            if (OnDeviceAttached != null)
            {
                OnDeviceAttached(a_device);
            }
            if (s_activeDevice == s_nullDevice)
            {
                SetActiveDevice(a_device);
            }
        }

        /// <summary>
        /// Removes a device. If it was active, the remaining device that last gave input takes its
        /// place.
        /// </summary>
        public static void DetachDevice(InputDevice a_device)
        {
            if (!s_devices.Remove(a_device))
            {
                return;
            }
            if (OnDeviceDetached != null)
            {
                OnDeviceDetached(a_device);
            }
            if (s_activeDevice == a_device)
            {
                InputDevice next = s_nullDevice;
                foreach (InputDevice device in s_devices)
                {
                    if (next == s_nullDevice || device.LastInputTick > next.LastInputTick)
                    {
                        next = device;
                    }
                }
                SetActiveDevice(next);
            }
        }

        /// <summary>
        /// Stand-in only: presses or releases a keyboard key.
        /// </summary>
        public static void SetKeyPressed(Key a_key, bool a_pressed)
        {
            EnsureManager();
            if (a_pressed)
            {
                s_keysPressed.Add(a_key);
            }
            else
            {
                s_keysPressed.Remove(a_key);
            }
        }

        /// <summary>
        /// Stand-in only: presses or releases a mouse button.
        /// </summary>
        public static void SetMouseButtonPressed(Mouse a_button, bool a_pressed)
        {
            EnsureManager();
            if (a_pressed)
            {
                s_mouseButtonsPressed.Add(a_button);
            }
            else
            {
                s_mouseButtonsPressed.Remove(a_button);
            }
        }

        /// <summary>
        /// One frame of input: the device that last gave input becomes active, then every action
        /// set updates its actions (listening, values, pressed and released). Runs once a frame
        /// from the hidden InControlManager; a test without the frame loop calls it itself.
        /// </summary>
        public static void Update()
        {
            InputDevice latest = s_activeDevice;
            foreach (InputDevice device in s_devices)
            {
                if (device.LastInputTick > latest.LastInputTick)
                {
                    latest = device;
                }
            }
            if (latest != s_activeDevice)
            {
                SetActiveDevice(latest);
            }

            PlayerActionSet[] actionSets = s_playerActionSets.ToArray();
            foreach (PlayerActionSet actionSet in actionSets)
            {
                actionSet.UpdateActions();
            }
        }

        internal static bool IsKeyPressed(Key a_key)
        {
            return s_keysPressed.Contains(a_key);
        }

        internal static bool IsMouseButtonPressed(Mouse a_button)
        {
            return s_mouseButtonsPressed.Contains(a_button);
        }

        internal static ulong NextInputTick()
        {
            s_inputTick++;
            return s_inputTick;
        }

        internal static void AddPlayerActionSet(PlayerActionSet a_actionSet)
        {
            EnsureManager();
            s_playerActionSets.Add(a_actionSet);
        }

        /// <summary>
        /// A binding source for every input held now, in the order keys, mouse buttons, controls
        /// of the active device. A controller of style Unknown counts only when the options
        /// include unknown controllers.
        /// </summary>
        internal static List<BindingSource> GetPressedInputs(BindingListenOptions a_options)
        {
            List<BindingSource> pressed = new List<BindingSource>();
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (s_keysPressed.Contains(key))
                {
                    pressed.Add(new KeyBindingSource(new KeyCombo(key)));
                }
            }
            foreach (Mouse button in Enum.GetValues(typeof(Mouse)))
            {
                if (s_mouseButtonsPressed.Contains(button))
                {
                    pressed.Add(new MouseBindingSource(button));
                }
            }
            if (a_options.IncludeUnknownControllers || s_activeDevice.DeviceStyle != InputDeviceStyle.Unknown)
            {
                foreach (InputControlType control in Enum.GetValues(typeof(InputControlType)))
                {
                    if (s_activeDevice.GetControlValue(control) > 0f)
                    {
                        pressed.Add(new DeviceBindingSource(control));
                    }
                }
            }
            return pressed;
        }

        private static void SetActiveDevice(InputDevice a_device)
        {
            s_activeDevice = a_device;
            if (OnActiveDeviceChanged != null)
            {
                OnActiveDeviceChanged(a_device);
            }
        }

        /// <summary>
        /// Creates the hidden updater, again if a scene reset destroyed it.
        /// </summary>
        private static void EnsureManager()
        {
            if (s_manager == null)
            {
                GameObject managerObject = new GameObject("InControl");
                UnityEngine.Object.DontDestroyOnLoad(managerObject);
                s_manager = managerObject.AddComponent<InControlManager>();
            }
        }
    }
}
