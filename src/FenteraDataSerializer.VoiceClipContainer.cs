using System.Collections;
using UnityEngine;

public partial class FenteraDataSerializer
{
	/// <summary>
	/// Carries a voice clip held in data (a companion's line on an encounter card) as a voice
	/// clip of its own; everything is the wrapped clip's.
	/// </summary>
	public class VoiceClipContainer : IVoiceClip
	{
		private readonly VoiceClip m_clip;

		public VoiceClipContainer(VoiceClip a_clip)
		{
			m_clip = a_clip;
		}

		public AudioSource Audio { get { return m_clip.Audio; } }
		public bool IsPlaying { get { return m_clip.IsPlaying; } }
		public string Id { get { return m_clip.Id; } }
		public float Delay { get { return m_clip.Delay; } }
		public float TimeLeft { get { return m_clip.TimeLeft; } }
		public VoiceClip.Clip[] Clips { get { return m_clip.Clips; } set { m_clip.Clips = value; } }
		public VoiceClip.Priority ClipPriority { get { return m_clip.ClipPriority; } }
		public Transform transform { get { return m_clip.transform; } }

		public void Evaluate()
		{
			m_clip.Evaluate();
		}

		public IEnumerator Play()
		{
			return m_clip.Play();
		}

		public void Stop()
		{
			m_clip.Stop();
		}

		public void LoadFromProfile()
		{
			m_clip.LoadFromProfile();
		}
	}
}
