using System.Activities;
using System.ComponentModel;
using System.Data;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Merge the data contained in DataTables
	/// </summary>
	public class MergeDataTable : CodeActivity
	{
		#region Properties

		#region Inputs

		/// <summary>
		/// The destination DataTable
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		public InOutArgument<DataTable> Destination { get; set; }

		/// <summary>
		/// The source DataTable
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		public InArgument<DataTable> Source { get; set; }

		/// <summary>
		/// Specifies the MissingSchemaAction property, default value is "Add"
		/// </summary>
		[Category("Input")]
		public MissingSchemaAction MissingSchemaAction { get; set; }

		#endregion

		#endregion

		/// <summary>
		/// With Add, Source columns that Destination lacks are created in Destination rather than
		/// ignored.
		/// </summary>
		public MergeDataTable()
		{
			MissingSchemaAction = MissingSchemaAction.Add;
		}

		protected override void Execute(CodeActivityContext context)
		{
			// Destination is changed in place. Rows are matched by primary key, and true keeps
			// Destination's pending changes where a Source row matches.
			Destination.Get(context).Merge(Source.Get(context), true, MissingSchemaAction);
		}
	}
}
