using System;
using System.Collections.Generic;
using Fentera.Data;

/// <summary>
/// The decks the player chose for one challenge, kept with that challenge's data in the profile.
/// Each Auto flag tells whether that deck is still the recommended one, picked for the player,
/// rather than one built by hand.
/// </summary>
[Serializable]
public class PlayerDeckData
{
    public List<CardData> EncounterCardData = new List<CardData>();
    public List<CardData> EquipmentCardData = new List<CardData>();
    public List<CardData> CompanionCardData = new List<CardData>();
    public List<CardData> LoadoutCardData = new List<CardData>();

    public bool AutoEncounter;
    public bool AutoEquipment;
    public bool AutoCompanion;
    public bool AutoLoadout;
}
