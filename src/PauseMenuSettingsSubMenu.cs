/*
 * Builds the settings pause sub-menu and connects it to the settings managers and the content
 * panel. InitInternal adds one button per section available on the platform, plus a back button.
 * Hovering a section with a controller or clicking it with a mouse redraws that section's content,
 * after any pending changes have been dealt with. While DisableApplyRevert is set, each edit is
 * applied at once and HasChanges marks it to be saved when the menu hides. Otherwise edits stay
 * pending until an apply dialog, then a timed confirm dialog, either keeps or reverts them.
 */
using System;
using System.Collections;

using UnityEngine;

using Fentera;
using Action = System.Action;
using Fentera.Settings;
using Fentera.Settings.Models;
using Fentera.Quality;

public class PauseMenuSettingsSubMenu : PauseSubMenu
{
    /// <summary>
    /// When true, every change handler applies edits immediately and clears its pending flag, so
    /// the apply and revert dialogs do not appear in those paths.
    /// </summary>
    private static bool DisableApplyRevert = true;
    /// <summary>
    /// Static, so it is shared by all instances; SaveAllSettings writes and clears it when the menu
    /// hides.
    /// </summary>
    private static bool HasChanges = false;

    #region Serialized Data
    // Text
    [SerializeField] private StringLink m_applyStringLink = null;
    [SerializeField] private StringLink m_revertStringLink = null;

    [SerializeField] private StringLink m_unsavedChangesLink = null;
    [SerializeField] private GameObject m_unsavedChangesContainer = null;

    [HeaderAttribute("Dialogs")]
    [SerializeField] private Dialogue m_applyChangesDialog = null;
    [SerializeField] private Dialogue m_revertChangesDialog = null;
    /// <summary>
    /// Seconds the confirm dialog waits before reverting on its own; zero or less reverts on the
    /// first coroutine step.
    /// </summary>
    [SerializeField] private int m_revertCountdownTime = 0;
    #endregion
    #region Runtime Data
    private bool mSettingsChanged = false;
    private bool mQualityChanged = false;

    private BaseSettings mCurrentSettingsSection = null;

    private Dialogue m_revertDialogInstance = null;
    /// <summary>
    /// Cleared by either confirm-dialog option, which ends the countdown loop before it reaches
    /// zero.
    /// </summary>
    private bool m_confirmDialogOpen = false;
    private int m_countdown = 0;

    /// <summary>
    /// Set per section in DoShowSection; only a section that requires apply can open the apply
    /// dialog.
    /// </summary>
    private bool mRequiresApply = false;

    /// <summary>
    /// Stays -1 until a quality section is drawn; QualitySettingsChanged uses it as an index into
    /// DefaultQualityLevels.
    /// </summary>
    private int m_startingQualityLevel = -1;

    private SpriteLabelButton m_backButton;
    #endregion
    #region Protected Properties
    protected PauseMenuSettingsContents SettingsContents
    {
        get { return MenuContents as PauseMenuSettingsContents; }
    }
    #endregion

    #region Protected Methods
    protected override void InitInternal()
    {
        base.InitInternal();

        mCurrentSettingsSection = null;

        // Removing the handler before adding it keeps a repeated InitInternal call from
        // subscribing it twice.
        SettingsContents.OnClearChanges -= HandleOnClearChanges;
        SettingsContents.OnClearChanges += HandleOnClearChanges;

        CreateSettingsButton(SettingsManager.Instance.GeneralSettings);
        CreateSettingsButton(SettingsManager.Instance.ControlSettings);
        CreateSettingsButton(SettingsManager.Instance.AudioSettings);
        CreateSettingsButton(SettingsManager.Instance.DisplaySettings);
        CreateSettingsButton(QualitySettingsManager.Instance.GeneralSettings);

        m_backButton = AddButton ("75c90b51-c7d1-4c86-95dc-63506bfd552c", string.Empty, "gui_pause_exit_icon");
        InitialiseSelection();

        m_backButton.Selectable.SelectAction = Back;
        m_backButton.Selectable.OnHoverEvent += OnBackHovered;

        // These checks run in the same order as the CreateSettingsButton calls above, so lSetting
        // advances only for sections that received a button. This keeps each index matched to its
        // button in m_buttons.
        int lSetting = 0;
        if(CanDisplayOnPlatform(SettingsManager.Instance.GeneralSettings))
        {
            InitActions(m_buttons[lSetting].Selectable, SettingsManager.Instance.GeneralSettings, false, false);
            lSetting++;
        }
        if (CanDisplayOnPlatform(SettingsManager.Instance.ControlSettings))
        {
            InitActions(m_buttons[lSetting].Selectable, SettingsManager.Instance.ControlSettings, false, false);
            lSetting++;
        }
        if (CanDisplayOnPlatform(SettingsManager.Instance.AudioSettings))
        {
            InitActions(m_buttons[lSetting].Selectable, SettingsManager.Instance.AudioSettings, false, false);
            lSetting++;
        }
        if (CanDisplayOnPlatform(SettingsManager.Instance.DisplaySettings))
        {
            // Display and quality sections pass true for requiresApply, so their edits count as
            // pending; the others are applied as they change.
            InitActions(m_buttons[lSetting].Selectable, SettingsManager.Instance.DisplaySettings, false, true);
            lSetting++;
        }
        if (CanDisplayOnPlatform(QualitySettingsManager.Instance.GeneralSettings))
        {
            InitActions(m_buttons[lSetting].Selectable, QualitySettingsManager.Instance.GeneralSettings, true, true);
            lSetting++;
        }

        RefreshChanges();
	}


