using System.Linq;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A run error told to the user: its message, then where it happened (the workflow file and the activity), when known.
    /// </summary>
    public static class ErrorArgsExtensions
    {
        public static string ToFriendlyString(this ErrorArgs errorArgs)
        {
            if (errorArgs == null)
            {
                return string.Empty;
            }

            var location = string.Join(": ", new[] { errorArgs.WorkflowFile, errorArgs.ActivityDisplayName }.Where(s => !string.IsNullOrEmpty(s)));
            return string.IsNullOrEmpty(location) ? errorArgs.ErrorMessage : $"{errorArgs.ErrorMessage}{System.Environment.NewLine}{location}";
        }
    }
}
