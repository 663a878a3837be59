namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// Where the relative addresses of a client's requests lead: the semantic server, or none (blob storage downloads
/// take absolute addresses).
/// </summary>
internal enum BaseAddressType
{
    SemanticService,
    BlobStorage
}
