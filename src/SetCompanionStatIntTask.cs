/// <summary>
/// Abstract int stat-setting base that groups companion tasks and adds no members.
/// </summary>
public abstract class SetCompanionStatIntTask : SetStatIntTask { }
