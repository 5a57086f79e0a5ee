/*
 * Applies the template's two-step arithmetic to one part of a ModifiableFloat: its base value, its
 * offset or its multiplier, chosen by the Modifiable setting. Subclasses supply the value and its
 * display name. OnExecute sends the value to the matching ExecuteOn method, which then ends the
 * action through OnSetComplete.
 */
using System;
using UnityEngine;

/// <summary>
/// Abstract task to set a modifiable float to a value
/// </summary>
public abstract class SetGenericModifiableFloatTask : SetModifiableFloatTaskTemplate
{
    protected abstract ModifiableFloat Value
    {
        get;
    }

    protected abstract string Name
    {
        get;
    }

    public override string ValueAString
    {
        get
        {
            var name = Name;
            // The Base choice adds no suffix, so a Name of Speed shows as Speed, Speed Offset or
            // Speed Multiplier.
            if (Modifiable == ModifiableType.Offset)
            {
                name += " Offset";
            }
            else if (Modifiable == ModifiableType.Multiplier)
            {
                name += " Multiplier";
            }
            return name;
        }
    }

    protected override void OnExecute()
    {
        switch (Modifiable)
        {
            case ModifiableType.Base:
                ExecuteOnBase(Value, OnSetComplete);
                break;
            case ModifiableType.Offset:
                ExecuteOnOffset(Value, OnSetComplete);
                break;
            case ModifiableType.Multiplier:
                ExecuteOnMultiplier(Value, OnSetComplete);
                break;
            default:
                // Reached only for a ModifiableType value outside the three declared members.
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The callback is optional, so this can run outside the task without ending it. A null
    /// callback only skips the notification.
    /// </summary>
    public void ExecuteOnBase(ModifiableFloat a_value, Action a_callback = null)
    {
        var current = a_value.BaseValue;
        var next = Operate(current);
        a_value.BaseValue = next;
        if (a_callback != null)
        {
            a_callback();
        }
    }

    public void ExecuteOnOffset(ModifiableFloat a_value, Action a_callback = null)
    {
        // The current offset goes through Operate, and the result is passed to AddOffset instead
        // of being assigned directly.
        a_value.AddOffset(Operate(a_value.Offset));
        if (a_callback != null)
        {
            a_callback();
        }
    }

    public void ExecuteOnMultiplier(ModifiableFloat a_value, Action a_callback = null)
    {
        a_value.AddMultiplier(Operate(a_value.Multiplier));
        if (a_callback != null)
        {
            a_callback();
        }
    }
}
