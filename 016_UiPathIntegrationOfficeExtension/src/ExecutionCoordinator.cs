/*
 * Routes a parsed argument dictionary to one of two executors and returns that executor's response
 * unchanged. The Excel add-in check runs first, so when both the ExcelAddin and
 * RepairOfficeInterop keys are present, only the add-in executor runs.
 */
using System.Collections.Generic;
using UiPath.Integration.OfficeExtensions.ExcelAddin;
using UiPath.Integration.OfficeExtensions.OfficeRepair;
using UiPath.Integration.OfficeExtensions.Utils;

namespace UiPath.Integration.OfficeExtensions
{
    internal class ExecutionCoordinator
    {
        private readonly IExcelAddinExecutor _excelAddinExecutor;
        private readonly IOfficeRepairExecutor _officeRepairExecutor;

        public ExecutionCoordinator(IExcelAddinExecutor excelAddinExecutor, IOfficeRepairExecutor officeRepairExecutor)
        {
            _excelAddinExecutor = excelAddinExecutor;
            _officeRepairExecutor = officeRepairExecutor;
        }

        /// <summary>
        /// With neither key present, nothing is executed, and the thrown NotSupportedException
        /// propagates to the caller.
        /// </summary>
        public ExecutionResponse Execute(Dictionary<string, string> executionParams)
        {
            if (executionParams.IsExcelAddin())
            {
                return _excelAddinExecutor.Execute(executionParams);
            }

            if (executionParams.IsRepairTool())
            {
                return _officeRepairExecutor.Execute(executionParams);
            }

            throw new System.NotSupportedException(
                "Missing execution type please use -ExcelAddin or -RepairOfficeInterop]");
        }
    }
}
