/*
 * Collects map layouts into a serializable set and exposes the cards and spices placed in them.
 * Each entry resolves its layout definition, preferring the link over the directly assigned
 * prefab. GetCards and the private spice walk go through every layout's slots, read their ids, and
 * look each one up in the CardManager or AssetManager singleton. The walks are lazy, so lookups
 * happen only while a caller enumerates, and they use whatever managers exist at that moment.
 * MapLayoutSetLink lets other assets reference a set through the asset manager's map layout set
 * library.
 */
using Fentera.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

//
// Represents a set of map layouts that you define and wish to use in-game
//

public class MapLayoutSet : MonoBehaviour,
  ICardHolder,
  ITaskHolderProxy,
  IAsset,
  ISerializationCallbackReceiver
{
  /// <summary>
  /// Returned by both Id and AssetId, so changing it through the Id setter also changes the asset
  /// id.
  /// </summary>
  [SerializeField]
  private string m_id;

  [SerializeField]
  [HideInInspector]
  private string m_assetGuid;

  [SerializeField]
  private bool m_assetVisible;

  [SerializeField]
  private List<Entry> m_entries = new List<Entry>();

  public string Id
  {
    get { return m_id; }
    set { m_id = value; }
  }

  public List<Entry> Entries
  {
    get { return m_entries; }
  }

  /// <summary>
  /// Entries whose definition does not resolve, empty card ids and ids with no matching card are
  /// skipped silently. A card id that appears in two slots is yielded once for each slot it appears
  /// in.
  /// </summary>
  public IEnumerable<Card> GetCards()
  {
    for (int i = 0; i < m_entries.Count; ++i)
    {
      Entry entry = m_entries[i];
      MapLayoutDefinition mapLayout = entry.Definition;
      if (mapLayout == null)
        continue;

      MapSlotData[] slots = mapLayout.Data.SlotData;
      for (int slotIndex = 0; slotIndex < slots.Length; ++slotIndex)
      {
        MapSlotData slot = slots[slotIndex];
        List<CardData> cardList = slot.CardData;
        for (int cardDataIndex = 0; cardDataIndex < cardList.Count; ++cardDataIndex)
        {
          CardData cardData = cardList[cardDataIndex];
          string cardId = cardData.Id;
          if (string.IsNullOrEmpty(cardId))
            continue;

          Card card = null;
          // With no CardManager instance every lookup is skipped, so the sequence comes out empty
          // rather than throwing.
          if (CardManager.Instance != null)
          {
            card = CardManager.Instance.GetCardById(cardId);
          }

          if (card != null)
            yield return card;
        }
      }
    }
  }

  /// <summary>
  /// Both task holder methods run the same spice walk, and each call starts a fresh enumeration.
  /// </summary>
  public IEnumerable<ITaskHolder> GetTaskHolders()
  {
    foreach (Spice spice in EnumerateSpices())
    {
      yield return spice;
    }
  }

  public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
  {
    foreach (Spice spice in EnumerateSpices())
    {
      yield return spice;
    }
  }
  
  /// <summary>
  /// Follows the same entry and slot walk as GetCards but reads SpiceData and resolves ids through
  /// the asset manager's spice library.
  /// </summary>
  private IEnumerable<Spice> EnumerateSpices()
  {
    for (int i = 0; i < m_entries.Count; ++i)
    {
      Entry entry = m_entries[i];
      MapLayoutDefinition mapLayout = entry.Definition;
      if (mapLayout == null)
        continue;

      MapSlotData[] slots = mapLayout.Data.SlotData;
      for (int slotIndex = 0; slotIndex < slots.Length; ++slotIndex)
      {
        MapSlotData slot = slots[slotIndex];
        List<SpiceData> spiceList = slot.SpiceData;
        for (int spiceDataIndex = 0; spiceDataIndex < spiceList.Count; ++spiceDataIndex)
        {
          SpiceData spiceData = spiceList[spiceDataIndex];
          string spiceId = spiceData.Id;
          if (string.IsNullOrEmpty(spiceId))
            continue;

          Spice spice = null;

          if (AssetManager.Instance != null)
          {
            spice = AssetManager.Instance.Spices.GetById(spiceId);
          }

          if (spice != null)
            yield return spice;
        }
      }
    }
  }

  #region IAsset

  public string AssetId { get { return m_id; } }
  public string AssetGuid { get { return m_assetGuid; } }

  #endregion

  #region ISerializationCallbackReceiver

  public void OnAfterDeserialize()
  {
  }

  public void OnBeforeSerialize()
  {
  }

  #endregion // ISerializationCallbackReceiver

  #region Nested

  [System.Serializable]
  public class Entry
  {
    [SerializeField, FormerlySerializedAs("Data"), FormerlySerializedAs("Definition")]
    private MapLayoutDefinition m_definitionPrefab;

    [SerializeField]
    private MapLayoutDefinitionLink m_definitionLink;

    /// <summary>
    /// The map layout definition held by this entry.
    /// </summary>
    public MapLayoutDefinition Definition
    {
      get
      {
        // A resolvable link takes precedence, and the prefab is only a fallback.
        MapLayoutDefinition def = m_definitionLink.Resolve();
        if (def != null)
          return def;

        return m_definitionPrefab;
      }

      set
      {
        // Clearing the prefab makes the link the only source. If the link later resolves to null,
        // Definition returns null instead of an old prefab.
        m_definitionLink = new MapLayoutDefinitionLink(value);
        m_definitionPrefab = null;
      }
    }
  }

  #endregion // Nested
}

[System.Serializable]
public class MapLayoutSetLink : AssetLink<MapLayoutSet>
{
  public MapLayoutSetLink()
  {
  }

  public MapLayoutSetLink(MapLayoutSet a_mapLayoutSet)
  {
    Set(a_mapLayoutSet);
  }

  public override System.Type Type
  {
    get { return typeof(MapLayoutSet); }
  }

  public override IAssetQuery<MapLayoutSet> AssetLibrary
  {
    // Supplies the library used to find the set this link refers to.
    get { return AssetManager.Instance.MapLayoutSets; }
  }
}
