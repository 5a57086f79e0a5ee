using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays one clip whose asset path comes from the active voice parameters. Id and Clips throw
/// NotSupportedException, so callers must not read them on this type.
/// </summary>
public class VoiceClipExplicit : MonoBehaviour, IVoiceClip {
    VoiceClipTriggers m_currentClip = null;
    string m_clipAssetPath;

    /// <summary>
    /// Is playing.
    /// </summary>
    #region IVoiceClip implementation
    public bool IsPlaying { get { return Audio.isPlaying; } }
    #endregion

    /// <summary>
    /// The audio source (held by the Voice monobehaviour).
    /// </summary>
    #region IVoiceClip implementation
    public AudioSource Audio { get { return Voice.Instance.Source; } }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// Delay of playback initiation in seconds.
    /// </summary>
    /// <value>The delay.</value>
    public float Delay { get { return 0; } }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// The identifier is not supported for explicit clips.
    /// </summary>
    /// <value>The identifier.</value>
    public string Id { get { throw new NotSupportedException(); } }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// The computed number of seconds remaining until the current audio clip ends playing.
    /// </summary>
    public float TimeLeft {
        // With no clip assigned this is 0. Otherwise, for example, a 4.5 s clip at source time 1.2
        // leaves 3.3 s.
        get { AudioSource src = Audio; var clip = src.clip; return clip != null ? clip.length - src.time : 0f; }
    }
    #endregion

    /// <summary>
    /// Gets or sets the clip alternatives.
    /// </summary>
    #region IVoiceClip implementation
    public VoiceClip.Clip[] Clips { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    #endregion

    /// <summary>
    /// Gets the clip priority - always immediate.
    /// </summary>
    #region IVoiceClip implementation
    public VoiceClip.Priority ClipPriority { get { return VoiceClip.Priority.Immediate; } }
    #endregion

    /// <summary>
    /// Evaluates the clip - takes the clip asset path from the active voice parameters
    /// and requests playback of this clip.
    /// </summary>
    #region IVoiceClip implementation
    public void Evaluate() {
        object[] robs = Voice.Instance.ActiveParams;
        // Exactly one parameter is expected. Any other count, a non-string or an empty path
        // requests nothing.
        if (robs == null || robs.Length != 1) return;
        // Stored here because Play reads the path later, once Voice starts it.
        m_clipAssetPath = robs[0] as String;
        if (string.IsNullOrEmpty(m_clipAssetPath)) return;
        Voice.Instance.Play(this);
    }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// Play the referenced clip.
    /// </summary>
    /// <returns>Coroutine iterator.</returns>
    public IEnumerator Play() {
        AudioSource source = Audio;

        AssetBundleLoadAssetOperation handle = AssetBundleManager.Instance.LoadAssetAsync<VoiceClipTriggers>("voice",
            m_clipAssetPath);
        // A null handle ends the coroutine without playing or showing anything.
        if (handle != null) {
            while (handle.MoveNext()) yield return handle.Current;
            m_currentClip = handle.GetAsset<VoiceClipTriggers>();

            if (m_currentClip != null) {

                source.clip = m_currentClip.Audio;
                source.Play();

                // Triggers is read through Length without a null check, so the asset must hold at
                // least an empty array.
                if (m_currentClip.Triggers.Length > 0) Voice.Instance.ProcessTriggers(m_currentClip, source);

                UIManager ui = UIManager.Instance;
                if (ui && ui.ShowSubs && UI2D.Instance &&
                    m_currentClip.Subtitle != null && m_currentClip.Subtitle.HasKey)
                    UI2D.Instance.Subtitle.Show(m_currentClip.Subtitle, m_currentClip.StringLibrary, source);

                // Read right after Play, so the wait is close to the full clip length. This keeps
                // the coroutine alive until the line ends.
                yield return new WaitForSeconds(TimeLeft);
            }
        }
    }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// Stop this clip.
    /// </summary>
    public void Stop() {
        Audio.Stop();
        // Ends a Play coroutine on this component that is still loading or waiting, so no clip
        // starts after Stop.
        StopAllCoroutines();
        UI2D ui = UI2D.Instance;
        if (ui != null) ui.Subtitle.Hide();

        if (m_currentClip != null) {
            // Only clips with triggers drive animation cues. When one is cut off while the dealer
            // is in the Idle sub-tag, the dealer is sent back to a random idle.
            if (m_currentClip.Triggers.Length > 0) {
                Dealer dealer = Dealer.Instance;
                if (dealer && dealer.IsInSubTag("Idle"))
                    dealer.PlayAnimation("Idle_Random");
            }

            // Cleared so that a repeated Stop does not replay the idle animation.
            m_currentClip = null;
        }
    }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// Load from profile.
    /// </summary>
    public void LoadFromProfile() { }
    #endregion

    #region IVoiceClip implementation

    /// <summary>
    /// As IVoiceClip transform.
    /// </summary>
    Transform IVoiceClip.transform { get { return transform; } }
    #endregion
}
