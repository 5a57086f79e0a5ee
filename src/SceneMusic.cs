/*
 * Starts a scene's music once MusicManager exists, replacing the whole music stack. It switches to
 * the level-out music when Game enters a GameState_Level_Out state or when TriggerLevelOut is
 * called.
 */
using System;
using System.Collections;
using UnityEngine;

public class SceneMusic : MonoBehaviour
{
	[SerializeField]
	private SoundSet m_soundSet;

	[SerializeField]
	private SoundSet m_levelOut;

	public SoundSet SoundSet
	{
		get { return m_soundSet; }
		set { m_soundSet = value; }
	}

	IEnumerator Start()
	{
		// Start runs as a coroutine so it can wait, frame by frame, until MusicManager's Awake has
		// set the instance.
		while (MusicManager.Instance == null)
			yield return null;

		MusicManager.Instance.Replace(m_soundSet);
		if (m_levelOut)
			m_levelOut.Init();
	}

	void OnEnable()
	{
		if (Game.Instance)
			Game.Instance.OnGameStateEntered += OnGameStateEntered;
	}

	void OnDisable()
	{
		if (Game.Instance)
			Game.Instance.OnGameStateEntered -= OnGameStateEntered;
	}

	public void OnGameStateEntered(GameState a_gameState)
	{
		if (m_levelOut != null && a_gameState is GameState_Level_Out)
			MusicManager.Instance.Replace(m_levelOut);
	}

	public void TriggerLevelOut()
	{
		if (m_levelOut != null)
		{
			Debug.Log("Triggering Out Music");
			MusicManager.Instance.Replace(m_levelOut);
		}
	}
}
