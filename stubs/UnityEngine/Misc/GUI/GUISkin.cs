// Stand-in for UnityEngine.GUISkin (Unity engine): a set of named GUI styles. There is no skin
// asset, so each name looked up stands for one style of this skin, the same object on every
// lookup; names are matched regardless of case, as in the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUISkin : Object
    {
        private readonly Dictionary<string, GUIStyle> m_styles = new Dictionary<string, GUIStyle>(System.StringComparer.OrdinalIgnoreCase);

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            if (!m_styles.TryGetValue(styleName, out style))
            {
                style = new GUIStyle();
                m_styles.Add(styleName, style);
            }
            return style;
        }
    }
}
