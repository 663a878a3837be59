/*
 * Named string value stored per partition, with a long id and partition navigation.
 */
namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
public class MessageTemplate
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public int PartitionId { get; set; }

        public Partition Partition { get; set; }
    }
}
