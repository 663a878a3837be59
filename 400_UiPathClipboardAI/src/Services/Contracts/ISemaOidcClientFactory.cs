/*
 * Factory with one method that returns an ISemaOidcClient.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISemaOidcClientFactory
    {
        ISemaOidcClient Create();
    }
}
