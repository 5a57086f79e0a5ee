using UnityEngine;

namespace Fentera.UI
{
    /// <summary>
    /// The title card of a creature or equipment showcase, with the prompt to go on.
    /// </summary>
    public class UIShowcase : MonoBehaviour
    {
        [SerializeField] private UILabel m_titleLabel;
        [SerializeField] private UILabel m_descriptionLabel;
        [SerializeField] private Transition m_inputPrompt;
        [SerializeField] private UISelectableGroup m_selectableGroup;
        [SerializeField] private UISelectable m_continueButton;

        public void Set(AIRef a_aiRef)
        {
            UIUtils.SetLabelText(m_titleLabel, a_aiRef.ShowcaseTitle, a_aiRef.ShowcaseTitleStringLibrary);
            UIUtils.SetLabelText(m_descriptionLabel, a_aiRef.ShowcaseDescription, a_aiRef.ShowcaseDescriptionStringLibrary);
        }

        public void Set(EquipmentCard a_card)
        {
            UIUtils.SetLabelText(m_titleLabel, a_card.Title, a_card.StringLibrary);
            // Cleared so a description left by an earlier Set(AIRef) does not remain under an
            // equipment title.
            UIUtils.SetLabelText(m_descriptionLabel, null);
        }

        /// <summary>
        /// Shows the prompt; selecting it runs a_onInput.
        /// </summary>
        public void ShowInput(System.Action a_onInput)
        {
            m_inputPrompt.SetAutoShow();
            // Replaces any earlier action, so only the latest a_onInput runs.
            m_continueButton.SelectAction = s => a_onInput();

            // Any lock left by an earlier call is released first; the group is locked again only
            // if it became the current group.
            UISelection.UnlockGroup(m_selectableGroup);
            if (UISelection.TrySetGroup(m_selectableGroup))
                UISelection.LockGroup(m_selectableGroup);
        }

        public void HideInput()
        {
            m_inputPrompt.SetAutoHide(false);
            // Cleared so the hidden button can no longer run the last callback.
            m_continueButton.SelectAction = null;

            UISelection.UnlockGroup(m_selectableGroup);
            UISelection.TryClearGroup(m_selectableGroup);
        }

        public void ResetShowcase()
        {
            UIUtils.SetLabelText(m_titleLabel, null);
            UIUtils.SetLabelText(m_descriptionLabel, null);
        }
    }
}
