using System.Activities;
using System.ComponentModel;
using System.Data;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Remove specified column from datatable
	/// </summary>
	public class RemoveDataColumn : CodeActivity
	{
		#region Properties

		#region Inputs

		/// <summary>
		/// Table to remove the column from
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		public InOutArgument<DataTable> DataTable { get; set; }

		/// <summary>
		/// Index of the column to remove
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		[OverloadGroup("ColumnIndex")]
		public InArgument<int> ColumnIndex { get; set; }

		/// <summary>
		/// Name of the column to remove
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		[OverloadGroup("ColumnName")]
		public InArgument<string> ColumnName { get; set; }

		/// <summary>
		/// The datacolumn inside the datatable to remove
		/// </summary>
		[Category("Input")]
		public InArgument<DataColumn> Column { get; set; }

		#endregion

		#endregion

		/// <summary>
		/// Column takes precedence, then ColumnName. A null or whitespace-only name counts as
		/// unset, so ColumnIndex is used.
		/// </summary>
		protected override void Execute(CodeActivityContext context)
		{
			var dataTable = DataTable.Get(context);
			var colName = ColumnName.Get(context);
			var column = Column.Get(context);
			if (column != null) { dataTable.Columns.Remove(column); }
			else if (string.IsNullOrWhiteSpace(colName)) { dataTable.Columns.RemoveAt(ColumnIndex.Get(context)); }
			else { dataTable.Columns.Remove(ColumnName.Get(context)); }
			// The table was changed in place. Writing it back only keeps the in/out argument bound
			// to the same table.
			DataTable.Set(context, dataTable);
		}
	}
}
