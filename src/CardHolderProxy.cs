using System.Collections.Generic;
using NodeCanvas.Framework;

/// <summary>
/// Builds a card holder proxy for a graph owner (an encounter): it leads to the owner itself and
/// to every node of the owner's graph that holds cards or leads to them.
/// </summary>
public static class CardHolderProxy
{
	private class Proxy : ICardHolderProxy
	{
		public List<ICardHolder> Holders = new List<ICardHolder>();

		public List<ICardHolderProxy> Proxies = new List<ICardHolderProxy>();

		public IEnumerable<ICardHolder> GetCardHolders()
		{
			return Holders;
		}

		public IEnumerable<ICardHolderProxy> GetCardHolderProxies()
		{
			return Proxies;
		}
	}

	public static ICardHolderProxy Make(GraphOwner a_graphOwner)
	{
		Proxy proxy = new Proxy();
		ICardHolder ownerHolder = a_graphOwner as ICardHolder;
		if (ownerHolder != null)
		{
			proxy.Holders.Add(ownerHolder);
		}
		ICardHolderProxy ownerProxy = a_graphOwner as ICardHolderProxy;
		if (ownerProxy != null)
		{
			proxy.Proxies.Add(ownerProxy);
		}
		Graph graph = a_graphOwner.graph;
		if (graph != null)
		{
			foreach (Node node in graph.allNodes)
			{
				ICardHolder nodeHolder = node as ICardHolder;
				if (nodeHolder != null)
				{
					proxy.Holders.Add(nodeHolder);
				}
				ICardHolderProxy nodeProxy = node as ICardHolderProxy;
				if (nodeProxy != null)
				{
					proxy.Proxies.Add(nodeProxy);
				}
			}
		}
		return proxy;
	}
}
