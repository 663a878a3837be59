/*
 * PowerPoint variant of TwoStepInteropRepair: it supplies the interface GUID whose TypeLib subkey
 * names the registered type library and version, and the OLB file name expected beside the
 * executable.
 */
using UiPath.Integration.OfficeExtensions.Utils;
namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    internal class PowerPointInteropRepair : TwoStepInteropRepair
    {
        public PowerPointInteropRepair(
            OfficeAppInfo officeInfo,
            IConsoleLogger consoleLogger,
            IRegistry registry,
            IEnvironmentBitnessService environmentBitnessService) :
            base(officeInfo, consoleLogger, registry, environmentBitnessService)
        {
        }

        internal override string InterfaceGuidKey => "{91493442-5A91-11CF-8700-00AA0060263B}";
        internal override string OlbName => "MSPPT.OLB";
    }
}
