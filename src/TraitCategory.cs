using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A category of traits.
/// </summary>
public class TraitCategory : ScriptableObject, IStringLibraryOwner, IAsset, ISerializationCallbackReceiver
{
    /// <summary>
    /// Store the assets asset id. Unique within an asset library.
    /// This is represented by the name of the assets game object (i.e. the prefabs shortname), and is distinct from an asset name 
    /// (which is user generated and has no constraints).
    /// This value is unlikely to change unless specific action is taken to do so.
    /// </summary>
    /// <remarks>Serialized.</remarks>
    public string AssetId
    {
        get
        {
            // As with traits, the id is the object name, so renaming the asset changes it.
            return name;
        }
    }

    /// <summary>
    /// Store the assets guid. Unique across all assets.
    /// This is the most reliable way to look up an asset during a session. This value should never change
    /// once it is created.
    /// </summary>
    /// <remarks>Serialized.</remarks>
    public string AssetGuid
    {
        get
        {
            return m_assetGuid;
        }
    }

    public void OnAfterDeserialize()
    {
    }

    /// <summary>
    /// Nothing to do here.
    /// </summary>
    public void OnBeforeSerialize()
    {
    }

    /// <summary>
    /// Get the name of this category.
    /// </summary>
    public StringLink Name
    {
        get
        {
            return m_name;
        }
    }

    /// <summary>
    /// Get the array of sub categories, organized beneath this category.
    /// </summary>
    public TraitCategory[] SubCategories
    {
        get
        {
            return m_subCategories;
        }
    }

    /// <summary>
    /// Get the list of trait types to not display in this category
    /// </summary>
    public List<Trait.Type> HideTraitTypes
    {
        get
        {
            // Returns the serialized list itself, so changes made by a caller alter this category.
            return m_hideTraitTypes;
        }
    }

    /// <summary>
    /// Get whether or not this category and any sub categories below this one should filter out non seen traits.
    /// </summary>
    public bool FilterUnseen
    {
        get
        {
            return m_filterUnseen;
        }
    }

    /// <summary>
    /// Does the specified category own this sub-category?
    /// This is recursive for any sub category, so the second category <see cref="IncludesCategory"/> if it is a child, children of that
    /// child (recursive traversal.)
    /// </summary>
    /// <param name="a_root">The category (which owns the <see cref="SubCategories"/> array) to test.</param>
    /// <param name="a_query">The category which should be a member of the subcategory array. If so, true is returned.</param>
    /// <returns>True if a_query is a_root or a direct or indirect (recursive lookup) member of any sub categories within the category a_root.</returns>
    public static bool IncludesCategory(TraitCategory a_root, TraitCategory a_query)
    {
        // Matching is by reference, not by name or guid. The walk keeps no visited set, so the
        // sub-category graph must be acyclic, and every visited category needs a non-null
        // sub-category array.
        if (object.ReferenceEquals(a_root, a_query))
        {
            return true;
        }

        foreach (TraitCategory subCategory in a_root.m_subCategories)
        {
            if (IncludesCategory(subCategory, a_query))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Get the visual order of a specified category within its parent and its ancestors
    /// (recursively) starting from the root.
    /// </summary>
    /// <param name="a_root">The category representing the top-level parent, above the parent of the specified category.</param>
    /// <param name="a_query">The category which should be queried for an order (rank relative to siblings.)</param>
    /// <param name="a_counter">This method is used recursively. Specify 0 for this argument.</param>
    /// <returns>The order of this category.</returns>
    public static int GetCategoryOrder(TraitCategory a_root, TraitCategory a_query, ref int a_counter)
    {
        // Counts categories in depth-first pre-order, with the root as 0. For root R with subs [A,
        // B], and A with sub [A1]: R=0, A=1, A1=2, B=3.
        if (object.ReferenceEquals(a_root, a_query))
        {
            return a_counter;
        }

        for (int idx = 0; idx != a_root.m_subCategories.Length; ++idx)
        {
            // The counter keeps growing through subtrees that fail to match, which gives later
            // siblings their higher order.
            ++a_counter;
            int counter = GetCategoryOrder(a_root.m_subCategories[idx], a_query, ref a_counter);
            if (counter != Int32.MaxValue)
            {
                return counter;
            }
        }

        // Int32.MaxValue marks not found; it is larger than any real order.
        return Int32.MaxValue;
    }

    /// <summary>
    /// Get the string library used for trait strings.
    /// </summary>
    public StringLibrary StringLibrary
    {
        get
        {
            // Categories take all their strings from the shared trait library and have none of
            // their own.
            return TraitStringLibrary.Instance;
        }
    }

    [SerializeField, HideInInspector]
    private string m_assetGuid;
    [SerializeField]
    private TraitCategory[] m_subCategories;
    [SerializeField]
    private StringLink m_name = new StringLink();
    [SerializeField]
    private bool m_filterUnseen;
    [SerializeField]
    private List<Trait.Type> m_hideTraitTypes = new List<Trait.Type>();
    [SerializeField]
    private bool m_assetVisible;
}
