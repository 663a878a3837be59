/*
 * Gets the deployment type asynchronously as a string.
 */
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces;

public interface IDeploymentTypeService
{
    Task<string> GetDeploymentTypeAsync();
}
