/*
 * Shows its highlight object only while its pip is selected; the highlight starts hidden in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(UISelectable))]
public class PipMenuItem : MonoBehaviour {
	[SerializeField] private GameObject m_activeGameObject;

	void Awake() {
		m_activeGameObject.SetActive(false);
	}
	public void Select(bool a_isSelected) {
		m_activeGameObject.SetActive(a_isSelected);
	}
}
