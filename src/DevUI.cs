/*
 * Holds three icon textures for health, gold and food, set in the Unity inspector.
 */
using UnityEngine;

public class DevUI : MonoBehaviour
{
	[SerializeField]
	private Texture2D m_healthIcon;
	[SerializeField]
	private Texture2D m_goldIcon;
	[SerializeField]
	private Texture2D m_foodIcon;

}
