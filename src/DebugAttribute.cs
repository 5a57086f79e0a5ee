using System;

/// <summary>
/// Lists a static setting or action in the debug menu under its name, with a description of what
/// it does.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
public class DebugAttribute : Attribute
{
    private readonly string m_name;
    private readonly string m_description;

    public DebugAttribute(string a_name, string a_description)
    {
        m_name = a_name;
        m_description = a_description;
    }

    public string Name
    {
        get { return m_name; }
    }

    public string Description
    {
        get { return m_description; }
    }
}
