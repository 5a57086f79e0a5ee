using UnityEngine;

/// <summary>
/// One slice of a shard type's token, shown on the table: a prop with the shard appearance's
/// model and the type's effects, moved about by its motion controller.
/// </summary>
public class Shard : MonoBehaviour
{
	private AnimatedProp m_animatedProp;
	private MotionController m_motionController;

	public AnimatedProp AnimatedProp { get { return m_animatedProp; } }

	public MotionController MotionController { get { return m_motionController; } }

	/// <summary>
	/// Builds slice a_sliceIndex of a_shardType (-1 for a slice on its way between cards).
	/// </summary>
	public static Shard Build(ShardType a_shardType, int a_sliceIndex)
	{
		GameObject gameObject = new GameObject("Shard (" + a_shardType.name + " " + a_sliceIndex + ")");
		gameObject.layer = LayerMask.NameToLayer("3DUI");

		Shard shard = gameObject.AddComponent<Shard>();
		shard.m_motionController = gameObject.AddComponent<MotionController>();
		shard.m_animatedProp = gameObject.AddComponent<AnimatedProp>();

		TokenAppearance appearance = a_shardType.ShardAppearance;
		EffectSet effectSet = a_shardType.EffectSet != null ? a_shardType.EffectSet : appearance.EffectSetPrefab;
		shard.m_animatedProp.Setup(appearance.ModelPrefab, effectSet);

		return shard;
	}
}
