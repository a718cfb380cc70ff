/*
 * Tests build a LaunchTile tree by hand and check the parallel TileNode tree under the root's
 * Node. After filling, swapping, releasing and dropping files on tiles, that tree must still match
 * the tiles slot by slot. xUnit creates one instance per test, so each test gets its own temporary
 * folder, created in the constructor and deleted in Dispose. MakeFile writes small script files
 * there for tiles to point at. AssertInStep is the shared check across the tree tests. The last
 * test steps the fade states with StepFade until each fade reports done.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The map listing view's tiles: every edit must leave the TileNode tree matching the map.
/// </summary>
public class LaunchTileTests : IDisposable
{
    /// <summary>
    /// A new GUID per instance keeps repeated or parallel runs from sharing files.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "amethyst-tile-" + Guid.NewGuid().ToString("N"));

    public LaunchTileTests() {
        Directory.CreateDirectory(folder);
    }

    public void Dispose() {
        // The delete is recursive because tests leave several files in the folder.
        Directory.Delete(folder, true);
    }

    string MakeFile(string name) {
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, "#!/bin/sh\n");
        return path;
    }

    /// <summary>
    /// A root tile with four empty slots, as TreeEditor.LoadTree builds it for an empty tree.
    /// </summary>
    static LaunchTile MakeRoot() {
        // The first two constructor arguments become Left and Top, and the third the slot. Slots 0
        // to 3 sit 52 pixels up, left, down and right of the root, which the populate test checks
        // against its own offsets.
        LaunchTile root = new LaunchTile(0, 0, 4);
        root.Node = new TileNode(new BlankForm(), 100, 100, Corner.Center, 0);
        root.Kind = NodeKind.Fixed;
        root.Children[0] = new LaunchTile(0, -52, 0);
        root.Children[1] = new LaunchTile(-52, 0, 1);
        root.Children[2] = new LaunchTile(0, 52, 2);
        root.Children[3] = new LaunchTile(52, 0, 3);
        // Parent links are set by hand because AssertInStep checks them on every filled tile.
        foreach (LaunchTile child in root.Children) {
            child.Parent = root;
        }
        return root;
    }

    static DragEventArgs FileDrop(string path) {
        DataObject data = new DataObject(DataFormats.FileDrop, new string[] { path });
        // The drag position and key state are zero, since TryDrop receives the point as a separate
        // argument.
        return new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
    }

    /// <summary>
    /// Checks the whole TileNode tree below tile against the tiles.
    /// </summary>
    static void AssertInStep(LaunchTile tile) {
        // A missing or empty tile must pair with a null TileNode child. Otherwise the links must
        // agree in both directions, and a node's Direction must equal its slot cast to Corner. The
        // check then recurses into that child.
        for (int i = 0; i < 4; i++) {
            LaunchTile child = tile.Children[i];
            if (child == null || child.Node == null) {
                Assert.Null(tile.Node.Children[i]);
                continue;
            }
            Assert.Same(tile, child.Parent);
            Assert.Equal(i, child.Slot);
            Assert.Same(child.Node, tile.Node.Children[i]);
            Assert.Same(tile.Node, child.Node.Parent);
            Assert.Equal((Corner)i, child.Node.Direction);
            AssertInStep(child);
        }
    }

    /// <summary>
    /// For each slot, filling a tile from a path links its node into the parent's TileNode and
    /// takes the display name from the file name without its extension. It also creates an empty
    /// child tile in every slot except the one OptionsStore.corners gives as facing back, which
    /// stays null.
    /// </summary>
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void PopulateChildrenLinksTheNodeAndAddsEmptySlotsExceptTheFacingOne(int slot) {
        LaunchTile root = MakeRoot();
        LaunchTile tile = root.Children[slot];
        string path = MakeFile("tool.sh");

        tile.PopulateChildren(path);

        Assert.Same(tile.Node, root.Node.Children[slot]);
        Assert.Equal("tool", tile.Node.DisplayName);
        Assert.Equal(path, tile.Node.IconPath);
        Assert.NotNull(tile.Icon);
        AssertInStep(root);

        // The same offsets as MakeRoot are applied to the tile's own position. For example, the
        // slot 1 tile at (-52, 0) gets its slot 0 child at (-52, -52).
        Point[] offsets = { new Point(0, -52), new Point(-52, 0), new Point(0, 52), new Point(52, 0) };
        int facing = (int)OptionsStore.corners[slot];
        for (int i = 0; i < 4; i++) {
            if (i == facing) {
                Assert.Null(tile.Children[i]);
                continue;
            }
            LaunchTile child = tile.Children[i];
            Assert.Same(tile, child.Parent);
            Assert.Equal(i, child.Slot);
            Assert.Null(child.Node);
            Assert.Equal(tile.Left + offsets[i].X, child.Left);
            Assert.Equal(tile.Top + offsets[i].Y, child.Top);
        }
    }

    [Fact]
    public void SwapWithKeepsTheTileNodeTreeInStep() {
        LaunchTile root = MakeRoot();
        LaunchTile a = root.Children[0];
        a.PopulateChildren(MakeFile("a.sh"));
        // b sits in a's slot 1 and c in b's slot 0, so c is a's grandchild. d hangs off the root's
        // slot 3, in another branch.
        LaunchTile b = a.Children[1];
        b.PopulateChildren(MakeFile("b.sh"));
        LaunchTile c = b.Children[0];
        c.PopulateChildren(MakeFile("c.sh"));
        LaunchTile d = root.Children[3];
        d.PopulateChildren(MakeFile("d.sh"));
        TileNode nodeA = a.Node, nodeB = b.Node, nodeC = c.Node, nodeD = d.Node;
        Bitmap iconA = a.Icon;

        // With a grandchild: contents trade places, the tiles stay.
        a.SwapWith(c);
        Assert.Same(nodeC, a.Node);
        Assert.Same(nodeA, c.Node);
        Assert.Same(iconA, c.Icon);
        // a keeps b as its tile child. In the TileNode tree, nodeC now owns nodeB and nodeB owns
        // nodeA, an inverted chain.
        Assert.Same(b, a.Children[1]);
        Assert.Same(nodeC, root.Node.Children[0]);
        Assert.Same(nodeB, nodeC.Children[1]);
        Assert.Same(nodeA, nodeB.Children[0]);
        AssertInStep(root);

        // With a direct child, and across branches.
        a.SwapWith(b);
        Assert.Same(nodeB, a.Node);
        Assert.Same(nodeC, b.Node);
        AssertInStep(root);
        b.SwapWith(d);
        Assert.Same(nodeD, b.Node);
        // Across branches, the nodes' Parent links are rewritten: nodeC now hangs off the root and
        // nodeD off nodeB.
        Assert.Same(nodeC, root.Node.Children[3]);
        Assert.Same(root.Node, nodeC.Parent);
        Assert.Same(nodeB, nodeD.Parent);
        AssertInStep(root);
    }

    /// <summary>
    /// Release clears the node, the icon and every child tile, and empties the parent TileNode's
    /// slot. The tile object itself stays in its parent's slot for reuse.
    /// </summary>
    [Fact]
    public void ReleaseEmptiesTheTileAndItsTileNodeSlot() {
        LaunchTile root = MakeRoot();
        LaunchTile a = root.Children[2];
        a.PopulateChildren(MakeFile("a.sh"));
        a.Children[3].PopulateChildren(MakeFile("b.sh"));

        a.Release();

        Assert.Null(root.Node.Children[2]);
        Assert.Null(a.Node);
        Assert.Null(a.Icon);
        // The result equals an array of four nulls, so the grandchild filled from b.sh is gone as
        // well.
        Assert.Equal(new LaunchTile[4], a.Children);
        Assert.Same(a, root.Children[2]);
        AssertInStep(root);
    }

    [Fact]
    public void TryDropFillsOrReplacesOnlyInsideAVisibleNonRootTile() {
        LaunchTile root = MakeRoot();
        LaunchTile tile = root.Children[1];
        string first = MakeFile("first.sh");
        string second = MakeFile("second.txt");

        // The edge is outside, as in TreeEditor's hit tests; the root never takes a drop.
        Assert.False(tile.TryDrop(FileDrop(first), new Point(tile.Left, tile.Top + 20)));
        // y at Top+46 is rejected here while Top+45 is accepted below, so the inside ends one
        // pixel short of 46.
        Assert.False(tile.TryDrop(FileDrop(first), new Point(tile.Left + 20, tile.Top + 46)));
        Assert.False(root.TryDrop(FileDrop(first), new Point(20, 20)));
        // A transparent tile refuses drops. Setting it opaque again restores them, and no drop has
        // linked anything yet.
        tile.SetTransparent();
        Assert.False(tile.TryDrop(FileDrop(first), new Point(tile.Left + 20, tile.Top + 20)));
        tile.SetOpaque();
        Assert.Null(tile.Node);
        Assert.Null(root.Node.Children[1]);

        Assert.True(tile.TryDrop(FileDrop(first), new Point(tile.Left + 1, tile.Top + 45)));
        TileNode node = tile.Node;
        Assert.Same(node, root.Node.Children[1]);
        Assert.Equal("first", node.DisplayName);
        Assert.NotNull(tile.Children[0]);
        AssertInStep(root);

        // A second drop on a filled tile keeps the same TileNode and replaces its path and name.
        // The extension is stripped from the name for .txt too.
        Assert.True(tile.TryDrop(FileDrop(second), new Point(tile.Left + 20, tile.Top + 20)));
        Assert.Same(node, root.Node.Children[1]);
        Assert.Equal(second, node.IconPath);
        Assert.Equal("second", node.DisplayName);
    }

    /// <summary>
    /// Counts the StepFade calls up to and including the one that returns true. Passing 20 calls
    /// fails the test instead of looping forever.
    /// </summary>
    static int StepsToDone(LaunchTile tile) {
        int steps = 1;
        while (!tile.StepFade()) {
            steps++;
            Assert.True(steps <= 20, "fade never finished");
        }
        return steps;
    }

    [Fact]
    public void FadesReachTheirEndAndHideImmediatelyFadesInFromNothing() {
        LaunchTile tile = new LaunchTile(0, 0, 0);
        // A new tile starts visible with no fade running. Each fade below takes 8 to 12 steps.
        Assert.True(tile.IsFadeDone());
        Assert.True(tile.IsVisible());

        tile.StartFadeOut();
        Assert.False(tile.IsFadeDone());
        Assert.InRange(StepsToDone(tile), 8, 12);
        Assert.False(tile.IsVisible());

        tile.StartFadeIn();
        Assert.InRange(StepsToDone(tile), 8, 12);
        Assert.True(tile.IsVisible());

        // A tile whose fade is done drops to nothing and fades in again.
        tile.HideImmediately();
        Assert.False(tile.IsVisible());
        Assert.False(tile.IsFadeDone());
        Assert.InRange(StepsToDone(tile), 8, 12);
        Assert.True(tile.IsVisible());

        // Layering: fading in/opaque below dimmed below fading out.
        LaunchTile dimmed = new LaunchTile(0, 0, 0);
        dimmed.StartDim();
        StepsToDone(dimmed);
        // A finished dim still counts as visible.
        Assert.True(dimmed.IsVisible());
        LaunchTile leaving = new LaunchTile(0, 0, 0);
        leaving.StartFadeOut();
        Assert.True(tile.GetDisplayState() < dimmed.GetDisplayState());
        Assert.True(dimmed.GetDisplayState() < leaving.GetDisplayState());
    }
}
