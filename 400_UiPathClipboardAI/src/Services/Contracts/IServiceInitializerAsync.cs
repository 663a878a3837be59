/*
 * Asynchronous form of IServiceInitializer: it takes a ServiceInitializerContext and returns a
 * Task to await.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IServiceInitializerAsync
    {
        Task InitializeAsync(ServiceInitializerContext context);
    }
}
