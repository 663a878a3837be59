/*
 * Driver locator with a single parameterless Initialize method.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IUiPathDriverLocatorService
    {
        void Initialize();
    }
}
