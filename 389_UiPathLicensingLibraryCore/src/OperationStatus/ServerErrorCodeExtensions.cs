/*
 * Translates server error codes, parsed by name from error response bodies, into OperationStatus
 * values using a fixed table. Any code without an entry becomes UnknownServerErrorCode.
 */
using System.Collections.Generic;

namespace UiPath.Licensing.Library.Core.OperationStatus
{
    public static class ServerErrorCodeExtensions
    {
        /// <summary>
        /// Nine codes are mapped. Any ServerErrorCode member not listed here falls back to
        /// UnknownServerErrorCode in ToOperationStatus.
        /// </summary>
        private static readonly Dictionary<ServerErrorCode, OperationStatus>
            ServerErrorCodeToOperationStatusTable = new()
            {
                { ServerErrorCode.ERR100, Core.OperationStatus.OperationStatus.TooManyActivations },
                { ServerErrorCode.ERR101, Core.OperationStatus.OperationStatus.BeforeStartDate },
                { ServerErrorCode.ERR102, Core.OperationStatus.OperationStatus.AfterEndDate },
                { ServerErrorCode.ERR103, Core.OperationStatus.OperationStatus.LicenseNotFound },
                { ServerErrorCode.ERR106, Core.OperationStatus.OperationStatus.LicensingModelDataMissing },
                { ServerErrorCode.ERR110, Core.OperationStatus.OperationStatus.IncompatibleLicensingModelData },
                { ServerErrorCode.ERR300, Core.OperationStatus.OperationStatus.LicenseActivationNotFoundOnDeactivation },
                { ServerErrorCode.ERR501, Core.OperationStatus.OperationStatus.ServerServiceBusIssue },
                { ServerErrorCode.ERR502, Core.OperationStatus.OperationStatus.LicenseDataProcessingIssue }
            };

        /// <summary>
        /// HttpStatusInterpreter calls this after parsing the body. For example, ERR300 returns
        /// LicenseActivationNotFoundOnDeactivation.
        /// </summary>
        public static OperationStatus ToOperationStatus(this ServerErrorCode errorCode)
        {
            if (!ServerErrorCodeToOperationStatusTable.ContainsKey(errorCode))
            {
                return Core.OperationStatus.OperationStatus.UnknownServerErrorCode;
            }

            return ServerErrorCodeToOperationStatusTable[errorCode];
        }
    }
}
