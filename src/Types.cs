using System;

/// <summary>
/// Where a tile sits next to its parent. Top, Left, Bottom and Right are the child slots 0 to 3;
/// the Top/Bottom-Left/Right names give, through OptionsStore.corners, the slot that faces back
/// to the parent. The root is Center. The WINDOW_POSITION values are TileController's moves.
/// </summary>
public enum Corner
{
	Top = 0,
	Left = 1,
	Bottom = 2,
	Right = 3,
	TopLeft = 0,
	TopRight = 1,
	BottomRight = 2,
	BottomLeft = 3,
	Center = 4,
	None = 5,
	WINDOW_POSITION_UP = 0,
	WINDOW_POSITION_LEFT = 1,
	WINDOW_POSITION_DOWN = 2,
	WINDOW_POSITION_RIGHT = 3,
	WINDOW_POSITION_ACTIVATE = 6
}

[Flags]
public enum ModifierFlags
{
	Shift = 1,
	Control = 2,
	Alt = 4,
	Win = 8
}

public enum Level
{
	Normal
}

/// <summary>
/// What a map tile may do: the root is Fixed.
/// </summary>
public enum NodeKind
{
	Fixed
}

/// <summary>
/// A shell link's show command, stored as its number.
/// </summary>
public enum WindowShowState
{
}

public enum ColumnContext
{
}

public struct ItemData
{
}

public sealed class ItemDataRef
{
}
