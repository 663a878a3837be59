/*
 * Holds the options that the factory and PresentationApplication read when opening a presentation;
 * Path and SlideMasterTemplatePath are rewritten in place during opening. PptLabelObject carries a
 * sensitivity label id and justification.
 */
using UiPath.Presentations.Extensions;

namespace UiPath.Presentations;

internal class PresentationArguments
{
    public string Path { get; set; }
    /// <summary>
    /// Used only when positive and the caller did not ask to attach to any presentation.
    /// </summary>
    public int WindowHandle { get; set; }
    public string Password { get; set; }
    public string EditPassword { get; set; }
    public bool CreateIfNotExists { get; set; }
    public bool UseThemeFile { get; set; }
    public string SlideMasterTemplatePath { get; set; }
    public bool ReadOnly { get; set; }
    public ILoggingService LoggingService { get; set; }
    public bool Visible { get; set; } = true;
    public bool CreateWindow { get; set; } = true;
    public bool AutoSave { get; set; } = true;
    /// <summary>
    /// The factory sets this to true whatever the caller chose.
    /// </summary>
    public bool CloseDocumentOnDispose { get; set; } = true;
    public bool UseExternalInstanceManagement { get; set; }

    public PptLabelOperation SensitivityOperation { get; set; }
    public IPptLabelObject SensitivityLabel { get; set; }
}

public class PptLabelObject: IPptLabelObject
{
    public string LabelId { get; set; }
    public string Justification { get; set; }
}
