using System.Collections;
using UnityEngine;

/// <summary>
/// Represents a voice clip resource to add to play list.
/// </summary>
public abstract class VoiceClipRef : MonoBehaviour, IVoiceClip
{
    /// <summary>
    /// Get a reference to the VoiceClip.
    /// </summary>
    /// <value>The actual voice clip.</value>
    protected abstract IVoiceClip VoiceClip { get; }

    /// <summary>
    /// Load from profile this voiceClip, if available.
    /// </summary>
    private void LoadFromProfile(IVoiceClip a_clip)
    {
        // Tolerates a null clip, so callers need not check.
        if (a_clip != null) a_clip.LoadFromProfile();
    }

    #region IVoiceClip implementation

    /// <summary>
    /// Gets the clip audio source - derives it from the clip state - only makes sense when clip is playing.
    /// </summary>
    public AudioSource Audio { get { return VoiceClip.Audio; } }
    #endregion

    #region IVoiceClip implementation
    /// <summary>
    /// Unlike Evaluate and LoadFromProfile, the forwarding members assume VoiceClip is non-null and
    /// throw otherwise.
    /// </summary>
    public bool IsPlaying { get { return VoiceClip.IsPlaying; } }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// Gets the identifier of the referenced clip.
    /// </summary>
    /// <value>The identifier.</value>
    public string Id { get { return VoiceClip.Id; } }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// Delay of playback initiation in seconds.
    /// </summary>
    /// <value>The delay.</value>
    public float Delay { get { return VoiceClip.Delay; } }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// The number of seconds remaining until the referenced clip ends playing.
    /// </summary>
    public float TimeLeft { get { return VoiceClip.TimeLeft; } }
    #endregion

    /// <summary>
    /// Gets or sets the clip alternatives.
    /// </summary>
    #region IVoiceClip implementation
    public VoiceClip.Clip[] Clips { get { return VoiceClip.Clips; } set { VoiceClip.Clips = value; } }
    #endregion

    /// <summary>
    /// Gets the clip priority of the referenced clip.
    /// </summary>
    #region IVoiceClip implementation
    public VoiceClip.Priority ClipPriority { get { return VoiceClip.ClipPriority; } }
    #endregion

    /// <summary>
    /// Evaluates the referenced clip after loading it from the profile.
    /// </summary>
    #region IVoiceClip implementation
    public void Evaluate()
    {
        // The abstract getter is read once, so the null check and both calls use the same
        // instance.
        IVoiceClip clip = VoiceClip;
        if (clip != null)
        {
            // The profile is applied before Evaluate, so evaluation sees the profile values.
            LoadFromProfile(clip);
            clip.Evaluate();
        }
    }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// Play the referenced clip.
    /// </summary>
    /// <returns>Coroutine iterator.</returns>
    public IEnumerator Play()
    {
        // Returns the referenced clip's own iterator, so playback, waiting and stopping follow
        // that clip's rules.
        return VoiceClip.Play();
    }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// Stop this clip.
    /// </summary>
    public void Stop()
    {
        VoiceClip.Stop();
    }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// Load from profile.
    /// </summary>
    public void LoadFromProfile()
    {
        // A null reference is passed through and ignored by the private overload.
        IVoiceClip clip = VoiceClip;
        LoadFromProfile(clip);
    }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// As IVoiceClip transform.
    /// </summary>
    Transform IVoiceClip.transform { get { return transform; } }
    #endregion
}
