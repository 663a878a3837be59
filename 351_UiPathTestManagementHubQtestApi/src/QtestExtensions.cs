using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security;
using UiPath.TestManagementHub.Common.ApiClients;

namespace UiPath.TestManagementHub.Qtest.Api;

public static class QtestExtensions
{
    /// <summary>
    /// Null stays null.
    /// </summary>
    public static SecureString ToSecureString(this string value)
    {
        if (value == null)
            return null;
        var secure = new SecureString();
        foreach (var c in value)
            secure.AppendChar(c);
        secure.MakeReadOnly();
        return secure;
    }

    public static string SecureStringToString(this SecureString value)
    {
        if (value == null)
            return null;
        var pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
        try
        {
            return Marshal.PtrToStringUni(pointer);
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(pointer);
        }
    }

    /// <summary>
    /// A failed status throws HttpClientApiException with the response body.
    /// </summary>
    public static Task ValidateResponseAsync(this HttpResponseMessage response) => response.EnsureSuccessStatusCodesAsync(true);
}
