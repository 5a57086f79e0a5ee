using UnityEngine;

/// <summary>
/// Difficulty asset for the chance card shuffle: how many times the cards are swapped and how
/// fast. Looked up through ChanceShuffleDifficultyLink.
/// </summary>
public class ChanceShuffleDifficulty : MonoBehaviour, IAsset
{
	[SerializeField]
	private string m_id;

	[SerializeField]
	[HideInInspector]
	private string m_assetGuid;

	[SerializeField]
	private int m_count;

	[SerializeField]
	private float m_speed;

	public int Count { get { return m_count; } }

	public float Speed { get { return m_speed; } }

	public string AssetId { get { return m_id; } }
	public string AssetGuid { get { return m_assetGuid; } }
}
