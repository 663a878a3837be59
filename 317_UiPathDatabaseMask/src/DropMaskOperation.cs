using System.Data.Entity.Migrations.Model;

namespace UiPath.DatabaseMask {
    /// <summary>
    /// Operation that adds the logic to drop a mask to a migration
    /// </summary>
    public class DropMaskOperation : MigrationOperation {
        /// <summary>
        /// Dropping a mask takes no function, only the table and column.
        /// </summary>
        public DropMaskOperation(string table, string column) : base(null) {
            Table = table;
            Column = column;
        }

        /// <summary>
        /// Table name
        /// </summary>
        public string Table { get; private set; }

        /// <summary>
        /// Column name
        /// </summary>
        public string Column { get; private set; }

        /// <summary>
        /// Gets whether the operation is a destructive change
        /// </summary>
        public override bool IsDestructiveChange => false;
    }
}
