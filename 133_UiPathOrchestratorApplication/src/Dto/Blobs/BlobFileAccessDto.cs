using System.Collections.Generic;

namespace UiPath.Orchestrator.Application.Dto.Blobs;

/// <summary>
/// A link to a bucket's file: its address, the verb to use and the headers to send.
/// </summary>
public class BlobFileAccessDto
{
    public string Uri { get; set; }

    public string Verb { get; set; }

    public Dictionary<string, string> Headers { get; set; }
}
