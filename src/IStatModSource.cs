/// <summary>
/// Something that can cause a stat change. StatModSource is what the change is put down to: a
/// card gives itself, and a fortune gives the card it is attached to when it has one.
/// </summary>
public interface IStatModSource
{
	IStatModSource StatModSource { get; }
}
