using System;

namespace UiPath.Studio.ObjectBrowser.Models
{
    /// <summary>
    /// Whether an object can hold a content kind (as its parent), and why not.
    /// </summary>
    [Serializable]
    public class ParentValidationResult
    {
        public bool IsValid { get; set; }

        /// <summary>Shown to the user when the parent is not valid.</summary>
        public string ErrorMessage { get; set; }
    }
}
