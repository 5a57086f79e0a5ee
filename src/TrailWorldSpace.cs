/*
 * Builds a ribbon mesh behind a moving transform. While a parent is set, LateUpdate samples the
 * world positions of two local points at most once per 1/60 s of fixed time into two splines. It
 * keeps up to 96 samples, dropping the oldest first. Each frame it turns the samples younger than
 * fadeTime, plus one older one, into a strip with four subdivisions per sample. Colours blend from
 * start to end with age, and UVs follow the chosen mode. Clearing the parent stops sampling, so
 * the strip ages out while FadeAndDestroy waits fadeTime before destroying the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class TrailWorldSpace : MonoBehaviour
{
	/// <summary>
	/// Smear gives each edge a fixed UV, Clamp stretches V along the spline parameter, and Distance
	/// advances V by how far the trail travelled.
	/// </summary>
	public enum TrailMode
	{
		Smear,
		Clamp,
		Distance
	}

	private Transform parentTransform;

	public Vector3 pointA;

	public Vector3 pointB;

	public float fadeTime;

	public Color startColor;

	public Color endColor;

	public AnimationCurve alphaCurve;

	public TrailMode mode;

	private const float m_sampleInterval = 1f / 60f;

	private const int m_maxSamples = 96;

	private const int m_subdivision = 4;

	private float m_lastSampleTime;

	private Spline m_splineA = new Spline(m_maxSamples);

	private Spline m_splineB = new Spline(m_maxSamples);

	private List<float> m_trailTime = new List<float>();

	/// <summary>
	/// 768 entries is 96 samples times 4 subdivisions times 2 edge vertices.
	/// </summary>
	private Vector3[] m_meshVertices = new Vector3[768];

	private Color[] m_meshColors = new Color[768];

	private Vector2[] m_meshUVs = new Vector2[768];

	/// <summary>
	/// 2298 entries is six indices for each of the 383 quads between the 384 vertex pairs; the
	/// final pair starts no quad.
	/// </summary>
	private int[] m_meshIndices = new int[2298];

	private Mesh m_mesh;

	public float repeatsPerMeter = 1f;

	public Transform ParentTransform
	{
		get
		{
			return parentTransform;
		}
		set
		{
			parentTransform = value;
		}
	}

	public void FadeAndDestroy()
	{
		// The wait equals fadeTime, so every sample taken before the parent was cleared has aged
		// out by the time the object is destroyed.
		Invoke("DoDestroy", fadeTime);
	}

	private void DoDestroy()
	{
		ObjectUtils.Destroy(base.gameObject);
	}

	private void Awake()
	{
		m_mesh = GetComponent<MeshFilter>().mesh;
		m_mesh.MarkDynamic();
	}

	private void OnDisable()
	{
		// Resetting all samples and the mesh makes a re-enabled instance start with an empty
		// trail.
		m_lastSampleTime = 0f;
		m_splineA.Clear();
		m_splineB.Clear();
		m_trailTime.Clear();
		m_mesh.Clear();
	}

	private void LateUpdate()
	{
		if (parentTransform && Time.fixedTime - m_lastSampleTime >= m_sampleInterval)
		{
			// Removing the oldest entry from the time list and both splines together keeps their
			// indices aligned.
			if (m_trailTime.Count == m_maxSamples)
			{
				m_trailTime.RemoveAt(0);
				m_splineA.RemoveFirst();
				m_splineB.RemoveFirst();
			}
			m_lastSampleTime = Time.fixedTime;
			m_splineA.Add(parentTransform.TransformPoint(pointA));
			m_splineB.Add(parentTransform.TransformPoint(pointB));
			m_trailTime.Add(Time.time);
		}
		// At least two samples are needed to form a quad.
		if (m_trailTime.Count < 2)
		{
			return;
		}
		int sampleCount = Mathf.Min(m_trailTime.Count, m_maxSamples);
		int firstSample = -1;
		for (int i = 0; i < m_trailTime.Count; i++)
		{
			float recordedTime = m_trailTime[i];
			if (Time.time - recordedTime <= fadeTime)
			{
				firstSample = i;
				break;
			}
		}
		// The first visible sample is stepped back by one so the strip reaches into the faded
		// part. If no sample is young enough, firstSample becomes sampleCount and no quads are
		// built.
		firstSample = ((firstSample != -1) ? Mathf.Clamp(firstSample - 1, 0, sampleCount) : sampleCount);
		// Clearing the indices leaves quads that are not rebuilt as degenerate triangles on vertex
		// 0, so they do not draw.
		Array.Clear(m_meshIndices, 0, m_meshIndices.Length);
		float distanceV = 0f;
		float subdivisionStep = 1f / m_subdivision;
		// The splines are sampled over 0 to 1 in sampleCount times 4 steps; with 10 samples the
		// step is 0.025, and splineIndex 13 reads at 0.325.
		float splineStep = 1f / (float)(sampleCount * m_subdivision);
		float inverseFadeTime = 1f / fadeTime;
		for (int sample = sampleCount - 1; sample >= firstSample; sample--)
		{
			bool isLast = sample == sampleCount - 1;
			int baseIndex = sample * m_subdivision;
			float sampleTime = m_trailTime[sample];
			float nextTime = ((!isLast) ? m_trailTime[sample + 1] : sampleTime);
			for (int sub = 3; sub >= 0; sub--)
			{
				// Vertex slots count from firstSample, so the newest vertices are packed after the
				// oldest kept ones.
				int vertexA = ((sample - firstSample) * m_subdivision + sub) * 2;
				int vertexB = vertexA + 1;
				int splineIndex = baseIndex + sub;
				float splineTime = (float)splineIndex * splineStep;
				m_meshVertices[vertexA] = m_splineA.GetPointAtTime(splineTime);
				m_meshVertices[vertexB] = m_splineB.GetPointAtTime(splineTime);
				float pointTime = sampleTime;
				if (!isLast)
				{
					// Each subdivision's time is interpolated towards the next sample's time; sub
					// 2 takes the value halfway between them.
					pointTime = Mathf.Lerp(pointTime, nextTime, (float)sub * subdivisionStep);
				}
				// With fadeTime 0.25, a point 0.1 s old gives t = 0.4 in the colour blend.
				float t = Mathf.Clamp01((Time.time - pointTime) * inverseFadeTime);
				Color color = Color.Lerp(startColor, endColor, t);
				if (alphaCurve != null)
				{
					// Alpha age is measured from the last sample time rather than the current
					// time, then shaped by the curve.
					t = Mathf.Clamp01((m_lastSampleTime - pointTime) * inverseFadeTime);
					color = new Color(color.r, color.g, color.b, color.a * alphaCurve.Evaluate(t));
				}
				m_meshColors[vertexA] = color;
				m_meshColors[vertexB] = color;
				switch (mode)
				{
				case TrailMode.Smear:
					m_meshUVs[vertexA] = new Vector2(0f, 0f);
					m_meshUVs[vertexB] = new Vector2(1f, 1f);
					break;
				case TrailMode.Clamp:
					m_meshUVs[vertexA] = new Vector2(0f, splineTime);
					m_meshUVs[vertexB] = new Vector2(1f, splineTime);
					break;
				case TrailMode.Distance:
				{
					float previousTime = (float)(splineIndex - 1) * splineStep;
					Vector3 previousPoint = m_splineA.GetPointAtTime(previousTime);
					float distance = Vector3.Distance(m_meshVertices[vertexA], previousPoint);
					// V becomes more negative for each segment, by the distance on edge A from the
					// previous spline step divided by repeatsPerMeter.
					distanceV -= distance / repeatsPerMeter;
					m_meshUVs[vertexA] = new Vector2(0f, distanceV);
					m_meshUVs[vertexB] = new Vector2(1f, distanceV);
					break;
				}
				default:
					throw new ArgumentOutOfRangeException();
				}
				// The newest sample's last subdivision has no following pair, so it starts no
				// quad.
				if (!isLast || sub < 3)
				{
					int index0 = splineIndex * 6;
					int index1 = index0 + 1;
					int index2 = index0 + 2;
					int index3 = index0 + 3;
					int index4 = index0 + 4;
					int index5 = index0 + 5;
					int nextVertexA = vertexA + 2;
					int nextVertexB = vertexA + 3;
					m_meshIndices[index0] = vertexA;
					m_meshIndices[index1] = vertexB;
					m_meshIndices[index2] = nextVertexA;
					m_meshIndices[index3] = nextVertexA;
					m_meshIndices[index4] = vertexB;
					m_meshIndices[index5] = nextVertexB;
				}
			}
		}
		m_mesh.Clear();
		m_mesh.vertices = m_meshVertices;
		m_mesh.colors = m_meshColors;
		m_mesh.uv = m_meshUVs;
		m_mesh.SetTriangles(m_meshIndices, 0);
		m_mesh.UploadMeshData(false);
	}
}
