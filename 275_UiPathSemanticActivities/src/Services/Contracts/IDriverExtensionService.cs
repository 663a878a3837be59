/*
 * Reports the installation status of the driver extension of a given type.
 */
using System.Threading.Tasks;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDriverExtensionService
    {
        Task<ExtensionInstallationStatus> GetExtensionInstallationStatusAsync(ExtensionType type);
    }
}
