/*
 * Runs the Office repair as an executor. It gathers detection results for all Office apps and
 * hands them, with the lookup and the log writer, to a repair window built by the factory. It then
 * shows that window modally, and the response text reports whether the dialog ended accepted.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Integration.OfficeExtensions.Utils;
namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{
    internal class OfficeRepairExecutor : IOfficeRepairExecutor, IExecutor
    {
        public const string ResponseDone = "Repair done";
        public const string ResponseCancelled = "Repair cancelled";

        private readonly IOfficeAppLookup _officeAppLookup;
        private readonly IOfficeRepairWindowFactory _officeRepairWindowFactory;
        private readonly ILogWriter _logWriter;

        internal OfficeRepairExecutor(IOfficeAppLookup officeAppLookup, IOfficeRepairWindowFactory officeRepairWindowFactory, ILogWriter logWriter)
        {
            _officeAppLookup = officeAppLookup;
            _officeRepairWindowFactory = officeRepairWindowFactory;
            _logWriter = logWriter;
        }

        public ExecutionResponse Execute(Dictionary<string, string> executionParams)
        {
            var officeInfo = _officeAppLookup.GetInfoForOfficeApplications();
            // officeInfo?.ToList() passes null to the factory when the lookup returned null.
            var repairWindow = _officeRepairWindowFactory.Create(officeInfo?.ToList(), _officeAppLookup, _logWriter);
            var result = repairWindow.ShowDialog();

            // ShowDialog's result counts as done only when it is exactly true; false and null both
            // give the cancelled response.
            if (result == true)
            {
                return new ExecutionResponse
                {
                    Text = ResponseDone,
                    Icon = "Information"
                };
            }

            return new ExecutionResponse
            {
                Text = ResponseCancelled,
                Icon = "Information",
            };
        }
    }
}
