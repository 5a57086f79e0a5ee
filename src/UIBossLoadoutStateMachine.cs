/// <summary>
/// Boss loadout stack state machine that forwards Init and OnOpen to every state.
/// </summary>
public class UIBossLoadoutStateMachine : SimpleStackStateMachine<UIBossLoadoutState>
{
	public void Init(UIBossLoadout a_loadout)
	{
		foreach (var state in States)
		{
			state.Init(a_loadout);
		}
	}

	public void OnOpen()
	{
		foreach(var state in States)
		{
			state.OnOpen();
		}
	}
}
