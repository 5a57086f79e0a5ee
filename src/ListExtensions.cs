using System.Collections.Generic;

/// <summary>
/// Helpers for lists: finding and removing by reference, shuffling, and turning lists of asset
/// links into the assets they name and back.
/// </summary>
public static class ListExtensions
{
    /// <summary>
    /// True when the very object a_item is in a_list. Unlike Contains, an equal but different
    /// object does not count.
    /// </summary>
    public static bool ContainsRef<T>(this IEnumerable<T> a_list, T a_item) where T : class
    {
        foreach (T item in a_list)
        {
            if (ReferenceEquals(item, a_item))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first place that holds the very object a_item, or -1.
    /// </summary>
    public static int IndexOfRef<T>(this List<T> a_list, T a_item) where T : class
    {
        for (int i = 0; i < a_list.Count; i++)
        {
            if (ReferenceEquals(a_list[i], a_item))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Removes the first place that holds the very object a_item, if any.
    /// </summary>
    public static void RemoveRef<T>(this List<T> a_list, T a_item) where T : class
    {
        int index = IndexOfRef(a_list, a_item);
        if (index >= 0)
        {
            a_list.RemoveAt(index);
        }
    }

    /// <summary>
    /// Puts the items in a random order (Fisher-Yates), drawn from the engine's random numbers so a
    /// seeded run shuffles the same way.
    /// </summary>
    public static void Shuffle<T>(this IList<T> a_list)
    {
        for (int i = a_list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T item = a_list[i];
            a_list[i] = a_list[j];
            a_list[j] = item;
        }
    }

    /// <summary>
    /// The assets that the links name, one for each link in order: null for an empty link or one
    /// that names no asset.
    /// </summary>
    public static List<T> Resolve<T>(this IEnumerable<AssetLink<T>> a_links) where T : UnityEngine.Object, IAsset
    {
        List<T> assets = new List<T>();
        foreach (AssetLink<T> link in a_links)
        {
            assets.Add(link != null ? link.Resolve() : null);
        }
        return assets;
    }

    /// <summary>
    /// As Resolve(), for callers that name the link type.
    /// </summary>
    public static List<T> Resolve<TLink, T>(this IEnumerable<TLink> a_links) where TLink : AssetLink<T> where T : UnityEngine.Object, IAsset
    {
        return Resolve<T>(a_links);
    }

    /// <summary>
    /// A new link of type TLink to each asset, in order.
    /// </summary>
    public static IEnumerable<TLink> Link<T, TLink>(this IEnumerable<T> a_assets) where TLink : AssetLink<T>, new() where T : UnityEngine.Object, IAsset
    {
        foreach (T asset in a_assets)
        {
            TLink link = new TLink();
            link.Set(asset);
            yield return link;
        }
    }
}
