/*
 * Named asset that holds a list of card links resolving to cards. It can save those cards and
 * report null entries during validation. Cards is resolved through the links on each read, and
 * both Save and Validate walk it.
 */
using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;

public class CardSet : MonoBehaviour, IAsset, IValidatable, ISerializationCallbackReceiver
{
    public string Id{
        get { return m_id; }
        set{ m_id = value; }
    }

    public string DisplayName
    {
        // Strips a leading "cardset_" in any letter case, so an object named CardSet_Forest shows
        // as Forest; eight is the length of that prefix.
        get { return name.StartsWith( "cardset_", System.StringComparison.OrdinalIgnoreCase ) ? name.Substring( 8 ) : name; }
    }

    public List<Card> Cards
    {
        get{ return m_cardLinks.Resolve(); }
    }

    [SerializeField] string m_id = default;
    [SerializeField, HideInInspector] string m_assetGuid = default;

    [SerializeField] bool m_assetVisible = default;
    [SerializeField] List<CardLink> m_cardLinks = new List<CardLink>();

    public Fentera.Data.CardSetData Save()
    {
        Fentera.Data.CardSetData saveData = new CardSetData();

        foreach( Card card in Cards )
        {
            // Null cards are logged and skipped, so the saved data holds only the cards that
            // resolved.
            if( card != null )
            {
                CardData a_cardData = card.Save();
                saveData.CardData.Add( a_cardData );
            }
            else
            {
                Debug.LogError( "Null card found in cardset " + this, this );
            }
        }
        return saveData;
    }

    #region IAsset implementation
    public string AssetId    {
        get { return m_id; }
    }

    public string AssetGuid    {
        get{ return m_assetGuid; }
    }

    public void OnAfterDeserialize(){}
    public void OnBeforeSerialize(){}
    #endregion

    #region IValidatable implementation
    public IEnumerable<IValidatable> Validatables { get { return Enumerable.Empty<IValidatable>(); } }

    public void Validate( Object a_context, System.Action<Object, string> a_failCallback )
    {
        foreach( Card card in Cards )
        {
            // Reports one failure per null entry, so two missing cards give two calls.
            if( card == null )
            {
                string error = "Cardset contains null card";
                a_failCallback( this, error );
            }
        }
    }
    #endregion
}
