using System.Threading.Tasks;

namespace UiPath.NuGet
{
    public interface IPackageManager
    {
        Task<InstallPackagesResult> InstallPackages(InstallPackageCommand command);
    }

    public static class PackageManagerExtensions
    {
        /// <summary>Installs the command's packages and returns the paths of the assemblies installed.</summary>
        public static async Task<System.Collections.Generic.IEnumerable<string>> Install(this IPackageManager packageManager, InstallPackageCommand command) =>
            (await packageManager.InstallPackages(command).ConfigureAwait(false)).Assemblies;
    }
}
