using System.Collections.Generic;

/// <summary>
/// Something that holds no tasks itself but leads to holders that do, and to further proxies.
/// </summary>
public interface ITaskHolderProxy
{
	IEnumerable<ITaskHolder> GetTaskHolders();

	IEnumerable<ITaskHolderProxy> GetTaskHolderProxies();
}
