/*
 * Reads the body of an HTTP error response from a Git smart-HTTP endpoint so it can be shown as a
 * hint after a denied push or fetch. TryGetHint picks the receive-pack or upload-pack refs path
 * from the operation and sends a request with the given credentials. It returns the server's error
 * text, or an empty string when there is no error response or anything fails.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    internal class AccessForbiddenHintService : IAccessForbiddenHintService
    {
        public const string GitServiceLsReceivePack = "/info/refs?service=git-receive-pack";
        public const string GitServiceLsUploadPack = "/info/refs?service=git-upload-pack";

        public string TryGetHint(string url, NetworkCredential credentials, RemoteOperation operation)
        {
            try
            {
                var service = GitServiceLsUploadPack;
                if (operation == RemoteOperation.Push) service = GitServiceLsReceivePack;

                // Trailing slashes are trimmed before the service path is appended, so "repo/" and
                // "repo" both end up as "repo/info/refs?service=...".
                var request = (HttpWebRequest) WebRequest.Create(url.TrimEnd('/') + service);
                request.PreAuthenticate = true;
                request.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback(RemoteCertificateValidationCallback);
                request.Credentials = credentials;
                try
                {
                    // A successful response is discarded; only an error that carries a response
                    // produces hint text.
                    request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                        return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                // not interested in this exception, cannot do much here
            }

            return string.Empty;
        }

        private bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors sslpolicyerrors)
        {
            // The server certificate is accepted only when there are no SSL policy errors.
            return sslpolicyerrors == SslPolicyErrors.None;
        }
    }
}
