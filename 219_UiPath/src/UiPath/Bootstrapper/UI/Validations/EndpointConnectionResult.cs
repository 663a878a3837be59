/*
 * Outcomes of an endpoint connection check, including one for a missing server module.
 */
namespace UiPath.Bootstrapper.UI.Validations
{
    public enum EndpointConnectionResult
    {
        Ok,
        NotOk,
        AspNetCoreModuleNotInstalled
    }
}
