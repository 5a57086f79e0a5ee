namespace Fentera.Quality
{
    /// <summary>
    /// The hardware a build runs on, as far as quality settings and memory care.
    /// </summary>
    public enum Platform
    {
        PC,
        PS4,
        PS4Pro,
        PS4Pro_1080,
        XboxOne,
        XboxOneS,
        XboxOneScorpio,
        Switch
    }
}
