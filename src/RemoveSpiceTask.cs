/*
 * Removes a chosen spice from the map's layout slots, optionally only in the column and/or row
 * taken from a Vector2. The editor label, the validation check and OnExecute each resolve the same
 * spice link on their own. The task-holder enumerations expose that resolved spice so tools can
 * reach the tasks it carries.
 */
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Remove Spice (LEGACY)")]
[Category("Map")]
public class RemoveSpiceTask : ActionTask, ITaskHolderProxy
{
  [SerializeField]
  [HideInInspector]
  public NodeCanvas.Framework.BBParameter<UnityEngine.Vector2> m_position;

  [SerializeField]
  [HideInInspector]
  public bool m_checkPositionX;

  [SerializeField]
  [HideInInspector]
  public bool m_checkPositionY;

  [SerializeField]
  [HideInInspector]
  public SpiceLink m_spicePrefab = new SpiceLink();

  
  /// <summary>
  /// Builds the editor label. The position line appears only when at least one axis flag is set,
  /// and a blackboard-bound position shows its variable plus .X or .Y instead of a number.
  /// </summary>
  protected override string info
  {
    get
    {
      Spice spice = m_spicePrefab.Resolve();
      string result = "Remove all spice";

      result += "\n" + (spice == null ? "*SELECT SPICE*" : "" + spice);

      if (m_checkPositionX && m_checkPositionY)
      {
        result += "\n<b>in position </b>" + (m_position.isNone ? "<b>*SELECT VECTOR2*</b>" : m_position.ToString());
      }
      else if (m_checkPositionX)
      {
        result += "\n<b>in column </b>";
        if (m_position.isNone)
          result += "<b>*SELECT VECTOR2*</b>";
        else if (m_position.useBlackboard)
          result += m_position + "<b>.X</b>";
        else
          result += "<b>" + m_position.value.x + "</b>";
      }
      else if (m_checkPositionY)
      {
        result += "\n<b>in row </b>";
        if (m_position.isNone)
          result += "<b>*SELECT VECTOR2*</b>";
        else if (m_position.useBlackboard)
          result += m_position + "<b>.Y</b>";
        else
          result += "<b>" + m_position.value.y + "</b>";
      }
     
      return result;
    }
  }

  protected override void OnExecute()
  {
    Map map = Map.Instance;
    List<MapLayoutSlot> slotList = map.MapLayout.Slots;
    Spice spice = m_spicePrefab.Resolve();
    
    for (int i = 0; i < slotList.Count; i++)
    {
      MapLayoutSlot slot = slotList[i];

      // With no position assigned, the axis flags are ignored and every slot is cleared. With both
      // flags set, a slot must pass InColumn for x and InRow for y, so (2,3) limits removal to
      // slots matching column 2 and row 3.
      if (!m_position.isNone)
      {
        if (m_checkPositionX && !slot.InColumn(m_position.value.x))
          continue;
        if (m_checkPositionY && !slot.InRow(m_position.value.y))
          continue;
      }

      slot.DestroySpices(spice);
    }

    EndAction(true);
  }

  public override string Validate()
  {
    string result = base.Validate();

    Spice spice = m_spicePrefab.Resolve();
    if (spice != null)
    {
      // The true argument includes inactive children, so a disabled EffectController still
      // produces the message, which replaces whatever the base validation returned.
      EffectController[] ef = spice.GetComponentsInChildren<EffectController>(true);
      if (ef.Length > 0)
      {
        result = "Node " + node.ID + ": '" + name + "' -> RemoveSpiceTask's spice prefab (" + spice + ") contains EffectControllers! Replace SFX with AmbientController and remove ParticleEffectController.'";
      }
    }

    return result;
  }

  #region ITaskHolderProxy
  /// <summary>
  /// Yields at most one holder, the resolved spice, and nothing when the link does not resolve;
  /// GetTaskHolderProxies below follows the same rule.
  /// </summary>
  public IEnumerable<ITaskHolder> GetTaskHolders()
  {
    Spice spice = m_spicePrefab.Resolve();
    if (spice != null)
      yield return spice;

    yield break;
  }

  public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
  {
    Spice spice = m_spicePrefab.Resolve();
    if (spice != null)
      yield return spice;

    yield break;
  }
  #endregion
}
