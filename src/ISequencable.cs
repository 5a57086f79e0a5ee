/// <summary>
/// One step of a Sequence: Begin starts it and it calls the callback once when done. A step that
/// is not valid is skipped.
/// </summary>
public interface ISequencable
{
	void Begin(System.Action a_callback);

	bool IsValid();
}