    /// <summary>
    /// With a mouse, selecting the button draws the section. With other devices, hovering draws it
    /// and selecting only moves focus into the content.
    /// </summary>
    private void InitActions(UISelectable a_selectable, BaseSettings a_settingsTypes, bool a_isQuality, bool a_requiresApply)
    {
        a_selectable.SelectAction = delegate (UISelectable s)
        {
            if(Fentera.InputManager.ActiveDeviceClass == InControl.InputDeviceClass.Mouse)
            {
                ShowSection(a_settingsTypes, a_isQuality, a_requiresApply);
            }
            SettingsContents.SetFocus();
        };

        a_selectable.OnHoverEvent += delegate (UISelectable a_sel, bool a_over)
        {
            if (Fentera.InputManager.ActiveDeviceClass != InControl.InputDeviceClass.Mouse)
            {   
                if (a_over)
                {
                    ShowSection(a_settingsTypes, a_isQuality, a_requiresApply);
                }
            }
        };
    }


    protected override void OnShow(bool a_show)
    {
        if (a_show == true)
        {
            // Clearing the current section lets the next hover or click redraw content even if it
            // is the section shown before.
            mCurrentSettingsSection = null;
        }
        else
        {
            // Hiding the menu is when changes flagged through HasChanges are saved.
            SaveAllSettings();
        }

        base.OnShow(a_show);
    }

    private void CreateSettingsButton(BaseSettings a_settingsType)
    {
        if (CanDisplayOnPlatform(a_settingsType))
        {
            AddButton (a_settingsType.Name, string.Empty, a_settingsType.Icon);
        }
    }

    private bool CanDisplayOnPlatform(BaseSettings a_settingsType)
    {
        // The quality button appears if either the general quality settings or the camera settings
        // are available on this platform.
        if (a_settingsType == QualitySettingsManager.Instance.GeneralSettings)
        {
            return SettingsUtils.IsSettingAvailableOnCurrentPlatform(QualitySettingsManager.Instance.GeneralSettings.GetType()) 
                || SettingsUtils.IsSettingAvailableOnCurrentPlatform(QualitySettingsManager.Instance.CameraSettings.GetType());
        }
        return SettingsUtils.IsSettingAvailableOnCurrentPlatform(a_settingsType.GetType());
    }

    private void HandleOnClearChanges()
    {
        mSettingsChanged = false;
        mQualityChanged = false;
        RefreshChanges();
    }

    private void ShowSection(BaseSettings a_settingsType, bool a_isQuality, bool a_requiresApply)
    {
        if (a_settingsType != mCurrentSettingsSection)
        {
            // This is set before the coroutine starts, so repeated hovers on the same button while
            // OnGridFocus is waiting do not start a second draw.
            mCurrentSettingsSection = a_settingsType;
            StartCoroutine(DoShowSection(a_settingsType, a_isQuality, a_requiresApply));
        }
    }

    private IEnumerator DoShowSection(BaseSettings a_settingsType, bool a_isQuality, bool a_requiresApply)
    {
        // Drawing waits until any apply prompt for the previous section has been resolved.
        yield return StartCoroutine(OnGridFocus());

        if (a_isQuality)
        {
            SettingsContents.CurrentSettingsMode = PauseMenuSettingsContents.SettingsMode.Quality;

            SettingsContents.DrawQualitySettings(a_settingsType,
                                                 QualitySettingsChanged,
                                                 QualityPresetChanged);
            SettingsContents.Position();
            SettingsContents.InitialiseSelection();


            // Records the level in effect when the section opens, so a later undo of all quality
            // edits can restore that level's defaults.
            m_startingQualityLevel = QualitySettingsManager.Instance.CurrentQualityLevelIndex;
        }
        else
        {
            SettingsContents.CurrentSettingsMode = PauseMenuSettingsContents.SettingsMode.General;
            SettingsContents.DrawSettings(a_settingsType, SettingsChanged, true, true);
            if (a_settingsType is ControlSettings)
            {
                SettingsContents.DrawControlSettings(SettingsManager.Instance.ControlSettings);
            }
            if (a_settingsType is GeneralSettings)
            {
                SettingsContents.DrawGeneralSettings(SettingsManager.Instance.GeneralSettings);
            }
            SettingsContents.Position();
            SettingsContents.InitialiseSelection();
        }

        // Set only after drawing, so the old section's value still governs any prompt raised by
        // OnGridFocus above.
        mRequiresApply = a_requiresApply;
    }

