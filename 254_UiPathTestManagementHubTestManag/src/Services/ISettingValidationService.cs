/*
 * Declares how a setting becomes a CoreSettingBase model: from a SetSetting command, or from a key
 * paired with either a raw string or a Newtonsoft JToken value.
 */
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;

namespace UiPath.TestManagementHub.TestManagement.Services
{
    public interface ISettingValidationService
    {
        CoreSettingBase ValidateModel(SetSetting setSetting);

        CoreSettingBase GetModelFromValue(string settingKey, string settingValue);
        CoreSettingBase GetModelFromValue(string settingKey, JToken settingValue);
    }
}
