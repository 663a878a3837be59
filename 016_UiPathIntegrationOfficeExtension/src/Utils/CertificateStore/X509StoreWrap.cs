/*
 * Wraps an X509Store behind IX509Store, forwarding open, add and close calls to a store built from
 * a name and location.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace UiPath.Integration.OfficeExtensions.Utils.CertificateStore
{
    internal class X509StoreWrap : IX509Store
    {
        private bool _isDisposed;

        public X509StoreWrap(string storeName, StoreLocation storeLocation)
        {
            Initialize(storeName, storeLocation);
        }

        public X509Store X509StoreInstance { get; private set; }

        /// <summary>
        /// Called by the constructor; calling it again puts a new store object in place of the
        /// current one.
        /// </summary>
        public void Initialize(string storeName, StoreLocation storeLocation)
        {
            X509StoreInstance = new X509Store(storeName, storeLocation);
        }

        public void Open(OpenFlags flags) => X509StoreInstance.Open(flags);

        public void Add(X509Certificate2 certificate2) => X509StoreInstance.Add(certificate2);

        public void Close() => X509StoreInstance.Close();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _isDisposed flag makes repeated Dispose calls do nothing, and the store is disposed
        /// only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            if (disposing)
                X509StoreInstance.Dispose();

            _isDisposed = true;
        }
    }
}
