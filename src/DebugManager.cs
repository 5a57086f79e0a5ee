/// <summary>
/// The debug menu's switches as a whole.
/// </summary>
public static class DebugManager
{
    /// <summary>
    /// Turns every cheat and profile switch of the debug menu off again, as when the game starts.
    /// </summary>
    public static void StaticReset()
    {
        DebugMenu_Cheats.AllTrials = false;
        DebugMenu_Cheats.D100 = 0;
        DebugMenu_Cheats.DiceCheat = false;
        DebugMenu_Cheats.DisablePointUploading = false;
        DebugMenu_Cheats.ForceChallengeIntroductions = false;
        DebugMenu_Cheats.IgnoreUnseen = false;
        DebugMenu_Cheats.InfiniteCombatIntro = false;
        DebugMenu_Cheats.LoopShards = false;
        DebugMenu_Cheats.QuickAdventure = false;
        DebugMenu_Cheats.RunCompletedEncounters = false;
        DebugMenu_Cheats.SkipKallasCaravanOutCamera = false;
        DebugMenu_Cheats.SkipSpices = false;
        DebugMenu_Cheats.TrialsFailAll = false;
        DebugMenu_Cheats.TrialsWinAll = false;
        DebugMenu_Profiles.EnableHistory = false;
    }
}
