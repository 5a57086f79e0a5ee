/*
 * Holds a term filter and culture-aware whole-number formatting.
 */
using System;
using System.Linq;

public static class StringUtils
{
    /// <summary>
    /// Returns true when a_value contains every plain term and none of the terms prefixed with '-'.
    /// A null or empty term list matches everything, and only a_value is lowercased. For example,
    /// {"fire","-ice"} passes "Fireball" and rejects "Ice fire". Each term must be non-empty,
    /// because First throws on an empty string.
    /// </summary>
    public static bool Search(string[] a_searchStrings, string a_value)
    {
        if (a_searchStrings != null && a_searchStrings.Length > 0)
        {
            string lowerString = a_value.ToLower();
            foreach (var item in a_searchStrings)
            {
                string searchString = item;
                bool matchAll = (item.First() == '-');

                if (matchAll)
                {
                    searchString = item.Substring(1);
                }

                if ((string.IsNullOrEmpty(searchString) == false && lowerString.Contains(searchString))
                    == matchAll)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public static String FormatNumberToCulture(System.Globalization.CultureInfo a_culture, float a_number)
    {
        // The n0 format rounds to a whole number and adds the culture's group separators, so
        // 1234.6 gives 1,235 in en-US.
        return String.Format(a_culture, "{0:n0}", a_number);
    }

    private static System.Globalization.CultureInfo m_currentCultureInfo;
}
