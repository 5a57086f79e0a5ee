using System;
using UnityEngine;

/// <summary>
/// The skin parts of a character that attachments may cover: the helm group is what hair and
/// helms replace, and where they attach when it names a parent.
/// </summary>
public class PlayerSkin : MonoBehaviour
{
	[Serializable]
	public class SkinGroup
	{
		public Transform Parent;
		public Renderer[] Renderers = new Renderer[0];
	}

	[SerializeField] private SkinGroup m_helmSkinGroup = new SkinGroup();

	public SkinGroup HelmSkinGroup
	{
		get { return m_helmSkinGroup; }
	}
}
