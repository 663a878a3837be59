using System.Collections.Generic;
using UiPath.Orchestrator.Application.Dto.AdministrativeService;

namespace UiPath.Orchestrator.Application.Interfaces
{
    /// <summary>
    /// Administration of the database itself.
    /// </summary>
    public interface IManagementService
    {
        /// <summary>
        /// The tables of the database, with their columns and foreign keys.
        /// </summary>
        IEnumerable<TableDto> GetTables();
    }
}
