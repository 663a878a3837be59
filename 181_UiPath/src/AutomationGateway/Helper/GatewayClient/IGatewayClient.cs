/*
 * Gateway transport contract: raw, full and simple request modes, plus the template-filling and
 * prefixing helpers that simple-mode callers use.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;

namespace UiPath.AutomationGateway.Helper.GatewayClient
{
    public interface IGatewayClient
    {
        Task<string> GetRawResultAsync(string relativeEndpoint, string requestBody = null);
        /// <summary>
        /// Full mode returns the payload inside a wrapper that also carries the duration.
        /// </summary>
        Task<IInspectionResult<T>> GetFullResultAsync<T>(string relativeEndpoint, string requestBody = null);
        Task<T> GetSimpleResultAsync<T>(string relativeEndpoint, string requestBody = null);
        /// <summary>
        /// A null value in a pair removes that placeholder segment entirely.
        /// </summary>
        string FillInEndpointParams(string endpoint, params IEnumerable<(string name, string value)> parameterValuePairs);
        string ToSimpleMode(string endpoint);
    }
}
