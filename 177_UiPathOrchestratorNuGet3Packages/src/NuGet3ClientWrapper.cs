using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Packaging;
using NuGet.Versioning;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.NuGet3;
using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Resources.Enums;
using IPackageFile = UiPath.Orchestrator.Packages.IPackageFile;

namespace UiPath.Orchestrator.NuGet3.Packages
{
    /// <summary>
    /// A feed's packages over its NuGet v3 client; the client's protocol errors become the
    /// server's not-found and bad-request errors.
    /// </summary>
    public sealed class NuGet3ClientWrapper : IPackageClient
    {
        public NuGet3ClientWrapper(INuGetClient nuGetClient)
        {
            NuGetClient = nuGetClient;
        }

        public INuGetClient NuGetClient { get; }

        /// <summary>
        /// A missing package or version is not found; any other refusal (4xx) is a bad request;
        /// a server failure stays as it is.
        /// </summary>
        public static Exception WrapException(NuGetProtocolException exception)
        {
            var status = (int)exception.StatusCode;
            if (exception.StatusCode == HttpStatusCode.NotFound)
            {
                return new NotFoundException(ErrorCode.PackageNotFound, exception.Message, exception);
            }

            return status >= 400 && status < 500
                ? new BadRequestException(ErrorCode.BadRequest, exception.Message, exception)
                : exception;
        }

        public Task<PackageCollection> GetAllAsync(PackageQueryFilter filter, CancellationToken cancellationToken = default) => RunAsync(async () =>
        {
            var page = await NuGetClient.SearchAsync(new SearchOptions { Take = int.MaxValue, IncludePrerelease = true, IncludeSemVer2 = true }, cancellationToken);
            var all = page.Items.Select(ToPackage).AsQueryable();
            var list = filter?.ListExpression == null ? all : filter.ListExpression.Compile()(all);
            var count = filter?.CountExpression == null ? all.LongCount() : filter.CountExpression.Compile()(all).LongCount();
            return new PackageCollection(list.ToList(), count);
        });

        public Task<PackageCollection> GetVersionsAsync(string packageId, int? top, int? skip, CancellationToken cancellationToken = default) => RunAsync(async () =>
        {
            var page = await NuGetClient.GetMetadataAsync(packageId, new PackageVersionsFilter { IncludePrerelease = true, Take = top, Skip = skip }, cancellationToken);
            return new PackageCollection(page.Items.Select(ToPackage), page.TotalCount);
        });

        public async Task<IPackageFile> ExtractAsync(Stream stream, CancellationToken cancellationToken = default)
        {
            var buffer = new MemoryStream();
            await stream.CopyToAsync(buffer, cancellationToken);
            return new PackageFile(buffer.ToArray());
        }

        public Task<PackageKey> GetLatestAsync(string packageId, CancellationToken cancellationToken = default) => RunAsync(async () =>
        {
            var version = await NuGetClient.GetLatestVersionAsync(packageId, token: cancellationToken);
            return version == null ? null : new PackageKey(packageId, version.ToNormalizedString());
        });

        public Task<IReadOnlyCollection<PackageKey>> GetUpdatesAsync(IEnumerable<PackageKey> packageKeys, CancellationToken cancellationToken = default) => RunAsync(async () =>
        {
            var latest = await NuGetClient.GetLatestVersionsAsync(packageKeys.Select(x => x.Id).Distinct(StringComparer.OrdinalIgnoreCase), token: cancellationToken);
            return (IReadOnlyCollection<PackageKey>)latest.Select(x => new PackageKey(x.Key, x.Value.ToNormalizedString())).ToList();
        });

        public Task<Package> GetAsync(PackageKey key, CancellationToken cancellationToken = default) => RunAsync(async () =>
        {
            var metadata = await NuGetClient.GetMetadataAsync(key.Id, NuGetVersion.Parse(key.Version), cancellationToken);
            return metadata == null ? null : ToPackage(metadata);
        });

