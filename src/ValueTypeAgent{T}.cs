/// <summary>
/// Carries a value of type T: the one who triggers the event sets it, listeners may change it,
/// and the trigger reads it back when the event is done.
/// </summary>
public abstract class ValueTypeAgent<T> : ValueTypeAgent
{
	T m_value;

	public T Get()
	{
		return m_value;
	}

	public void Set(T a_value)
	{
		m_value = a_value;
	}
}
