/*
 * Connects to the database server using the parsed host command-line options.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.ProjectCleanup.Host
{
    internal interface IEstablishDataBaseConnectionService
    {
        Task Connect(ProjectCleanupCliOptions options);
    }
}
