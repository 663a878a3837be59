/*
 * Inserts a DataTable into the Word document at a configurable position. ExecuteAsync reads the
 * table on the workflow thread, rejects null, and hands the table to the inherited Execute of
 * PositionalWordActivity, which produces the task.
 */
using System;
using System.Activities;
using System.Data;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Word.Activities.Properties;
using UiPath.Word.Enums;

namespace UiPath.Word.Activities
{
	[LocalizedDisplayName(nameof(Resources.WordInsertDataTableDisplayName))]
	[LocalizedDescription(nameof(Resources.WordInsertDataTableDescription))]
	public class WordInsertDataTable : PositionalWordActivity
	{
		#region Properties

		#region Input

		[LocalizedCategory(nameof(Resources.Input))]
		[LocalizedDisplayName("DataTableDisplayName")]
		[RequiredArgument]
		public InArgument<DataTable> DataTable { get; set; }

		#endregion Input

		#region Override PositionalWordActivity

		/// <summary>
		/// Overrides the base member so that Position appears as a property of this activity.
		/// </summary>
		public override Position Position { get; set; }

		#endregion Override PositionalWordActivity

		#endregion Properties

		#region Constructors

		public WordInsertDataTable()
		{
		}

		#endregion Constructors

		#region Protected Methods
		protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
		{
			// A null table fails before any task is created, and the exception's parameter name is
			// the localized DataTable text.
			var dataTable = DataTable.Get(context) ?? throw new ArgumentNullException(Resources.DataTable);

			return Execute(context, dataTable);
		}
		#endregion Protected Methods
	}
}
