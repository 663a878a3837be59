/*
 * Bundles the table nodes, entity nodes and table infos gathered from a context. The dictionaries
 * are wrapped in read-only views, so later changes to the passed dictionaries still show through.
 * The table infos are copied into an immutable list.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using UiPath.Orchestrator.Core.Model.Management;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.DbSchema;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Helpers
{
    public class DbContextVisitorState
    {
        public DbContextVisitorState(Dictionary<string, TableNode> tableNodes,
            Dictionary<string, EntityNode> entities,
            IEnumerable<TableInfo> tableInfos
            )
        {
            TableNodes = new ReadOnlyDictionary<string, TableNode>(tableNodes);
            Entities = new ReadOnlyDictionary<string, EntityNode>(entities);
            TableInfos = ImmutableList.CreateRange(tableInfos);
        }
        public ReadOnlyDictionary<string, TableNode> TableNodes { get; }
        public ReadOnlyDictionary<string, EntityNode> Entities { get; }
        public IReadOnlyList<TableInfo> TableInfos { get; }
    }
}
