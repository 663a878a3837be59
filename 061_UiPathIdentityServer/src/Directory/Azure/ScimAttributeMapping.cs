/*
 * Holds one pairing of an external attribute name with an internal attribute name.
 */
namespace UiPath.IdentityServer.Directory.Azure
{
    public class ScimAttributeMapping
    {
        public string ExternalAttributeName { get; set; }
        public string InternalAttributeName { get; set; }
    }
}
