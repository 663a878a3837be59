/*
 * Outlook variant of TwoStepInteropRepair: it supplies the interface GUID whose TypeLib subkey
 * names the registered type library and version, and the OLB file name expected beside the Outlook
 * executable.
 */
using UiPath.Integration.OfficeExtensions.Utils;
namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    internal class OutlookInteropRepair : TwoStepInteropRepair
    {
        internal override string InterfaceGuidKey => "{00063001-0000-0000-C000-000000000046}";
        internal override string OlbName => "MSOUTL.OLB";

        public OutlookInteropRepair(
            OfficeAppInfo officeInfo,
            IConsoleLogger consoleLogger,
            IRegistry registry,
            IEnvironmentBitnessService environmentBitnessService) :
            base(officeInfo, consoleLogger, registry, environmentBitnessService)
        {
        }
    }
}
