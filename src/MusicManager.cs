using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the top of a stack of sound sets. Each change crossfades from the active channel to the
/// next one in m_channels, so the outgoing set can fade out while the incoming one fades in.
/// </summary>
public class MusicManager : MonoBehaviour, IGlobalSingleton
{
	public SoundGroup CurrentChannel { get { return m_channels[m_currentChannel]; } }
	public SoundSet CurrentMusic { get { return m_musicStack.Count > 0 ? m_musicStack[m_musicStack.Count - 1].soundSet : null; } }

	private class StackEntry
	{
		public SoundSet soundSet;
		public SoundGroup.SoundGroupState state;
		/// <summary>
		/// -1 means no pending next-track delay to resume.
		/// </summary>
		public float nextTrackDelayRemaining = -1f;
	}

	[SerializeField]
	private SoundGroup[] m_channels;
	[SerializeField]
	private float m_crossFadeTime;
	[SerializeField]
	private bool m_debugStack;

	private List<StackEntry> m_musicStack = new List<StackEntry>();

	private static MusicManager m_instance;

	public static MusicManager Instance
	{
		get
		{
			return m_instance;
		}
	}

	// Use this for initialization
	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		m_instance = null;
	}

	private int m_currentChannel;

	private Coroutine m_crossFade;

	private Coroutine m_nextTrack;

	private float m_nextTrackDelayRemaining;

	private StackEntry Current { get { return m_musicStack.Count > 0 ? m_musicStack[m_musicStack.Count - 1] : null; } }

	private System.Collections.IEnumerator CrossFade(StackEntry a_lastStack, StackEntry a_nextStack, bool a_nextTrack)
	{
		//Remove Old Next Track Fade out
		if (!a_nextTrack && m_nextTrack != null)
		{
			StopCoroutine(m_nextTrack);
			m_nextTrack = null;
		}

		//Set fade times to be used later
		MusicSet lastMusicSet = a_lastStack == null ? null : a_lastStack.soundSet as MusicSet;
		MusicSet nextMusicSet = a_nextStack == null ? null : a_nextStack.soundSet as MusicSet;
		float lastFadeTime = lastMusicSet != null ? lastMusicSet.FadeOutTime : m_crossFadeTime;
		float nextFadeTime = nextMusicSet != null ? nextMusicSet.FadeInTime : m_crossFadeTime;
		float lastVolume = lastMusicSet != null ? lastMusicSet.Volume : 1f;
		float nextVolume = nextMusicSet != null ? nextMusicSet.Volume : 1f;
		float nextDelay = nextMusicSet != null ? nextMusicSet.NextTrackDelay : 0f;

		//Get Tracks to fade Between
		SoundGroup lastGroup = m_channels[m_currentChannel];

		// Channels alternate round-robin, and m_channels must not be empty. With two channels,
		// every fade goes from one channel to the other.
		m_currentChannel++;
		m_currentChannel %= m_channels.Length;
		SoundGroup nextGroup = m_channels[m_currentChannel];

		//Restore Paused State if resuming a song
		if (a_nextStack != null)
		{
			// Resume the saved playback state only when returning to a set, not when advancing to
			// its next track.
			if (a_nextStack.state != null && !a_nextTrack)
			{
				nextGroup.State = a_nextStack.state;
				if (a_nextStack.nextTrackDelayRemaining > 0f)
					nextDelay = a_nextStack.nextTrackDelayRemaining;
			}
			else
			{
				nextGroup.SoundSet = a_nextStack.soundSet;
				a_nextStack.state = null;
			}
		}

		//Set Mixer Group on Next Group
		if(nextMusicSet != null && nextMusicSet.MixerGroup != null)
			nextGroup.Group = nextMusicSet.MixerGroup;

		//Start fading between the tracks
		SoundGroup nextCurrent = nextGroup;
		SoundGroup nextLast = lastGroup;
		nextCurrent.Volume = 0f;
		nextCurrent.Play();
		float nextElapsed = nextFadeTime;
		float lastElapsed = lastFadeTime;
		// Reciprocal of the fade time, not a duration. A zero fade gives 0, so the volume jumps at
		// once. Example: a 3 s fade with 2 s left gives (1 - 2/3) * volume.
		float nextDuration = (nextFadeTime == 0f) ? 0f : 1f / nextFadeTime;
		float lastDuration = (lastFadeTime == 0f) ? 0f : 1f / lastFadeTime;

		float delta;

		while (nextElapsed > 0f || lastElapsed > 0f)
		{
			// Unscaled time keeps fades running when timeScale is 0. The 1/30 fallback makes sure
			// the loop still ends when delta is 0.
			delta = Time.unscaledDeltaTime > 0f ? Time.unscaledDeltaTime : 1.0f / 30.0f;

			nextElapsed = Mathf.Max(0f, nextElapsed - delta);
			lastElapsed = Mathf.Max(0f, lastElapsed - delta);

			nextCurrent.Volume = (1f - (nextElapsed * nextDuration)) * nextVolume;
			nextLast.Volume = (lastElapsed * lastDuration) * lastVolume;

			if (a_lastStack != null && !a_nextTrack)
			{
				// Saved every frame because a new Push or Pop can stop this coroutine mid-fade.
				a_lastStack.state = nextLast.State;
				// Turns the absolute deadline into seconds left, so a resumed set waits only the
				// rest of its gap.
				a_lastStack.nextTrackDelayRemaining = m_nextTrackDelayRemaining - Time.unscaledTime;
			}
			yield return null;
		}

		//End fading between the tracks
		nextCurrent.Volume = nextVolume;
		nextLast.Volume = 0f;
		if (a_lastStack != null && !a_nextTrack)
		{
			a_lastStack.state = nextLast.State;
			a_lastStack.nextTrackDelayRemaining = m_nextTrackDelayRemaining - Time.unscaledTime;
		}
		nextLast.Stop();
		nextLast.Clear();

		//Determine if the next song should be queued to play
		if (a_nextStack != null && a_nextStack.soundSet != null)
		{
			bool canLoop = a_nextStack.soundSet.CanLoop;

			//Queue the next Song
			if (!canLoop && !a_nextStack.soundSet.Once)
			{
				float outTime = nextMusicSet != null ? nextMusicSet.FadeOutTime : m_crossFadeTime;
				// Only sets that neither loop nor play once get an automatic next track.
				m_nextTrack = StartCoroutine(NextTrack(outTime, nextDelay));
			}

			nextCurrent.Loop = canLoop;
		}
		else
		{
			// With nothing to play, there is no pending deadline.
			m_nextTrackDelayRemaining = -1f;
		}
	}

	public bool HasInstance { get { return Instance != null; } }

	public void Replace(SoundSet a_music)
	{
		Push(a_music, true);
	}

	public void Push(SoundSet a_music, bool a_replace = false)
	{
		//Keep a reference to the last Item on the stack so we can crossfade to this song
		StackEntry lastStack = Current;

		//Clear the Stack if we are replacing the song
		if (a_replace)
			m_musicStack.Clear();

		//Add new track to Stack
		StackEntry stack;
		stack = new StackEntry();
		stack.soundSet = a_music;
		m_musicStack.Add(stack);

		//Stop the active crossfade
		if (m_crossFade != null)
		{
			StopCoroutine(m_crossFade);
			m_crossFade = null;
		}

		//Start a new crossfade
		m_crossFade = StartCoroutine(CrossFade(lastStack, stack, false));
	}

	/// <summary>
	/// Removes the last matching entry. Removing one below the top changes nothing that is audible.
	/// </summary>
	public void Pop(SoundSet a_music)
	{
		//Don't do anything if the song is not on the stack
		int index = m_musicStack.FindLastIndex(delegate (StackEntry s) { return s.soundSet == a_music; } );
		if (index < 0)
			return;

		//Get where the peice is in the cue
		StackEntry lastStack = Current;
		bool isTop = index == m_musicStack.Count - 1;

		//Remove the Track
		m_musicStack.RemoveAt(index);

		//IF it was the last track lets crossfade to the new one in the stack
		if (isTop)
		{
			StackEntry nextStack = Current; //will be null if there are no more music sets

			//Stop the active crossfade
			if (m_crossFade != null)
			{
				StopCoroutine(m_crossFade);
				m_crossFade = null;
			}

			//Start a new crossfade
			m_crossFade = StartCoroutine(CrossFade(lastStack, nextStack, false));
		}
	}

	private System.Collections.IEnumerator NextTrack(float a_fadeOutTime, float a_nextTrackDelay)
	{
		//Determine how long to wait until we need to load the new track
		if (CurrentChannel.HasClip)
		{
			float waitTime = CurrentChannel.ClipRemaining;

			if (a_nextTrackDelay > 0f)
			{
				waitTime += a_nextTrackDelay;
				// Stored as absolute unscaled time so CrossFade can save what remains.
				m_nextTrackDelayRemaining = Time.unscaledTime + a_nextTrackDelay;
			}
			else
			{
				// With no gap, start early so the fade overlaps the clip end. Example: 60 s left
				// with a 3 s fade waits 57 s.
				waitTime -= a_fadeOutTime;
				m_nextTrackDelayRemaining = -1f;
			}

			if (m_debugStack)
				Debug.Log("wait next track " + waitTime + " remaining " + CurrentChannel.ClipRemaining + " current track " + CurrentChannel.ClipName);

			yield return new WaitForSecondsRealtime(waitTime);
		}

		//Remove the ending track and bring in the next one
		yield return CrossFade(Current, Current, true);
	}
}
