/*
 * Gives the object a slow random sway, like a rocking caravan. Each frame it samples Perlin noise
 * per axis and sets the local rotation and local position from it. The position is overwritten
 * rather than added to, so any other local offset on this transform is replaced.
 */
using UnityEngine;

public class CaravanWobble : MonoBehaviour
{
	[SerializeField] private float m_pitchAmplitude;
	[SerializeField] private float m_pitchFrequency;
	[SerializeField] private float m_rollAmplitude;
	[SerializeField] private float m_rollFrequency;
	[SerializeField] private float m_yawAmplitude;
	[SerializeField] private float m_yawFrequency;

	[SerializeField] private Vector3 m_translationAmplitude;

	[SerializeField, Range(0f, 1f)] private float m_globalStrength = 1f;

	// Update is called once per frame
	void Update()
	{
		// Noise is sampled along one row at Time.time * frequency, and (n - 0.5) * 2 centres it on
		// zero. For example, with a noise value of 0.75, an amplitude of 4 and a strength of 0.5,
		// the result is 0.25 * 2 * 2 = 1 degree.
		float pitch = (Mathf.PerlinNoise((Time.time * m_pitchFrequency), 0f) - 0.5f) * 2f * (m_pitchAmplitude * m_globalStrength);
		float roll = (Mathf.PerlinNoise((Time.time * m_rollFrequency), 0f) - 0.5f) * 2f * (m_rollAmplitude * m_globalStrength);
		float yaw = (Mathf.PerlinNoise((Time.time * m_yawFrequency), 0f) - 0.5f) * 2f * (m_yawAmplitude * m_globalStrength);
		Vector3 rotation = new Vector3(pitch, yaw, roll);
		transform.localRotation = Quaternion.Euler(rotation);

		// These reuse the same noise samples as the rotation, so the offset moves in step with it.
		// Pitch noise drives y, roll noise drives x and yaw noise drives z.
		float pitchTranslation = (Mathf.PerlinNoise((Time.time * m_pitchFrequency), 0f) - 0.5f) * 2f * (m_translationAmplitude.y * m_globalStrength);
		float rollTranslation = (Mathf.PerlinNoise((Time.time * m_rollFrequency), 0f) - 0.5f) * 2f * (m_translationAmplitude.x * m_globalStrength);
		float yawTranslation = (Mathf.PerlinNoise((Time.time * m_yawFrequency), 0f) - 0.5f) * 2f * (m_translationAmplitude.z * m_globalStrength);
		Vector3 translation = new Vector3(rollTranslation, pitchTranslation, yawTranslation);
		transform.localPosition = translation;
	}
}
