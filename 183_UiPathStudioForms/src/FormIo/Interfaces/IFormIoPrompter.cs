/*
 * Prompter that FormIo templates accept, filling one template per Prompt call.
 */
using UiPath.Studio.Contracts;

using IPrompter = UiPath.Studio.Contracts.IPrompter;

namespace UiPath.Studio.Forms.FormIo.Interfaces;

internal interface IFormIoPrompter : IPrompter
{
    bool Prompt(IFormIoDocumentTemplate workflowTemplate);
}
