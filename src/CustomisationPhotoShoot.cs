/*
 * Lets a character be posed from the inspector, using the CustomisedModelDisplay on the same
 * object. Start subscribes to the display's OnInitialised event and then starts its
 * initialisation. When initialisation finishes, the chosen gender, ethnicity, style and colour
 * values are applied, and the animator's clips are cached. After that, each Update can reapply the
 * values on request and freezes the model at a chosen time in a chosen clip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CustomisationPhotoShoot : MonoBehaviour
{
    [SerializeField]
    private PlayerGender m_gender;

    [SerializeField]
    private PlayerEthnicity m_ethnicity;

    [SerializeField]
    private int m_style;

    [SerializeField]
    private int m_colour;

    [SerializeField]
    private int m_hairColour;

    [SerializeField]
    private int m_sigil;

    [SerializeField]
    private int m_warpaint;
    
    [SerializeField]
    private int m_warpaintColour;
    
    [SerializeField]
    private bool m_refresh;

    [SerializeField] private float m_animationTime;

    /// <summary>
    /// Index into AnimationClips; ProcessAnimations clamps it and writes it back every frame.
    /// </summary>
    [SerializeField] private int m_animationClip;
    /// <summary>
    /// Set every frame to the name of the sampled clip, so the inspector shows which clip the index
    /// selects.
    /// </summary>
    [SerializeField] private string m_animationClipName;

    private CustomisedModelDisplay m_model;

    public AnimationClip[] AnimationClips { get; private set; }
    
    // Use this for initialization
    void Start()
    {
        m_model = GetComponent<CustomisedModelDisplay>();
        // The handler is subscribed before Init, so it is already in place when the initialisation
        // coroutine raises the event.
        m_model.OnInitialised += HandleOnInitialised;
        m_model.Init();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_refresh)
        {
            SetChar();
            // Cleared after use, so ticking the box in the inspector reapplies the values once.
            m_refresh = false;
        }
        
        ProcessAnimations();
    }

    private void HandleOnInitialised()
    {
        SetChar();

        InitAnimator();
    }

    private void InitAnimator()
    {
        Animator _animator = m_model.CurrentModel.Animator;
        if (_animator != null && _animator.runtimeAnimatorController != null)
        {
            AnimationClips = _animator.runtimeAnimatorController.animationClips;
        }
    }
    
    private void ProcessAnimations()
    {
        // CurrentModel stays null until the display's initialisation has shown a model.
        if (m_model.CurrentModel == null)
        {
            return;
        }

        Animator _animator = m_model.CurrentModel.Animator;
        if (_animator == null
            || _animator.runtimeAnimatorController == null
            || AnimationClips.Length == 0)
        {
            return;
        }

        // The Animator is disabled so its own evaluation does not overwrite the pose sampled
        // below.
        _animator.enabled = false;

        // With 5 clips, an index of 9 becomes 4 and a negative index becomes 0.
        m_animationClip = Mathf.Clamp(m_animationClip, 0, AnimationClips.Length - 1);
        // The time is kept within the clip, so a 3.5 value on a 2-second clip samples its last
        // frame at 2.
        float _clipTime = Mathf.Clamp(m_animationTime, 0, AnimationClips[m_animationClip].length);
        m_animationClipName = AnimationClips[m_animationClip].name;
        AnimationClips[m_animationClip].SampleAnimation(_animator.gameObject, _clipTime);
    }

    private void SetChar()
    {
        CustomisationValues _values = new CustomisationValues();
        // Starts from the player's current values, so any type not overridden below keeps its
        // present setting.
        _values.SetToCurrentValues();
        _values.SetValue(CustomisationCard.CustomisationType.Gender, (int)m_gender);
        _values.SetValue(CustomisationCard.CustomisationType.Origin, (int)m_ethnicity);
        _values.SetValue(CustomisationCard.CustomisationType.Style, m_style);
        _values.SetValue(CustomisationCard.CustomisationType.Colour, m_colour);
        _values.SetValue(CustomisationCard.CustomisationType.HairColour, m_hairColour);
        _values.SetValue(CustomisationCard.CustomisationType.Sigil, m_sigil);
        _values.SetValue(CustomisationCard.CustomisationType.Warpaint, m_warpaint);
        _values.SetValue(CustomisationCard.CustomisationType.WarpaintColour, m_warpaintColour);

        // UpdateModels switches the gender and ethnicity, then refreshes the shown model with
        // these values.
        m_model.UpdateModels(_values);
    }
}
