/*
 * Converts NuGet packages to UiProcess values and filters a repository's packages by a search
 * term. It also splits colon-separated strings into pairs and converts between UiFullProcessKey
 * and NuGet package names.
 */
using System;
using System.Linq;
using NuGet;
using UiPath.Core.Model;

namespace UiPath.Core.Extensions
{
    public static class NugetExtensions
    {
        public static UiProcess ToUiProcess(this IPackage nugetPackage)
        {
            // Takes the latest-version flag from the package itself.
            return nugetPackage.ToUiProcess(nugetPackage.IsLatestVersion);
        }

        public static UiProcess ToUiProcess(this IPackage nugetPackage, bool isLatestVersion)
        {
            // Published must have a value, because reading Value on a null Published throws
            // InvalidOperationException.
            return new UiProcess(nugetPackage.Id, nugetPackage.Version.ToString(),
                nugetPackage.Title, nugetPackage.Description, isLatestVersion, nugetPackage.Published.Value);
        }

        public static IQueryable<IPackage> BuildFilteredQuery(this IPackageRepository packageRepository, string filter)
        {
            IQueryable<IPackage> p;

            try
            {
                p = packageRepository.GetPackages();
            }
            catch (System.Net.WebException e)
            {
                // Rethrows with a message pointing at the DeploymentUrl setting and keeps the
                // original as the inner exception. Other exception types pass through unchanged.
                throw new System.Net.WebException("Request failed for the provided deployment url. Please check your DeploymentUrl setting and make sure that it is correct.", e);
            }

            if (!string.IsNullOrWhiteSpace(filter))
            {
                // A blank filter returns every package. Otherwise the trimmed filter is matched
                // case-insensitively as a substring of Id, Description or Title, skipping null
                // fields, so " Invoice " matches the Id "Acme.InvoiceBot". The Where is only
                // composed here and applies when the result is enumerated.
                var lowerFilter = filter.Trim().ToLower();
                p = p.Where(
                        packageName =>
                            (packageName.Id != null && packageName.Id.ToLower().Contains(lowerFilter)) ||
                            (packageName.Description != null && packageName.Description.ToLower().Contains(lowerFilter)) ||
                            (packageName.Title != null && packageName.Title.ToLower().Contains(lowerFilter)));
            }

            return p;
        }

        public static Tuple<string, string> GetPackageIdentifiers(this string package)
        {
            // Exactly one colon is required: "Pkg:1.0" gives ("Pkg", "1.0"), while "Pkg" or
            // "a:b:c" throws.
            var toks = package.Split(':');
            if (toks.Length == 2)
            {
                return new Tuple<string, string>(toks[0], toks[1]);
            }
            throw new Exception("Invalid package details!");
        }

        public static IPackageName ToPackageName(this UiFullProcessKey fullKey)
        {
            return new PackageName(fullKey.ProcessKey, new SemanticVersion(fullKey.Version));
        }

        public static UiFullProcessKey ToFullProcessKey(this IPackageName packageName)
        {
            return new UiFullProcessKey()
            {
                ProcessKey = packageName.Id,
                Version = packageName.Version.ToString()
            };
        }
    }
}
