/*
 * Exposes a static entry point that hands an error message to ErrorMatchHelper and returns its
 * result unchanged.
 */
using System.Activities.Presentation.Validation;
using System.Security.Cryptography;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    public class ErrorMessageHelper
    {
        public static string GetEnhancedErrorMessage(string input)
        {
            return ErrorMatchHelper.GetEnhancedErrorMessage(input);
        }
    }
}
