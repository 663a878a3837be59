/*
 * Declares an asynchronous source of customization info, fetched for a given operation context.
 */
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.ValidationStation.DTO.Customization;

namespace UiPath.TorvaVio.ValidationStation.Providers
{
    internal interface ICustomizationsProvider
    {
        Task<CustomizationInfo> GetCustomizationInfo(OperationContext context);
    }
}
