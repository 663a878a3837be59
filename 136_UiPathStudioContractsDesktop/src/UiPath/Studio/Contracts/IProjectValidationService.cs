using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>A document open in the studio.</summary>
    public interface IDocument : IValidable
    {
        /// <summary>The document's id, the same while it stays open.</summary>
        string DocumentId { get; }

        string FilePath { get; set; }

        /// <summary>The name the document is shown under.</summary>
        string DisplayName { get; }

        /// <summary>Raised when the document's state (modified, read-only) changes.</summary>
        event System.EventHandler StateChanged;

        /// <summary>Makes the document read-only or editable again; false when it cannot be.</summary>
        bool TrySetReadOnly(bool isReadOnly);

        bool IsReadOnly { get; set; }

        /// <summary>Whether the document's read-only state may be changed (false when it is kept read-only).</summary>
        bool CanChangeReadOnlyState { get; }

        /// <summary>Makes the document read-only for good: its read-only state can no longer be changed.</summary>
        void MakePermanentlyReadOnly();

        /// <summary>True while the document has changes that are not saved.</summary>
        bool IsDirty { get; }
    }

    /// <summary>Something whose items can be queued for the next validation pass.</summary>
    public interface IValidable
    {
        /// <summary>The validator of the item; null when the item is not validated.</summary>
        IValidator GetValidator();
    }

    /// <summary>Validates one item.</summary>
    public interface IValidator
    {
        bool CanValidate(ValidationSettings validationSettings);

        Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken);
    }

    /// <summary>When the errors panel is brought forward after a validation that logs its errors.</summary>
    public enum FocusErrors
    {
        None,
        Always,
        IfSucceeded,

        /// <summary>Shown when the validation found errors.</summary>
        Errors,

        /// <summary>Shown when the validation found errors in the designer that is active.</summary>
        ErrorsIfInActiveDesigner
    }

    /// <summary>How a validation pass runs.</summary>
    public class ValidationSettings
    {
        /// <summary>Whether each error is written to the output log.</summary>
        public bool LogErrors { get; set; }

        public FocusErrors FocusErrors { get; set; }

        /// <summary>Whether the project tree is refreshed before and after the pass.</summary>
        public bool RefreshProjectItems { get; set; }

        /// <summary>Whether ignored items are validated too.</summary>
        public bool ValidateAllItems { get; set; }

        public bool IsCancellable { get; set; } = true;

        /// <summary>Whether the full (compiling) validation runs, not only the quick one.</summary>
        public bool IsHeavyValidation { get; set; }

        /// <summary>Whether only the file's structure (that it loads) is checked.</summary>
        public bool ValidateOnlyFileStructure { get; set; }
    }

    /// <summary>An error found in a file.</summary>
    public class ErrorSource
    {
        public ErrorSource(string description, string file = null)
        {
            Description = description;
            File = file;
        }

        /// <summary>An error of a rule (its code) in a category, found in the file when one is given.</summary>
        public ErrorSource(string description, string code, string category, string file = null)
            : this(description, file)
        {
            Code = code;
            Category = category;
        }

        public string Description { get; }

        public string File { get; }

        /// <summary>How severe the error is; a workflow validation warning stays a warning.</summary>
        public System.Diagnostics.TraceLevel Level { get; set; } = System.Diagnostics.TraceLevel.Error;

        /// <summary>The compiler's or analyzer's code of the error.</summary>
        public string Code { get; set; }

        /// <summary>The kind of check that found the error; null for the validation's own errors.</summary>
        public string Category { get; set; }

        /// <summary>Where the error is: the activity, the file and the text shown for it.</summary>
        public IGenericErrorDetails ErrorDetails { get; set; }
    }

    public enum ValidationOperationStatus
    {
        /// <summary>Every item was validated; the errors found are in the result.</summary>
        Succeeded,
        Failed,
        Canceled,

        /// <summary>The project itself could not be validated (it does not load).</summary>
        InvalidProject,

        /// <summary>What was given to validate could not be validated (such as documents of no project).</summary>
        InvalidArguments,

        /// <summary>Every item was validated; only warnings were found.</summary>
        Warning,

        /// <summary>The workflows' expression trees could not be generated (the user was already told why).</summary>
        FailedGeneratingExpressionTrees,

        // The names other callers give the same outcomes.
        Completed = Succeeded,
        Success = Succeeded,
        Error = Failed,
        Cancelled = Canceled
    }

    /// <summary>The outcome of a validation pass.</summary>
    public class ValidationOperationResult
    {
        public static ValidationOperationResult Valid { get; } = new ValidationOperationResult(ValidationOperationStatus.Succeeded, null);

        public ValidationOperationResult(ValidationOperationStatus validationOperationStatus, IEnumerable<ErrorSource> errors)
        {
            ValidationOperationStatus = validationOperationStatus;
            Errors = (errors ?? Enumerable.Empty<ErrorSource>()).ToList();
        }

        public ValidationOperationStatus ValidationOperationStatus { get; }

        public IReadOnlyCollection<ErrorSource> Errors { get; }

        /// <summary>The errors' descriptions, one a line (empty when there is none).</summary>
        public string ValidationMessage => string.Join(Environment.NewLine, Errors.Select(e => e.Description));

        /// <summary>Whether the whole project was validated, not only some of its items.</summary>
        public bool IsProjectValidated { get; set; }
    }

    /// <summary>The outcome of validating an item; several results are appended into one, from parallel workers.</summary>
    public class ItemValidationResult
    {
        private readonly object _lock = new object();

        public ItemValidationResult(bool canBeValidated, string validationErrorMessage = null, bool canceled = false)
        {
            IsValid = canBeValidated;
            ValidationErrorMessage = validationErrorMessage;
            Canceled = canceled;
        }

        public bool IsValid { get; set; }

        public string ValidationErrorMessage { get; set; }

        public bool Canceled { get; set; }

        public ConcurrentBag<ErrorSource> Errors { get; set; } = new ConcurrentBag<ErrorSource>();

        /// <summary>Valid only while every appended result is; canceled once one is; the errors and messages add up.</summary>
        public void AppendResult(ItemValidationResult other)
        {
            if (other == null)
                return;
            lock (_lock)
            {
                IsValid &= other.IsValid;
                Canceled |= other.Canceled;
                if (!string.IsNullOrEmpty(other.ValidationErrorMessage))
                    ValidationErrorMessage = string.IsNullOrEmpty(ValidationErrorMessage)
                        ? other.ValidationErrorMessage
                        : ValidationErrorMessage + Environment.NewLine + other.ValidationErrorMessage;
                foreach (var error in other.Errors ?? Enumerable.Empty<ErrorSource>())
                    Errors.Add(error);
            }
        }

        /// <summary>A valid result without errors.</summary>
        public static ItemValidationResult CreateValidResult() => new ItemValidationResult(true);

        /// <summary>An invalid result with the errors.</summary>
        public static ItemValidationResult CreateResult(IEnumerable<ErrorSource> errors)
            => new ItemValidationResult(false) { Errors = new ConcurrentBag<ErrorSource>(errors ?? Enumerable.Empty<ErrorSource>()) };

        /// <summary>The pass's result with this result's errors and the given ones.</summary>
        public ValidationOperationResult AsValidationOperationResult(IEnumerable<ErrorSource> additionalErrors)
            => new ValidationOperationResult(Canceled ? ValidationOperationStatus.Canceled : ValidationOperationStatus.Succeeded,
                (Errors ?? Enumerable.Empty<ErrorSource>()).Concat(additionalErrors ?? Enumerable.Empty<ErrorSource>()));
    }

    public static class ProjectValidationServiceExtensions
    {
        /// <summary>Validates the document while the host shows its progress (here: the validation alone).</summary>
        public static Task<ValidationOperationResult> ValidateDocumentWithLoadingFormAsync(this IProjectValidationService service, IDocument document, ValidationSettings validationSettings)
            => service.ValidateDocumentAsync(document, validationSettings);

        /// <summary>Validates the project while the host shows its progress (here: the validation alone).</summary>
        public static Task<(ValidationOperationResult, IEnumerable<IProjectItem>)> ValidateProjectWithLoadingFormAsync(this IProjectValidationService service, ValidationSettings validationSettings)
            => service.ValidateProjectAsync(validationSettings);
    }

    /// <summary>
    /// Validates open documents and the whole project.
    /// </summary>
    public interface IProjectValidationService
    {
        Task<ValidationOperationResult> ValidateDocumentAsync(IDocument document, ValidationSettings validationSettings);

        Task<ValidationOperationResult> ValidateDocumentsAsync(IEnumerable<IDocument> documents, ValidationSettings validationSettings);

        /// <summary>The result, with the project items that failed.</summary>
        Task<(ValidationOperationResult, IEnumerable<IProjectItem>)> ValidateProjectAsync(ValidationSettings validationSettings);

        void AddItemsToValidate(IValidable validable);

        /// <summary>Raised after each validation of the whole project, with its result.</summary>
        event UiPath.Shared.AsyncEventHandler<ValidationOperationResult> ValidationCompleted;
    }
}
