using System;
using InControl;

namespace Fentera.Settings.Models
{
    /// <summary>
    /// The control settings: controller rumble, keeping the cursor in the window, and the
    /// controller whose button icons are shown whatever controller is attached.
    /// </summary>
    [Serializable]
    public class ControlSettings : BaseSettings
    {
        public bool Vibration = true;
        public bool ConfineCursorToWindow;
        public bool OverrideControllerStyle;
        public InputDeviceStyle ControllerStyle = InputDeviceStyle.Unknown;

        public override string Name
        {
            get { return "SETTINGS_CONTROLS"; }
        }

        public override string Icon
        {
            get { return "gui_settings_controls_icon"; }
        }

        /// <summary>
        /// The controller style to show for a_deviceStyle: the chosen one when the setting
        /// overrides it.
        /// </summary>
        public InputDeviceStyle GetOverrideInputDeviceStyle(InputDeviceStyle a_deviceStyle)
        {
            return OverrideControllerStyle ? ControllerStyle : a_deviceStyle;
        }
    }
}
