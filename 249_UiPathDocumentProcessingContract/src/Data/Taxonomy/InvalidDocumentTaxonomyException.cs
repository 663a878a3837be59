using System;

namespace UiPath.DocumentProcessing.Contracts.Data.Taxonomy
{
    /// <summary>
    /// A change that would leave the taxonomy invalid, with the code that tells which rule it broke.
    /// </summary>
    public class InvalidDocumentTaxonomyException : Exception
    {
        public InvalidDocumentTaxonomyException(string errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    /// <summary>
    /// The codes of the taxonomy rules.
    /// </summary>
    public static class ErrorCodes
    {
        public const string DocTaxonomy_CannotDeleteAssignedGroup = nameof(DocTaxonomy_CannotDeleteAssignedGroup);
    }
}
