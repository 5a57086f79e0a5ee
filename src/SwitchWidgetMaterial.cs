/*
 * Assigns the serialized material to the UIWidget on the same object at Start.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class SwitchWidgetMaterial : MonoBehaviour
{
	[SerializeField] private Material m_material;

	private void Start()
	{
		UIWidget m_widget = GetComponent<UIWidget>();
		m_widget.material = m_material;
	}
}
