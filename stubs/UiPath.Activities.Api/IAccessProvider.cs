// Stand-in for the activities API's access provider: the host's handle for reaching its cloud
// services on a caller's behalf. The parts only hand it on to the host's services.
namespace UiPath.Activities.Api.Base
{
    public interface IAccessProvider
    {
    }
}
