// Stand-in for the language server's test-runner models (OmniSharp.DotNetTest.Models): the requests
// and responses of its test endpoints, which part 283 only forwards to the server and hands back. The
// requests name a position in a file, as every request of the served protocol models does.
using OmniSharp.Models;

namespace OmniSharp.DotNetTest.Models
{
    public class DiscoverTestsRequest : Request
    {
    }

    public class DiscoverTestsResponse
    {
    }

    public class GetTestStartInfoRequest : Request
    {
    }

    public class GetTestStartInfoResponse
    {
    }

    public class RunTestRequest : Request
    {
    }

    public class RunTestsInClassRequest : Request
    {
    }

    public class RunTestsInContextRequest : Request
    {
    }

    public class RunTestResponse
    {
    }

    public class DebugTestGetStartInfoRequest : Request
    {
    }

    public class DebugTestClassGetStartInfoRequest : Request
    {
    }

    public class DebugTestsInContextGetStartInfoRequest : Request
    {
    }

    public class DebugTestGetStartInfoResponse
    {
    }

    public class DebugTestLaunchRequest : Request
    {
    }

    public class DebugTestLaunchResponse
    {
    }

    public class DebugTestStopRequest : Request
    {
    }

    public class DebugTestStopResponse
    {
    }
}
