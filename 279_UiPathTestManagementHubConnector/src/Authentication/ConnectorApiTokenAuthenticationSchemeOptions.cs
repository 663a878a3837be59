/*
 * Options type for the URL-token scheme; it adds no settings.
 */
using Microsoft.AspNetCore.Authentication;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Authentication;

public class ConnectorApiTokenAuthenticationSchemeOptions : AuthenticationSchemeOptions;
