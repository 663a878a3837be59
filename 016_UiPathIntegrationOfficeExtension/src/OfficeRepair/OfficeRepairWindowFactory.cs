/*
 * Creates an OfficeRepairWindow from the given app infos, lookup and log writer, and returns it
 * through IOfficeRepairWindow so callers need not reference the WPF type.
 */
using System.Collections.Generic;
using UiPath.Integration.OfficeExtensions.Utils;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{
    internal class OfficeRepairWindowFactory : IOfficeRepairWindowFactory
    {
        public IOfficeRepairWindow Create(IList<OfficeAppInfo> officeAppInfos, IOfficeAppLookup officeAppLookup, ILogWriter logWriter)
            => new OfficeRepairWindow(officeAppInfos, officeAppLookup, logWriter);
    }
}
