/*
 * Subscribes to game state changes in Start and unsubscribes on destroy. It runs triggerAction
 * once when an entered state's name, without any "(Clone)" suffix, matches a watched state.
 */
using UnityEngine;

public class StateChangeTrigger : MonoBehaviour {
    
    [SerializeField]
    public GameState[] m_watchStates;

    [SerializeField]
    EventDelegate triggerAction;

    private void Start () {
		Game.Instance.OnGameStateEntered += OnGameStateEntered;
	}

    private void OnDestroy () {
		if (Game.Instance)
			Game.Instance.OnGameStateEntered -= OnGameStateEntered;
	}

    public void OnGameStateEntered(GameState a_gameState) {
        // Removing "(Clone)" lets an instantiated state match the watched entries by name.
        string stateName = a_gameState.name.Replace("(Clone)", string.Empty);

        foreach (var state in m_watchStates) {
            if (state.name.Equals(stateName)) {
                triggerAction.Execute();
                break;
            }
        }
    }

}
