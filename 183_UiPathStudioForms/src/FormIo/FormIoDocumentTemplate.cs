/*
 * Describes a new FormIo document to be created. Clone copies every base property through
 * CopyFrom. Equality and hash codes use only UniqueId, so two templates with the same id are equal
 * even if other properties differ. TryHandlePrompter hands the template to an IFormIoPrompter,
 * which fills in Destination and Result.
 */
using System;
using UiPath.Studio.Forms.FormIo.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Forms.Models;

namespace UiPath.Studio.Forms.FormIo;

/// <summary>
/// Contains the core details required to create a new FormIo delegate Document
/// </summary>
internal class FormIoDocumentTemplate : FormsDesignerDocumentTemplate, IFormIoDocumentTemplate
{
    /// <inheritdoc />
    public override object Clone()
    {
        var copy = new FormIoDocumentTemplate();
        copy.CopyFrom(this);
        return copy;
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
        return obj is FormIoDocumentTemplate other && UniqueId == other.UniqueId;
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        return HashCode.Combine(UniqueId);
    }

    /// <inheritdoc />
    public void SetResult(bool result)
    {
        Result = result;
    }

    /// <inheritdoc />
    public override bool TryHandlePrompter(IPrompter prompt)
    {
        // Any prompter that is not an IFormIoPrompter is declined with false.
        return prompt is IFormIoPrompter prompter
               && prompter.Prompt(this);
    }
}
