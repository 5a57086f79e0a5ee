/*
 * Turns string asset references into loaded Unity objects. The attribute holds a type, a default
 * bundle and a required flag for a string field. Its static IsNull and Resolve decide whether a
 * reference points at an asset and load it through AssetBundleManager. AssetBundleLinkContainer
 * wraps one such string, reuses those statics, and adds a display name and an asynchronous load.
 */
using System;
using UnityEngine;

public class AssetBundleLinkAttribute : PropertyAttribute
{
    public readonly Type type;
    public readonly string defaultBundle;
    public readonly bool required;

    public AssetBundleLinkAttribute(Type type, string defaultBundle = null, bool required = false)
    {
        this.type = type;
        this.defaultBundle = defaultBundle;
        this.required = required;
    }
    
    /// <summary>
    /// A link counts as null when it is null or empty, or when AssetBundleManager.RefToAsset maps
    /// it to a null or empty asset path.
    /// </summary>
    public static bool IsNull(string a_assetBundleLink)
    {
        if (!string.IsNullOrEmpty(a_assetBundleLink))
        {
            string assetPath = AssetBundleManager.RefToAsset(a_assetBundleLink);

            if (!string.IsNullOrEmpty(assetPath))
            {
                return false;
            }
        }
        return true;
    }

    public static T Resolve<T>(string a_assetBundleLink)
        where T: UnityEngine.Object
    {
        if (IsNull(a_assetBundleLink))
        {
            return null;
        }

        // Component types are not loaded directly: the GameObject stored under the link is loaded
        // and the component is taken from it, so Resolve<Rigidbody> returns that GameObject's
        // Rigidbody.
        if (typeof(Component).IsAssignableFrom(typeof(T)))
        {
            var go = AssetBundleManager.Instance.LoadAsset<GameObject>(a_assetBundleLink);
            return go.GetComponent<T>();
        }
        else
        {
            return AssetBundleManager.Instance.LoadAsset<T>(a_assetBundleLink);
        }
    }
}

[Serializable]
public class AssetBundleLinkContainer
{
    public string m_assetBundleLink;
    public AssetBundleLinkContainer() {}

    public string AssetBundleLink
    {
        get { return m_assetBundleLink;  }
        set { m_assetBundleLink = value; }
    }

    public bool IsNull { get { return AssetBundleLinkAttribute.IsNull(m_assetBundleLink); } }

    /// <summary>
    /// Works on the raw link, not the resolved path: it keeps the text after the last '/' and then
    /// the text before the first '.', so "Props/Trees/Oak.prefab" gives "Oak". Split always returns
    /// at least one element, so both length checks pass.
    /// </summary>
    public string Name
    {
        get
        {
            if (IsNull)
            {
                return "Null";
            }

            string name = m_assetBundleLink;

            string[] pathParts = name.Split('/');
            if (pathParts.Length > 0)
            {
                name = pathParts[pathParts.Length - 1];
            }

            string[] dotParts = name.Split('.');
            if (dotParts.Length > 0)
            {
                name = dotParts[0];
            }

            return name;
        }
    }

    public AssetBundleLoadAssetOperation ResolveAsync() 
    {
        if (IsNull)
        {
            return null;
        }

        return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(AssetBundleLink);
    }

    public T Resolve<T>()
        where T: UnityEngine.Object
    {
        return AssetBundleLinkAttribute.Resolve<T>(AssetBundleLink);
    }

    public override string ToString()
    {
        return IsNull ? "null" : AssetBundleManager.RefToAsset(m_assetBundleLink);
    }
}

[Serializable]
public abstract class AssetBundleLinkDefinition : AssetBundleLinkContainer
{
    protected abstract Type LinkType { get; }
    protected abstract string LinkDefaultBundle { get; }
    protected abstract bool LinkRequired { get; }
}
