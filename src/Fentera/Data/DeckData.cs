using System;
using System.Collections.Generic;

namespace Fentera.Data
{
    /// <summary>
    /// The cards of each table deck, discard pile and stockpile of a run in progress, in deck
    /// order.
    /// </summary>
    [Serializable]
    public class DeckData
    {
        /// <summary>
        /// Every list starts empty, so a deck absent from saved data loads as an empty list rather
        /// than null. The field names are the saved keys, so renaming one drops that deck from
        /// existing saves.
        /// </summary>
        public List<CardData> EncounterDeck = new List<CardData>();
        public List<CardData> MonsterDeck = new List<CardData>();
        public List<CardData> CompanionDeck = new List<CardData>();
        public List<CardData> EquipmentDeck = new List<CardData>();
        public List<CardData> BlessingDeck = new List<CardData>();
        public List<CardData> CurseDeck = new List<CardData>();
        public List<CardData> SupplyDeck = new List<CardData>();
        public List<CardData> PainDeck = new List<CardData>();
        public List<CardData> EncounterDiscardDeck = new List<CardData>();
        public List<CardData> MonsterDiscardDeck = new List<CardData>();
        public List<CardData> EquipmentDiscardDeck = new List<CardData>();
        public List<CardData> BlessingDiscardDeck = new List<CardData>();
        public List<CardData> CurseDiscardDeck = new List<CardData>();
        public List<CardData> SupplyDiscardDeck = new List<CardData>();
        public List<CardData> PainDiscardDeck = new List<CardData>();
        public List<CardData> GenericDiscardDeck = new List<CardData>();
        public List<CardData> BanishDeck = new List<CardData>();
        public List<CardData> RewardDeck = new List<CardData>();
        public List<CardData> TrialBossDeck = new List<CardData>();
        public List<CardData> TrialDeck = new List<CardData>();
        public List<CardData> TrialDiscardDeck = new List<CardData>();
        public List<CardData> EncounterStockpile = new List<CardData>();
        public List<CardData> EncounterStockpileDiscard = new List<CardData>();
        public List<CardData> EquipmentStockpile = new List<CardData>();
        public List<CardData> EquipmentStockpileDiscard = new List<CardData>();
    }
}
