using UiPath.Word.Activities;

namespace UiPath.Word.Activities.API.Models;

/// <summary>
/// Configuration options for opening or creating a Word document.
/// </summary>
public class WordUseOptions
{
    /// <summary>
    /// Gets or sets the path to the Word document to use. If the document doesn't exist and <see cref="CreateIfNotExist"/> is <c>true</c>, a new document will be created.
    /// </summary>
    public string Path { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to open the document in read-only mode. <c>true</c> to open the document in read-only mode; otherwise, <c>false</c> to open the document for editing.
    /// </summary>
    public bool ReadOnly { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to create a new document if the specified path doesn't exist. <c>true</c> to create a new document if the file doesn't exist; otherwise, <c>false</c>. The default value is <c>true</c>.
    /// </summary>
    public bool CreateIfNotExist { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether to automatically save changes to the document. <c>true</c> to automatically save changes; otherwise, <c>false</c> to require manual saving.
    /// </summary>
    public bool AutoSave { get; set; } = true;

    /// <summary>
    /// Specifies whether and how to perform sensitivity label operations (add, update, remove, or none).
    /// </summary>
    public WordLabelOperation SensitivityOperation { get; set; }

    /// <summary>
    /// The sensitivity label to be added or used for the <see cref="SensitivityOperation"/>.
    /// </summary>
    public IWordLabelObject SensitivityLabel { get; set; }
}
