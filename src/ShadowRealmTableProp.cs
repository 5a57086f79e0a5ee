using UnityEngine;

/// <summary>
/// The shadow realm dressing of the card table. The table's own one is the Instance: it is hidden
/// as each challenge starts and ends, and shown while a challenge prop that carries this
/// component is on the table.
/// </summary>
public class ShadowRealmTableProp : MonoBehaviour
{
	private static ShadowRealmTableProp s_instance;

	/// <summary>
	/// Set on the table's realm; a challenge prop only marks that it needs the realm.
	/// </summary>
	[SerializeField] private bool m_isTableRealm;

	public static ShadowRealmTableProp Instance
	{
		get { return s_instance; }
	}

	private void Awake()
	{
		if (m_isTableRealm)
		{
			s_instance = this;
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// A new challenge starts without the realm.
	/// </summary>
	public static void InitShadowRealm()
	{
		if (s_instance != null)
		{
			s_instance.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The challenge is over: the realm goes.
	/// </summary>
	public static void DisableChallengeRealm()
	{
		if (s_instance != null)
		{
			s_instance.gameObject.SetActive(false);
		}
	}
}
