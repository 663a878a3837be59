using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Model.Management
{
    /// <summary>
    /// A table of the database model: its columns, whether it holds entities with an Id (and
    /// rows that point at rows of the same table), and the tables its columns refer to.
    /// </summary>
    public class TableInfo
    {
        public string Name { get; set; }

        public string Schema { get; set; }

        public bool HasEntityId { get; set; }

        public bool SelfReferencing { get; set; }

        public List<ColumnInfo> Columns { get; } = new List<ColumnInfo>();

        public List<AssociationInfo> Associations { get; } = new List<AssociationInfo>();
    }
}
