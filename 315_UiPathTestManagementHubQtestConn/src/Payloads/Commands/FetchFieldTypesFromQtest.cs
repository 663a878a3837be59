/*
 * Adds nothing to the inherited connection fields, so the type alone names the request.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;

public class FetchFieldTypesFromQtest : QtestConfigurationBase
{
}
