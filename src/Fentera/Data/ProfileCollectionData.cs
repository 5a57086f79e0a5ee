using System;
using System.Collections.Generic;

namespace Fentera.Data
{
    /// <summary>
    /// What the game keeps on a machine: the save slots, which slot was saved last, and what
    /// every slot shares: the player's control bindings and the paid add-ons seen.
    /// </summary>
    [Serializable]
    public class ProfileCollectionData
    {
        public List<SlotData> Slots = new List<SlotData>();

        /// <summary>
        /// The slot saved most recently, -1 before any.
        /// </summary>
        public int MostRecentSlot = -1;

        /// <summary>
        /// One line per rebound action, "Action=Source:Control,Source:Control", as the
        /// InputManager writes them; empty for the default bindings.
        /// </summary>
        public List<string> ControlBindings = new List<string>();

        /// <summary>
        /// The paid add-ons whose store page the player has seen, by asset id.
        /// </summary>
        public List<string> SeenPaidAddons = new List<string>();
    }
}
