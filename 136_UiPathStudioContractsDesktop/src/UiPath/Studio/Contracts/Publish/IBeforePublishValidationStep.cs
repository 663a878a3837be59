using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Publish
{
    /// <summary>
    /// A check that a plug-in runs before a project is published; the steps run in registration
    /// order and publishing stops at the first result that is not true.
    /// </summary>
    public interface IBeforePublishValidationStep
    {
        /// <summary>True when the step shows a window; such steps get a header.</summary>
        bool HasUI { get; }

        string DisplayName { get; }

        Task<IBeforePublishValidationResult> Execute(IBeforePublishValidationArgs args);
    }

    public interface IBeforePublishValidationArgs
    {
        /// <summary>The header of the step's window (which step of how many).</summary>
        string Header { get; }

        /// <summary>The files to be published, found when first asked for.</summary>
        Lazy<IReadOnlyCollection<string>> Files { get; }
    }

    public class BeforePublishValidationArgs : IBeforePublishValidationArgs
    {
        public string Header { get; set; }

        public Lazy<IReadOnlyCollection<string>> Files { get; set; }
    }

    public interface IBeforePublishValidationResult
    {
        /// <summary>True: passed; false: failed; null: cancelled by the user.</summary>
        bool? Result { get; }

        string Error { get; }

        string ErrorDetails { get; }
    }

    public class BeforePublishValidationResult : IBeforePublishValidationResult
    {
        public bool? Result { get; set; }

        public string Error { get; set; }

        public string ErrorDetails { get; set; }
    }
}
