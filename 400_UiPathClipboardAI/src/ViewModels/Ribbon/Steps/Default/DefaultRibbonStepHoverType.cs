/*
 * Hover target for the default ribbon step: none, source or destination.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default
{
    [ExcludeFromCodeCoverage]
    internal enum DefaultRibbonStepHoverType
    {
        None,
        Source,
        Destination
    }
}
