using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Handlers.Resources
{
    /// <summary>
    /// Command for saving reference resource files.
    /// </summary>
    /// <param name="Context">The solution context.</param>   
    /// <param name="Files">The files list.</param>
    public record SaveReferenceResourceFilesCommand(ISolutionContext Context, List < ResourceFileInfo> Files) : ICommand;
}
