#nullable enable
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Core;
using UiPath.Core.Activities.Design.Services.Selection;
using UiPath.UIAutomationNext.Activities.Design.Recorder.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <inheritdoc />
internal class ValidationDescriptorProviderFactory : IValidationDescriptorProviderFactory
{
    /// <inheritdoc />
    public IDescriptorProviderCore? CreateProvider() =>
        new UIADescriptorProvider { SelectionType = SelectionType.None, ElementPurpose = ElementPurpose.None, IsValidationEnabled = true };
}
