/*
 * Immutable key pairing CacheGuid and DescriptorId, where two instances are equal only when both
 * strings match.
 */
namespace UiPath.CV.Telemetry
{
    internal class RuntimeDescriptorData
    {
        private readonly int _hashCode;

        public RuntimeDescriptorData(string cacheGuid, string descriptorId)
        {
            CacheGuid = cacheGuid;
            DescriptorId = descriptorId;
            // Join treats cacheGuid as the separator around the lone descriptorId, so the hash
            // comes from descriptorId alone, which stays consistent with Equals.
            _hashCode = string.Join(cacheGuid, descriptorId).GetHashCode();
        }

        public string CacheGuid { get; }

        public string DescriptorId { get; }

        public override int GetHashCode() => _hashCode;

        public override bool Equals(object obj)
        {
            if (!(obj is RuntimeDescriptorData other))
            {
                return false;
            }

            return (CacheGuid == other.CacheGuid) && (DescriptorId == other.DescriptorId);
        }
    }
}
