/*
 * Draws three debug buttons, 40 pixels apart and offset by the base position, that push, replace
 * or pop the chosen MusicSet on MusicManager; a missing set shows as null.
 */
using UnityEngine;
public class MusicTest : MonoBehaviour
{
	[SerializeField]
	private MusicSet m_musicSet;

	[SerializeField]
	private float m_baseX = 10f;

	[SerializeField]
	private float m_baseY = 10f;

	void OnGUI()
	{
		string name = m_musicSet != null ? m_musicSet.name : "null";
		if (GUI.Button(new Rect(10f + m_baseX, 10f + m_baseY, 300f, 30f), "Push " + name))
			MusicManager.Instance.Push(m_musicSet, false);

		if (GUI.Button(new Rect(10f + m_baseX, 50f + m_baseY, 300f, 30f), "Replace " + name))
			MusicManager.Instance.Replace(m_musicSet);

		if (GUI.Button(new Rect(10f + m_baseX, 90f + m_baseY, 300f, 30f), "Pop " + name))
			MusicManager.Instance.Pop(m_musicSet);
    }
}
