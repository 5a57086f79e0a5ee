/// <summary>
/// The rank of an AI. Standard is the ordinary rank every AI has unless set otherwise.
/// </summary>
public enum AIClassType
{
	Standard,
	Elite,
}
