/*
 * The error body parsed from non-success responses and carried by HttpException.
 */
namespace UiPath.TestManager.Provisioner.IdentityServer.Api;

public class HttpErrorMessage
{
    public int StatusCode { get; set; }

    public string StatusDescription { get; set; }

    public string Message { get; set; }

    public string UserId { get; set; }

    public string ErrorCode { get; set; }

    public string ErrorMessage { get; set; }
}
