/*
 * Command that sets a setting, found by key, to a JSON value, either globally or for one tenant.
 */
using Newtonsoft.Json.Linq;
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class SetSetting : CommandBase
{
    public string Key { get; set; }

    /// <summary>
    /// A null TenantId gives Global and any value gives Tenant.
    /// </summary>
    public SettingScope Scope => TenantId.HasValue ? SettingScope.Tenant : SettingScope.Global;

    public Guid? TenantId { get; set; }

    public JToken Value { get; set; }
}
