/*
 * Gathers the 3D presentation objects (UI and combat cameras, light groups, fade counters,
 * wormhole effects, card zoom and choice, adventure deck builder) behind read-only properties and
 * a static Instance. Unlike UI2D it has no edit-mode lookup, so Instance is null until Awake runs.
 * Most methods wrap a fade or wormhole transition as a coroutine that callers can yield on. The
 * nested coroutines are started on this component, so they belong to it rather than to the effect
 * objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fentera.PostProcess;

public class UI3D : UI
{
    [SerializeField] UICamera m_uiCamera;
    [SerializeField] Camera m_combatCamera;
    [SerializeField] LightGroup m_defaultLights;
    [SerializeField] LightGroup m_actionLights;
    [SerializeField] Wormhole m_wormhole;
    [SerializeField] TransitionCounter m_blackFade;
    [SerializeField] TransitionCounter m_darken;
    [SerializeField] TransitionCounter m_darkenStrip;
    [SerializeField] Transform m_tokenFocusPivot;
    [SerializeField] CardZoom m_cardZoom;
    [SerializeField] CardChoice m_cardChoice;
    [SerializeField] MeshWormhole m_meshWormhole;
    [SerializeField] CameraFade m_cameraFade;
    [SerializeField] AdventureDeckBuilder m_adventureDeckBuilder;

    private static UI3D m_instance;
    public static UI3D Instance { get { return m_instance; } }

    public override UICamera UICamera { get { return m_uiCamera; } }
    public Camera CombatCamera { get { return m_combatCamera; } }
    public LightGroup DefaultLights { get { return m_defaultLights; } }
    public LightGroup ActionLights { get { return m_actionLights; } }
    public Transform TokenFocusPivot { get { return m_tokenFocusPivot; } }
    public CardZoom CardZoom { get { return m_cardZoom; } }
    public CardChoice CardChoice { get { return m_cardChoice; } }
    public MeshWormhole Wormhole { get { return m_meshWormhole; } }
    public CameraFade UICameraFade { get { return m_cameraFade; } }
    public AdventureDeckBuilder AdventureDeckBuilder { get { return m_adventureDeckBuilder; } }

    protected override void Awake()
    {
        base.Awake();
        m_instance = this;
        // Registers the instance first, then calls SetMenuShow on the black fade counter.
        m_blackFade.SetMenuShow();
    }

    private void OnDestroy()
    {
        m_instance = null;
    }

    /// <summary>
    /// Returns whatever float the black fade counter's Show produces.
    /// </summary>
    public float FadeToBlack(bool a_tf)
    {
        return m_blackFade.Show(a_tf);
    }

    /// <summary>
    /// Starts the colour fade, then yields one frame at a time until IsFading is false. If the fade
    /// is already finished after the call, the loop ends without yielding.
    /// </summary>
    public IEnumerator FadeCamera(CameraFade a_cameraFade, Color a_colour, float a_time)
    {
        a_cameraFade.FadeToColor(a_colour, a_time);
        while(a_cameraFade.IsFading) {
            yield return null;
        }
    }

    /// <summary>
    /// Same polling pattern as FadeCamera, but it calls FadeOut on the given camera fade instead of
    /// fading to a colour.
    /// </summary>
    public IEnumerator ResetCameraFade(CameraFade a_cameraFade, float a_time)
    {
        a_cameraFade.FadeOut(a_time);
        while(a_cameraFade.IsFading) {
            yield return null;
        }
    }

    public void ClearCameraFade(CameraFade a_cameraFade)
    {
        a_cameraFade.ClearFade();
    }

    /// <summary>
    /// Uses m_wormhole, which is a different field from the m_meshWormhole returned by the Wormhole
    /// property. The caller resumes only when the mid-fade transition coroutine completes.
    /// </summary>
    public IEnumerator FadeToWormholeMidFade(bool a_tf)
    {
        yield return StartCoroutine(m_wormhole.StartTransitionToMidFade());
    }

    public IEnumerator FadeToWormholeEndFade(bool a_tf)
    {
        yield return StartCoroutine(m_wormhole.StartTransitionToEndFade());
    }

    /// <summary>
    /// Activates the mesh wormhole's GameObject before TransitionUp runs.
    /// </summary>
    public IEnumerator BeginWormholeTransition(MeshWormhole.Direction a_direction, CameraFade a_currentFadeCamera)
    {
        m_meshWormhole.gameObject.SetActive(true);
        yield return StartCoroutine(m_meshWormhole.TransitionUp(a_direction, a_currentFadeCamera));
    }

    public IEnumerator FadeMeshWormholeIn()
    {
        yield return StartCoroutine(m_meshWormhole.StartTransitionIn());
    }

    /// <summary>
    /// a_unloadUnused defaults to false and is passed unchanged to StartTransitionOut.
    /// </summary>
    public IEnumerator FadeMeshWormholeOut(CameraFade a_currentFadeCamera, bool a_unloadUnused = false)
    {
        yield return StartCoroutine(m_meshWormhole.StartTransitionOut(a_currentFadeCamera, a_unloadUnused));
    }

    /// <summary>
    /// Unlike FadeToBlack, this discards the value returned by Show.
    /// </summary>
    public void Darken(bool a_tf)
    {
        m_darken.Show(a_tf);
    }

    public void DarkenStrip(bool a_tf)
    {
        m_darkenStrip.Show(a_tf);
    }
}
