/*
 * Makes a meta modifier on a modifier card attach when the card is equipped and detach when it is
 * unequipped. It does this by adding two event types each to the base attach and detach defaults.
 */
using System;
using System.Collections.Generic;
using Fentera;

public class ModifierCardMetaModifier : CardMetaModifier<ModifierCard>
{
    public override List<Type> DefaultAttachEventTypes
    {
        get
        {
            // The base list is new on each read, so the additions do not accumulate.
            List<Type> types = base.DefaultAttachEventTypes;
            types.Add(typeof(SimpleEventOnModifierCardEquipped));
            types.Add(typeof(CardEventOnModifierCardEquipped));
            return types;
        }
    }
    
    public override List<Type> DefaultDetachEventTypes
    {
        get
        {
            List<Type> types = base.DefaultDetachEventTypes;
            types.Add(typeof(SimpleEventOnModifierCardUnequipped));
            types.Add(typeof(CardEventOnModifierCardUnequipped));
            return types;
        }
    }
}
