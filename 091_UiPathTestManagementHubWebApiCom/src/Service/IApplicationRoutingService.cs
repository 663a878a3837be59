using System;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.WebApiCommon.Service;

public interface IApplicationRoutingService
{
    string GetPathBase();
    /// <summary>
    /// With a null relativeUrl, the base absolute URL is expected.
    /// </summary>
    string GetBackendAbsoluteUrl(string relativeUrl = null);
    string GetFrontendAbsoluteUrl(string relativeUrl = null);
    /// <summary>
    /// Creates a valid redirect url from the input argument. If the provided url is invalid, the default redirect will be used<br/>
    /// </summary>
    /// <param name="url">Accepted Urls: Portal Frontend Url or the localhost url if the configuration value was updated</param>
    /// <returns>Valid redirect uri for the corresponding platform</returns>
    /// <example>
    /// // example of output Uri on On-prem
    /// :parum name="url" : https://{host}/portal
    /// <br/>
    /// return: https://{host}/portal/test-manager
    /// </example>
    Uri GetValidRedirectUri(string url);
}
