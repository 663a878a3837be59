using System.Collections.Generic;

namespace UiPath.Orchestrator.Application.Dto.AdministrativeService
{
    /// <summary>
    /// A table of the database: its schema, name, columns and the foreign keys that leave it.
    /// </summary>
    public class TableDto
    {
        public string Schema { get; set; }

        public string Name { get; set; }

        public IList<ColumnDto> Columns { get; set; } = new List<ColumnDto>();

        public IList<AssociationDto> Associations { get; set; } = new List<AssociationDto>();
    }
}
