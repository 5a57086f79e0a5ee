// Stand-in for InControl.KeyCombo (InControl input library): the keys that must all be held for a
// KeyBindingSource to count as pressed.
using System.Text;

namespace InControl
{
    public struct KeyCombo
    {
        private readonly Key[] m_includes;

        internal KeyCombo(params Key[] a_includes)
        {
            m_includes = a_includes;
        }

        /// <summary>
        /// The key at the given position of the combination.
        /// </summary>
        public Key GetInclude(int a_index)
        {
            return m_includes[a_index];
        }

        internal bool IsPressed
        {
            get
            {
                if (m_includes == null || m_includes.Length == 0)
                {
                    return false;
                }
                for (int i = 0; i < m_includes.Length; i++)
                {
                    if (!InputManager.IsKeyPressed(m_includes[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal bool SameKeys(KeyCombo a_other)
        {
            int count = (m_includes == null) ? 0 : m_includes.Length;
            int otherCount = (a_other.m_includes == null) ? 0 : a_other.m_includes.Length;
            if (count != otherCount)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                if (m_includes[i] != a_other.m_includes[i])
                {
                    return false;
                }
            }
            return true;
        }

        internal string Name
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                int count = (m_includes == null) ? 0 : m_includes.Length;
                for (int i = 0; i < count; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(" + ");
                    }
                    builder.Append(BindingSource.SplitWords(m_includes[i].ToString()));
                }
                return builder.ToString();
            }
        }
    }
}
