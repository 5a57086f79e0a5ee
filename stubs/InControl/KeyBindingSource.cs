// Stand-in for InControl.KeyBindingSource (InControl input library): a binding to a keyboard key
// combination, pressed while all its keys are held (keys set through InputManager.SetKeyPressed).
namespace InControl
{
    public class KeyBindingSource : BindingSource
    {
        private readonly KeyCombo m_control;

        internal KeyBindingSource(KeyCombo a_control)
        {
            m_control = a_control;
        }

        public KeyCombo Control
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
                return m_control.Name;
            }
        }

        public override BindingSourceType BindingSourceType
        {
            get
            {
                return BindingSourceType.KeyBindingSource;
            }
        }

        internal override float GetValue()
        {
            return m_control.IsPressed ? 1f : 0f;
        }

        internal override bool SameInput(BindingSource a_other)
        {
            KeyBindingSource other = a_other as KeyBindingSource;
            return other != null && m_control.SameKeys(other.m_control);
        }
    }
}
