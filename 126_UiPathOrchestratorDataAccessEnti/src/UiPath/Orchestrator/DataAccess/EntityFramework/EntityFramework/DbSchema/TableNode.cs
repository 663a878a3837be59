/*
 * Groups the entity nodes that map to one database table, identified by schema and table name.
 */
using System.Collections.Generic;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.DbSchema
{
    public class TableNode
    {
        public string Name { get; set; }
        public string Schema { get; set; }
        public string Table { get; set; }
        public List<EntityNode> EntityNodes { get; } = new List<EntityNode>();
    }
}
