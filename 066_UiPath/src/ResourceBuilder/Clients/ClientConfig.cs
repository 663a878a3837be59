/*
 * Header names mapped to value lists, which ClientBase adds to requests that lack them.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ResourceBuilder.Clients;

[ExcludeFromCodeCoverage]
public class ClientConfig
{
    public Dictionary<string, List<string>> Headers { get; } = new();
}
