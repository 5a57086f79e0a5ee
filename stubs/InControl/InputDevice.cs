// Stand-in for InControl.InputDevice (InControl input library): a controller with the class, style
// and controls the callers read. Its control values are set through SetControlValue, the stand-in's
// entry for a run or a test; the device is added with InputManager.AttachDevice.
using System;
using System.Collections.Generic;

namespace InControl
{
    public class InputDevice
    {
        private readonly InputDeviceClass m_deviceClass;
        private readonly InputDeviceStyle m_deviceStyle;
        private readonly Dictionary<InputControlType, float> m_controlValues = new Dictionary<InputControlType, float>();
        private ulong m_lastInputTick;

        public InputDevice(InputDeviceClass a_deviceClass, InputDeviceStyle a_deviceStyle)
        {
            m_deviceClass = a_deviceClass;
            m_deviceStyle = a_deviceStyle;
        }

        public InputDeviceClass DeviceClass
        {
            get
            {
                return m_deviceClass;
            }
        }

        public InputDeviceStyle DeviceStyle
        {
            get
            {
                return m_deviceStyle;
            }
        }

        /// <summary>
        /// Right stick horizontal position, -1 (left) to 1 (right).
        /// </summary>
        public float RightStickX
        {
            get
            {
                return GetControlValue(InputControlType.RightStickRight) - GetControlValue(InputControlType.RightStickLeft);
            }
        }

        /// <summary>
        /// Right stick vertical position, -1 (down) to 1 (up).
        /// </summary>
        public float RightStickY
        {
            get
            {
                return GetControlValue(InputControlType.RightStickUp) - GetControlValue(InputControlType.RightStickDown);
            }
        }

        public bool RightStickButton
        {
            get
            {
                return GetControlValue(InputControlType.RightStickButton) > 0f;
            }
        }

        /// <summary>
        /// The stand-in has no motors: rumble has no effect.
        /// </summary>
        public void Vibrate(float a_intensity)
        {
        }

        /// <summary>
        /// The stand-in has no motors: rumble has no effect.
        /// </summary>
        public void StopVibration()
        {
        }

        /// <summary>
        /// Stand-in only: sets how far a control is pressed, 0 (released) to 1 (fully pressed).
        /// Stick directions are separate controls (RightStickLeft, RightStickRight, ...). Input on
        /// an attached device makes it the active device at the next InputManager update.
        /// </summary>
        public void SetControlValue(InputControlType a_control, float a_value)
        {
            float value = Math.Max(0f, Math.Min(1f, a_value));
            m_controlValues[a_control] = value;
            if (value > 0f)
            {
                m_lastInputTick = InputManager.NextInputTick();
            }
        }

        internal float GetControlValue(InputControlType a_control)
        {
            float value;
            return m_controlValues.TryGetValue(a_control, out value) ? value : 0f;
        }

        /// <summary>
        /// When this device last received input, compared across devices to pick the active one.
        /// </summary>
        internal ulong LastInputTick
        {
            get
            {
                return m_lastInputTick;
            }
        }
    }
}
