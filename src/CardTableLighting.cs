/*
 * Pushes table-wide lighting settings into global shader properties, so every material that reads
 * them shares one look. Each setter stores its value and writes the matching globals, and OnEnable
 * replays all stored values, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CardTableLighting : MonoBehaviour
{
    [SerializeField]
    private Light m_mapLight;
    [SerializeField]
    [Range(0f, 2f)]
    private float m_globalSpecular = 1f;
    [SerializeField]
    private Color m_globalSpecColor = Color.white;
    [SerializeField]
    private Color m_globalTint = Color.white;
    [SerializeField]
    [Range(0f, 2f)]
    private float m_globalRimMultiplier;
    [SerializeField]
    [Range(0f, 1f)]
    private float m_globalLightScale = 1f;

    /// <summary>
    /// Set to the latest instance in Awake, and cleared in OnDestroy only if it still points to
    /// this one.
    /// </summary>
    private static CardTableLighting m_instance;

    public static CardTableLighting Instance
    {
        get { return m_instance; }
    }

    public Light MapLight
    {
        get { return m_mapLight; }
    }

    public float GlobalSpecular
    {
        set
        {
            m_globalSpecular = value;
            Shader.SetGlobalFloat("_GlobalSpecular", m_globalSpecular);
        }
    }

    public Color GlobalTint
    {
        set
        {
            m_globalTint = value;
            Shader.SetGlobalColor("_GlobalTint", m_globalTint);
        }
    }

    public Color GlobalSpecColor
    {
        set
        {
            m_globalSpecColor = value;
            Shader.SetGlobalColor("_GlobalSpecularColor", m_globalSpecColor);
        }
    }

    /// <summary>
    /// One value drives three rim properties: front strength times 200, back strength times 1, and
    /// rim power times 50, so 0.5 gives 100, 0.5 and 25.
    /// </summary>
    public float GlobalRimMultiplier
    {
        set
        {
            m_globalRimMultiplier = value;
            Shader.SetGlobalFloat("_FrontRimStrength", m_globalRimMultiplier * 200);
            Shader.SetGlobalFloat("_BackRimStrength",  m_globalRimMultiplier);
            Shader.SetGlobalFloat("_RimPower", m_globalRimMultiplier * 50);
        }
    }

    public float GlobalLightScale
    {
        set
        {
            m_globalLightScale = value;
            Shader.SetGlobalFloat("_LightScale", m_globalLightScale);
        }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    /// <summary>
    /// Replays the serialized values through the setters, so the shader globals match the inspector
    /// whenever the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        SetLighting();
    }

    private void SetLighting()
    {
        GlobalSpecular = m_globalSpecular;
        GlobalTint = m_globalTint;
        GlobalSpecColor = m_globalSpecColor;
        GlobalRimMultiplier = m_globalRimMultiplier;
        GlobalLightScale = m_globalLightScale;
    }
}
