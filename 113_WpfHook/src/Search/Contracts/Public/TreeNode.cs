using System.Collections.Generic;

namespace Search.Contracts.Public
{
    /// <summary>
    /// One node of a tree control: its text, whether it is expanded, and its child nodes (only
    /// those of expanded nodes are filled).
    /// </summary>
    public class TreeNode
    {
        public string Text { get; set; }
        public bool IsExpanded { get; set; }
        public List<TreeNode> Children { get; } = new List<TreeNode>();
    }
}
