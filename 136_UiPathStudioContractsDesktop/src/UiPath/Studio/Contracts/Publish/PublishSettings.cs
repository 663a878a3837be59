using System.Collections.Generic;
using System.Security;
using UiPath.Project;

namespace UiPath.Studio.Contracts.Publish
{
    /// <summary>
    /// What a publish is asked to do: the package, its versions, where it goes and how it is signed.
    /// </summary>
    public class PublishSettings : IPublishSettings
    {
        public PublishSettings()
        {
        }

        /// <param name="publishTimeout">How long the publish may take.</param>
        public PublishSettings(System.TimeSpan publishTimeout)
        {
            PublishTimeout = publishTimeout;
        }

        /// <summary>How long the publish may take (none: no limit).</summary>
        public System.TimeSpan? PublishTimeout { get; set; }

        public string PackageName { get; set; }
        public string PackageDescription { get; set; }

        /// <summary>The title the package is shown under (a template's name).</summary>
        public string PackageTitle { get; set; }
        public System.Uri PackageIconUrl { get; set; }
        public ProjectVersion CurrentVersion { get; set; }
        public ProjectVersion NewVersion { get; set; }
        public PublishOutputType PublishOutputType { get; set; }
        public string ReleaseNotes { get; set; }

        /// <summary>The feeds offered before the local and custom ones.</summary>
        public IReadOnlyCollection<FeedModel> PredefinedFeedModels { get; set; }

        public bool AllowLocalFeed { get; set; } = true;
        public bool AllowCustomFeed { get; set; } = true;

        /// <summary>The feed chosen to publish to.</summary>
        public FeedModel FeedModel { get; set; }

        public CertificateInfo CertificateInfo { get; set; } = new CertificateInfo();
    }

    /// <summary>
    /// The certificate a package is signed with: a file and its password, or a certificate of the
    /// store by subject name or fingerprint; and the timestamp server.
    /// </summary>
    public class CertificateInfo
    {
        public string CertificatePath { get; set; }
        public SecureString CertificatePassword { get; set; }
        public string CertificateSubjectName { get; set; }
        public string CertificateFingerprint { get; set; }
        public string Timestamper { get; set; }
    }
}
