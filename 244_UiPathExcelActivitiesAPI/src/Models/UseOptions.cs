using UiPath.Excel;
using UiPath.Excel.Model;

namespace UiPath.Excel.Activities.API.Models;

/// <summary>
/// Represents the options for using an Excel file.
/// </summary>
public class UseOptions
{
    /// <summary>
    /// The scope the automation is running under. If none is provided, a new process will be created.
    /// </summary>
    public IExcelProcess ExcelProcess { get; set; }

    /// <summary>
    /// The file path. If the file does not exist and the 'Create if not exist' property is set to true, a new file will be created.
    /// </summary>
    public string Path { get; set; }

    /// <summary>
    /// The file password.
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// Password used to protect the file when saving. If the edit password is set, the file will be read-only if opened with the wrong password via other
    /// applications.
    /// </summary>
    public string EditPassword { get; set; }

    /// <summary>
    /// Specifies whether to create the file if it does not exist.
    /// </summary>
    public bool CreateIfNotExist { get; set; } = true;

    // ReSharper disable once CommentTypo
    /// <summary>
    /// Configures the behavior of the file after performing the Excel operations. If the value is set to true, the Excel file will not close after the
    /// automation ends.
    /// </summary>
    public bool KeepExcelOpen { get; set; }

    /// <summary>
    /// Helps to enable advanced configurations based on filePath file extension
    /// </summary>
    public ReadFormattingOptions? ReadFormatting { get; set; }

    /// <summary>
    /// Configures the behavior of the file while performing Excel operations. If this option is enabled, the activity that changes the cell values will return
    /// an error.
    /// </summary>
    public bool ReadOnly { get; set; }

    /// <summary>
    /// Defines the resizing approach for Excel windows, differentiating between existing and newly generated Excel instances.
    /// </summary>
    public ResizeWindowOptions ResizeWindow { get; set; }

    /// <summary>
    /// Indicates whether to apply a sensitivity label, remove an existing one, or skip the label operation. When applying the label, it will also request a
    /// justification for the action.
    /// </summary>
    public ExcelLabelOperation SensitivityOperation { get; set; }

    /// <summary>
    /// The certified label for applying protection rules (Remove/Apply). <para/>
    /// The label must exist within the certified AIP labels present on the machine. <para/>
    /// Please note that this is part of the AIP license.
    /// </summary>
    public IExcelLabelObject SensitivityLabel { get; set; }

    /// <summary>
    /// Specifies whether to save the changes made to the file.
    /// </summary>
    public bool SaveChanges { get; set; } = true;
}
