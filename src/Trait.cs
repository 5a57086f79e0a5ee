using System;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// A trait describes a trait of an equipment card in the game.
/// A trait displays its name, description, and icon on the card,
/// and may have a resource associated with it.
/// </summary>
public class Trait : MonoBehaviour, IKeywordOwner, IStringLibraryOwner, IStringLibraryProxy, IAsset, ISerializationCallbackReceiver, IValidatable
{
    /// <summary>
    /// What type this trait is.
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// A positive trait.
        /// </summary>
        Positive,
        /// <summary>
        /// A negative trait.
        /// </summary>
        Negative,
        /// <summary>
        /// A neutral trait.
        /// </summary>
        Neutral,
    }

    /// <summary>
    /// Store the assets asset id. Unique within an asset library.
    /// This is represented by the name of the assets game object (i.e. the prefabs shortname), and is distinct from an asset name 
    /// (which is user generated and has no constraints).
    /// This value is unlikely to change unless specific action is taken to do so.
    /// </summary>
    /// <remarks>Serialized.</remarks>
    public string AssetId
    {
        // The id is the GameObject name, so renaming the prefab changes the id that asset lookups
        // use.
        get
        {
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
            // Read-only here; the guid is serialized and nothing in this class assigns it.
            return m_assetGuid;
        }
    }

    /// <summary>
    /// Nothing to do here.
    /// </summary>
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
    /// Get the possibly zero length array of categories this trait belongs to.
    /// </summary>
    public TraitCategory[] Categories
    {
        get
        {
            // An empty result is never cached, so a trait with no categories re-resolves its links
            // on every read. A non-empty array is kept, and later link edits are not seen.
            if (m_categories == null || m_categories.Length == 0)
            {
                m_categories = m_categoryLinks.Resolve<TraitCategoryLink, TraitCategory>().ToArray();
            }

            return m_categories;
        }
    }

    /// <summary>
    /// Get a string library with strings specific to the configuration performed by a designer.
    /// </summary>
    public StringLibrary StringLibrary
    {
        get
        {
            // Unity's null check also catches a destroyed component, which is then looked up
            // again.
            if (m_stringLibrary == null)
            {
                m_stringLibrary = GetComponent<StringLibrary>();
            }

            return m_stringLibrary;
        }
    }

    /// <summary>
    /// Get an enumerator which yields the keywords. Good for iterating over them
    /// for validation or for enumeration.
    /// </summary>
    public IEnumerable<Keyword> Keywords
    {
        get
        {
            foreach (Keyword keyword in m_keywords)
            {
                yield return keyword;
            }
        }
    }

    /// <summary>
    /// Get an enumerator which yields all additional string libraries
    /// this owner tries to use before this string library or its parent asset string library.
    /// </summary>
    public IEnumerable<StringLibrary> ProxyStringLibraries
    {
        get
        {
            // Only the shared trait string library is added as a proxy.
            yield return TraitStringLibrary.Instance;
        }
    }

    /// <summary>
    /// Get an enumerator which yields all the design config sub strings: validatable objects that contain localized strings which
    /// require designer configuration
    /// Used for validation of these strings
    /// </summary>
    public IEnumerable<IValidatable> Validatables
    {
        get
        {
            // Only the title and description are offered for string validation; keywords are not.
            yield return Title;
            yield return Description;
        }
    }

    /// <summary>
    /// Validate this trait's configuration.
    /// </summary>
    /// <param name="a_context">The context (object which triggered validation which contains this object, or this object itself.)</param>
    /// <param name="a_failCallback">What do we do on failed validation? ((Object, string) -&gt; void)</param>
    public void Validate(UnityEngine.Object a_context, Action<UnityEngine.Object, string> a_failCallback)
    {
        // One failure is reported for each null entry in the resolved categories.
        foreach (TraitCategory category in Categories)
        {
            if (category == null)
            {
                string message = "Trait has a null category";
                a_failCallback(this, message);
            }
        }
    }

    #region Editor

    public VariableString Title
    {
        get
        {
            return m_titleVariableString;
        }
    }

    public VariableString Description
    {
        get
        {
            return m_descriptionVariableString;
        }
    }



    public string TitlePreview
    {
        get
        {
            // Previews resolve through this trait's own string library.
            return m_titleVariableString.GetPreview(StringLibrary);
        }
    }

    public string DescriptionPreview
    {
        get
        {
            return m_descriptionVariableString.GetPreview(StringLibrary);
        }
    }

    [SerializeField, HideInInspector]
    private string m_assetGuid;
    [SerializeField]
    private string m_iconSpriteName;

    [SerializeField]
    private List<TraitCategoryLink> m_categoryLinks = new List<TraitCategoryLink>();
    [SerializeField, HideInInspector, NodeCanvas.Framework.IncludeParseVariables]
    private VariableString m_titleVariableString = new VariableString();
    [SerializeField, HideInInspector, NodeCanvas.Framework.IncludeParseVariables]
    private VariableString m_descriptionVariableString = new VariableString();
    [SerializeField]
    private List<Keyword> m_keywords = new List<Keyword>();
    /// <summary>
    /// Held as a plain Component, so readers must check its type before treating it as a
    /// TraitResource.
    /// </summary>
    [SerializeField, HideInInspector]
    private Component m_resource;
    [SerializeField]
    private Trait.Type m_traitType;
    [SerializeField]
    private TraitCondition[] m_conditions;
    [SerializeField]
    private bool m_assetVisible;

    /// <summary>
    /// Not serialized, since it is private without SerializeField; Categories rebuilds it from
    /// m_categoryLinks after load.
    /// </summary>
    private TraitCategory[] m_categories; // derived at runtime
    private StringLibrary m_stringLibrary;

    /// <summary>
    /// Get the assets local icon id. This is unique across the entire asset bundle in which this asset belongs.
    /// </summary>
    /// <remarks>Serialized.</remarks>
    public string IconSpriteName
    {
        get
        {
            return m_iconSpriteName;
        }
    }

    /// <summary>
    /// Get the resource (trait resource derived monobehaviour) used when this trait is displayed.
    /// If null, no resource is displayed.
    /// </summary>
    public UnityEngine.Component Resource
    {
        get
        {
            return m_resource;
        }
    }

    /// <summary>
    /// Get the type of this trait.
    /// </summary>
    public Trait.Type TraitType
    {
        get
        {
            return m_traitType;
        }
    }

    /// <summary>
    /// Determine if this trait should be presented to the player.
    /// If no conditions are specified, this will always return true.
    /// If any condition fails, this will return false (but the trait will still be serialized and present on disk.)
    /// </summary>
    /// <param name="a_card">The card which should be used to evaluate all conditions on.</param>
    /// <returns>True if all conditions pass.</returns>
    public bool IsVisible(Card a_card)
    {
        // Conditions run in array order, and the first failure returns at once, so later
        // conditions are not evaluated for that card.
        if (Conditions != null)
        {
            foreach (TraitCondition condition in Conditions)
            {
                if (!condition.Validate(a_card))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Get the array of conditions for this trait.
    /// </summary>
    public TraitCondition[] Conditions
    {
        get
        {
            return m_conditions;
        }
    }
    #endregion

    /// <summary>
    /// Verify configuration.
    /// </summary>
    /// <param name="a_card">The card we are verifying.</param>
    public void CheckConfig(Card a_card)
    {
        foreach (TraitCategory category in Categories)
        {
            
        }

        // Labels are the object name plus a suffix; an object named "Snare" reports as "Snare
        // Title" and "Snare Description".
        Title.CheckConfig(name + " Title", a_card);
        Description.CheckConfig(name + " Description", a_card);
    }

    /// <summary>
    /// Update all blackboards based on changes to bb ready variables.
    /// </summary>
    /// <param name="a_blackboard">The parent blackboard for all nested ones.</param>
    /// <param name="a_nestedBlackboards">The child blackboards. May be modified by this method (but the list will not be replaced.)</param>
    public void UpdateBBFields(IBlackboard a_blackboard = null, List<IBlackboard> a_nestedBlackboards = null)
    {
        // NodeCanvas binds the BBParameter fields found on this trait to the given blackboard and
        // its nested ones.
        BBParameter.SetBBFields(this, a_blackboard, a_nestedBlackboards);
    }
}
