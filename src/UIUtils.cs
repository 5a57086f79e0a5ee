/*
 * Sets or appends localised label text through the label's UILocalize component. The shorter
 * SetLabelText overloads pass null for the string library or the colour scheme key. A null library
 * falls back to UIManager.StringLibrary.
 */
using UnityEngine;

public static class UIUtils
{
    public static void SetLabelText(UILabel a_label, IStringLibraryReader a_reader, params object[] a_parameters)
    {
        SetLabelText(a_label, a_reader, null, null, a_parameters);
    }

    /// <summary>
    /// A lone string after the reader binds here as the colour scheme key, because C# prefers this
    /// normal form over the params form of the first overload.
    /// </summary>
    public static void SetLabelText(UILabel a_label, IStringLibraryReader a_reader, string a_colourSchemeKey, params object[] a_parameters)
    {
        SetLabelText(a_label, a_reader, null, a_colourSchemeKey, a_parameters);
    }

    public static void SetLabelText(UILabel a_label, IStringLibraryReader a_reader, StringLibrary a_stringLibrary, params object[] a_parameters)
    {
        SetLabelText(a_label, a_reader, a_stringLibrary, null, a_parameters);
    }

    public static void SetLabelText(UILabel a_label, IStringLibraryReader a_reader, StringLibrary a_stringLibrary, string a_colourSchemeKey, params object[] a_parameters)
    {
        UILocalize labelLocalise = a_label.GetComponent<UILocalize>();
        // Without UILocalize, the error is logged and the raw key is shown as the text.
        if (labelLocalise == null)
        {
            Debug.LogError("Missing UILocalize component " + a_label.name, a_label);
            a_label.text = a_reader.Key;
            return;
        }

        StringLibrary stringLibrary = a_stringLibrary;

        if (stringLibrary == null)
        {
            stringLibrary = UIManager.StringLibrary;
        }

        // When there is no reader or key, or the key is absent from the library, the component is
        // passed null instead of the reader.
        if (a_reader == null || !a_reader.HasKey)
        {
            labelLocalise.Set(null, stringLibrary);
            return;
        }

        StringLibraryEntryInfo newEntry = StringLibrary.GetEntryInfoByKey(a_reader.Key, stringLibrary);
        if (newEntry == null)
        {
            labelLocalise.Set(null, stringLibrary);
            return;
        }

        labelLocalise.Set(a_reader, stringLibrary, a_colourSchemeKey, a_parameters);
    }

    /// <summary>
    /// Uses the same fallbacks as SetLabelText but calls Append in place of Set at each step.
    /// </summary>
    public static void AppendText(UILabel a_label, IStringLibraryReader a_reader, StringLibrary a_stringLibrary, string a_colourSchemeKey = null, params object[] a_parameters)
    {
        UILocalize labelLocalise = a_label.GetComponent<UILocalize>();
        if (labelLocalise == null)
        {
            Debug.LogError("Missing UILocalize component " + a_label.name, a_label);
            a_label.text = a_reader.Key;
            return;
        }

        StringLibrary stringLibrary = a_stringLibrary != null ? a_stringLibrary : UIManager.StringLibrary;

        if (a_reader == null || !a_reader.HasKey)
        {
            labelLocalise.Append(null, stringLibrary);
            return;
        }

        StringLibraryEntryInfo newEntry = StringLibrary.GetEntryInfoByKey(a_reader.Key, stringLibrary);
        if (newEntry == null)
        {
            labelLocalise.Append(null, stringLibrary);
            return;
        }

        labelLocalise.Append(a_reader, stringLibrary, a_colourSchemeKey, a_parameters);
    }
}
