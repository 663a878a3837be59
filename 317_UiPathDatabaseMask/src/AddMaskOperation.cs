using System.Data.Entity.Migrations.Model;

namespace UiPath.DatabaseMask {
    /// <summary>
    /// Operation that adds the logic to add a mask to a migration
    /// </summary>
    public class AddMaskOperation : MigrationOperation {
        /// <summary>
        /// No anonymous arguments are passed to the base operation; the table, column and function
        /// are all the generator needs.
        /// </summary>
        public AddMaskOperation(string table, string column, IMaskFunction function) : base(null) {
            Table = table;
            Column = column;
            // The function is kept as an object and only turned into text when SQL is generated.
            Function = function;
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
        /// Mask function
        /// </summary>
        public IMaskFunction Function { get; private set; }

        /// <summary>
        /// Gets whether the operation is a destructive change
        /// </summary>
        public override bool IsDestructiveChange => false;
    }
}
