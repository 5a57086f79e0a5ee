/*
 * Forwards raw key-down events from Unity's immediate-mode GUI pass to the LabelInput component on
 * this object, which is fetched once in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(LabelInput))]
public class LabelInputOnGUI : MonoBehaviour
{
  [System.NonSerialized]
  private LabelInput mInput;

  void Awake()
  {
    mInput = GetComponent<LabelInput>();
  }

  void OnGUI()
  {
    if (Event.current.rawType == EventType.keyDown)
      mInput.ProcessEvent(Event.current);
  }
}
