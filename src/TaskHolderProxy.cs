using System.Collections.Generic;
using NodeCanvas.Framework;

/// <summary>
/// Makes a task holder proxy of a graph owner: its holders and proxies are the nodes of the
/// owner's graph that are task holders or proxies.
/// </summary>
public static class TaskHolderProxy
{
	class GraphProxy : ITaskHolderProxy
	{
		GraphOwner m_owner;

		public GraphProxy(GraphOwner a_owner)
		{
			m_owner = a_owner;
		}

		public IEnumerable<ITaskHolder> GetTaskHolders()
		{
			return GetNodes<ITaskHolder>();
		}

		public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
		{
			return GetNodes<ITaskHolderProxy>();
		}

		IEnumerable<T> GetNodes<T>() where T : class
		{
			Graph graph = m_owner.graph;
			if (graph == null)
			{
				yield break;
			}

			foreach (Node node in graph.allNodes)
			{
				T item = node as T;
				if (item != null)
				{
					yield return item;
				}
			}
		}
	}

	public static ITaskHolderProxy Make(GraphOwner a_owner)
	{
		return new GraphProxy(a_owner);
	}
}
