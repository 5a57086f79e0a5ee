using UnityEngine;

/// <summary>
/// Camera image effect that adds two layers of height fog, each starting at a distance and
/// thinning above its height, lit by the sun when sunContribution is on.
/// </summary>
[RequireComponent(typeof(Camera))]
public class DistanceAndHeightFog : MonoBehaviour
{
    [SerializeField] private Shader m_shader;

    public float height;
    public float height1;
    public float heightDensity = 0.1f;
    public float heightDensity1 = 0.1f;
    public float startDistance;
    public float startDistance1;
    public Color heightFogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public Color heightFogColor1 = new Color(0.5f, 0.5f, 0.5f, 1f);
    public bool sunContribution;

    private Material m_material;

    public Transform SunTransform { get; set; }
    public Color SunColor { get; set; }

    private void OnRenderImage(RenderTexture a_source, RenderTexture a_destination)
    {
        if (m_shader == null || !m_shader.isSupported)
        {
            Graphics.Blit(a_source, a_destination);
            return;
        }

        if (m_material == null)
        {
            m_material = new Material(m_shader);
            m_material.hideFlags = HideFlags.DontSave;
        }

        m_material.SetFloat("_Height", height);
        m_material.SetFloat("_Height1", height1);
        m_material.SetFloat("_HeightDensity", heightDensity);
        m_material.SetFloat("_HeightDensity1", heightDensity1);
        m_material.SetFloat("_StartDistance", startDistance);
        m_material.SetFloat("_StartDistance1", startDistance1);
        m_material.SetColor("_HeightFogColor", heightFogColor);
        m_material.SetColor("_HeightFogColor1", heightFogColor1);

        // Without a sun the sun term is black, so the fog is unlit by it.
        bool useSun = sunContribution && SunTransform != null;
        Vector3 sunDirection = useSun ? -SunTransform.forward : Vector3.up;
        m_material.SetVector("_SunDirection", new Vector4(sunDirection.x, sunDirection.y, sunDirection.z, 0f));
        m_material.SetColor("_SunColor", useSun ? SunColor : Color.black);

        Graphics.Blit(a_source, a_destination, m_material);
    }

    private void OnDisable()
    {
        if (m_material != null)
        {
            DestroyImmediate(m_material);
        }
    }
}
