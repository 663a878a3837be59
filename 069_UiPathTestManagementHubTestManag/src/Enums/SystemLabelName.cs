/*
 * Two system label names, written in lower case so their ToString text is "automated" or "manual".
 */
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

public enum SystemLabelName
{
    automated = 0,
    manual = 1
}
