/// <summary>
/// Profile switches of the debug menu. EnableHistory keeps the map's slot history; off until the
/// debug menu sets it.
/// </summary>
public static class DebugMenu_Profiles
{
    public static bool EnableHistory;
}
