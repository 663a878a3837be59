/*
 * Creates a certificate store wrapper for a given store name and location.
 */
using System.Security.Cryptography.X509Certificates;

namespace UiPath.Integration.OfficeExtensions.Utils.CertificateStore
{
    internal interface IX509StoreFactory
    {
        IX509Store Create( string storeName, StoreLocation storeLocation );
    }
}
