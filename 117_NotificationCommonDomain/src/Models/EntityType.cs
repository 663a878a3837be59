/*
 * Entity type description made of settable string properties; every property stays null until
 * assigned after the parameterless constructor runs.
 */
namespace Notification.Common.Domain.Models
{
    public class EntityType
    {
        public string Type { get; set; }
        public string UrlTemplate { get; set; }
        public string ProjectionProperty { get; set; }
        public string PublicationPayloadProperty { get; set; }
        public string RequestType { get; set; }
        public string Payload { get; set; }
        public EntityType()
        {
        }
    }
}
