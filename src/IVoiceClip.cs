using System.Collections;
using UnityEngine;

/// <summary>
/// A voice line the Voice system can evaluate, play, queue and stop, with its play progress kept
/// in the profile.
/// </summary>
public interface IVoiceClip
{
    AudioSource Audio { get; }
    bool IsPlaying { get; }
    string Id { get; }
    float Delay { get; }
    float TimeLeft { get; }
    VoiceClip.Clip[] Clips { get; set; }
    VoiceClip.Priority ClipPriority { get; }
    Transform transform { get; }

    /// <summary>
    /// Plays or queues the clip on the Voice system when its priority and limits allow.
    /// </summary>
    void Evaluate();

    /// <summary>
    /// Lasts as long as the audio.
    /// </summary>
    IEnumerator Play();

    void Stop();

    void LoadFromProfile();
}
