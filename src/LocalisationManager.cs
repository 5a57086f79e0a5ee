using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the values put into texts (cards, card lists, keywords, creature types, string readers)
/// into their text in the current language. Each value type is localised by the function added
/// for it; string readers read their own text, and any other value is left as it is.
/// </summary>
public class LocalisationManager : MonoBehaviour, IGlobalSingleton
{
    public delegate string LocaliseDelegate(object a_object, StringLibrary a_library);

    private static LocalisationManager m_instance;

    private readonly Dictionary<Type, LocaliseDelegate> m_localisers = new Dictionary<Type, LocaliseDelegate>();

    public static LocalisationManager Instance
    {
        get { return m_instance; }
    }

    public bool HasInstance
    {
        get { return m_instance != null; }
    }

    private void Awake()
    {
        m_instance = this;

        Add(typeof(Card), Card.LocaliseCard);
        Add(typeof(List<Card>), Card.LocaliseCardList);
        Add(typeof(CardLink), CardLink.LocaliseCard);
        Add(typeof(List<CardLink>), CardLink.LocaliseCardList);
    }

    private void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    /// <summary>
    /// Localises values of exactly a_type (or of a subclass without its own function) with
    /// a_localise. A later Add for the same type replaces the earlier one.
    /// </summary>
    public void Add(Type a_type, LocaliseDelegate a_localise)
    {
        m_localisers[a_type] = a_localise;
    }

    public object LocaliseParameter(object a_value, StringLibrary a_library)
    {
        for (Type type = a_value.GetType(); type != null; type = type.BaseType)
        {
            LocaliseDelegate localise;
            if (m_localisers.TryGetValue(type, out localise))
            {
                return localise(a_value, a_library);
            }
        }

        IStringLibraryReader reader = a_value as IStringLibraryReader;
        if (reader != null)
        {
            return reader.GetValue(a_library);
        }

        return a_value;
    }

    /// <summary>
    /// Each parameter localised with a_library, for string.Format. Null parameters stay null, and
    /// without a manager the parameters are given back as they are.
    /// </summary>
    public static object[] LocaliseParameters(object[] a_params, StringLibrary a_library)
    {
        if (m_instance == null)
        {
            return a_params;
        }

        object[] localised = new object[a_params.Length];
        for (int i = 0; i < a_params.Length; i++)
        {
            localised[i] = a_params[i] == null ? null : m_instance.LocaliseParameter(a_params[i], a_library);
        }
        return localised;
    }
}
