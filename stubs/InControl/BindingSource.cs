// Stand-in for InControl.BindingSource (InControl input library): one input (key combination,
// mouse button or device control) bound to a PlayerAction, reporting its current value.
using System.Text;

namespace InControl
{
    public abstract class BindingSource
    {
        /// <summary>
        /// The readable name of the bound input, e.g. "Left Shift".
        /// </summary>
        public abstract string Name { get; }

        public abstract BindingSourceType BindingSourceType { get; }

        /// <summary>
        /// The input's current value, 0 when released and up to 1 when fully pressed.
        /// </summary>
        internal abstract float GetValue();

        /// <summary>
        /// True when the other source reads the same input as this one.
        /// </summary>
        internal abstract bool SameInput(BindingSource a_other);

        /// <summary>
        /// Splits an enum name into words: "LeftShift" gives "Left Shift", "Action1" gives
        /// "Action 1".
        /// </summary>
        internal static string SplitWords(string a_name)
        {
            StringBuilder builder = new StringBuilder(a_name.Length + 4);
            for (int i = 0; i < a_name.Length; i++)
            {
                char c = a_name[i];
                if (i > 0)
                {
                    char previous = a_name[i - 1];
                    bool wordStart = (char.IsUpper(c) && !char.IsUpper(previous)) || (char.IsDigit(c) && !char.IsDigit(previous));
                    if (wordStart)
                    {
                        builder.Append(' ');
                    }
                }
                builder.Append(c);
            }
            return builder.ToString();
        }
    }
}
