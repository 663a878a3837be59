/*
 * Creates a new X509StoreWrap for each requested store name and location, so every caller gets its
 * own store object.
 */
using System.Security.Cryptography.X509Certificates;

namespace UiPath.Integration.OfficeExtensions.Utils.CertificateStore
{
    internal class X509StoreFactory : IX509StoreFactory
    {
        public IX509Store Create(string storeName, StoreLocation storeLocation)
        {
            return new X509StoreWrap(storeName, storeLocation);
        }
    }
}
