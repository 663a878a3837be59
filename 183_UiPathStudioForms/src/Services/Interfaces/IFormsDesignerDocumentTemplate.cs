using UiPath.Studio.Contracts;

namespace UiPath.Studio.Forms.Services.Interfaces;

/// <summary>
/// A template for a new form document: how it is offered and where it is created.
/// </summary>
public interface IFormsDesignerDocumentTemplate : IPromptable
{
    /// <summary>Identifies the template; templates with the same id are the same.</summary>
    string UniqueId { get; set; }

    bool IsValid { get; set; }

    bool IsUserSelectable { get; set; }

    /// <summary>The path of the file to create, once prompted.</summary>
    string Destination { get; set; }

    string IconKey { get; set; }

    string TemplateDescription { get; set; }

    string TemplateName { get; set; }

    string NewTemplateTitle { get; set; }

    string TemplateLabel { get; set; }

    /// <summary>The factory that creates documents from the template.</summary>
    string FactoryId { get; set; }

    /// <summary>Whether the prompt was confirmed.</summary>
    bool Result { get; set; }
}
