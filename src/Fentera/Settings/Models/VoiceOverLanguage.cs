namespace Fentera.Settings.Models
{
    /// <summary>
    /// The language voice lines are played in.
    /// </summary>
    public enum VoiceOverLanguage
    {
        English,
        ChineseSimplified,
    }
}
