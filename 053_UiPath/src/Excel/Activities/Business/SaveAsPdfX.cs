using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
	/// <summary>
	/// Saves the workbook as a PDF file at DestinationPdfPath.
	/// </summary>
	[ToolboxItemFilter("Modern")]
	[ToolboxItemFilter("Business")]
	public class SaveAsPdfX : ExcelBusinessActivity
	{
		/// <summary>
		/// Gets or sets the workbook to save.
		/// </summary>
		[LocalizedCategory("Input")]
		[LocalizedDisplayName(nameof(Resources.WorkbookDisplayName))]
		[MetadataInfo(Key = "IsAutoFillTarget")]
		[RequiredArgument]
		public InArgument<IWorkbookQuickHandle> Workbook { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to replace an existing file at the given path. The default value is True. False to throw an error otherwise.
		/// </summary>
		/// <value>A boolean value indicating whether to replace an existing file at the given path.</value>
		[LocalizedCategory("Options")]
		[LocalizedDisplayName(nameof(Resources.SaveAsPdfXReplaceExistingDisplayName))]
		[DefaultValue(true)]
		public bool ReplaceExisting { get; set; } = true;

		/// <summary>
		/// Gets or sets the destination path where the file should be saved to.
		/// </summary>
		/// <value>The file path where the workbook should be saved to.</value>
		[LocalizedCategory("File")]
		[LocalizedDisplayName(nameof(Resources.SaveAsPdfX_DestinationPdfPath))]
		[RequiredArgument]
		public InArgument<string> DestinationPdfPath { get; set; }

		/// <summary>
		/// Gets or sets the StartPage to start the save pdf operation from
		/// </summary>
		[LocalizedCategory("Input")]
		[LocalizedDisplayName(nameof(Resources.SaveAsPdfXStartPage))]
		public InArgument<int?> StartPage { get; set; }

		/// <summary>
		/// Gets or sets the EndPage for the saved pdf
		/// </summary>
		[LocalizedCategory("Input")]
		[LocalizedDisplayName(nameof(Resources.SaveAsPdfXEndPage))]
		public InArgument<int?> EndPage { get; set; }

		/// <summary>
		/// Gets or sets the SaveQuality for the pdf
		/// </summary>
		[LocalizedCategory("Input")]
		[LocalizedDisplayName(nameof(Resources.SaveAsPdfXSaveQuality))]
		public PdfSaveQuality SaveQuality { get; set; }

		/// <summary>
		/// Contains validation logic for InArguments.
		/// </summary>
		/// <param name="metadata">Used for defining design time validation logic.</param>
		protected override void CacheMetadata(CodeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);
			DestinationPdfPath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.InvalidCharactersInPath_Exception);
		}

		protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
		{
			var file = this.Workbook.Get(context);

			var filePath = this.DestinationPdfPath.Get(context);
			var startPage = this.StartPage.Get(context);
			var endPage = this.EndPage.Get(context);

			// Order matters: the path is resolved first, then the page range, then the
			// existing-file check, so a bad path fails before page errors.
			CheckParams(
				filePath,
				this.ReplaceExisting,
				out var fullPath,
				startPage,
				endPage);

			// Null page bounds are passed through unchanged, leaving that end of the range open.
			await Task.Run(() => SaveAsPdfInternal(file, fullPath, startPage, endPage, SaveQuality), cancellationToken);
			return _ => { };
		}

		internal static void CheckParams(string filePath, bool replaceExisting, out string fullPath, int? startPage, int? endPage)
		{
			fullPath = filePath.GetValidAbsolutePath(
				UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.SaveAsPdfX_FileNameCannotBeNull,
				UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.SaveAsPdfX_FolderDoesNotExist,
				UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.InvalidCharactersInPath_Exception);

			ValidateStartAndLastPage(startPage, endPage);

			ValidateFileParameters(fullPath, replaceExisting);
		}

		internal static void SaveAsPdfInternal(IWorkbookQuickHandle workbook, string fullPath, int? startPage, int? endPage, PdfSaveQuality saveQuality)
		{
			var file = workbook.AsInternal().GetWorkbook();

			file.SaveOperations.SaveAsPdf(fullPath, startPage, endPage, saveQuality);
		}

		private static void ValidateFileParameters(string fullPath, bool replaceExisting)
		{
			if (!Path.HasExtension(fullPath))
			{
				// The .pdf extension is added only for the existence check. The caller's fullPath
				// is not changed, because strings are passed by value.
				fullPath += ".pdf";
			}

			if (File.Exists(fullPath) && !replaceExisting)
			{
				throw new ArgumentException(String.Format(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.SaveAsPdfX_FileExistsException, fullPath));
			}
		}

		private static void ValidateStartAndLastPage(int? startPage, int? endPage)
		{
            // Pages are 1-based, so zero is rejected as well as negative values.
            if (startPage.HasValue && startPage.Value <= 0)
            {
				throw new ArgumentException(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.SaveAsPdfX_StartPageCannotBeNegative);
			}

            if (endPage.HasValue && endPage.Value <= 0)
            {
				throw new ArgumentException(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.SaveAsPdfX_EndPageCannotBeNegative);
			}

            // An equal start and end is allowed and selects a single page. For example, start 3
            // with end 2 throws.
            if (startPage.HasValue && endPage.HasValue && startPage.Value > endPage.Value)
            {
				throw new ArgumentException(String.Format(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.SaveAsPdfX_FirstPageAfterLastPage, startPage.Value, endPage.Value));
			}
		}
	}
}
