/*
 * Tests for the library's navigation items, node typing, icons and type discovery. A private
 * subclass of INavigationItem<TreeNode> maps each abstract hook onto a Windows Forms TreeNode and
 * keeps the NodeScriptItem in the node's Tag. This lets the tests compare the tree's own child
 * nodes with the item's ChildItems after each add and remove. The icon test first loads settings
 * from a copied file and writes a FileSystemInfo.png into the execute folder for the lookup to
 * find.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Quest.PowerGUI;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Scripting;
using Quest.PowerGUI.ViewModel;
using Xunit;

public class ScriptingTests
{
    /// <summary>A navigation tree node for the add-on scripts, as the navigation tree view makes it.</summary>
    private class NavigationItem : INavigationItem<TreeNode>
    {
        public NavigationItem(TreeNode node)
            : base(node, null)
        {
        }

        public NodeScriptItem Item { get { return ScriptItem; } }
        /// <summary>
        /// Hides the base Node with a public one so the tests can read ImageKey.
        /// </summary>
        public new TreeNode Node { get { return base.Node; } }

        /// <summary>
        /// The Tag must hold a NodeScriptItem before ScriptItem is used; a Tag of another type
        /// makes this cast throw.
        /// </summary>
        protected override NodeScriptItem GetScriptItem() { return (NodeScriptItem)Node.Tag; }
        protected override void SetNodeName(string name) { Node.Text = name; }
        protected override void SetIcon(string name) { Node.ImageKey = name; }
        protected override void SetIconByType() { Node.ImageKey = ScriptItem.Icon.Name; }
        protected override void RemoveNode(int index) { Node.Nodes.RemoveAt(index); }

        protected override INavigationItem<TreeNode> InsertNewNode(int index, NodeScriptItem si)
        {
            // The Tag is set before the wrapper is made, so GetScriptItem on the new wrapper finds
            // its item at once.
            TreeNode child = new TreeNode { Tag = si };
            Node.Nodes.Insert(index, child);
            return new NavigationItem(child);
        }
    }

    [Fact]
    public void ChildNodesStayInStepWithTheTree()
    {
        TreeNode root = new TreeNode { Tag = new NodeScriptItem(new MonadCommand("Get-Process"), NodeTypeEnum.Node) };
        NavigationItem item = new NavigationItem(root);
        item.Item.PowerPackIDs.Add(Guid.NewGuid());
        item.Name = "Processes";
        Assert.Equal("Processes", root.Text);

        // AddChild() appends and AddChild(i) inserts at i: [first, last], then [new first, first,
        // last], then [new first, second, first, last].
        INavigationItem<TreeNode> first = item.AddChild();
        first.Name = "first";
        item.AddChild().Name = "last";
        item.AddChild(0).Name = "new first";
        item.AddChild(1).Name = "second";
        Func<IEnumerable<string>> tree = () => root.Nodes.Cast<TreeNode>().Select(n => n.Text);
        Assert.Equal(new[] { "new first", "second", "first", "last" }, tree());
        Assert.Equal(tree(), item.ChildItems.Select(c => c.Name));
        // A child made by AddChild counts as dynamic and copies the parent's PowerPackIDs.
        Assert.True(first.IsDynamic);
        Assert.Equal(item.Item.PowerPackIDs, ((NavigationItem)first).Item.PowerPackIDs);

        // Index -1 removes the last child and an index past the end removes nothing: -1 drops
        // "last", 2 drops "first", 5 does nothing.
        item.RemoveChild(-1);
        item.RemoveChild(2);
        item.RemoveChild(5);
        Assert.Equal(new[] { "new first", "second" }, tree());
        Assert.Equal(tree(), item.ChildItems.Select(c => c.Name));
        // 0 drops "new first", then -1 drops the only child left, "second".
        item.RemoveChild(0);
        item.RemoveChild(-1);
        Assert.Empty(root.Nodes);
        Assert.Empty(item.ChildItems);

        // The removed child's wrapper still works; the type names are joined with ";" into the
        // return type string.
        first.ObjectType = new[] { "System.String", "System.Object" };
        Assert.Equal("System.String;System.Object", ((NavigationItem)first).Item.ReturnType.ReturnString);
        first.Script = new MonadScriptBlock("dir");
        Assert.Equal("dir", first.Script.ToString());
    }

    [Fact]
    public void SetTypeLinksTellsTheKindOfNode()
    {
        NodeScriptItem folder = new NodeScriptItem();
        NodeScriptItem link = new NodeScriptItem(new MonadCommand("Get-Service"), NodeTypeEnum.Unknown);
        NodeScriptItem node = new NodeScriptItem(new MonadScriptBlock("Get-Service | where { $_.Status }"), NodeTypeEnum.Unknown);
        NodeScriptItem known = new NodeScriptItem(new MonadCommand("Get-Service"), NodeTypeEnum.Folder);
        // The default constructor gives a Folder. An Unknown node with a command becomes a Link
        // that lists itself in Links, and one with a script block becomes a Node. A type already
        // set stays and gets no links.
        foreach (NodeScriptItem nsi in new[] { folder, link, node, known })
            INavigationItem<TreeNode>.SetTypeLinks(nsi);
        Assert.Equal(new[] { NodeTypeEnum.Folder, NodeTypeEnum.Link, NodeTypeEnum.Node, NodeTypeEnum.Folder },
            new[] { folder, link, node, known }.Select(n => n.NodeType).ToArray());
        Assert.Equal(new[] { link }, link.Links);
        Assert.Empty(known.Links);
    }

    [Fact]
    public void IconsComeFromTheTypeOrItsBases()
    {
        new SettingsManager(TestHost.CopySettings());
        using (Bitmap bitmap = new Bitmap(16, 16))
            bitmap.Save(Path.Combine(ProductFolder.ExecuteFolder, "FileSystemInfo.png"));
        NavigationItem item = new NavigationItem(new TreeNode { Tag = new NodeScriptItem() });
        // Int32 and its bases have no image, so the icon stays null.
        item.SetIconByType("System.Int32");
        Assert.Null(item.Item.Icon);
        // FileInfo has no image of its own, so the file named for its base, FileSystemInfo, is
        // used.
        item.SetIconByType("System.IO.FileInfo");
        Assert.Equal("FileSystemInfo.png", item.Node.ImageKey);
        // The Medium size is 32 pixels wide, though the saved bitmap is 16.
        Assert.Equal(32, item.Item.Icon.ToBitmap(Quest.PowerGUI.Engine.Shared.CustomIcon.IconSize.Medium).Width);
        // A name with no file behind it leaves the previous icon in place.
        item.Icon = "missing.png";
        Assert.Equal("FileSystemInfo.png", item.Item.Icon.Name);
    }

    [Fact]
    public void TypeDiscoveryWalksBasesAndFindsImplementations()
    {
        List<string> types = new List<string>();
        // Yields the given name, then the name without the "#" suffix, then each base type up to
        // Object. An unknown type yields only its own name.
        AssemblyTypesHelper.ProcessAllSubTypes("System.IO.FileInfo#Custom", types.Add);
        Assert.Equal(new[] { "System.IO.FileInfo#Custom", "System.IO.FileInfo", "System.IO.FileSystemInfo", "System.MarshalByRefObject", "System.Object" }, types);
        types.Clear();
        AssemblyTypesHelper.ProcessAllSubTypes("No.Such.Type", types.Add);
        Assert.Equal(new[] { "No.Such.Type" }, types);

        var library = new[] { typeof(PaneGroup).Assembly };
        // Creates an instance of each PaneGroup subclass in the library, sorted by name for the
        // comparison.
        Assert.Equal(new[] { "ActionGroup", "CommonGroup", "LinksGroup" },
            AssemblyTypesHelper.FindInAssembliesAndCreateByClass<PaneGroup>(library).Select(g => g.GetType().Name).OrderBy(n => n));
        var tests = new[] { GetType().Assembly };
        Assert.IsType<TestHost.Dispatcher>(AssemblyTypesHelper.FindInAssembliesAndCreate<IMessageDispatcher>(tests).Single());
        Assert.Equal(new[] { typeof(TestHost.Dispatcher) }, AssemblyTypesHelper.FindTypesInAssembliesByInterface<IMessageDispatcher>(tests));
        // An assembly that cannot be found gives an empty result.
        Assert.Empty(AssemblyTypesHelper.GetAllInterfaceFromNeighborAssembly<PaneGroup>("No.Such.Assembly"));
    }
}
