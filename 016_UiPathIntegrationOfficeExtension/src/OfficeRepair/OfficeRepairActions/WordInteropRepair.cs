/*
 * Word variant of TwoStepInteropRepair: it supplies the interface GUID whose TypeLib subkey names
 * the registered type library and version, and the OLB file name expected beside the executable.
 */
using UiPath.Integration.OfficeExtensions.Utils;
namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    internal class WordInteropRepair : TwoStepInteropRepair
    {
        internal override string InterfaceGuidKey => "{00020970-0000-0000-C000-000000000046}";
        internal override string OlbName => "MSWORD.OLB";

        public WordInteropRepair(OfficeAppInfo officeInfo,
            IConsoleLogger consoleLogger,
            IRegistry registry,
            IEnvironmentBitnessService environmentBitnessService) :
            base(officeInfo, consoleLogger, registry, environmentBitnessService)
        {
        }
    }
}
