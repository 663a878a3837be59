using System.Activities;
using System.ComponentModel;
using System.Data;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Remove specified row from datatable
	/// </summary>
	public class RemoveDataRow : CodeActivity
	{
		#region Properties

		#region Inputs

		/// <summary>
		/// Table to remove the row from
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		public InOutArgument<DataTable> DataTable { get; set; }

		/// <summary>
		/// Index of the row to remove
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		[OverloadGroup("RowIndex")]
		public InArgument<int> RowIndex { get; set; }

		/// <summary>
		/// The datarow inside the datatable to remove
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		[OverloadGroup("Row")]
		public InArgument<DataRow> Row { get; set; }

		#endregion

		#endregion

		/// <summary>
		/// A given Row takes precedence over RowIndex. Rows after the removed one move down one
		/// index. The row leaves the collection outright rather than being marked Deleted.
		/// </summary>
		protected override void Execute(CodeActivityContext context)
		{
			var datatable = DataTable.Get(context);
			var row = Row.Get(context);
			if (row != null) { datatable.Rows.Remove(row); }
			else { datatable.Rows.RemoveAt(RowIndex.Get(context)); }
			DataTable.Set(context, datatable);
		}
	}
}
