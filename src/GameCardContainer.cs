using UnityEngine;

public class GameCardContainer : MonoBehaviour
{
	private Vector3 m_scale;
	// Use this for initialization

	void Start()
	{
		m_scale = transform.localScale;
	}

	// Update is called once per frame
	void Update()
	{
		if (UIManager.Instance == null)
		{
			return;
		}

		Vector3 parentScale = UI3D.Instance.UICamera.transform.lossyScale;
		// Scales from the value stored in Start, so repeating this every frame never compounds.
		// For example, (2,2,2) with a camera scale of 0.5 gives (1,1,1).
		transform.localScale = new Vector3(m_scale.x * parentScale.x, m_scale.y * parentScale.y, m_scale.z * parentScale.z);
	}
}
