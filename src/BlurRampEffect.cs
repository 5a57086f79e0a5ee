using UnityEngine;

/// Blurs the attached camera view and renders the result to texture
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Blur Ramp")]
public class BlurRampEffect : MonoBehaviour
{
    public Shader blurShader;
    public Shader blendShader;
    public int iterations = 3;

    [SerializeField]
    private float blurSpread = 0.6f;
    [SerializeField]
    private float blendAmount = 0.5f;

    public float BlurSpread
    {
        get { return blurSpread; }
        set
        {
            blurSpread = value;
        }
    }

    public float BlendAmount
    {
        get { return blendAmount; }
        set
        {
            blendAmount = value;
        }
    }

    /// <summary>
    /// Static, so all instances share these materials, built from the shaders of whichever instance
    /// reads them first.
    /// </summary>
    private static Material m_Material;
    private static Material m_BlendMaterial;


    protected Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(blurShader);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material;
        }
    }

    protected Material blendMaterial
    {
        get
        {
            if (m_BlendMaterial == null)
            {
                m_BlendMaterial = new Material(blendShader);
                m_BlendMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_BlendMaterial;
        }
    }

    protected void OnDisable()
    {
        // Only the shared blur material is destroyed here. The next read of material rebuilds it.
        if (m_Material)
        {
            DestroyImmediate(m_Material);
        }
    }

    protected void Start()
    {
        // Disable if we don't support image effects
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        // Disable if the shader can't run on the users graphics card
        if (!blurShader || !material.shader.isSupported)
        {
            enabled = false;
            return;
        }
    }


    // Performs one blur iteration.
    public void FourTapCone(RenderTexture source, RenderTexture dest, int iteration)
    {
        // The tap offset widens each pass: a spread of 0.6 gives 0.5, 1.1 and 1.7 for passes 0, 1
        // and 2.
        float off = 0.5f + iteration * blurSpread;
        Graphics.BlitMultiTap(source, dest, material,
            new Vector2(-off, -off),
            new Vector2(-off, off),
            new Vector2(off, off),
            new Vector2(off, -off)
         );
    }

    // Downsamples the texture to a quarter resolution.
    private void DownSample4x(RenderTexture source, RenderTexture dest)
    {
        // Four taps one texel out, written into a quarter-size target.
        float off = 1.0f;
        Graphics.BlitMultiTap(source, dest, material,
            new Vector2(-off, -off),
            new Vector2(-off, off),
            new Vector2(off, off),
            new Vector2(off, -off)
        );
    }


    // Called by the camera to apply the image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Both buffers are quarter size with integer division: 1920x1080 gives 480x270.
        RenderTexture buffer = RenderTexture.GetTemporary(source.width / 4, source.height / 4, 0);
        RenderTexture buffer2 = RenderTexture.GetTemporary(source.width / 4, source.height / 4, 0);

        // Set every frame so BlendAmount changes take effect at once.
        blendMaterial.SetFloat("_Alpha", blendAmount);

        // downsample
        DownSample4x(source, buffer);

        // Passes ping-pong between the buffers. If oddEven is still true afterwards, the last
        // result is in buffer; this covers any even count, including zero.
        bool oddEven = true;
        for (int i = 0; i < iterations; i++)
        {
            if (oddEven)
                FourTapCone(buffer, buffer2, i);
            else
                FourTapCone(buffer2, buffer, i);
            oddEven = !oddEven;
        }

        // Below 1 the source is copied first, and above 0 the blur is blended over it. At exactly
        // 1 only the blurred buffer is drawn; at 0 only the source.
        if (oddEven)
        {
            //put proper results into destination
            if (blendAmount < 1.0f)
                Graphics.Blit(source, destination);

            //buffer results need to be blended on top for this effect to be done in a single pass
            if (blendAmount > 0.0f)
                Graphics.Blit(buffer, destination, blendMaterial);
        }
        else
        {
            //put proper results into destination
            if (blendAmount < 1.0f)
                Graphics.Blit(source, destination);

            //buffer results need to be blended on top for this effect to be done in a single pass
            if (blendAmount > 0.0f)
                Graphics.Blit(buffer2, destination, blendMaterial);
        }

        RenderTexture.ReleaseTemporary(buffer);
        RenderTexture.ReleaseTemporary(buffer2);
    }
}
