/*
 * Contracts for checking a server response against the nonce of its request.
 */
namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal interface IDURequestWithNonce
    {
        string Nonce { get; }
    }

    interface IDUServerAuthenticator
    {
        bool IsResponseValid(IDURequestWithNonce request, DUResponse response);
    }
}
