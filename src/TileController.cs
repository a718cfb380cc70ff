using System.Collections.Generic;

/// <summary>
/// Walks the tile tree while a selection is open: the active tile, the tiles on its way back to
/// the root and its children are shown, with the tip naming the active tile.
/// </summary>
public sealed class TileController
{
	public TileController(AppHost host, PopupTip tip)
	{
		this.tip = tip;
	}

	/// <summary>
	/// ACTIVATE shows the active tile as it is. A direction moves to the child in that slot, or
	/// back to the parent from the slot that faces it; any other direction does nothing.
	/// </summary>
	public void Navigate(Corner direction)
	{
		TileNode next = this.ActiveNode;
		if (direction != Corner.WINDOW_POSITION_ACTIVATE)
		{
			if (this.ActiveNode.Children[(int)direction] != null)
			{
				next = this.ActiveNode.Children[(int)direction];
			}
			else if (this.ActiveNode.Parent != null && direction == OptionsStore.corners[(int)this.ActiveNode.Direction])
			{
				next = this.ActiveNode.Parent;
			}
			else
			{
				return;
			}
		}
		this.ActiveNode = next;

		List<TileNode> shown = new List<TileNode>();
		for (TileNode node = next; node != null; node = node.Parent)
		{
			shown.Add(node);
		}
		foreach (TileNode child in next.Children)
		{
			if (child != null)
			{
				shown.Add(child);
			}
		}
		foreach (TileNode node in this.AllNodes)
		{
			if (!shown.Contains(node))
			{
				node.Form.Hide();
			}
		}
		foreach (TileNode node in shown)
		{
			node.Form.Show();
		}
		this.tip.ShowFor(next);
	}

	/// <summary>
	/// Hides every tile and makes the root active again.
	/// </summary>
	public void ResetToRoot()
	{
		foreach (TileNode node in this.AllNodes)
		{
			node.Form.Hide();
		}
		this.ActiveNode = this.RootNode;
	}

	private PopupTip tip;

	public TileNode RootNode;

	public TileNode ActiveNode;

	public List<TileNode> AllNodes = new List<TileNode>();
}