    private void SettingsChanged()
    {
        mSettingsChanged = SettingsContents.HaveSettingsChanged;
        // Sections that do not require apply take effect at once and never stay marked as changed.
        if (!mRequiresApply)
        {
            SettingsManager.Instance.ApplyCurrentSettings(true);
            mSettingsChanged = false;
            SettingsContents.RefreshControls(null);
        }
        else
        {
            if (mSettingsChanged)
            {
                if(DisableApplyRevert)
                {
                    HasChanges = true;
                    SettingsManager.Instance.ApplyCurrentSettings(true);
                    mSettingsChanged = false;
                    SettingsContents.RefreshControls(null);
                }
            }
            RefreshChanges();
        }
        SettingsUtils.SaveSettings();
    }

    private void QualitySettingsChanged()
    {

        {
            bool _qLevelChanged = mQualityChanged;

            // With DisableApplyRevert true, this is true on every call, so the level change is
            // always pushed through before being applied below.
            mQualityChanged = DisableApplyRevert ? true : SettingsContents.HaveSettingsChanged;

            if (mQualityChanged)
            {
                QualitySettingsManager.Instance.QualityLevelChanged();
            }
            else if (_qLevelChanged && !mQualityChanged && m_startingQualityLevel != -1)
            {
                QualitySettingsManager.Instance.SetQualityLevelDefaultSettings(
                    QualitySettingsManager.Instance.DefaultQualityLevels[m_startingQualityLevel], false, false);
            }
        }


        if (mQualityChanged)
        {

            if (DisableApplyRevert)
            {
                HasChanges = true;
                QualitySettingsManager.Instance.ApplyCurrentQualitySettings(false);
                mQualityChanged = false;
                SettingsContents.RefreshControls(null);
            }
        }
        RefreshChanges();
    }

    private void QualityPresetChanged()
    {
        // A preset switch counts as a change even when the content reports no difference.
        mQualityChanged = true;

        if (DisableApplyRevert)
        {
            HasChanges = true;
            QualitySettingsManager.Instance.ApplyCurrentQualitySettings(false);
            mQualityChanged = false;
            SettingsContents.RefreshControls(null);
        }
        RefreshChanges();
    }

    private void RefreshChanges()
    {
        // The unsaved-changes indicator is shown while either kind of change is pending.
        m_unsavedChangesContainer.gameObject.SetActive(mQualityChanged || mSettingsChanged);        
    }

    private void OnBackHovered(UISelectable a_selectable, bool a_over)
    {
        // Only a controller hover on back clears the content; a mouse hover leaves the last
        // section visible.
        if (InputManager.ActiveDeviceClass == InControl.InputDeviceClass.Controller)
        {
            if (a_over)
            {
                StartCoroutine(DoBackHover());
            }
        }
    }

    private IEnumerator DoBackHover()
    {   
        yield return StartCoroutine(OnGridFocus());

        mCurrentSettingsSection = null;

        SettingsContents.ClearContent();
    }

    public override IEnumerator OnMenuClose()
    {
        yield return StartCoroutine(OnGridFocus());
    }

    public override void Back (UISelectable a_selectable)
    {
        // If the apply dialog opens, closing waits for either of its options, both of which call
        // CloseMenu; otherwise the menu closes at once.
        if (!PromptToApplySettings(CloseMenu, CloseMenu))
        {
            CloseMenu();
        }
    }

    private void CloseMenu()
    {
        mCurrentSettingsSection = null;
        base.Back(null);
    }


