/*
 * Maps each allowed settings type to the name it is stored under, and back again. For example,
 * InstallationDataSettings maps to InstallationData.
 */
namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

using System;
using System.Collections.Generic;
using System.Linq;
using Notification.Abstractions.Models;
using TestManagement.Abstractions.Settings;


internal static class ValidSettings
{
    private static IDictionary<string, Type> _nameToType;

    /// <summary>
    /// Built once, on first read, by inverting TypeToName. The names must stay unique, or
    /// ToDictionary throws.
    /// </summary>
    internal static IDictionary<string, Type> NameToType
        => _nameToType ??= TypeToName.ToDictionary(x => x.Value, x => x.Key);

    internal static readonly IDictionary<Type, string> TypeToName = new Dictionary<Type, string>
    {
        { typeof(EmailSettings), nameof(EmailSettings) },
        { typeof(InstallationDataSettings), "InstallationData" }
    };
}
