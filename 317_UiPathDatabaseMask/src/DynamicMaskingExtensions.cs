using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;

namespace UiPath.DatabaseMask {
    /// <summary>
    /// Extension methods on the <see cref="DbMigration"> that allow adding the masking operations when editing the generated migration scripts.
    /// </summary>
    public static class DynamicMaskingExtensions {
        /// <summary>
        /// Adds a Dynamic Mask
        /// </summary>
        /// <param name="migration">The <see cref="DbMigration"> instance</param>
        /// <param name="table">The table name</param>
        /// <param name="column">The column name</param>
        /// <param name="function">The Dynamic Mask function</param>
        public static void AddMask(this DbMigration migration, string table, string column, IMaskFunction function) {
            ((IDbMigration)migration).AddOperation(new AddMaskOperation(table, column, function));
        }

        /// <summary>
        /// Drops a Dynamic Mask
        /// </summary>
        /// <param name="migration">The <see cref="DbMigration"> instance</param>
        /// <param name="table">The table name</param>
        /// <param name="column">The column name</param>
        public static void DropMask(this DbMigration migration, string table, string column) {
            ((IDbMigration)migration).AddOperation(new DropMaskOperation(table, column));
        }
    }
}
