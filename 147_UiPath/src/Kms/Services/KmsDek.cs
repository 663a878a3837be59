using System;

namespace UiPath.KMS.Services
{
    /// <summary>
    /// A data encryption key and the partition that owns it.
    /// </summary>
    public class KmsDek
    {
        public Guid KmsKeyId { get; set; }

        public Guid PartitionId { get; set; }
    }
}
