using System;
using System.Activities;
using System.ComponentModel;
using System.Data;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Gets an item from a specific column of a DataRow
	/// </summary>
	public class GetRowItem : CodeActivity
	{
		#region Properties

		#region Inputs

		/// <summary>
		/// Row to get the value from
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		public InArgument<DataRow> Row { get; set; }

		/// <summary>
		/// Index of the column in the datatable
		/// </summary>
		[Category("Input")]
		[OverloadGroup("ColumnIndex")]
		[RequiredArgument]
		public InArgument<int> ColumnIndex { get; set; }

		/// <summary>
		/// Name of the column in the datatable
		/// </summary>
		[Category("Input")]
		[OverloadGroup("ColumnName")]
		[RequiredArgument]
		public InArgument<string> ColumnName { get; set; }

		/// <summary>
		/// Column in the datatable
		/// </summary>
		[Category("Input")]
		[OverloadGroup("Column")]
		[RequiredArgument]
		public InArgument<DataColumn> Column { get; set; }

		#endregion

		#region Outputs

		/// <summary>
		/// Value inside the datarow
		/// </summary>
		[Category("Output")]
		public OutArgument Value { get; set; }

		#endregion

		#endregion

		/// <summary>
		/// Value is an untyped OutArgument, so its runtime argument takes the type of whatever is
		/// bound to it, or object when nothing is bound.
		/// </summary>
		protected override void CacheMetadata(CodeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);
			var argType = typeof(object);
			if (Value != null) argType = Value.ArgumentType;
			var arg1 = new RuntimeArgument("Value", argType, ArgumentDirection.Out);
			metadata.Bind(Value, arg1);
			metadata.AddArgument(arg1);
		}

		protected override void Execute(CodeActivityContext context)
		{
			// With nothing bound to Value, the result has nowhere to go, so the row is not read at
			// all.
			if (Value == null || Value.Expression == null) { return; }

			object result = null;
			var row = Row.Get(context);
			var column = Column.Get(context);
			var colName = ColumnName.Get(context);
			var colIndex = ColumnIndex.Get(context);

			// Column takes precedence over ColumnName, and ColumnName over ColumnIndex.
			if (column != null) { result = row[column]; }
			else if (colName != null) { result = row[colName]; }
			else { result = row[colIndex]; }

			// A database null in the cell comes out as a plain null.
			if (result == DBNull.Value)
			{
				Value.Set(context, null);
				return;
			}
			
			// If Set rejects the value for the bound variable's type, the value is converted with
			// that type's TypeDescriptor converter instead. For example, the cell text "42" goes
			// into an Int32 variable as 42.
			try
			{
				Value.Set(context, result);
			}
			catch(InvalidOperationException)
			{
				if (Value != null) Value.Set(context, System.ComponentModel.TypeDescriptor.GetConverter(Value.ArgumentType).ConvertFrom(result));
			}

		}
	}
}
