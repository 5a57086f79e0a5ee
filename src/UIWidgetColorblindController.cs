/*
 * Colours the widget on this object from a colour-blind mapping each time it is enabled.
 */
using UnityEngine;

public class UIWidgetColorblindController : MonoBehaviour
{
	[SerializeField]
	private ColorblindMapping m_colorMapping;

	private void OnEnable()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.color = m_colorMapping.GetCurrentColor();
		}
	}
}
