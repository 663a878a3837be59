/*
 * Read-only setting holding one Guid Id and allowed only at the Global scope; GetAllowedScopes
 * builds a new array on each call.
 */
using System;
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Settings;

public class InstallationDataSettings : CoreSettingBase
{
    public Guid Id { get; set; }

    public override Enums.SettingScope[] GetAllowedScopes()
    {
        return new[] { Enums.SettingScope.Global };
    }

    public override bool IsReadOnly { get; } = true;
}
