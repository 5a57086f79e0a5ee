using System;
using System.Collections.Generic;

namespace Fentera.Data
{
    /// <summary>
    /// A run in progress, as saved each time the map takes focus: the challenge (its card and its
    /// progress), the player, what the player wears, carries and follows, the table's decks and
    /// the map.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public CardData ChallengeCardData;
        public ChallengeSaveData ChallengeSaveData;
        public PlayerData PlayerData = new PlayerData();
        public CardData CompanionCardData;
        public List<CardData> InventoryCardData = new List<CardData>();
        public List<CardData> ReserveCardData = new List<CardData>();
        public List<CardData> ModifierCardData = new List<CardData>();
        public List<CardData> UtilityCardData = new List<CardData>();
        public List<CardData> TrialsCardData = new List<CardData>();
        public DeckData DeckData = new DeckData();
        public MapData MapData;
    }
}
