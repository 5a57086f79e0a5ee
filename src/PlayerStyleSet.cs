using UnityEngine;

/// <summary>
/// A hair style: its prefab parts and where they attach, whether the hair takes a colour, and
/// the masks that hide the head's hair and stubble beneath it.
/// </summary>
public class PlayerStyleSet : MonoBehaviour
{
	public Model.PrefabAttach[] m_playerStyles = new Model.PrefabAttach[0];
	public bool m_hasColour = true;
	public Texture m_hairBlendMask;
	public Texture m_hairStubbleMask;
	[Range(0f, 1f)]
	public float m_hairStubbleAmount;
}
