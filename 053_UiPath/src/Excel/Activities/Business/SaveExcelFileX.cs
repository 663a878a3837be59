/*
 * Saves an already open workbook in place. ExecuteAsync reads the handle, and
 * SaveExcelFileInternal runs on a worker thread, resolving the internal workbook and calling
 * SaveWorkbook on it.
 */
using System;
using System.Activities;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Shared.Activities;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities.Business
{
	/// <summary>
	/// Saves a workbook already open.
	/// </summary>
	[ToolboxItemFilter("Modern")]
	[ToolboxItemFilter("Business")]
	public class SaveExcelFileX : ExcelBusinessActivity
	{
		/// <summary>
		/// Gets or sets the workbook to save.
		/// </summary>
		[LocalizedCategory("Input")]
		[LocalizedDisplayName(nameof(Resources.WorkbookDisplayName))]
		[MetadataInfo(Key = "IsAutoFillTarget")]
		[RequiredArgument]
		public InArgument<IWorkbookQuickHandle> Workbook { get; set; }

		protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
		{
			var file = this.Workbook.Get(context);

			await Task.Run(() => SaveExcelFileInternal(file), cancellationToken);
			// The callback does nothing because no output is set.
			return _ => { };
		}

		internal static void SaveExcelFileInternal(IWorkbookQuickHandle workbook)
		{
			// The cast requires the resolved workbook to be the concrete Workbook type; any other
			// type throws InvalidCastException.
			var file = workbook.AsInternal().GetWorkbook();
			((Workbook)file).SaveWorkbook();
		}
	}
}
