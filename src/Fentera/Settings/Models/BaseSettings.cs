using System;

namespace Fentera.Settings.Models
{
    /// <summary>
    /// One section of the settings, as the settings menu lists it: the string key of its name and
    /// its icon. Its values are the public fields of the subclasses, which the settings files
    /// keep.
    /// </summary>
    [Serializable]
    public abstract class BaseSettings
    {
        public abstract string Name { get; }

        public abstract string Icon { get; }
    }
}
