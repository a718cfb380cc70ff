using System;
using System.Drawing;
using System.Windows.Forms;

// SKELETON - to be replaced
public sealed class LaunchTile
{
	public LaunchTile(int left, int top, int slot) { Left = left; Top = top; Slot = slot; }
	public int Left;
	public int Top;
	public int Slot;
	public LaunchTile Parent;
	public LaunchTile[] Children = new LaunchTile[4];
	public TileNode Node;
	public Bitmap Icon;
	public NodeKind Kind;
	public Point AnchorPoint;
	public bool IsHighlighted;
	public void SaveAnchor() { throw new NotImplementedException(); }
	public void RestoreAnchor() { throw new NotImplementedException(); }
	public void StartFadeIn() { throw new NotImplementedException(); }
	public void StartFadeOut() { throw new NotImplementedException(); }
	public void StartDim() { throw new NotImplementedException(); }
	public void SetOpaque() { throw new NotImplementedException(); }
	public void SetDimmed() { throw new NotImplementedException(); }
	public void SetTransparent() { throw new NotImplementedException(); }
	public void HideImmediately() { throw new NotImplementedException(); }
	public bool StepFade() { throw new NotImplementedException(); }
	public bool IsFadeDone() { throw new NotImplementedException(); }
	public bool IsVisible() { throw new NotImplementedException(); }
	public int GetDisplayState() { throw new NotImplementedException(); }
	public void Draw(Graphics g, int x, int y) { throw new NotImplementedException(); }
	public void LoadIcon(string path) { throw new NotImplementedException(); }
	public void AssignIcon(string path) { throw new NotImplementedException(); }
	public void PopulateChildren(string path) { throw new NotImplementedException(); }
	public bool TryDrop(DragEventArgs e, Point p) { throw new NotImplementedException(); }
	public void SwapWith(LaunchTile other) { throw new NotImplementedException(); }
	public void Release() { throw new NotImplementedException(); }
}
