/*
 * Makes a meta modifier on a utility card attach when the card is equipped and detach when it is
 * unequipped. It does this by adding two event types each to the base attach and detach defaults.
 */
using System;
using System.Collections.Generic;
using Fentera;

public class UtilityCardMetaModifier : CardMetaModifier<UtilityCard>
{
    public override List<Type> DefaultAttachEventTypes
    {
        get
        {
            // The base list is new on each read, so the additions do not accumulate.
            List<Type> types = base.DefaultAttachEventTypes;
            types.Add(typeof(SimpleEventOnUtilityCardEquipped));
            types.Add(typeof(CardEventOnUtilityCardEquipped));
            return types;
        }
    }
    
    public override List<Type> DefaultDetachEventTypes
    {
        get
        {
            List<Type> types = base.DefaultDetachEventTypes;
            types.Add(typeof(SimpleEventOnUtilityCardUnequipped));
            types.Add(typeof(CardEventOnUtilityCardUnequipped));
            return types;
        }
    }
}
