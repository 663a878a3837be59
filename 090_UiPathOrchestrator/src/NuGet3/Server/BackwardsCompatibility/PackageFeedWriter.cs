/*
 * Turns a list of packages into the Atom document that a NuGet v2 client reads from an OData feed.
 * The constructor builds the SyndicationFeed and derives every link from the current request.
 * WriteToAsync serializes it to memory as Atom 1.0 and copies it to the response stream. Each
 * entry points its content at the package's v3 download path and embeds the package's properties
 * as an extension element.
 */
using System.ServiceModel.Syndication;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility
{
    internal class PackageFeedWriter
    {
        private readonly SyndicationFeed _feed;

        public PackageFeedWriter(HttpContext httpContext, InternalFeedInfo feedInfo, IEnumerable<ODataPackage> packages)
        {
            _feed = BuildSyndicationFeed(httpContext, feedInfo, packages);
        }

        /// <summary>
        /// Serializes the NuGet feed to an Atom 1.0 XML document
        /// </summary>
        public Task WriteToAsync(System.IO.Stream output, CancellationToken token = default)
        {
            // Serializes synchronously into memory, so copying to the output is the only
            // asynchronous step.
            using (var ms = new System.IO.MemoryStream())
            using (var writer = XmlWriter.Create(ms))
            {
                _feed.SaveAsAtom10(writer);
                writer.Flush();
                ms.Position = 0;
                return ms.CopyToAsync(output, token);
            }
        }

        private static SyndicationFeed BuildSyndicationFeed(HttpContext httpContext, InternalFeedInfo feedInfo, IEnumerable<ODataPackage> packages)
        {
            var feedUrl = GetFeedBaseUrl(httpContext.Request.GetDisplayUrl());

            var feed = new SyndicationFeed()
            {
                Id                      = "http://schemas.datacontract.org/2004/07/",
                BaseUri                 = feedUrl,
                Title                   = SyndicationContent.CreatePlaintextContent("FindPackagesById"),
                Description             = SyndicationContent.CreatePlaintextContent(Error.RestartYourRobotWarning),
                LastUpdatedTime         = DateTimeOffset.UtcNow,
            };
            feed.Links.Add(SyndicationLink.CreateSelfLink(new Uri(feedUrl + "/Packages")));

            // Each line adds an empty attribute named _ in one OData namespace, which makes the
            // writer declare both namespaces on the feed element.
            feed.AttributeExtensions.Add(new XmlQualifiedName("_", "http://schemas.microsoft.com/ado/2007/08/dataservices"), string.Empty);
            feed.AttributeExtensions.Add(new XmlQualifiedName("_", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata"), string.Empty);

            // The default namespace matches ODataPackage's XmlType, so the properties element
            // holds its children in the dataservices namespace.
            var serializer = new XmlSerializer(typeof(ODataPackage), "http://schemas.microsoft.com/ado/2007/08/dataservices");
            // Select is lazy, so entries are built while SaveAsAtom10 enumerates them, not at this
            // point.
            feed.Items = packages.Select(x =>
            {
                var uri = new Uri(feedUrl, $"Packages(Id='{x.Id}',Version='{x.NormalizedVersion}')"); // match NuGet.org and route template

                var item = new SyndicationItem()
                {
                    Id                  = uri.ToString(),
                    Title               = SyndicationContent.CreatePlaintextContent(x.Id),
                    Summary             = SyndicationContent.CreatePlaintextContent(x.Summary),
                    Content             = SyndicationContent.CreateUrlContent(GetPackageDownloadUrl(httpContext.Request, feedInfo, x), "application/zip"),
                    LastUpdatedTime     = x.LastUpdated,
                };
                item.Links.Add(new SyndicationLink { Uri = uri, RelationshipType = "self" });
                item.Links.Add(new SyndicationLink { Uri = uri, RelationshipType = "edit" });

                item.Authors.Add(new SyndicationPerson() { Name = x.Authors });

                item.ElementExtensions.Add(x, serializer);

                return item;
            });

            return feed;
        }

        private static Uri GetPackageDownloadUrl(HttpRequest request, InternalFeedInfo feedInfo, ODataPackage package)
        {
            var id = package.Id.ToLowerInvariant();
            var version = package.NormalizedVersion.ToLowerInvariant();

            return new Uri($"{GetBaseUrl(request)}/v3/{feedInfo.Id:n}/packages/{id}/{version}/{id}.{version}.nupkg");
        }

        /// <summary>
        /// Uses only scheme, host and path base, so the download URL does not depend on the legacy
        /// route's path.
        /// </summary>
        private static string GetBaseUrl(HttpRequest request)
        {
            return $"{request.Scheme}://{request.Host}{request.PathBase}";
        }

        private static Uri GetFeedBaseUrl(string requestUrl)
        {
            return new Uri(requestUrl.Substring(0, requestUrl.LastIndexOf('/')));
        }
    }
}
