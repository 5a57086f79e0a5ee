using UnityEngine;

/// <summary>
/// Puts the texts of string libraries on labels: UILocalize.Set/Append and UILabel.SetText read
/// the reader's text in the current language, format it with its parameters (each localised
/// with the same library) and, given a colour scheme key, colour the label with that scheme.
/// </summary>
public static class LocalisedTextExtensions
{
    public static void Set(this UILocalize a_localize, IStringLibraryReader a_reader, StringLibrary a_library)
    {
        Set(a_localize, a_reader, a_library, null);
    }

    /// <summary>
    /// Replaces the label's text. A null reader clears it.
    /// </summary>
    public static void Set(this UILocalize a_localize, IStringLibraryReader a_reader, StringLibrary a_library, string a_colourSchemeKey, params object[] a_parameters)
    {
        UILabel label = a_localize.GetComponent<UILabel>();
        label.text = a_reader == null ? string.Empty : GetText(a_reader, a_library, a_parameters);
        ApplyColourScheme(label, a_colourSchemeKey);
    }

    public static void Append(this UILocalize a_localize, IStringLibraryReader a_reader, StringLibrary a_library)
    {
        Append(a_localize, a_reader, a_library, null);
    }

    /// <summary>
    /// Adds the text after the label's text. A null reader adds nothing.
    /// </summary>
    public static void Append(this UILocalize a_localize, IStringLibraryReader a_reader, StringLibrary a_library, string a_colourSchemeKey, params object[] a_parameters)
    {
        if (a_reader == null)
        {
            return;
        }

        UILabel label = a_localize.GetComponent<UILabel>();
        label.text += GetText(a_reader, a_library, a_parameters);
        ApplyColourScheme(label, a_colourSchemeKey);
    }

    /// <summary>
    /// Sets the label's text from a_reader (a StringLink or other IStringLibraryReader; InControl
    /// hands the action's link over as an object) read from a_library, by default the UI string
    /// library, through the label's UILocalize.
    /// </summary>
    public static void SetText(this UILabel a_label, object a_reader, StringLibrary a_library = null)
    {
        UIUtils.SetLabelText(a_label, (IStringLibraryReader)a_reader, a_library);
    }

    private static string GetText(IStringLibraryReader a_reader, StringLibrary a_library, object[] a_parameters)
    {
        string text = a_reader.GetValue(a_library);
        if (a_parameters == null || a_parameters.Length == 0)
        {
            return text;
        }
        return string.Format(text, LocalisationManager.LocaliseParameters(a_parameters, a_library));
    }

    private static void ApplyColourScheme(UILabel a_label, string a_colourSchemeKey)
    {
        if (string.IsNullOrEmpty(a_colourSchemeKey))
        {
            return;
        }

        UIColourScheme.ColourScheme scheme = UI2D.Instance.ColourScheme.GetTextColour(a_colourSchemeKey);
        a_label.color = UIColourScheme.ApplyColourScheme(HSBColor.FromColor(a_label.color), scheme);
    }
}
