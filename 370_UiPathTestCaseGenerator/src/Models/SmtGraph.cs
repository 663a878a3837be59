using System.Collections.Generic;

namespace UiPath.TestCaseGenerator.Models
{
    /// <summary>
    /// The paths of one project's workflows as a graph: its nodes by id, the node the entry point
    /// starts at, and each workflow by name.
    /// </summary>
    public class SmtGraph
    {
        public Dictionary<string, SmtNode> Nodes { get; } = new Dictionary<string, SmtNode>();

        public string StartNode { get; set; }

        public Dictionary<string, SmtWorkflow> Workflows { get; } = new Dictionary<string, SmtWorkflow>();
    }
}
