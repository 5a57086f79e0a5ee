using System;
using System.Reflection;
using Fentera;

public static class ModTypeConverter
{
    private static Assembly m_gameAssembly;

    public static Assembly GameAssembly
    {
        get
        {
            if (m_gameAssembly == null)
            {
                // Loaded on first use and cached for later calls.
                m_gameAssembly = Assembly.Load("Assembly-CSharp");
            }

            return m_gameAssembly;
        }
    }
    /// <summary>
    ///   Returns true if the type provided requires custom type conversion.
    /// </summary>
    public static bool Check(string a_typeName)
    {
        return (a_typeName.StartsWith("Fentera.Modding."));
    }

    /// <summary>
    /// Maps a modding type name onto the game assembly. For example, "Fentera.Modding.Foo,
    /// HoF2_modding" becomes "Foo, Assembly-CSharp". Every occurrence of each token is replaced.
    /// </summary>
    public static string ConvertFrom(string a_typeName)
    {
        return ConvertFrom(a_typeName, "Assembly-CSharp");
    }

    private static string ConvertFrom(string a_typeName, string a_assemblyName)
    {      
        a_typeName = a_typeName.Replace("HoF2_modding", a_assemblyName);
        a_typeName = a_typeName.Replace("Fentera.Modding.", string.Empty);
        return a_typeName;
    }
}
