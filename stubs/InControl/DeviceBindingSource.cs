// Stand-in for InControl.DeviceBindingSource (InControl input library): a binding to a control of
// the active device, whose value is the value set on that control.
namespace InControl
{
    public class DeviceBindingSource : BindingSource
    {
        private readonly InputControlType m_control;

        internal DeviceBindingSource(InputControlType a_control)
        {
            m_control = a_control;
        }

        public InputControlType Control
        {
            get
            {
                return m_control;
            }
        }

        public override string Name
        {
            get
            {
                return SplitWords(m_control.ToString());
            }
        }

        public override BindingSourceType BindingSourceType
        {
            get
            {
                return BindingSourceType.DeviceBindingSource;
            }
        }

        internal override float GetValue()
        {
            return InputManager.ActiveDevice.GetControlValue(m_control);
        }

        internal override bool SameInput(BindingSource a_other)
        {
            DeviceBindingSource other = a_other as DeviceBindingSource;
            return other != null && other.m_control == m_control;
        }
    }
}
