using System;

/// <summary>
/// Lists a static setting or action in the debug menu under its name, with a description of what
/// it does.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
public class DebugAttribute : Attribute
{
    public DebugAttribute(string a_name, string a_description)
    {
    }
}
