/// <summary>
/// Abstract modifiable-float setting base that groups companion tasks and adds no members.
/// </summary>
public abstract class SetCompanionStatModifiableFloatTask : SetStatModifiableFloatTask { }
