/*
 * Adds an animated "_Fill" shader value to the art texture's dynamic draw-call material. The card
 * raises OnUpdateArtFill to set a target value, and each Update moves the displayed fill toward it
 * by m_fillSpeed. A fill config component found on the card is applied once the draw call exists.
 * It is applied again whenever the draw call instance changes, and the current fill is then
 * written again.
 */
using UnityEngine;

public class FillArtCardTemplateComponent : ArtCardTemplateComponent
{
    /// <summary>
    /// Fill change per frame, so timing depends on frame rate. Going from 0 to 1 at 0.03 takes 34
    /// frames.
    /// </summary>
    [SerializeField]
    private float m_fillSpeed = 0.03f;

    private float m_tweenFill;

    /// <summary>
    /// -1 means there is nothing to animate.
    /// </summary>
    private float m_targetFill = -1f;

    private CardTemplateFillArtConfig m_fillConfig;

    private MultiColourCardTemplateFillArtConfig m_multiColourFillConfig;

    /// <summary>
    /// Instance id of the draw call on which the last animation finished. A different id means the
    /// material has been replaced and no longer holds the fill.
    /// </summary>
    private int m_previousDrawCallId;

    private bool m_fillConfigApplied;

    private bool m_isMultiColoured;

    public override void SetCard(Card a_card)
    {
        base.SetCard(a_card);
        this.m_fillConfigApplied = false;
        // Removed again in OnFree.
        a_card.OnUpdateArtFill += this.UpdateFill;
        this.m_fillConfig = a_card.GetComponent<CardTemplateFillArtConfig>();
        this.m_multiColourFillConfig = (this.m_fillConfig as MultiColourCardTemplateFillArtConfig);
        if (this.m_multiColourFillConfig != null)
        {
            this.m_isMultiColoured = true;
        }
    }

    protected override void OnFree(Card a_card)
    {
        base.OnFree(a_card);
        a_card.OnUpdateArtFill -= this.UpdateFill;
    }

    private void Update()
    {
        // The dynamic material exists only once the texture has a draw call, so applying the
        // config waits until then.
        if (!this.m_fillConfigApplied && this.m_fillConfig != null && Texture.drawCall != null && Texture.drawCall.dynamicMaterial != null)
        {
            this.m_fillConfig.Apply(Texture);
            this.m_fillConfigApplied = true;
        }
        if (this.m_isMultiColoured && this.m_multiColourFillConfig != null && this.m_multiColourFillConfig.IsLerping(Texture))
        {
            this.m_multiColourFillConfig.ApplyColour(Texture);
        }
        if (Texture.drawCall != null && Texture.drawCall.dynamicMaterial != null && this.m_previousDrawCallId != Texture.drawCall.GetInstanceID())
        {
            if (this.m_fillConfig != null)
            {
                this.m_fillConfig.Apply(Texture);
            }
            // Setting the target to the current value makes AnimateFill write the existing fill to
            // the new material once and finish at once, which records the new draw call id.
            if (this.m_targetFill == -1f)
            {
                this.m_targetFill = this.m_tweenFill;
            }
        }
        if (this.m_targetFill >= 0f)
        {
            this.AnimateFill();
        }
    }

    private void UpdateFill(float a_value)
    {
        this.m_targetFill = a_value;
    }

    private void AnimateFill()
    {
        if (Texture.drawCall != null && Texture.drawCall.dynamicMaterial != null)
        {
            this.m_tweenFill = Mathf.MoveTowards(this.m_tweenFill, this.m_targetFill, this.m_fillSpeed);
            Texture.drawCall.dynamicMaterial.SetFloat("_Fill", this.m_tweenFill);
            // Exact equality is reached because MoveTowards returns the target once it is within
            // one step.
            if (this.m_tweenFill == this.m_targetFill)
            {
                this.m_previousDrawCallId = Texture.drawCall.GetInstanceID();
                this.m_targetFill = -1f;
            }
        }
    }
}
