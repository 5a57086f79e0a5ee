namespace Fentera.Settings.Models
{
    /// <summary>
    /// The languages the game's texts are written in, as chosen in the settings.
    /// </summary>
    public enum TextLanguage
    {
        English,
        French,
        German,
        Spanish,
        SpanishLatinAmerica,
        Italian,
        PortugueseBrazil,
        Russian,
        Polish,
        Japanese,
        Korean,
        ChineseSimplified
    }
}
