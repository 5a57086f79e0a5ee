using System;

namespace Fentera.Platform.Models
{
    /// <summary>
    /// What the platform shows its friends of the player (on Steam, the rich presence status), as
    /// set for each challenge card and for the menus.
    /// </summary>
    [Serializable]
    public class PlatformPresence
    {
        public string Status;
    }
}
