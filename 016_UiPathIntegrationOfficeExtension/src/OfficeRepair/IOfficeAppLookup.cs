/*
 * Looks up Office application info, either one application by type, optionally for a given
 * executable path, or all of them.
 */
using System.Collections.Generic;
using UiPath.Integration.OfficeExtensions.Utils;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{
    internal interface IOfficeAppLookup
    {
        OfficeAppInfo GetAppInfo(OfficeAppType appType, string exePath = null);
        IEnumerable<OfficeAppInfo> GetInfoForOfficeApplications();
    }
}
