using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Model.Blobs;

/// <summary>
/// A link to a bucket's file: the address, the HTTP verb to use on it and the headers to send.
/// </summary>
public class UiBlobFileAccessUri
{
    public string Uri { get; set; }

    public string Verb { get; set; }

    public Dictionary<string, string> Headers { get; set; } = new();
}
