// Stand-in for UnityEngine.SystemLanguage (Unity engine): the languages the code names, with the
// engine's numbers.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Hungarian = 18,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Polish = 27,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Ukrainian = 38,
        ChineseSimplified = 40,
    }
}
