using System.Text;
using System;
using System.Activities;
using System.ComponentModel;
using System.Data;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Creates a string from a DataTable in CSV format
	/// </summary>
	public class OutputDataTable : CodeActivity
	{
		#region Properties

		// Define a local variable for the delimitator. 
		// By specification the delimitator should be a comma
		private const char delimitator = ',';

		#region Outputs

		/// <summary>
		/// The output text from the DataTable
		/// </summary>
		[Category("Output")]
		public OutArgument<string> Text { get; set; }

		#endregion


		#region Inputs

		/// <summary>
		/// The data datatable from which the text will be generated
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		public InArgument<DataTable> DataTable { get; set; }

		#endregion

		#endregion
		/// <summary>
		/// The output is a header line of column names, then one line per row. Every line ends with
		/// a line break, including the last. An empty table still yields the header line.
		/// </summary>
		protected override void Execute(CodeActivityContext context)
		{
			var dt = DataTable.Get(context);
			// The column count is read once, so every row gives the same number of fields as the
			// header.
			var NoColumns = dt.Columns.Count;
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(ColumnNamesToCsvRow(dt));

			foreach (DataRow row in dt.Rows)
			{
				sb.AppendLine(GetCsvFileRow(row, NoColumns));
			}
			Text.Set(context, sb.ToString());
		}

		private string ColumnNamesToCsvRow(DataTable dataTable)
		{
			StringBuilder sb = new StringBuilder();
			bool isFirstColOnRow = true;

			foreach (DataColumn columnHeading in dataTable.Columns)
			{
				string value = columnHeading.ColumnName.ToString();
				if (!isFirstColOnRow)
					sb.Append(delimitator);

				// If the value contains a quote or the delimitator,
				// then it has to be enclosed in quotes to be rendered properly
				if (value.IndexOfAny(new char[] { '\"', delimitator }) != -1)
				{
					// Inner quotes are doubled and the whole field is wrapped. For example, a"b,c
					// becomes "a""b,c".
					value = String.Format("\"{0}\"", value.Replace("\"", "\"\""));
				}

				// Add to row
				sb.Append(value);
				isFirstColOnRow = false;
			}

			// Return the row content
			return sb.ToString();
		}

		/// <summary>
		/// Field quoting follows the same rules as the header, and a value that holds a line break
		/// is quoted as well.
		/// </summary>
		private string GetCsvFileRow(DataRow Row, int NoColumns)
		{
			StringBuilder sb = new StringBuilder();
			bool isFirstColOnRow = true;

			for (int i = 0; i < NoColumns; i++)
			{
				// DBNull prints as an empty field.
				string value = Row[i].ToString();

				if (!isFirstColOnRow)
					sb.Append(delimitator);

				// If the value contains a quote, the delimitator or a line break,
				// then it has to be enclosed in quotes to be rendered properly
				if (value.IndexOfAny(new char[] { '\"', delimitator, '\r', '\n' }) != -1)
				{
					value = String.Format("\"{0}\"", value.Replace("\"", "\"\""));
				}

				// Add to row
				sb.Append(value);
				isFirstColOnRow = false;
			}

			// Return the row content
			return sb.ToString();
		}
	}
}
