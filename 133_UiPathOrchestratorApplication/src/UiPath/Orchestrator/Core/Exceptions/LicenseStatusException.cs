using System;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Orchestrator.Core.Exceptions
{
    /// <summary>
    /// Thrown when the license's status forbids an operation; carries that status.
    /// </summary>
    public class LicenseStatusException : Exception
    {
        public LicenseStatusException(OperationStatus operationStatus, string message = null)
            : base(message)
        {
            OperationStatus = operationStatus;
        }

        public OperationStatus OperationStatus { get; }
    }
}
