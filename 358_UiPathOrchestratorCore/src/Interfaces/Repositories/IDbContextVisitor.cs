/*
 * Visits a database context and returns TableInfo entries describing its tables.
 */
using System.Collections.Generic;
using UiPath.Orchestrator.Core.Model.Management;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    public interface IDbContextVisitor
    {
        IEnumerable<TableInfo> Visit();
    }
}
