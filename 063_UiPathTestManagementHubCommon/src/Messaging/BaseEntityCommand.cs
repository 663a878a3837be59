/*
 * Base for commands that carry an entity name and description.
 */
namespace UiPath.TestManagementHub.Common.Messaging
{
    public abstract class BaseEntityCommand : CommandBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
