using UiPath.Orchestrator.Core.Model.Blobs;

namespace UiPath.Orchestrator.Core.Services.Blobs;

public static class BucketExtensions
{
    public static BucketDescriptor ToDescriptor(this UiBucket bucket) => new BucketDescriptor { UiBucket = bucket };
}
