/*
 * Marks the agent encounter card as repeatable or not by writing one of the two Modified
 * repeatable states, and reports override-agent setup errors in both the editor label and
 * validation.
 */
using System;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Repeat Encounter Override")]
[Category("Card")]
public class RepeatEncounterOverrideTask : ActionTaskCard
{
  public enum InternalRepeatableType
  {
    CanRepeat,
    CantRepeat
  }

  [SerializeField]
  [HideInInspector]
  public InternalRepeatableType m_value;

  /// <summary>
  /// Errors are checked in order, so a non-override agent is reported before blackboard or None
  /// problems. CanRepeat is the enum's zero value, so any other value reads as not repeatable.
  /// </summary>
  protected override string info
  {
    get
    {
      if (!agentIsOverride)
        return "!!!ERROR Repeatable Task - agent MUST be override!!!";
      
      if (!overrideAgent.useBlackboard)
        return "!!!ERROR Repeatable Task - override agent must use Blackboard!!!";

      if ( overrideAgent.isNone)
        return "!!!ERROR Repeatable Task - override agent is NONE!!!";

      return "Set " + agentInfo + " to be " + (m_value != 0 ? "not repeatable" : "repeatable");
    }
  }

  protected override void OnExecute()
  {
    // A card that is not an EncounterCard is left untouched, and the action still ends
    // successfully.
    EncounterCard card = Card as EncounterCard;
    if (card != null)
    {
      switch (m_value)
      {
        case InternalRepeatableType.CanRepeat:
          card.Repeatable = EncounterCard.RepeatableStateType.ModifiedCanRepeat;
          break;

        case InternalRepeatableType.CantRepeat:
          card.Repeatable = EncounterCard.RepeatableStateType.ModifiedCantRepeat;
          break;

        default:
          throw new ArgumentOutOfRangeException();
      }
    }
    
    EndAction(true);
  }

  public override string Validate()
  {
    String result = base.Validate();

    // Only an overridden agent can replace the base result, with the blackboard error taking
    // precedence over the None error; without a node the message has no node prefix.
    if (agentIsOverride)
    {
      if (!overrideAgent.useBlackboard)
      {
        result = (node == null ? string.Empty : ("Node " + node.ID)) + ": '" + name + "' -> override agent must use Blackboard!!!";
      }
      else if (overrideAgent.isNone)
      {
        result = (node == null ? string.Empty : ("Node " + node.ID)) + ": '" + name + "' -> override agent is NONE!!!";
      }
    }

    return result;
  }
}
