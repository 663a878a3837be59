/*
 * Looks up a known certificate for a NuGet signature file, reporting success through the return
 * value.
 */
using System.Security.Cryptography.X509Certificates;

namespace UiPath.Studio.Platform.Updater.Services;

public interface IFileCertificatePublicKeyProvider
{
    bool TryGetKnownCertificate(string nugetSignatureFile, out X509Certificate2 certificate);
}
