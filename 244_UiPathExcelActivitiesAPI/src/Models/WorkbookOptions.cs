namespace UiPath.Excel.Activities.API.Models;

/// <summary>
/// Represents the options for working with a workbook.
/// </summary>
public class WorkbookOptions
{
	/// <summary>
	/// The file path where the workbook will be saved or from which it will be opened.
	/// </summary>
	public string Path { get; set; }

	/// <summary>
	/// The file password.
	/// </summary>
	public string Password { get; set; }

	/// <summary>
	/// Specifies whether to create a new file if it doesn't exist.
	/// </summary>
	public bool CreateNew { get; set; } = true;
}
