using System.Collections.Generic;

/// <summary>
/// The result of a path search: whether the target was reached, the nodes walked to get there
/// (the origin left out, the target last) and the number of steps.
/// </summary>
public class SimplePath
{
	/// <summary>
	/// What to search for.
	/// </summary>
	public class SearchData
	{
		public SimplePathNode Origin;
		public SimplePathNode Target;
	}

	private readonly List<SimplePathNode> m_nodes = new List<SimplePathNode>();

	public bool Successful { get; set; }

	public List<SimplePathNode> Nodes
	{
		get { return m_nodes; }
	}

	/// <summary>
	/// The number of steps from the origin to the target; -1 when there is no path.
	/// </summary>
	public int Distance
	{
		get { return Successful ? m_nodes.Count : -1; }
	}
}
