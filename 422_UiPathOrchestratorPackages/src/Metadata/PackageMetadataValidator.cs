/*
 * Validates package metadata on upload: argument definition JSON, entry points, and a package's
 * project type and entry-point ids against what a feed already holds. Argument checks go through
 * the definitions extractor and, when sanitizing, rewrite the metadata with the serializer's
 * output. Entry-point checks run argument validation for each entry point and then apply id and
 * path rules. The async methods consult the feeds manager, the metadata manager and the
 * repository, and throw BadRequestException when the incoming package conflicts with stored data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Extensions.Validation;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Packages.EntryPoints;
using UiPath.Orchestrator.Packages.Metadata.Arguments;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Packages.Metadata
{
    public class PackageMetadataValidator : IPackageMetadataValidator
    {
        /// <summary>
        /// Cached once per process; the set of characters comes from the runtime platform.
        /// </summary>
        private static readonly char[] PathInvalidChars = Path.GetInvalidPathChars();
        private readonly IArgumentDefinitionsExtractor _argumentDefinitionsExtractor;
        private readonly IArgumentDefinitionsSerializer _argumentDefinitionSerializer;
        private readonly IFeedsManager _feedsManager;
        private readonly IPackageMetadataManager _packageMetadataManager;
        private readonly IPackageMetadataRepository _packageMetadataRepository;

        public PackageMetadataValidator(
            IArgumentDefinitionsExtractor argumentDefinitionsExtractor, 
            IArgumentDefinitionsSerializer argumentDefinitionSerializer,
            IFeedsManager feedsManager,
            IPackageMetadataManager packageMetadataManager, 
            IPackageMetadataRepository packageMetadataRepository)
        {
            _argumentDefinitionsExtractor = argumentDefinitionsExtractor;
            _argumentDefinitionSerializer = argumentDefinitionSerializer;
            _feedsManager = feedsManager;
            _packageMetadataManager = packageMetadataManager;
            _packageMetadataRepository = packageMetadataRepository;
        }

        public void ValidateArguments(ArgumentMetadata metadata)
        {
            // Unlike ValidatePackageProject, this overload reports failures with
            // ErrorCode.ValidationError; both sanitize, so the caller's Input and Output may be
            // rewritten.
            ValidateArguments(metadata, ErrorCode.ValidationError, "ArgumentMetadataValidationError", true);
        }

        public void ValidatePackageProject(PackageProjectMetadata pkgPrjMetadata)
        {
            if (pkgPrjMetadata == null)
            {
                return;
            }

            var argumentMetadata = pkgPrjMetadata.Arguments;
            // Package-level arguments are validated and rewritten before entry points, so an
            // argument error is reported even when the entry points are also bad.
            ValidateArguments(argumentMetadata, ErrorCode.BadRequest, "ArgumentMetadataValidationError", true);
            ValidateEntryPoints(pkgPrjMetadata.EntryPoints, pkgPrjMetadata.ProjectType);
        }

        public async Task EnsureSameProjectTypeAsync(Guid feedId, string packageIdentifier, ProjectType incomingProjectType)
        {
            var feed = await _feedsManager.GetFeedAsync(feedId);
            await EnsureSameProjectTypeAsync(feed, packageIdentifier, incomingProjectType);
        }

        public async Task EnsureSameProjectTypeAsync(IFeed feed, string packageIdentifier, ProjectType incomingProjectType)
        {
            var existingProjectType = await _packageMetadataManager.GetProjectTypeAsync(feed, packageIdentifier);

            // A null existing type passes, and so does a stored Legacy type, which may change to
            // any type; otherwise the incoming type must equal the stored one.
            if (existingProjectType != null &&
                existingProjectType != ProjectType.Legacy &&
                existingProjectType != incomingProjectType)
            {
                throw new BadRequestException(
                        ErrorCode.ProjectTypeCannotBeChanged,
                        LocalizableMessage.Create("ProjectTypeChangedOnUpload",
                                                   incomingProjectType.ToString(),
                                                   existingProjectType.ToString()));
            }
        }

        public async Task EnsureCrossPackageEntryPointsUniquenessAsync(Guid feedId, string packageIdentifier, IEnumerable<PackageProjectEntryPoint> entryPoints)
        {
            // With no entry points, the repository is not queried.
            if (entryPoints.IsNullOrEmpty()) return;

            var existingPackageId = await _packageMetadataRepository
                .AnyPackageWithSameUniqueIdsAsync(feedId, packageIdentifier, entryPoints.Select(x => x.UniqueId));

            // The repository result is treated as the id of a package that already holds one of
            // these unique ids, and it goes into the error message.
            if (existingPackageId != null)
            {
                throw new BadRequestException(ErrorCode.UniqueIdOfEntryPointAlreadyUsed, LocalizableMessage.Create("EntryPointUniqueIdsAlreadyUsed", existingPackageId));
            }
        }

        private void ValidateArguments(ArgumentMetadata metadata, ErrorCode errorCode, LocalizableMessage errorMessage, bool sanitize = false)
        {
            if (metadata == null)
            {
                return;
            }

            // Both extractions run before the check, so errors from input and output are joined
            // into one result instead of only the first being reported.
            var validationResult = _argumentDefinitionsExtractor.TryExtract(metadata.Input, out var input)
                .Join(_argumentDefinitionsExtractor.TryExtract(metadata.Output, out var output));

            if (!validationResult.IsValid)
            {
                validationResult.ThrowBadRequestIfInvalid(errorCode, errorMessage);
            }

            if (sanitize)
            {
                // Sanitizing replaces the stored JSON with a reserialization, so "[]" or a literal
                // null becomes null and the formatting follows the serializer.
                metadata.Input = _argumentDefinitionSerializer.Serialize(input);
                metadata.Output = _argumentDefinitionSerializer.Serialize(output);
            }
        }

        private void ValidateEntryPoints(IList<PackageProjectEntryPoint> entryPoints, ProjectType projectType)
        {
            if (entryPoints == null || entryPoints.Count == 0)
            {
                // A missing or empty list is an error only for Workflow projects; other project
                // types accept no entry points.
                if (projectType == ProjectType.Workflow)
                {
                    throw new BadRequestException(ErrorCode.BadRequest, LocalizableMessage.Create("EntryPointsMissingValidationError"));
                }

                return;
            }

            // Tracks the unique ids seen so far; checking stops at the first failing entry point,
            // so a duplicate is reported at its second occurrence.
            var set = new HashSet<Guid>();
            foreach (var epMetadata in entryPoints)
            {
                var argumentMetadata = new ArgumentMetadata
                {
                    Input = epMetadata.Input,
                    Output = epMetadata.Output,
                };

                // Entry point arguments are checked but not sanitized: sanitize keeps its default
                // of false, and the metadata object is a temporary copy.
                ValidateArguments(argumentMetadata, ErrorCode.BadRequest, LocalizableMessage.Create("PackageEntryPointArgumentsValidationError", epMetadata.UniqueId));

                if (epMetadata.UniqueId == Guid.Empty)
                {
                    throw new BadRequestException(ErrorCode.BadRequest, LocalizableMessage.Create("PackageEntryPointUniqueValidationError", epMetadata.UniqueId));
                }

                if (!set.Add(epMetadata.UniqueId))
                {
                    throw new BadRequestException(ErrorCode.BadRequest, LocalizableMessage.Create("PackageEntryPointUniqueValidationError", epMetadata.UniqueId));
                }

                var path = epMetadata.FilePath;
                // Rejects a null or empty path or one containing any of the cached invalid
                // characters; nothing else about the path is checked.
                if (string.IsNullOrEmpty(path) || path.IndexOfAny(PathInvalidChars) != -1)
                {
                    throw new BadRequestException(ErrorCode.BadRequest, LocalizableMessage.Create("PackageEntryPointPathValidationError", epMetadata.UniqueId));
                }
            }
        }
    }
}
