/*
 * Enables or disables the MeshRenderer and SkinnedMeshRenderer on named attach nodes of a sibling
 * model. Play ignores its model argument. It takes the first active child of this object's parent
 * that carries a Model, then sets each listed node's renderers to that node's active flag.
 */
using UnityEngine;

public class ShowHideRenderer : ShaderProperty
{
	[SerializeField]
	AttachActive[] m_nodes;

	public override bool IsActive { get { return false; } }

	public override void Play(Model a_model)
	{
		Model parentModel = null;
		if(!Obj.IsNull(transform.parent))
		{
			var cachedTransform = transform.parent;
			int childCount = cachedTransform.childCount;
			for(int i = 0; i < childCount; ++i)
			{
				var child = cachedTransform.GetChild(i);
				// The first active sibling carrying a Model is used. This object is itself one of
				// the parent's children, so it is checked too.
				if(child.gameObject.activeInHierarchy)
				{
					var model = child.GetComponent<Model>();
					if(!Obj.IsNull(model))
					{
						parentModel = model;
						break;
					}
				}
			}
		}

		if(Obj.IsNull(parentModel))
			return;

		for(int i = 0, iMax = m_nodes.Length; i < iMax; ++i)
		{
			var node = m_nodes[i];
			if(!string.IsNullOrEmpty(node.attachNode))
			{
				var attachTransform = parentModel.FindAttachNode(node.attachNode);
				// A node that resolves to the model's root transform is skipped, so the root's own
				// renderers are never toggled.
				if(!ReferenceEquals(attachTransform, parentModel.transform))
				{
					var meshRenderer = attachTransform.GetComponent<MeshRenderer>();
					if(!Obj.IsNull(meshRenderer))
						meshRenderer.enabled = node.active;
					var skinnedMeshRenderer = attachTransform.GetComponent<SkinnedMeshRenderer>();
					if(!Obj.IsNull(skinnedMeshRenderer))
						skinnedMeshRenderer.enabled = node.active;
				}
			}
		}
	}


	[System.Serializable]
	public class AttachActive
	{
		public string attachNode;
	    public bool active;
	}
}
