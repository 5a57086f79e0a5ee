using System;

/// <summary>
/// The group a debug option (a setting or an action) is listed under in the debug menu.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
public class DebugCategoryAttribute : Attribute
{
    private readonly string m_category;

    public DebugCategoryAttribute(string a_category)
    {
        m_category = a_category;
    }

    public string Category
    {
        get { return m_category; }
    }
}
