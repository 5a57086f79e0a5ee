/*
 * Puts a pooled world-space trail on this object when it is enabled, copying its shape, timing,
 * colour and material settings to the trail. Turning emission off, or disabling while still
 * attached, detaches the trail and lets it fade out before it is destroyed.
 */
using UnityEngine;

public class TrailWorldProxy : MonoBehaviour
{
	public TrailWorldSpace trailPrefab;

	public Material material;

	private TrailWorldSpace trail;

	public Color startColor = Color.white;

	public Color endColor = Color.black;

	public AnimationCurve alphaCurve = AnimationCurve.Linear(0f, 0.5f, 1f, 0f);

	public Vector3 pointA = Vector3.zero;

	public Vector3 pointB = Vector3.up;

	public float fadeTime = 0.25f;

	public bool IsActive
	{
		get
		{
			// The Transform returned is treated as a bool, so the trail is active only while it
			// exists and still follows a parent.
			if (trail)
			{
				return trail.ParentTransform;
			}
			return false;
		}
	}

	public bool emit
	{
		set
		{
			// Setting true does nothing; only a false value detaches the trail and starts its
			// fade.
			if (!value && trail != null)
			{
				trail.ParentTransform = null;
				trail.FadeAndDestroy();
			}
		}
	}

	private void OnEnable()
	{
		Init();
	}

	private void Init()
	{
		trail = PoolManager.Instance[trailPrefab].Get() as TrailWorldSpace;
		trail.pointA = pointA;
		trail.pointB = pointB;
		trail.fadeTime = fadeTime;
		trail.startColor = startColor;
		trail.endColor = endColor;
		trail.alphaCurve = alphaCurve;
		// Setting the parent last means sampling starts only after every setting has been copied.
		trail.ParentTransform = base.transform;
		trail.GetComponent<Renderer>().material = material;
	}

	private void OnDisable()
	{
		// Checking IsActive skips a second detach and fade when emission was already turned off.
		if (IsActive)
		{
			trail.ParentTransform = null;
			trail.FadeAndDestroy();
		}
	}
}
