/*
 * Immutable descriptor record whose equality compares ScreenGuid, Descriptor and CacheGuid but
 * ignores DescriptorId and ScopeId, with its hash computed once in the constructor.
 */
namespace UiPath.CV.Telemetry
{
    internal class DesignTimeDescriptorData
    {
        private readonly int _hashCode;

        public DesignTimeDescriptorData(string screenGuid, string descriptor, string cacheGuid, string descriptorId, string scopeId = null)
        {
            ScreenGuid = screenGuid;
            Descriptor = descriptor;
            CacheGuid = cacheGuid;
            DescriptorId = descriptorId;
            ScopeId = scopeId;
            // string.Join takes screenGuid as the separator around the lone descriptor, so the
            // hash depends only on descriptor; equal objects share descriptor and therefore share
            // this hash.
            _hashCode = string.Join(screenGuid, descriptor).GetHashCode();
        }

        public string ScopeId { get; }

        public string ScreenGuid { get; }

        public string Descriptor { get; }

        public string DescriptorId { get; }

        public string CacheGuid { get; }

        public override int GetHashCode() => _hashCode;

        public override bool Equals(object obj)
        {
            if (!(obj is DesignTimeDescriptorData other))
            {
                return false;
            }

            return (ScreenGuid == other.ScreenGuid) && (Descriptor == other.Descriptor) && (CacheGuid == other.CacheGuid);
        }
    }
}
