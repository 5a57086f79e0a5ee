/// <summary>
/// Abstract float stat-setting base that groups companion tasks and adds no members.
/// </summary>
public abstract class SetCompanionStatFloatTask : SetStatFloatTask { }
