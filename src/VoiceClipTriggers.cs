using System;
using UnityEngine;

/// <summary>
/// Represents a voice clip resource to add to play list.
/// </summary>
public class VoiceClipTriggers : ScriptableObject, IStringLibraryOwner
{
    /// <summary>
    /// A timed trigger entity.
    /// </summary>
    [Serializable]
    public class Trigger
    {
        /// <summary>
        /// Playback time at which Name is raised. The owning Triggers array should stay non-null,
        /// since players read its Length directly.
        /// </summary>
        public float Time;
        public string Name;
    }

    /// <summary>
    /// Gets or sets the audio clip to play.
    /// </summary>
    public AudioClip Audio;

    /// <summary>
    /// Gets or sets the subtitle string link.
    /// </summary>
    public StringLink Subtitle;

    /// <summary>
    /// Gets or sets the triggers.
    /// </summary>
    public Trigger[] Triggers;

#region IStringLibraryOwner implementation

    /// <summary>
    /// Gets the string library provider interface.
    /// </summary>
    public StringLibrary StringLibrary { get { return VOStringLibrary.Instance; } }
#endregion
}
