using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Shared.Activities;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities.Business
{
	/// <summary>
	/// Saves the workbook at FilePath as the file type SaveAsFileType.
	/// </summary>
	[ToolboxItemFilter("Modern")]
	[ToolboxItemFilter("Business")]
	public class SaveExcelFileAsX : ExcelBusinessActivity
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
		[LocalizedDisplayName(nameof(Resources.SaveExcelFileAsX_ReplaceExistingDisplayName))]
		[DefaultValue(true)]
		public bool ReplaceExisting { get; set; } = true;

		/// <summary>
		/// Gets or sets the type of file to save.
		/// </summary>
		/// <value>The excel file extension to save the workbook to.</value>
		[LocalizedCategory("Input")]
		[LocalizedDisplayName(nameof(Resources.SaveExcelFileAsX_SaveAsFileTypeDisplayName))]
		[RequiredArgument]
		public ExcelSaveAsType SaveAsFileType { get; set; }

		/// <summary>
		/// Gets or sets the destination path where the file should be saved to.
		/// </summary>
		/// <value>The file path where the workbook should be saved to.</value>
		[LocalizedCategory("Input")]
		[LocalizedDisplayName(nameof(Resources.SaveExcelFileAsX_FilePathDisplayName))]
		[RequiredArgument]
		public InArgument<string> FilePath { get; set; }

		/// <summary>
		/// Contains validation logic for InArguments.
		/// </summary>
		/// <param name="metadata">Used for defining design time validation logic.</param>
		protected override void CacheMetadata(CodeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);
			FilePath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.InvalidCharactersInPath_Exception);
		}

		protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
		{
			var workbook = this.Workbook.Get(context);

			CheckParams(
				FilePath.Get(context),
				this.ReplaceExisting,
				this.SaveAsFileType,
				out var fullPath);

			await Task.Run(() => SaveExcelFileAsInternal(workbook, fullPath, SaveAsFileType), cancellationToken);
			return _ => { };
		}

		internal static void CheckParams(string filePath, bool replaceExisting, ExcelSaveAsType saveAsType, out string fullPath)
		{
			fullPath = filePath.GetValidAbsolutePath(
				UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.SaveExcelFileAsX_NoFilePathGivenException,
				UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.SaveExcelFileAsX_DirectoryDoesNotExistException,
				UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.InvalidCharactersInPath_Exception);

			// The extension is appended only when the path does not already end with it. For
			// example, C:\out\report with xlsx becomes C:\out\report.xlsx.
			var extension = saveAsType.GetExtension();
			if (!fullPath.EndsWith(extension))
			{
				fullPath += "." + extension;
			}

			// The existence check runs on the final path, the same one SaveAs writes to, so
			// ReplaceExisting applies to the actual target.
			ValidateFileParameters(fullPath, replaceExisting);
		}

		internal static void SaveExcelFileAsInternal(IWorkbookQuickHandle workbook, string fullPath, ExcelSaveAsType saveAsType)
		{
			var file = workbook.AsInternal().GetWorkbook();

			// The format comes from saveAsType, not from the extension in the path.
			file.SaveOperations.SaveAs(fullPath, saveAsType);
		}

		private static void ValidateFileParameters(string filePath, bool replaceExisting)
		{
			// When replaceExisting is true, no file check is done and an existing file is
			// overwritten by SaveAs.
			if (!replaceExisting && File.Exists(filePath))
			{
				throw new ArgumentException(string.Format(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.SaveExcelFileAsX_FileExistsException, filePath));
			}
		}
	}
}
