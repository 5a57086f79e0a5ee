/// <summary>
/// The settings page of control bindings. A changed binding marks the bindings for saving; its
/// binding fields go back through it.
/// </summary>
public class ControlsScreen : SettingsScreen
{
    protected override void Awake()
    {
        base.Awake();

        foreach (ControlBindElement element in GetComponentsInChildren<ControlBindElement>(true))
            element.OnBind = () => PauseMenuControlRebind.REQUIRES_SAVE = true;
    }

    public void OnBack()
    {
        OnControlCancel();
    }
}
