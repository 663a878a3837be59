/*
 * Confirms that a service response is genuine by verifying its signature against the nonce sent in
 * the request, using an RSA public key loaded from an embedded resource. The RSA object is created
 * once per instance and released on Dispose, so an instance must not be used after disposal.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal class DUServerAuthenticator : IDisposable, IDUServerAuthenticator
    {
        private readonly RSA _rsa;

        public DUServerAuthenticator()
        {
            _rsa = RSA.Create();
            _rsa.FromXmlString(Properties.Resource.DUPublicKey);
        }

        public bool IsResponseValid(IDURequestWithNonce request, DUResponse response)
        {
            Check.NotNull(request, nameof(request));
            Check.NotNull(response, nameof(response));
            // A missing or empty signature, or one that is not valid Base64, counts as invalid
            // instead of throwing.
            if (string.IsNullOrEmpty(response.Signature))
            {
                return false;
            }

            using (Stream ms = new MemoryStream(Encoding.ASCII.GetBytes(request.Nonce)))
            {
                byte[] signatureBytes;
                try
                {
                    signatureBytes = Convert.FromBase64String(response.Signature);
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                    return false;
                }
                // The nonce's ASCII bytes are hashed with SHA-256, and the signature is checked
                // with PKCS#1 v1.5 padding.
                return _rsa.VerifyData(ms, signatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _rsa?.Dispose();
            }
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
