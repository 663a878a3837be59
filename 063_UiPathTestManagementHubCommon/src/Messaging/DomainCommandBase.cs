/*
 * Command base that forces subclasses to implement a Domain string.
 */
namespace UiPath.TestManagementHub.Common.Messaging
{
    public abstract class DomainCommandBase : CommandBase, IDomainCommand
    {
        public abstract string Domain { get; set; }
    }
}
