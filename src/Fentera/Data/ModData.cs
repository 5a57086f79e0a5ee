using System;

namespace Fentera.Data
{
    /// <summary>
    /// A mod that a save slot is played with, by its name.
    /// </summary>
    [Serializable]
    public class ModData
    {
        public string Name;
    }
}
