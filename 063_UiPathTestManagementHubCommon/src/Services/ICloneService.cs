/*
 * Clones asynchronously from a CloneCommand that wraps a TCommand, which must be a class.
 */
namespace UiPath.TestManagementHub.Common.Services;

using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;

public interface ICloneService<TCommand>
    where TCommand : class
{
    Task CloneAsync(CloneCommand<TCommand> command);
}
