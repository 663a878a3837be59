/*
 * Declares one call, EnsureBinaryDiff, applied to a working directory path.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IRepositoryAttributesService
	{
		void EnsureBinaryDiff(string workingDirectory);
	}
}
