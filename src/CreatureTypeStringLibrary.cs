/*
 * Turns CreatureType enum values into localised text. On Start the component registers its
 * Localise method with LocalisationManager for the CreatureType type. When Localise is called, it
 * maps the value to one of the serialized StringLinks and resolves that link against the
 * StringLibrary component on the same GameObject.
 */
using UnityEngine;

//------------------------------------
/// <summary>
/// This is a local string library for the creature database.
/// </summary>
[RequireComponent(typeof(LocalStringLibrary))]
public class CreatureTypeStringLibrary : MonoBehaviour, IStringLibraryOwner
{
    [SerializeField] private StringLink m_empire;
    [SerializeField] private StringLink m_corrupted;
    [SerializeField] private StringLink m_norse;
    [SerializeField] private StringLink m_thieves;
    [SerializeField] private StringLink m_skulls;
    [SerializeField] private StringLink m_ogre;
    [SerializeField] private StringLink m_mage;
    [SerializeField] private StringLink m_wraith;
    [SerializeField] private StringLink m_treants;
    [SerializeField] private StringLink m_shadows;
    [SerializeField] private StringLink m_goblins;
    private void Start()
    {
        // Registration happens in Start, so LocalisationManager.Instance must already exist by
        // then; if it is null this line throws a NullReferenceException.
        LocalisationManager.Instance.Add(typeof(CreatureType), Localise);
    }

    /// <summary>
    /// a_object must be a boxed CreatureType, otherwise the cast throws InvalidCastException; a
    /// value with no case in the switch yields an empty string rather than null.
    /// </summary>
    public string Localise(object a_object, StringLibrary a_lib)
    {
        CreatureType    creatureType    = (CreatureType)a_object;
        StringLink      link            = GetStringLink(creatureType);
        if(link != null)
        {
            return link.GetValue(StringLibrary);
        }
        return string.Empty;
    }

    private StringLink GetStringLink(CreatureType a_creatureType)
    {
        // Each enum case returns its own serialized field, so adding a CreatureType needs both a
        // new field and a new case here.
        switch(a_creatureType)
        {
            case CreatureType.Empire:
                return m_empire;

            case CreatureType.Corrupted:
                return m_corrupted;

            case CreatureType.Norse:
                return m_norse;

            case CreatureType.Thieves:
                return m_thieves;

            case CreatureType.Skulls:
                return m_skulls;

            case CreatureType.Mage:
                return m_mage;

            case CreatureType.Ogre:
                return m_ogre;

            case CreatureType.Wraith:
                return m_wraith;

            case CreatureType.Treants:
                return m_treants;

            case CreatureType.Shadows:
                return m_shadows;

            case CreatureType.Goblin:
                return m_goblins;
        }
        return null;
    }

    public StringLibrary StringLibrary
    {
        get
        {
            // Looked up with GetComponent on every access, not cached.
            return GetComponent<StringLibrary>();
        }
    }
}
