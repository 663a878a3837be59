using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Common;
using NuGet.Packaging;
using NuGet.Packaging.Signing;
using UiPath.Shared;

namespace UiPath.NuGet
{
    public static class PackageSigning
    {
        /// <summary>
        /// Unsigned, illegal or untrusted signatures fail verification, while a missing timestamp
        /// or unknown revocation status is tolerated because revocation is only checked offline.
        /// </summary>
        private static readonly SignedPackageVerifierSettings VerifierSettings = new SignedPackageVerifierSettings(
            allowUnsigned: false,
            allowIllegal: false,
            allowUntrusted: false,
            allowIgnoreTimestamp: false,
            allowMultipleTimestamps: true,
            allowNoTimestamp: true,
            allowUnknownRevocation: true,
            reportUnknownRevocation: true,
            verificationTarget: VerificationTarget.Repository,
            signaturePlacement: SignaturePlacement.PrimarySignature,
            repositoryCountersignatureVerificationBehavior: SignatureVerificationBehavior.Never,
            revocationMode: RevocationMode.Offline);

        /// <summary>
        /// Verifies whether the nuget package given by its path is author-signed by UiPath.
        /// </summary>
        /// <param name="nupkgPath">Path to the nuget package (file on disk)</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>True if the package is valid (integrity and trust) and signed by a UiPath certificate. False otherwise, including when an error is encountered during analysis/verification</returns>
        public static async Task<bool> IsAuthorSignedByUiPath(string nupkgPath, CancellationToken ct = default)
        {
            try
            {
                using var reader = new PackageArchiveReader(nupkgPath);
                // Checked first so an unsigned package returns false without running the verifier.
                if (!await reader.IsSignedAsync(ct))
                {
                    // No signature scenario
                    return false;
                }

                // Integrity confirms the content matches the signed hash; trust and validity
                // checks the signer certificate chain against the settings above.
                var result = await new PackageSignatureVerifier(new ISignatureVerificationProvider[]
                {
                    new IntegrityVerificationProvider(),
                    new SignatureTrustAndValidityVerificationProvider()
                }).VerifySignaturesAsync(reader, VerifierSettings, ct);

                if (!result.IsValid)
                {
                    // Tampered/invalid signature scenario
                    return false;
                }

                // Verification passing does not say who signed, so the primary signature is read
                // again to check its type and signer.
                var primarySignature = await reader.GetPrimarySignatureAsync(ct);
                // A repository-only signature fails here even if it comes from the right
                // certificate.
                return primarySignature.Type == SignatureType.Author &&
                       IsUiPathCertificate(primarySignature.SignerInfo.Certificate);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // Any failure other than cancellation is traced and reported as false;
                // cancellation propagates to the caller.
                ex.Trace();

                // Malformed package file, TFM-incompatible package, etc.
                return false;
            }
        }

        /// <summary>
        /// Matches only the organization attribute, case-insensitively, with optional surrounding
        /// quotes, so "O=\"UiPath, Inc.\"" and "o=uipath, inc." both pass.
        /// </summary>
        private static bool IsUiPathCertificate(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return false;
            }

            // 1) Be tolerant to whitespaces: "CN=<name>,  O=<name>" or "CN=<name>, O=<name>"
            // 2) Ultimately, check the O=<org> part for "UiPath, Inc."
            return certificate.SubjectName
                              .Decode(X500DistinguishedNameFlags.UseNewLines) // RDNs -> line-separated
                              .Split('\n')                                    // Each RDN on its own
                              .Select(rdn => rdn.Trim())                      // Trim whitespaces
                              .Where(rdn => rdn.StartsWith("O=", StringComparison.OrdinalIgnoreCase))
                              .Any(rdn => rdn.Substring(2).Trim('"').Equals("UiPath, Inc.", StringComparison.OrdinalIgnoreCase));
        }
    }
}
