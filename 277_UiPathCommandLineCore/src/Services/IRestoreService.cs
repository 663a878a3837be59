using UiPath.CommandLine.Core.Arguments.Package;

namespace UiPath.CommandLine.Core.Services;

public interface IRestoreService : IService<RestoreOptions>
{
}
