/*
 * Declares a generic asynchronous validator, contravariant in the setting type it checks.
 */
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Application.Validators.SettingValidator
{
    public interface ISettingValidator<in Setting>
    {
        Task ValidateAsync(Setting setting);
    }
}
