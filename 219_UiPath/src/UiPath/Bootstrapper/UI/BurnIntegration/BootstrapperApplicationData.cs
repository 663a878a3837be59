using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UiPath.Bootstrapper.UI.BurnIntegration
{
    /// <summary>
    /// The bundle and its chain's packages as the bootstrapper host describes them in
    /// BootstrapperApplicationData.xml beside this assembly, with the states that detection finds.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class BootstrapperApplicationData
    {
        public const string DataFileName = "BootstrapperApplicationData.xml";

        private static readonly XNamespace ManifestNamespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        [ImportingConstructor]
        public BootstrapperApplicationData()
            : this(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DataFileName))
        {
        }

        public BootstrapperApplicationData(string dataFilePath)
            : this(XDocument.Load(dataFilePath))
        {
        }

        public BootstrapperApplicationData(XDocument document)
        {
            var root = document.Root;
            var bundle = root.Element(ManifestNamespace + "WixBundleProperties");
            Data = new Bundle
            {
                Id = (string)bundle?.Attribute("Id"),
                DisplayName = (string)bundle?.Attribute("DisplayName"),
                Packages = root.Elements(ManifestNamespace + "WixPackageProperties")
                    .Select(Package.FromElement)
                    .ToDictionary(p => p.Id, StringComparer.Ordinal)
            };
        }

        public Bundle Data { get; }

        public class Bundle
        {
            /// <summary>
            /// The product code of the 19.10.1 bundle, which has to be removed by hand. The sources
            /// do not give it, so no installed bundle matches it until it is set.
            /// </summary>
            public static readonly Guid? PlatformProductCode_19_10_1 = null;

            public string Id { get; set; }

            public string DisplayName { get; set; }

            public Dictionary<string, Package> Packages { get; set; } = new Dictionary<string, Package>();

            /// <summary>
            /// The product code and version of a related bundle found installed.
            /// </summary>
            public Guid InstalledProductCode { get; set; }

            public Version InstalledVersion { get; set; }

            /// <summary>
            /// Forgets what an earlier detection found.
            /// </summary>
            public void ResetInstalledProducts()
            {
                InstalledProductCode = Guid.Empty;
                InstalledVersion = null;
                foreach (var package in Packages.Values)
                {
                    package.CurrentState = InstalledPackageState.Absent;
                    package.CurrentVersion = null;
                    package.InstalledProductCode = null;
                }
            }
        }

        public class Package
        {
            public string Id { get; set; }

            public string DisplayName { get; set; }

            public string Description { get; set; }

            public string ProductCode { get; set; }

            public string UpgradeCode { get; set; }

            public string Version { get; set; }

            public long PackageSize { get; set; }

            /// <summary>
            /// The title that the products list shows: the installer's own title for the product,
            /// else the package's display name.
            /// </summary>
            public string DisplayTitle => InstallManager.TitlesDictionary.TryGetValue(Id, out var title) ? title : DisplayName;

            /// <summary>
            /// The display version of the bundled package, from the bundle's variables.
            /// </summary>
            public string DisplayVersion { get; set; }

            public InstalledPackageState CurrentState { get; set; }

            public Version CurrentVersion { get; set; }

            public string InstalledProductCode { get; set; }

            internal static Package FromElement(XElement element)
            {
                long.TryParse((string)element.Attribute("PackageSize"), out var size);
                return new Package
                {
                    Id = (string)element.Attribute("Package"),
                    DisplayName = (string)element.Attribute("DisplayName"),
                    Description = (string)element.Attribute("Description"),
                    ProductCode = (string)element.Attribute("ProductCode"),
                    UpgradeCode = (string)element.Attribute("UpgradeCode"),
                    Version = (string)element.Attribute("Version"),
                    PackageSize = size
                };
            }
        }
    }
}
