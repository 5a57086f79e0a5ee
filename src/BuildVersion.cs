/*
 * Copies the build stamp's version string into the attached label each time the object is enabled.
 * If no stamp exists yet, the label keeps its old text.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class BuildVersion : MonoBehaviour
{
	private UILabel m_label;
		
	private void Awake()
	{
		m_label = GetComponent<UILabel>();
	}
	
	private void OnEnable()
	{
		if (BuildStampManager.Instance == null || BuildStampManager.Instance.Stamp == null)
		{
			return;
		}
		m_label.text = BuildStampManager.Instance.Stamp.BuildVersion;
	}
}
