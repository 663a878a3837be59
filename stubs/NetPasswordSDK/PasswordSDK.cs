// Plain stand-in for the password vault vendor's .NET SDK (not served here), written from its
// callers. No credential provider runs on this machine, so every request fails with the SDK's own
// exception, as the real SDK does when its provider can't be reached.
using CyberArk.AIM.NetPasswordSDK.Exceptions;

namespace CyberArk.AIM.NetPasswordSDK
{
    public class PSDKPasswordRequest
    {
        public string AppID { get; set; }
        public string Safe { get; set; }
        public string Folder { get; set; }
        public string Object { get; set; }
        public string UserName { get; set; }
        public string Address { get; set; }
        public string Reason { get; set; }
    }

    public class PSDKPassword
    {
        public string Content { get; set; }
        public string UserName { get; set; }
    }

    public static class PasswordSDK
    {
        public static PSDKPassword GetPassword(PSDKPasswordRequest request)
        {
            throw new PSDKException("APPAP004E", $"Password object matching query [Safe={request.Safe};Folder={request.Folder};Object={request.Object}] was not found: no credential provider is available");
        }
    }
}

namespace CyberArk.AIM.NetPasswordSDK.Exceptions
{
    public class PSDKException : System.Exception
    {
        public PSDKException(string reason, string message) : base(message) { Reason = reason; }

        public string Reason { get; }
    }
}
