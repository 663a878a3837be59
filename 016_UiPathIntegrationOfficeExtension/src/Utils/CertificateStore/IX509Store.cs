/*
 * Wrapper over a certificate store: initialize by name and location, open with flags, add a
 * certificate, close; it is also disposable.
 */
namespace UiPath.Integration.OfficeExtensions.Utils.CertificateStore
{
    using System;
    using System.Security.Cryptography.X509Certificates;

    internal interface IX509Store : IDisposable
    {
        void Initialize(string storeName, StoreLocation storeLocation);

        void Open( OpenFlags flags );

        void Add(X509Certificate2 certificate2);

        void Close();
    }
}
