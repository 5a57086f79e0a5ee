/// <summary>
/// Abstract modifiable-int setting base that groups companion tasks and adds no members.
/// </summary>
public abstract class SetCompanionStatModifiableIntTask : SetStatModifiableIntTask { }
