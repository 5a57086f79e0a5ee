// Stand-in for NodeCanvas.Framework.GlobalBlackboard (NodeCanvas library): a blackboard found by name
// (its GameObject's name). A BBParameter named "Blackboard Name/Variable" reads a global variable.
using UnityEngine;

namespace NodeCanvas.Framework
{
    public class GlobalBlackboard : Blackboard
    {
        /// <summary>
        /// The active global blackboard called a_name, or null.
        /// </summary>
        public static GlobalBlackboard Find(string a_name)
        {
            GlobalBlackboard[] all = FindObjectsOfType<GlobalBlackboard>();
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i].name == a_name)
                {
                    return all[i];
                }
            }
            return null;
        }
    }
}
