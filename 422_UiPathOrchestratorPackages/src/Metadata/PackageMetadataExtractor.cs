/*
 * Reads a package's project metadata, checks it, and attaches the text of each entry point's
 * data-variation file to that metadata. TryExtract opens the project stream and deserializes it
 * through the injected serializer. It hands the result to the validator, then calls
 * TryExtractDataVariation, which loads each referenced variation file under a size limit. A
 * package with no project stream yields null rather than an error.
 */
using System;
using System.IO;
using UiPath.Orchestrator.Core.Extensions.Validation;
using UiPath.Orchestrator.Core.Validation;
using UiPath.Orchestrator.Packages.EntryPoints;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Packages.Metadata
{
    public class PackageMetadataExtractor : IPackageMetadataExtractor
    {
        private readonly IPackageMetadataValidator _packageMetadataValidator;
        private readonly IPackageProjectSerializer _packageProjectSerializer;

        public PackageMetadataExtractor(
            IPackageMetadataValidator packageMetadataValidator, 
            IPackageProjectSerializer packageProjectSerializer)
        {
            _packageMetadataValidator = packageMetadataValidator;
            _packageProjectSerializer = packageProjectSerializer;
        }
        
        /// <summary>
        /// The variation files are loaded only after ValidatePackageProject has been called, so
        /// their paths come from metadata that has already been through the validator.
        /// </summary>
        public PackageProjectMetadata TryExtract(IPackageFile packageFile)
        {
            PackageProjectMetadata packageProjectMetadata;
            using (var stream = packageFile.GetProjectStream())
            {
                if (stream == null)
                {
                    // no project.json/project.xaml was found
                    return null;
                }
                
                // If deserialization fails, extraction fails with PackageMetadaExtractError and
                // the PackageMetadataExtractError key.
                _packageProjectSerializer.TryDeserialize(stream, out packageProjectMetadata)
                    .ThrowBadRequestIfInvalid(ErrorCode.PackageMetadaExtractError, "PackageMetadataExtractError");
            }

            _packageMetadataValidator.ValidatePackageProject(packageProjectMetadata);
            
            // This uses the same error code as deserialization, but a separate key marks an
            // oversized variation file.
            TryExtractDataVariation(packageProjectMetadata, packageFile)
                .ThrowBadRequestIfInvalid(ErrorCode.PackageMetadaExtractError, "PackageEntryPointDataVariationTooLarge");

            return packageProjectMetadata;
        }
        
        /// <summary>
        /// Returns a failure at the first oversized file, but entry points handled before it keep
        /// the content already set on them.
        /// </summary>
        private ValidationResult TryExtractDataVariation(PackageProjectMetadata pkgPrjMetadata, IPackageFile packageFile)
        {
            // Strips only leading backslashes, one per loop pass, so "\\data\a.json" becomes
            // "data\a.json" and the inner backslash stays.
            string SanitizedPath(string path)
            {
                // UiPathDevTools can accidentally replace forward-slashes with back-slashes
                // on re-serializing project.json. As a result, project may fail to resolve the
                // right data-variation directory.
                while (path.IndexOf("\\", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    path = path.Substring(1);
                }
                
                return path;
            }

            // The limit is compared with byte counts: the stream length directly, and the text
            // read from the stream at two bytes per character.
            const long max = 80 * 1000;
            foreach (var entryPointInfo in pkgPrjMetadata.EntryPointsInfo)
            {
                // An entry point with no variation path is skipped, and so is one whose file
                // yields no stream.
                if (string.IsNullOrEmpty(entryPointInfo.DataVariationEffectivePath)) continue;
                using (var stream = packageFile.GetVariationStream(SanitizedPath(entryPointInfo.DataVariationEffectivePath)))
                {
                    if (stream == null) continue;
                    // This check stops a large seekable stream before it is read; a stream that
                    // can't seek is only checked after reading.
                    if (stream.CanSeek && stream.Length > max)
                    {
                        return ValidationResult.From("PackageEntryPointDataVariationTooLarge");
                    }

                    using (var reader = new StreamReader(stream))
                    {
                        var content = reader.ReadToEnd();
                        // `content.Length * 2` - accounts for
                        // the `UTF16` (windows) encoding which doubles the number of bytes.
                        if (content.Length * 2 > max)
                        {
                            return ValidationResult.From("PackageEntryPointDataVariationTooLarge");
                        }
                        
                        entryPointInfo.DataVariationContent = content;   
                    }
                }
            }
            
            return ValidationResult.Success;
        }
    }
}
