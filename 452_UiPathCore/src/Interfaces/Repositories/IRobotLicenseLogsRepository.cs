/*
 * Contract for inserting robot license log entries.
 */
using System.Threading.Tasks;
using UiPath.Core.Model.License;

namespace UiPath.Core.Interfaces.Repositories
{
    public interface IRobotLicenseLogsRepository
    {
        Task InsertAsync(UiRobotLicenseLog log);
    }
}
