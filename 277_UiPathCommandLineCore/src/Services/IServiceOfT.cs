using UiPath.CommandLine.Core.Arguments;

namespace UiPath.CommandLine.Core.Services;

/// <summary>
/// The service that runs the verb whose options are of type T; resolved by that type.
/// </summary>
public interface IService<T> : IService
    where T : IOptions
{
}
