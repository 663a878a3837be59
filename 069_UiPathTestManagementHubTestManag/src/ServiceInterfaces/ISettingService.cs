/*
 * Reads settings either by string key as a generic DTO or by type as a CoreSettingBase subclass.
 * It writes a setting through a SetSetting command.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface ISettingService
{
    Task<SettingDto> GetAsync(string key);

    Task<T> GetAsync<T>() where T : CoreSettingBase;

    Task<SettingDto> SetSettingAsync(SetSetting setSetting);
}
