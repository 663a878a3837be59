/*
 * Produces a new random Guid on each call.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl;

public class GuidCreator : IGuidCreator
{
    public Guid CreateGuid()
    {
        return Guid.NewGuid();
    }
}
