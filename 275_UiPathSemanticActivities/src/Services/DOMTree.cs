/*
 * Builds a parent/child tree from a flat list of UI elements and indexes every node by element Id.
 * A synthetic root with Id -1 holds the top level, so top-level elements need ParentId -1 to be
 * found as children of it.
 */
using System.Collections.Generic;
using System.Linq;

using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services;

internal class DOMTree
{
    private readonly DOMTreeNode _root;
    private readonly IDictionary<int, DOMTreeNode> _nodes = new Dictionary<int, DOMTreeNode>();

    private DOMTree(DOMTreeNode root)
    {
        _root = root;
        _nodes.Add(_root.Id, _root);
    }

    public DOMTreeNode GetById(int id) => _nodes.TryGetValue(id, out var result) ? result : null;

    public IEnumerable<DOMTreeNode> GetNodes() => _nodes.Values.Where(n => n != _root);

    private void Add(DOMRawUiNodeElement element)
    {
        var parent = GetById(element.ParentId);
        var node = DOMTreeNode.Create(element, parent);
        parent.AddChild(node);
        _nodes.Add(node.Id, node);
    }

    /// <summary>
    /// Returns null for a null or empty list. Sorting by Id adds parents before children, which
    /// relies on each parent's Id being lower than its children's. A duplicate Id throws in
    /// Dictionary.Add.
    /// </summary>
    public static DOMTree From(DOMRawUiNodeElement[] elements)
    {
        if (elements.IsNullOrEmpty())
            return null;

        var result = new DOMTree(DOMTreeNode.CreateRoot());
        var orderedElements = elements.OrderBy(f => f.Id);
        foreach (var element in orderedElements)
            result.Add(element);

        return result;
    }
}
