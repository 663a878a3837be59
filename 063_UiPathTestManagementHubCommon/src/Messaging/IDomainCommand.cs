/*
 * Command that also names its domain as a string.
 */
namespace UiPath.TestManagementHub.Common.Messaging;

public interface IDomainCommand : ICommand
{
    public string Domain { get; }
}
