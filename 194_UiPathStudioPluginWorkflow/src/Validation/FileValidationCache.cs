/*
 * Holds one cached validation outcome for a file. It is identified by the file's hash and by two
 * validation-setting flags, and HasSameThumbprint decides whether it can be reused.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Validation
{
    public sealed class FileValidationCache
    {
        public FileValidationCache(byte[] fileHash, ValidationSettings validationSettings, bool isValid, IReadOnlyCollection<ErrorSource> errors)
        {
            ErrorSources = errors;
            FileHash = fileHash;
            IsHeavyValidation = validationSettings.IsHeavyValidation;
            IsValid = isValid;
            ValidateOnlyFileStructure = validationSettings.ValidateOnlyFileStructure;
        }

        public IReadOnlyCollection<ErrorSource> ErrorSources { get; }
        public byte[] FileHash { get; }
        public bool IsHeavyValidation { get; }
        public bool IsValid { get; }
        public bool ValidateOnlyFileStructure { get; }
        
        /// <summary>
        /// Matches only when the hashes are equal by content and both flags are equal. For example,
        /// the same hash with heavy versus light validation is a miss.
        /// </summary>
        public bool HasSameThumbprint(byte[] fileHash, ValidationSettings validationSettings)
            => ValidationCacheUtils.ByteArrayCompare(FileHash, fileHash) &&
            (IsHeavyValidation == validationSettings.IsHeavyValidation && ValidateOnlyFileStructure == validationSettings.ValidateOnlyFileStructure);
        
    }
}
