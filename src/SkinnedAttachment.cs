using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A skinned mesh made for a character's skeleton: its bones can be remapped onto the bones of
/// the same names under another root, so it deforms with that character.
/// </summary>
public class SkinnedAttachment : MonoBehaviour
{
	public void RemapBones(Transform a_root)
	{
		Dictionary<string, Transform> bones = new Dictionary<string, Transform>();
		foreach (Transform bone in a_root.GetComponentsInChildren<Transform>(true))
		{
			if (!bones.ContainsKey(bone.name))
			{
				bones.Add(bone.name, bone);
			}
		}

		foreach (SkinnedMeshRenderer skinnedMesh in GetComponentsInChildren<SkinnedMeshRenderer>(true))
		{
			Transform[] meshBones = skinnedMesh.bones;
			for (int i = 0; i < meshBones.Length; i++)
			{
				Transform bone;
				if (meshBones[i] != null && bones.TryGetValue(meshBones[i].name, out bone))
				{
					meshBones[i] = bone;
				}
			}
			skinnedMesh.bones = meshBones;

			Transform rootBone;
			if (skinnedMesh.rootBone != null && bones.TryGetValue(skinnedMesh.rootBone.name, out rootBone))
			{
				skinnedMesh.rootBone = rootBone;
			}
		}
	}
}
