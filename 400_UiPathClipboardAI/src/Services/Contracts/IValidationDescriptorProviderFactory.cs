/*
 * Creates an IDescriptorProviderCore used for validation through a single parameterless factory
 * method.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.UIAutomationNext.Activities.Design.Recorder.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IValidationDescriptorProviderFactory
    {
        IDescriptorProviderCore CreateProvider();
    }
}
