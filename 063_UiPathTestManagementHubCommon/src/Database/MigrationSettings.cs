/*
 * Settings given to migrations; the tenant key may be null.
 */
using System;

namespace UiPath.TestManagementHub.Common.Database
{
    public class MigrationSettings
    {
        public Guid? DefaultTenantKey { get; set; }
    }
}
