using System;
using System.IO.Abstractions;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UiPath.Project;
using UiPath.Studio.App.Desktop.LocalizationResources;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// Checks the values of a publish: each check gives the message to show, or null when the value
    /// is fine.
    /// </summary>
    public class PublishSettingsValidator
    {
        private readonly IFileSystem _fileSystem;

        public PublishSettingsValidator(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public string GetVersionValidationError(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                return strings.Validation_VersionRequired;
            }

            return ProjectVersion.TryParse(version, out _) ? null : strings.Validation_VersionInvalid;
        }

        /// <summary>An empty path is fine: the package is then not signed with a file.</summary>
        public string GetCertificatePathValidationError(string certificatePath)
        {
            if (string.IsNullOrWhiteSpace(certificatePath))
            {
                return null;
            }

            return _fileSystem.File.Exists(certificatePath.Trim()) ? null : strings.Validation_CertificateNotFound;
        }

        /// <summary>Whether the certificate opens with the password.</summary>
        public string GetCertificateValidationError(string certificatePath, SecureString password)
        {
            var pathError = GetCertificatePathValidationError(certificatePath);
            if (pathError != null || string.IsNullOrWhiteSpace(certificatePath))
            {
                return pathError;
            }

            return TryOpen(certificatePath, password) ? null : strings.Validation_CertificateInvalid;
        }

        /// <summary>
        /// Opens the certificate with the password; when it does not open, it asks for a password
        /// (<paramref name="isPasswordRequired"/>) if none was given.
        /// </summary>
        public string ValidateCertificate(string certificatePath, SecureString password, ref bool isPasswordRequired)
        {
            if (TryOpen(certificatePath, password))
            {
                isPasswordRequired = false;
                return null;
            }

            isPasswordRequired = password == null || password.Length == 0;
            return isPasswordRequired ? strings.Validation_CertificatePasswordRequired : strings.Validation_CertificateInvalid;
        }

        /// <summary>An empty address is fine: the signature then has no timestamp.</summary>
        public string GetTimestamperUrlValidationError(string timestamper)
        {
            if (string.IsNullOrWhiteSpace(timestamper))
            {
                return null;
            }

            return IsWebAddress(timestamper) ? null : strings.Validation_TimestamperInvalid;
        }

        /// <summary>A feed is a web address or a folder.</summary>
        public string GetFeedUrlValidationError(string feedUrl)
        {
            if (string.IsNullOrWhiteSpace(feedUrl))
            {
                return strings.Validation_FeedUrlRequired;
            }

            feedUrl = feedUrl.Trim();
            return IsWebAddress(feedUrl) || _fileSystem.Path.IsPathRooted(feedUrl) ? null : strings.Validation_FeedUrlInvalid;
        }

        /// <summary>A local folder: a full path of a folder that exists.</summary>
        public string GetLocalFolderValidationError(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                return strings.Validation_FieldRequired;
            }

            folderPath = folderPath.Trim();
            return _fileSystem.Path.IsPathRooted(folderPath) && _fileSystem.Directory.Exists(folderPath) ? null : strings.Validation_FolderNotFound;
        }

        private static bool IsWebAddress(string text)
            => Uri.TryCreate(text.Trim(), UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

        private bool TryOpen(string certificatePath, SecureString password)
        {
            try
            {
                using (new X509Certificate2(_fileSystem.File.ReadAllBytes(certificatePath.Trim()), password))
                {
                    return true;
                }
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
