/*
 * Extension methods that wrap an HttpMessageHandler in one of the two workaround handlers, so the
 * client factory can chain them. Each call returns a new handler with the given one as its inner
 * handler.
 */
using System.Net.Http;

namespace UiPath.CommandLine.Core.Clients.Workarounds
{
    public static class OrchestratorDeserializationWorkaroundHandlers
    {
        public static SkipTestSetRequiredPropertiesHandler SkipTestSetRequiredPropertiesHandler(this HttpMessageHandler httpMessageHandler)
        {
            return new SkipTestSetRequiredPropertiesHandler(httpMessageHandler);
        }
        public static ReleaseRequestsCompatibleWithOldOrchHandler ReleaseRequestsCompatibleWithOldOrchHandler(this HttpMessageHandler httpMessageHandler)
        {
            return new ReleaseRequestsCompatibleWithOldOrchHandler(httpMessageHandler);
        }
    }
}
