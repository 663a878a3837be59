using System;
using UiPath.Studio.Forms.Services.Interfaces;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Forms.FormIo.Interfaces;

/// <summary>
/// Definition of new/ template for FormIo file
/// </summary>
public interface IFormIoDocumentTemplate : IFormsDesignerDocumentTemplate, ILocationAwarePromptable, ICloneable
{
    /// <summary>
    /// Sets the document template result
    /// </summary>
    void SetResult(bool result);
}