        public Task<bool> ExistsAsync(PackageKey key, CancellationToken cancellationToken = default) =>
            RunAsync(() => NuGetClient.ExistsAsync(key.Id, NuGetVersion.Parse(key.Version), token: cancellationToken));

        public Task DeleteAsync(PackageKey key, CancellationToken cancellationToken = default) => RunAsync(async () =>
        {
            await NuGetClient.Publisher.DeleteAsync(key.Id, NuGetVersion.Parse(key.Version), cancellationToken);
            return true;
        });

        public Task DownloadAsync(PackageKey key, Stream output, CancellationToken cancellationToken = default) => RunAsync(async () =>
        {
            using var content = await NuGetClient.GetContentStreamAsync(key.Id, NuGetVersion.Parse(key.Version), token: cancellationToken);
            await content.CopyToAsync(output, cancellationToken);
            return true;
        });

        public Task<Package> UploadAsync(IPackageFile packageFile, CancellationToken cancellationToken = default) => RunAsync(async () =>
        {
            if (packageFile is not PackageFile file)
            {
                throw new ArgumentException("The package was not read by this feed.", nameof(packageFile));
            }

            var metadata = await NuGetClient.Publisher.PushAsync(new MemoryStream(file.Content, writable: false), cancellationToken);
            return metadata == null ? null : ToPackage(metadata);
        });

        private static Package ToPackage(IPackageMetadata metadata) => new Package
        {
            Id = metadata.Id,
            Version = metadata.Version.ToNormalizedString(),
            Title = metadata.Title,
            Description = metadata.Description,
            Authors = metadata.Authors,
            Published = metadata.Published,
        };

        private static async Task<T> RunAsync<T>(Func<Task<T>> call)
        {
            try
            {
                return await call();
            }
            catch (NuGetProtocolException exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// A .nupkg held in memory: its id and version from the manifest, its project file (the
        /// project.json nearest the root) and its other files by project path.
        /// </summary>
        private sealed class PackageFile : IPackageFile
        {
            private readonly string[] _files;

            public PackageFile(byte[] content)
            {
                Content = content;
                try
                {
                    using var reader = new PackageArchiveReader(new MemoryStream(content, writable: false));
                    var identity = reader.GetIdentity();
                    Key = new PackageKey(identity.Id, identity.Version.ToNormalizedString());
                    _files = reader.GetFiles().ToArray();
                }
                catch (Exception exception) when (exception is InvalidDataException or NuGet.Packaging.Core.PackagingException)
                {
                    throw new BadRequestException(ErrorCode.BadRequest, "The file is not a valid package.", exception);
                }
            }

            public byte[] Content { get; }

            public PackageKey Key { get; }

            public Stream GetProjectStream() => Open(_files
                .Where(x => string.Equals(Path.GetFileName(x), "project.json", StringComparison.OrdinalIgnoreCase))
                .OrderBy(x => x.Count(c => c == '/'))
                .FirstOrDefault());

            public Stream GetVariationStream(string path)
            {
                var project = _files.FirstOrDefault(x => string.Equals(Path.GetFileName(x), "project.json", StringComparison.OrdinalIgnoreCase));
                var folder = project == null ? string.Empty : project.Substring(0, project.Length - "project.json".Length);
                var wanted = (folder + path.Replace('\\', '/')).TrimStart('/');
                return Open(_files.FirstOrDefault(x => string.Equals(x, wanted, StringComparison.OrdinalIgnoreCase)));
            }

            private Stream Open(string file)
            {
                if (file == null)
                {
                    return null;
                }

                using var reader = new PackageArchiveReader(new MemoryStream(Content, writable: false));
                var copy = new MemoryStream();
                using (var entry = reader.GetStream(file))
                {
                    entry.CopyTo(copy);
                }

                copy.Position = 0;
                return copy;
            }
        }
    }
}
