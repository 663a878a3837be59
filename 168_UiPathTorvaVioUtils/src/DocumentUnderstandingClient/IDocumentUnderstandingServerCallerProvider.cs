/*
 * Builds a server caller bound to one API URL, key, product code, authenticator and request
 * handler.
 */
namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal interface IDocumentUnderstandingServerCallerProvider
    {
        IDocumentUnderstandingServerCaller GetDocumentUnderstandingServerCaller(
            IDUServerAuthenticator authenticator, string apiUrl, string apiKey, string product,
            IRequestHandler requestHandler);
    }
}
