/*
 * Keyed text colour entries stored as a ScriptableObject asset. Lookups go through TextColours,
 * which yields nothing when the array is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[CreateAssetMenu(fileName = "ColourScheme", menuName = "UI/Colour Schemes", order = 100)]
public class UIColourScheme : ScriptableObject
{
    [Serializable]
    public struct ColourScheme
    {
        public string Key;
        public Color Value;
        public bool UseLabelSaturation;
        public bool UseLabelBrightness;
        [Range(0f, 1f)]
        public float BrightnessIncrease;
    }

    public ColourScheme[] m_textColours;

    public IEnumerable<ColourScheme> TextColours
    {
        get
        {
            if(m_textColours != null) {
                foreach(var item in m_textColours) {
                    yield return item;
                }
            }
        }
    }

    /// <summary>
    /// When a flag is set, it starts from the scheme colour in HSB. For example, a label brightness
    /// of 0.4 plus an increase of 0.2 gives 0.6, and saturation takes the lower of the two.
    /// </summary>
    public static Color ApplyColourScheme(HSBColor a_color, ColourScheme a_colourScheme)
    {
        if(a_colourScheme.UseLabelBrightness || a_colourScheme.UseLabelSaturation) {
            var hlp = HSBColor.FromColor(a_colourScheme.Value);
            if(a_colourScheme.UseLabelBrightness) {
                hlp.b = a_color.b + a_colourScheme.BrightnessIncrease;
            }
            if(a_colourScheme.UseLabelSaturation) {
                hlp.s = Mathf.Min(a_color.s, hlp.s);
            }
            return hlp.ToColor();
        }

        return a_colourScheme.Value;
    }

    /// <summary>
    /// With duplicate keys the first match wins. A missing key returns the default struct, whose
    /// Value is (0,0,0,0).
    /// </summary>
    public ColourScheme GetTextColour(string a_key)
    {
        return TextColours.FirstOrDefault(c => c.Key == a_key);
    }
}
