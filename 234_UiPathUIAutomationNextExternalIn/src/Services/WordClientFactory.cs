/*
 * Returns a new Word client on every call; each wrapper calls it once and keeps that client.
 */
using UiPath.Word.Activities.Design.Client;
using UiPath.Word.Activities.Design.Client.Contracts;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal class WordClientFactory : IWordClientFactory
{
    public IWordClient Create() => new WordClient();
}
