/*
 * Blocks UI selection for the configured category and finishes immediately; the node label names
 * that category.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

public class BlockSelectionTask : ActionTask
{
	public SelectionCategory	m_category;

	protected override string info
	{
		get
		{
			return "Block selection for " + m_category;
		}
	}

	protected override void OnExecute()
	{
		UISelection.BlockSelectionByCategory(m_category);
		EndAction();
	}
}
