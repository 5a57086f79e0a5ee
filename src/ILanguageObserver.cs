/// <summary>
/// Told by LanguageManager when the current language changes, with the new language code.
/// </summary>
public interface ILanguageObserver
{
    void OnLanguageChanged(string a_languageCode);
}
