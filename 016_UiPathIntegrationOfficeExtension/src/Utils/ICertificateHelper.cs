/*
 * Imports the signing certificate of a named file under a target path.
 */
namespace UiPath.Integration.OfficeExtensions.Utils
{
    public interface ICertificateHelper
    {
        void ImportSigningCertificate( string targetPath, string fileName );
    }
}
