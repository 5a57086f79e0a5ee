// Stand-in for InControl.MouseBindingSource (InControl input library): a binding to a mouse
// button, pressed while the button is held (set through InputManager.SetMouseButtonPressed).
namespace InControl
{
    public class MouseBindingSource : BindingSource
    {
        private readonly Mouse m_control;

        internal MouseBindingSource(Mouse a_control)
        {
            m_control = a_control;
        }

        public Mouse Control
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
                return BindingSourceType.MouseBindingSource;
            }
        }

        internal override float GetValue()
        {
            return InputManager.IsMouseButtonPressed(m_control) ? 1f : 0f;
        }

        internal override bool SameInput(BindingSource a_other)
        {
            MouseBindingSource other = a_other as MouseBindingSource;
            return other != null && other.m_control == m_control;
        }
    }
}
