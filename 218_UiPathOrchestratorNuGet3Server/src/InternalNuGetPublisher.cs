/*
 * Publishes NuGet packages into an internal feed and unlists, deletes or relists them. A push
 * reads the uploaded archive once to build its definition, rewinds the same stream to upload the
 * bytes to the content store, then adds the definition. If adding the definition fails, the
 * uploaded content is removed again. Package ids are lowercased before every definition-store
 * lookup, and versions use their lower normalized string.
 */
using NuGet.Common;
using NuGet.Packaging;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Castle.Core.Logging;

using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Server.Stores;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Storage;

using static UiPath.Orchestrator.NuGet3.Protocol.VersionExtensions;

namespace UiPath.Orchestrator.NuGet3.Server
{
	/// <summary>
	/// Keeps no per-call state, so one instance serves every call for its feed.
	/// </summary>
	internal sealed class InternalNuGetPublisher : INuGetPublisher
	{
		private readonly IPackageDefinitionStore _definitionStore;
		private readonly IPackageContentStore _contentStore;
		private readonly Castle.Core.Logging.ILogger _logger;

		public InternalNuGetPublisher( InternalFeedInfo feed, IPackageDefinitionStore packageStore, IPackageContentStore packageContentStore, Castle.Core.Logging.ILogger logger )
		{
			Feed = feed;
			_definitionStore = packageStore;
			_contentStore = packageContentStore;
			_logger = logger;
		}

		public InternalFeedInfo Feed { get; }

		public async Task<IPackageMetadata> PushAsync( Stream packageStream, CancellationToken token = default )
		{
			var package = await ReadPackageArchiveAsync( packageStream, token );

			token.ThrowIfCancellationRequested();

			// Unlisted versions count too, so an existing id and version always ends the push,
			// whatever the feed's overwrite setting.
			if ( await _definitionStore.ExistsAsync( Normalizer.NormalizePackageId( package.Identifier ), package.NormalizedVersion, includeUnlisted: true, token ) )
			{
				if ( !Feed.AllowPackageOverwrites )
					throw Errors.PackageAlreadyExists( Feed, package.Identifier, new NuGet.Versioning.NuGetVersion( package.NormalizedVersion ) );

				throw new NotSupportedException( "Package overwrites are not supported" );
			}

			// The archive read above moved the stream, so it is rewound to upload the whole
			// package from its first byte.
			packageStream.Position = 0;

			await _contentStore.PutAsync( package, packageStream, token );

			token.ThrowIfCancellationRequested();

			try
			{
				bool added = await _definitionStore.TryAddAsync( package, token );

				// A false result means another push added the same version after the check above;
				// the catch below still removes the uploaded content.
				if ( !added )
					throw Errors.PackageAlreadyExists( Feed, package.Identifier, new NuGet.Versioning.NuGetVersion( package.NormalizedVersion ) );
			}
			// NOTE: This is not perfect as the server might die or shutdown after the blob is added but before we cleanup
			catch
			{
				await _contentStore.DeleteAsync( package, token );

				throw;
			}

			return new PackageDefinitionWrapper( package );
		}

		public async Task DeleteAsync( string packageId, NuGet.Versioning.NuGetVersion version, CancellationToken token = default )
		{
			bool packageExists = false;

			// With deletion allowed the definition is removed and its content deleted, otherwise
			// the version is only unlisted and its content kept.
			if ( Feed.AllowPackageDeletion )
			{
				var deleted = await _definitionStore.TryDeleteAsync( Normalizer.NormalizePackageId( packageId ), normalizedVersion: version.ToLowerNormalizedString(), token );

				if ( deleted != null )
				{
					packageExists = true;

					try
					{
						await _contentStore.DeleteAsync( deleted, token );
					}
					catch( Exception ex )
					{
						// A content delete failure is only logged, so the call still succeeds once
						// the definition is gone.
						_logger.WarnFormat( ex, "Failed to delete {0}@{1} package content from blob storage", packageId, version );
					}
				}
			}
			else
			{
				packageExists = await _definitionStore.TryUpdateAsync( Normalizer.NormalizePackageId( packageId ), normalizedVersion: version.ToLowerNormalizedString(), package => package.Unlist(), token );
			}

			// A missing definition, or an unlist that found nothing, ends as not found.
			if ( !packageExists )
				throw Errors.PackageNotFound( Feed, packageId, version );
		}

		public async Task RelistAsync( string packageId, NuGet.Versioning.NuGetVersion version, CancellationToken token = default )
		{
			bool found = await _definitionStore.TryUpdateAsync( Normalizer.NormalizePackageId( packageId ), normalizedVersion: version.ToLowerNormalizedString(), package => package.Relist(), token );

			if ( !found )
				throw Errors.PackageNotFound( Feed, packageId, version );
		}

		private async Task<UiPackageDefinition> ReadPackageArchiveAsync( Stream packageStream, CancellationToken token )
		{
			// The stream is read here and read again for the upload after rewinding, so seeking is
			// required.
			if ( !packageStream.CanSeek )
				throw new ArgumentException( "Unseekable streams are not supported", nameof( packageStream ) );

			try
			{
				// The stream stays open after the reader is disposed because the caller still
				// uploads it.
				using var packageArchive = new PackageArchiveReader( packageStream, leaveStreamOpen: true );

				var package = packageArchive.ReadPackageDefinition( Feed );

				// The stored hash is the Base64 text of the SHA512 digest of the whole archive,
				// with size taken from the stream length.
				if ( Feed.ComputePackageHash )
				{
					package.PackageSize = packageStream.Length;
					package.PackageHashAlgorithm = HashAlgorithmName.SHA512.ToString();

					var hash = await packageArchive.GetArchiveHashAsync( HashAlgorithmName.SHA512, token );
					package.PackageHash = Convert.ToBase64String( hash );
				}

				return package;
			}
			catch( Exception ex )
			{
				_logger.Error( "An error occurred reading package archive stream: " + ex.Message, ex );

				// Every read failure reaches the caller as an invalid-package error for this feed.
				throw Errors.InvalidPackage( Feed, ex );
			}
		}
	}
}
