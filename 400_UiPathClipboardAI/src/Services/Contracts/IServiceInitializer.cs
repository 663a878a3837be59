/*
 * Synchronous initialization hook for a service that receives a ServiceInitializerContext.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IServiceInitializer
    {
        void Initialize(ServiceInitializerContext context);
    }
}
