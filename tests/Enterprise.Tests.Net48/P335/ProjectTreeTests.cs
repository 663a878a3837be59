using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.TreeNodes.Models;
using UiPath.Studio.Contracts.Interfaces;
using Xunit;

namespace Enterprise.Tests.P335
{
    /// <summary>The tree that the shell's project explorer rests on (part 200's generic tree, in the shape part 335 calls).</summary>
    public class ProjectTreeTests
    {
        private sealed class Node : ITreeModel<Node>
        {
            private readonly List<Node> _children = new List<Node>();

            public Node(string name, params Node[] children)
            {
                Name = name;
                _children.AddRange(children);
            }

            public string Name { get; }

            public IReadOnlyCollection<Node> GetChildren(bool refresh = false) => _children;

            public void AddChild(Node child) => _children.Add(child);

            public void RemoveChild(Node child) => _children.Remove(child);

            public void ClearChildren() => _children.Clear();

            public void SyncItem(Node otherItem)
            {
            }

            public override string ToString() => Name;
        }

        [Fact]
        public async Task Sync_makes_new_nodes_keeps_known_ones_and_drops_removed_ones()
        {
            var docs = new Node("Docs", new Node("a.xaml"));
            var root = new Node("Root", docs, new Node("Main.xaml"));
            var rootNode = new TreeNodeViewModel<Node>(null, root);
            var made = 0;
            TreeNodeViewModel<Node> Create(Node model, TreeNodeViewModel<Node> parent)
            {
                made++;
                return new TreeNodeViewModel<Node>(parent, model);
            }

            await rootNode.SyncChildrenDepthFirstAsync(Create);
            var docsNode = rootNode.Children.First();
            Assert.Equal(new[] { "Docs", "Main.xaml" }, rootNode.Children.Select(c => c.DisplayName));
            Assert.Equal("a.xaml", docsNode.Children.Single().DisplayName);
            Assert.Same(rootNode, docsNode.Parent);

            root.RemoveChild(root.GetChildren().Last());
            root.AddChild(new Node("Other.xaml"));
            await rootNode.SyncChildrenDepthFirstAsync(Create);

            Assert.Same(docsNode, rootNode.Children.First());
            Assert.Equal(new[] { "Docs", "Other.xaml" }, rootNode.Children.Select(c => c.DisplayName));
            Assert.Equal(4, made);
        }

        [Fact]
        public async Task Sync_past_the_counter_stops_and_throws_only_when_asked()
        {
            var root = new Node("Root", new Node("1"), new Node("2"), new Node("3"));
            var node = new TreeNodeViewModel<Node>(null, root);

            var error = await Assert.ThrowsAsync<TreeNodesCounterExceededException>(
                () => node.SyncChildrenDepthFirstAsync((m, p) => new TreeNodeViewModel<Node>(p, m), true, maxCount: new TreeNodesCounter(2)));
            Assert.Equal(2, error.MaxValue);

            var quiet = new TreeNodeViewModel<Node>(null, root);
            await quiet.SyncChildrenDepthFirstAsync((m, p) => new TreeNodeViewModel<Node>(p, m), maxCount: new TreeNodesCounter(2));
            Assert.Equal(2, quiet.Children.Count);
        }

        [Fact]
        public async Task Walking_up_reaches_every_parent_and_a_refresh_request_reaches_the_tree()
        {
            var root = new TreeNodeViewModel<Node>(null, new Node("Root", new Node("Docs", new Node("Old", new Node("a.xaml")))));
            await root.SyncChildrenDepthFirstAsync((m, p) => new TreeNodeViewModel<Node>(p, m));
            var leaf = root.GetAllChildren().Last();
            var requests = 0;
            leaf.RefreshRequested += (s, e) => requests++;

            leaf.WalkUp(n => n.IsExpanded = true);
            leaf.EnsureRefresh();

            Assert.Equal("a.xaml", leaf.DisplayName);
            Assert.Equal(3, root.GetAllChildren().Count());
            Assert.True(root.IsExpanded && root.GetAllChildren().All(n => n.IsExpanded));
            Assert.Equal(1, requests);
        }
    }
}
