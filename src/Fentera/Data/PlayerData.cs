using System;
using System.Collections.Generic;

namespace Fentera.Data
{
    /// <summary>
    /// The player's state in a run in progress: the stats, the dice, the poison rules in force,
    /// the run's score, the shards won this run by shard type, and the tokens in the bowl.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public float Health;
        public float MaxHealth;
        public int Gold;
        public int Food;
        public int Fame;
        public int Points;
        public int Poison;
        public int PoisonCounter;
        public float PoisonStepsPerStack;
        public float PoisonDamagePercent;
        public float PoisonFoodHealingModifier;
        public int DiceCount;
        public int DiceRerolls;
        public bool ApprenticeCombat;
        public ScoreData RunScore = new ScoreData();
        public Dictionary<string, List<string>> ShardTypeData = new Dictionary<string, List<string>>();
        public List<TokenOwnerData> TokenOwnerData = new List<TokenOwnerData>();
    }
}
