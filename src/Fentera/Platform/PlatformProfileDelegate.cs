using Fentera.Data;

namespace Fentera.Platform
{
    /// <summary>
    /// The outcome of a profile load, save or delete, with the platform's message and the
    /// profile collection as it stands afterwards (null when there is none).
    /// </summary>
    public delegate void PlatformProfileDelegate(bool a_successful, string a_message, ProfileCollectionData a_data);
}