    private void SaveAllSettings()
    {
        if (DisableApplyRevert)
        {

            if (HasChanges)
            {
                Debug.Log("Saving Settings");
                SettingsManager.Instance.ApplyCurrentSettings(true);
                QualitySettingsManager.Instance.ApplyCurrentQualitySettings(true);
                SettingsUtils.SaveSettings();
                HasChanges = false;
            }
        }
    }
    protected override IEnumerator OnGridFocus()
    {
        if (PromptToApplySettings(null, null))
        {
            // ApplySettings leaves both flags set, so this loop keeps waiting through the confirm
            // dialog. It ends only when that dialog confirms, or when a revert by option or by
            // timeout clears the flags.
            while (mQualityChanged || mSettingsChanged)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Returns true only when the dialog was shown; the caller then leaves its follow-up to the
    /// dialog callbacks.
    /// </summary>
    private bool PromptToApplySettings(Action OnSave, Action OnRevert)
    {
        if (mRequiresApply)
        {
            if (mQualityChanged || mSettingsChanged)
            {
                Dialogue lDialog = null;

                lDialog = Dialogue.Show(m_applyChangesDialog);
                // Option 0 applies the changes and moves on to the timed confirm dialog; option 1
                // reverts without reapplying the recorded settings.
                lDialog.SetOptionAction(0, () =>
                {
                    lDialog.Close();
                    ApplySettings(OnSave, OnRevert, true);
                });

                lDialog.SetOptionAction(1, () =>
                {
                    lDialog.Close();
                    RevertSettings(OnRevert, false);
                });

                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Applies only the kinds of change that are pending; with a_confirmPrompt false, OnSave runs
    /// at once and no confirm dialog opens.
    /// </summary>
    public void ApplySettings(Action OnSave, Action OnRevert, bool a_confirmPrompt)
    {
        if (mQualityChanged) { QualitySettingsManager.Instance.ApplyCurrentQualitySettings(false); }
        if (mSettingsChanged) { SettingsManager.Instance.ApplyCurrentSettings(!mRequiresApply); }


        if (a_confirmPrompt)
        {
            PromptToConfirmSettings(OnSave, OnRevert);
        }
        else
        {
            if (OnSave != null) { OnSave(); }
        }
    }

    #region Confirm/Revert
    private void PromptToConfirmSettings(Action OnSave, Action OnRevert)
    {
        m_countdown = m_revertCountdownTime;
        m_confirmDialogOpen = true;

        m_revertDialogInstance = Dialogue.Show(m_revertChangesDialog);
        m_revertDialogInstance.SetOptionAction(0, () =>
        {
            m_revertDialogInstance.Close();
            m_confirmDialogOpen = false;

            StopCoroutine(DoRevertCountdown(OnRevert));

            // Runs while both flags are still set; the flags are cleared only after the changed
            // managers record and save their settings.
            RefreshChanges();

            if (mSettingsChanged)
            {
                SettingsManager.Instance.SaveAndRecordCurrentSettings();
            }
            if (mQualityChanged)
            {
                QualitySettingsManager.Instance.SaveAndRecordCurrentSettings();
            }

            SettingsUtils.SaveSettings();

            mSettingsChanged = false;
            mQualityChanged = false;
            SettingsContents.ClearAllChanges();

            if (OnSave != null) { OnSave(); }
        });

        m_revertDialogInstance.SetOptionAction(1, () =>
        {
            m_revertDialogInstance.Close();
            m_confirmDialogOpen = false;

            StopCoroutine(DoRevertCountdown(OnRevert));

            RevertSettings(OnRevert, true);
        });

        StartCoroutine(DoRevertCountdown(OnRevert));
    }


    /// <summary>
    /// a_applySettings is false from the apply dialog's revert option, since nothing was applied
    /// yet, and true after an apply that was not confirmed.
    /// </summary>
    public void RevertSettings(Action OnRevert, bool a_applySettings)
    {
        if (mQualityChanged)
        {
            QualitySettingsManager.Instance.RevertToRecordedSettings(a_applySettings);
        }
        if (mSettingsChanged)
        {
            SettingsManager.Instance.RevertToRecordedSettings(a_applySettings);
        }

        mSettingsChanged = false;
        mQualityChanged = false;

        SettingsContents.ClearAllChanges();

        RefreshChanges();

        SettingsContents.RefreshControls(null);

        if (OnRevert != null) { OnRevert(); }
    }

    /// <summary>
    /// For example, with a countdown time of 3 the dialog shows 2, 1 and 0 one real-time second
    /// apart. Then the count reaches zero and the settings revert. WaitForSecondsRealtime keeps the
    /// countdown running while game time is paused.
    /// </summary>
    private IEnumerator DoRevertCountdown(Action OnRevert)
    {
        while (m_confirmDialogOpen && m_countdown > 0)
        {
            m_countdown--;
            m_revertDialogInstance.SetText(m_revertDialogInstance.Text, m_countdown);
            yield return new WaitForSecondsRealtime(1);
        }

        // After an early exit caused by a dialog option, the countdown is still above zero, so no
        // revert happens here.
        if (m_countdown <= 0)
        {
            m_confirmDialogOpen = false;
            m_revertDialogInstance.Close();
            RevertSettings(OnRevert, true);
        }
    }
    #endregion
    #endregion
}
