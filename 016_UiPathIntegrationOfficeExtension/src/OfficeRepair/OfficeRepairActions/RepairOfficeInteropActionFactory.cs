/*
 * Picks the repair class for an app. Excel gets ExcelInteropRepair, while Outlook, PowerPoint and
 * Word share TwoStepInteropRepair with their own GUID and OLB name. Any other app type throws
 * ArgumentOutOfRangeException.
 */
using System;
using UiPath.Integration.OfficeExtensions.Utils;
namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    internal static class RepairOfficeInteropActionFactory
    {
        public static RepairOfficeInteropAction BuildFor(OfficeAppInfo officeInfo, IConsoleLogger logger)
        {
            // The registry and bitness services are created fresh on every call rather than passed
            // in, so callers of BuildFor cannot supply their own.
            var registry = new RegistryWrap();
            var environmentBitnessService = new EnvironmentBitnessService();

            switch (officeInfo.AppType)
            {
                case OfficeAppType.Excel:
                    return new ExcelInteropRepair(officeInfo, logger, registry, environmentBitnessService);
                case OfficeAppType.Outlook:
                    return new OutlookInteropRepair(officeInfo, logger, registry, environmentBitnessService);
                case OfficeAppType.PowerPoint:
                    return new PowerPointInteropRepair(officeInfo, logger, registry, environmentBitnessService);
                case OfficeAppType.Word:
                    return new WordInteropRepair(officeInfo, logger, registry, environmentBitnessService);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
