/*
 * Holds per-track music settings that MusicManager's crossfade reads: fade-in and fade-out
 * seconds, a 0 to 1 target volume, a pause before the next track and an optional mixer group. It
 * also gives asset identity: the id is the GameObject's name, and the GUID is a hidden serialized
 * string set only through EditorSetAssetGuid.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class MusicSet : SoundSet, IAsset, ISerializationCallbackReceiver
{
	[SerializeField][HideInInspector]
	private string m_assetGuid;

	/// <summary>
	/// When positive, MusicManager waits this long after the clip ends, instead of starting the
	/// next track FadeOutTime seconds early.
	/// </summary>
	[SerializeField]
	private float m_nextTrackDelay;
	[SerializeField]
	private AudioMixerGroup m_audioMixerGroup;
	[SerializeField]
	private bool m_assetVisible;
	[SerializeField]
	private float m_fadeInTime = 3f;
	[SerializeField]
	private float m_fadeOutTime = 3f;
	[SerializeField]
	[Range(0f, 1f)]
	private float m_volume = 1f;

	public float FadeOutTime { get { return m_fadeOutTime; } }
	public float FadeInTime { get { return m_fadeInTime; } }
	public float NextTrackDelay { get { return m_nextTrackDelay; } }
	public float Volume { get { return m_volume; } }
	public AudioMixerGroup MixerGroup { get { return m_audioMixerGroup; } }

    //IAssest
    public string AssetId
    {
        get
        {
            return gameObject.name;
        }
    }
    public string AssetGuid
    {
        get
        {
            return m_assetGuid;
        }
    }

    public void EditorSetAssetGuid(string a_guid)
    {
        m_assetGuid = a_guid;
    }

    public bool IsAssetVisible
    {
        get
        {
            return m_assetVisible;
        }

        set
        {
            m_assetVisible = value;
        }
    }

    public void OnAfterDeserialize()
    {
    }

    public void OnBeforeSerialize()
    {
    }
}
