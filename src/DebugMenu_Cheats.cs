/// <summary>
/// Cheat switches of the debug menu, read by the game where each applies. All are off (zero) until
/// the debug menu sets them.
/// </summary>
public static class DebugMenu_Cheats
{
    public static bool AllTrials;
    public static int D100;
    public static bool DiceCheat;
    public static bool DisablePointUploading;
    public static bool ForceChallengeIntroductions;
    public static bool IgnoreUnseen;
    public static bool InfiniteCombatIntro;
    public static bool LoopShards;
    public static bool QuickAdventure;
    public static bool RunCompletedEncounters;
    public static bool SkipKallasCaravanOutCamera;
    public static bool SkipSpices;
    public static bool TrialsFailAll;
    public static bool TrialsWinAll;
}
