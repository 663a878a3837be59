using System.Threading.Tasks;

namespace UiPath.NuGet
{
    public interface IPackageManager
    {
        Task<InstallPackagesResult> InstallPackages(InstallPackageCommand command);
    }
}
