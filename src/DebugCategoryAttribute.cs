using System;

/// <summary>
/// The group a debug option (a setting or an action) is listed under in the debug menu.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
public class DebugCategoryAttribute : Attribute
{
    public DebugCategoryAttribute(string a_category)
    {
    }
}
