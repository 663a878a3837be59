/*
 * Builds the repair window from a list of application infos, with the lookup and log writer it
 * receives.
 */
using System.Collections.Generic;
using UiPath.Integration.OfficeExtensions.Utils;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{
    internal interface IOfficeRepairWindowFactory
    {
        IOfficeRepairWindow Create(IList<OfficeAppInfo> officeAppInfos, IOfficeAppLookup officeAppLookup, ILogWriter logWriter);
    }
}
