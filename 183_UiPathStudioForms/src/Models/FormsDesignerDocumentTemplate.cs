using UiPath.Studio.Contracts;
using UiPath.Studio.Forms.Services.Interfaces;

namespace UiPath.Studio.Forms.Models;

/// <summary>
/// Base for new-document templates; CopyFrom and Clone give a field-by-field copy of every settable
/// property.
/// </summary>
public abstract class FormsDesignerDocumentTemplate : IFormsDesignerDocumentTemplate, ICopyFrom<FormsDesignerDocumentTemplate>
{
    public abstract object Clone();
    public abstract bool TryHandlePrompter(IPrompter prompt);

    /// <summary>
    /// True if the project in which the document will be created must be writable
    /// </summary>
    public bool RequiresProjectWriteAccess { get; set; }

    /// <summary>
    /// Specifies the display priority.
    /// It is used to advise the user interface whether to select the current template as the default selected and/or show it with higher priority in the presentation layer
    /// </summary>
    public TemplateDisplayPriority DisplayPriority { get; set; }

    /// <inheritdoc />
    public string UniqueId { get; set; }

    /// <inheritdoc />
    public bool IsValid { get; set; }

    /// <inheritdoc />
    public bool IsUserSelectable { get; set; }

    /// <inheritdoc />
    public string Destination { get; set; }

    /// <inheritdoc />
    public string IconKey { get; set; }

    /// <inheritdoc />
    public string TemplateDescription { get; set; }

    /// <inheritdoc />
    public string TemplateName { get; set; }

    /// <inheritdoc />
    public string NewTemplateTitle { get; set; }

    /// <inheritdoc />
    public string TemplateLabel { get; set; }

    /// <inheritdoc />
    public string FactoryId { get; set; }

    /// <inheritdoc />
    public bool Result { get; set; }

    /// <inheritdoc />
    public string Location { get; set; }

    protected FormsDesignerDocumentTemplate()
    {
        // Templates are user-selectable unless a subclass or CopyFrom turns this off.
        IsUserSelectable = true;
    }

    /// <summary>
    /// Must list every property declared here; a new property left out of this method is silently
    /// lost when a template is cloned.
    /// </summary>
    public void CopyFrom(FormsDesignerDocumentTemplate other)
    {
        RequiresProjectWriteAccess = other.RequiresProjectWriteAccess;
        DisplayPriority = other.DisplayPriority;
        UniqueId = other.UniqueId;
        IsValid = other.IsValid;
        IsUserSelectable = other.IsUserSelectable;
        Destination = other.Destination;
        IconKey = other.IconKey;
        TemplateDescription = other.TemplateDescription;
        TemplateName = other.TemplateName;
        NewTemplateTitle = other.NewTemplateTitle;
        TemplateLabel = other.TemplateLabel;
        FactoryId = other.FactoryId;
        Result = other.Result;
        Location = other.Location;
    }
}
