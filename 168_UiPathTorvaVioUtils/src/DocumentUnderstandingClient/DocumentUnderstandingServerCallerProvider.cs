namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    /// <summary>
    /// Factory so callers can obtain a server caller through the interface.
    /// </summary>
    internal class DocumentUnderstandingServerCallerProvider : IDocumentUnderstandingServerCallerProvider
    {
        /// <summary>
        /// Gets a DU server caller.
        /// </summary>
        /// <param name="authenticator">The authenticator used for validating the service's responses.</param>
        /// <param name="apiUrl">The API url (including the endpoint)</param>
        /// <param name="apiKey">The api key (optional)</param>
        /// <param name="product">The name of the product that is making the call (i.e. UiPath.PDF.Activities)</param>
        /// <param name="requestHandler">Additional processing for the current service call (optional parameter)</param>
        public IDocumentUnderstandingServerCaller GetDocumentUnderstandingServerCaller(IDUServerAuthenticator authenticator, string apiUrl, string apiKey, string product, IRequestHandler requestHandler)
        {
            // Each call builds a new caller, but all callers built this way share one static
            // HttpClient.
            return new DUServerCaller(authenticator, apiUrl, apiKey, product, requestHandler);
        }
    }
}
