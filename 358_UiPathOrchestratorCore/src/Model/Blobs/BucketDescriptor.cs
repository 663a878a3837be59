/*
 * Holds an optional UI bucket and an optional system bucket, the latter located by tenant, folder
 * key and path segments.
 */
namespace UiPath.Orchestrator.Core.Model.Blobs;

public class BucketDescriptor
{
    public UiBucket? UiBucket { get; set; }

    public SystemBucket? SystemBucket { get; set; }
}

public class SystemBucket
{
    public Guid FolderKey { get; set; }

    public int TenantId { get; set; }

    public string[] PathSegments { get; set; }
}
