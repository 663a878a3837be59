using System;
using UiPath.TestManager.Provisioner.Cli.LocalizationResources;

namespace UiPath.TestManager.Provisioner.Cli
{
    /// <summary>
    /// A failure with one of the tool's error codes; the code is the exit code of the command and
    /// the message is the code's text in the current UI language.
    /// </summary>
    public class ErrorCodeException : Exception
    {
        public ErrorCodeException(ErrorCodes errorCode, Exception innerException = null)
            : base(Errors.ResourceManager.GetString(errorCode.ToString()) ?? errorCode.ToString(), innerException)
        {
            ErrorCode = errorCode;
        }

        public ErrorCodes ErrorCode { get; }

        /// <summary>
        /// Writes the code and its text (and the inner exception's message, if any) to the error
        /// output and returns the code as the exit code.
        /// </summary>
        public int WriteOutputAndReturn()
        {
            Console.Error.WriteLine($"Error {(int)ErrorCode} ({ErrorCode}): {Message}");
            if (InnerException != null)
            {
                Console.Error.WriteLine(InnerException.Message);
            }

            return (int)ErrorCode;
        }
    }
}
