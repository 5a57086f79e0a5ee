using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* search over the path nodes of a layout, which sit on a grid and connect to their four
/// neighbours, unless a wall stands between them. A node can be walked through when its slot is
/// complete and not blocked by a spice; the origin and the target can always be stood on.
/// </summary>
[Serializable]
public class SimplePathFinder
{
	private const int k_stepCost = 10;

	private readonly List<SimplePathNode> m_nodes = new List<SimplePathNode>();

	/// <summary>
	/// Takes the nodes under the root as the graph to search.
	/// </summary>
	public void FindNodes(Transform a_root)
	{
		m_nodes.Clear();
		m_nodes.AddRange(a_root.GetComponentsInChildren<SimplePathNode>());
	}

	public SimplePath FindPath(SimplePath.SearchData a_searchData)
	{
		SimplePath path = new SimplePath();
		SimplePathNode origin = a_searchData.Origin;
		SimplePathNode target = a_searchData.Target;
		if (origin == null || target == null)
		{
			return path;
		}

		foreach (SimplePathNode node in m_nodes)
		{
			node.Reset();
		}

		List<SimplePathNode> open = new List<SimplePathNode>();
		HashSet<SimplePathNode> closed = new HashSet<SimplePathNode>();
		open.Add(origin);

		while (open.Count > 0)
		{
			SimplePathNode current = open[0];
			for (int i = 1; i < open.Count; i++)
			{
				if (open[i].FScore < current.FScore || (open[i].FScore == current.FScore && open[i].HScore < current.HScore))
				{
					current = open[i];
				}
			}

			if (current == target)
			{
				for (SimplePathNode node = target; node != origin; node = node.Parent)
				{
					path.Nodes.Insert(0, node);
				}
				path.Successful = true;
				return path;
			}

			open.Remove(current);
			closed.Add(current);

			foreach (SimplePathNode neighbour in m_nodes)
			{
				if (closed.Contains(neighbour) || !IsNeighbour(current, neighbour))
				{
					continue;
				}
				if (neighbour != target && !IsPassable(neighbour))
				{
					continue;
				}

				int gCost = current.GCost + k_stepCost;
				bool inOpen = open.Contains(neighbour);
				if (!inOpen || gCost < neighbour.GCost)
				{
					neighbour.GCost = gCost;
					neighbour.HScore = Heuristic(neighbour, target);
					neighbour.Parent = current;
					if (!inOpen)
					{
						open.Add(neighbour);
					}
				}
			}
		}

		return path;
	}

	private static bool IsNeighbour(SimplePathNode a_from, SimplePathNode a_to)
	{
		Vector2 delta = a_to.GridPosition - a_from.GridPosition;
		return Mathf.Abs(Mathf.Abs(delta.x) + Mathf.Abs(delta.y) - 1f) < 0.01f && !IsWalled(a_from, a_to);
	}

	/// <summary>
	/// An impassable wall of the layout stands on the wall place halfway between the two nodes.
	/// </summary>
	private static bool IsWalled(SimplePathNode a_from, SimplePathNode a_to)
	{
		Vector3 between = (a_from.transform.position + a_to.transform.position) * 0.5f;
		float tolerance = (a_to.transform.position - a_from.transform.position).sqrMagnitude * 0.01f;
		foreach (MapLayoutMapWall wall in a_from.transform.parent.GetComponentsInChildren<MapLayoutMapWall>(true))
		{
			if (wall.Impassable && (wall.transform.position - between).sqrMagnitude < tolerance)
			{
				return true;
			}
		}
		return false;
	}

	private static bool IsPassable(SimplePathNode a_node)
	{
		if (!a_node.gameObject.activeInHierarchy)
		{
			return false;
		}
		MapLayoutSlot slot = a_node.GetComponent<MapLayoutSlot>();
		return slot == null || (slot.IsComplete && !slot.SpiceBlocked);
	}

	private static int Heuristic(SimplePathNode a_from, SimplePathNode a_to)
	{
		Vector2 delta = a_to.GridPosition - a_from.GridPosition;
		return Mathf.RoundToInt((Mathf.Abs(delta.x) + Mathf.Abs(delta.y)) * k_stepCost);
	}
}
