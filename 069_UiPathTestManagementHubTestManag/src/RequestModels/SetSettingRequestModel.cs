/*
 * Request body holding a setting's Value as an arbitrary JSON token.
 */
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class SetSettingRequestModel
{
    public JToken Value { get; set; }
}
