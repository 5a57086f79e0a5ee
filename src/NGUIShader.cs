using UnityEngine;

/// <summary>
/// Finds the loaded shader of a name, so materials that came with bundled assets can be pointed at
/// the interface shaders already in memory.
/// </summary>
public static class NGUIShader
{
    /// <summary>
    /// The loaded shader with that name, or null.
    /// </summary>
    public static Shader Find(string a_name)
    {
        foreach (Object shader in Resources.FindObjectsOfTypeAll(typeof(Shader)))
        {
            if (shader.name == a_name)
                return (Shader)shader;
        }
        return null;
    }
}
