using UiPath.Excel;

namespace UiPath.Excel.Activities.API.Models;

/// <summary>
/// Represents the options for creating an Excel process scope.
/// </summary>
public class ScopeOptions
{
    /// <summary>
    /// Configures if alerts are displayed when automation is running
    /// </summary>
    public bool? DisplayAllerts { get; set; }

    /// <summary>
    /// Configures the action of the process if another Excel process is raised
    /// </summary>
    public ExistingExcelProcessAction? ExistingProcessAction { get; set; }

    /// <summary>
    /// Configures the behavior of the process if there are multiple files with the same name open
    /// </summary>
    public ExcelFileConflictResolution? FileConflictResolution { get; set; }

    /// <summary>
    /// Configures the method of launching the process
    /// </summary>
    public ExcelStartMethod? LaunchMethod { get; set; }

    /// <summary>
    /// The timeout of launching the process
    /// </summary>
    public int? LaunchTimeout { get; set; }

    /// <summary>
    /// Configures the macro setting
    /// </summary>
    public MacroSetting? MacroSetting { get; set; }

    /// <summary>
    /// Configures how UiPath Excel activities edit files.
    /// </summary>
    public ExcelProcessMode? ProcessMode { get; set; }

    /// <summary>
    /// Configures the visibility of the Excel window
    /// </summary>
    public bool? ShowExcelWindow { get; set; }
}
