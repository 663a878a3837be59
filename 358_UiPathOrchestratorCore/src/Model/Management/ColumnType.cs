using System;

namespace UiPath.Orchestrator.Core.Model.Management
{
    /// <summary>
    /// A column's CLR and SQL Server types; MaxLength -1 stands for (max).
    /// </summary>
    public class ColumnType
    {
        public Type ClrType { get; set; }

        public string SqlType { get; set; }

        public int? MaxLength { get; set; }
    }
}
