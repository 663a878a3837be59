/*
 * Command pairing a FilterType with its filter expression, which is kept as raw JSON in a JToken.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateObjectFilter : CommandBase
{
    public FilterType FilterType { get; set; }
    public JToken FilterExpression { get; set; }
}
