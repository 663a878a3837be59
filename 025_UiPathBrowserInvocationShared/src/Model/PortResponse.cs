/*
 * Carries a port number as the single Port field of a response.
 */
namespace UiPath.BrowserInvocation.Shared.Model
{
    public class PortResponse
    {
        public PortResponse(int portNumber)
        {
            Port = portNumber;
        }

        public int Port { get; set; }
    }
}
