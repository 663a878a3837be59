/*
 * Settable IDataSourceColumn whose GetNodes and GetAttributes return the Nodes and Attributes
 * properties as stored, null included. ExtractedNodes starts as an empty list, so it can be
 * enumerated before anything assigns it.
 */
using System.Collections.Generic;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Models.ExtractData;

namespace UiPath.Semantic.Activities.Models
{
    internal class SemanticDataSourceColumn : IDataSourceColumn
    {
        public string Metadata { get; set; }
        public IEnumerable<IUiNodeX> Nodes { get; set; }
        public IEnumerable<ColumnAttribute> Attributes { get; set; }
        public IEnumerable<IUiNodeX> GetNodes()
        {
            return Nodes;
        }

        public IEnumerable<ColumnAttribute> GetAttributes()
        {
            return Attributes;
        }

        public IEnumerable<IUiNodeX> ExtractedNodes { get; set; } = new List<IUiNodeX>();

        
    }
}
