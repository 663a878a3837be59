/*
 * Holds one element of the DOM tree with its parent and children, and flattens its subtree into
 * the nodes that are not containers. The root has no element, which gives it Id -1, and its null
 * parent marks it as root.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services;

internal class DOMTreeNode
{
    private readonly DOMTreeNode _parent;
    private DOMTreeNode[] _flatNonContainerChildrenCache;

    private readonly List<DOMTreeNode> _children = [];

    public int Id => Element?.Id ?? -1;

    public bool IsRoot => _parent == null;

    public DOMRawUiNodeElement Element { get; }

    private DOMTreeNode(DOMRawUiNodeElement element, DOMTreeNode parent)
    {
        Element = element;
        _parent = parent;
    }

    public IEnumerable<DOMTreeNode> GetChildren() => _children;

    public DOMTreeNode GetParent() => _parent;

    public void AddChild(DOMTreeNode child) => _children.Add(child);

    /// <summary>
    /// Computed on the first call and cached, so children added afterwards are not reflected in
    /// later results.
    /// </summary>
    public DOMTreeNode[] GetFlatNonContainerChildren() => _flatNonContainerChildrenCache ??= [.. GetFlatNonContainerChildrenInternal(this)];

    /// <summary>
    /// Walks depth-first with a stack. Containers are replaced by their children and are never
    /// returned themselves. For example, children [A, B], where B is a container holding C, yield C
    /// and then A, because the last node pushed is popped first.
    /// </summary>
    private static IEnumerable<DOMTreeNode> GetFlatNonContainerChildrenInternal(DOMTreeNode node)
    {
        var queue = new Stack<DOMTreeNode>();
        node.GetChildren().ForEach(queue.Push);
        while (queue.Count > 0)
        {
            var currentNode = queue.Pop();
            if (currentNode.Element.IsContainer())
            {
                currentNode.GetChildren().ForEach(queue.Push);
                continue;
            }
            yield return currentNode;
        };
    }

    public static DOMTreeNode CreateRoot() => new DOMTreeNode(null, null);

    public static DOMTreeNode Create(DOMRawUiNodeElement element, DOMTreeNode parent) => new(element, parent);
}
