/*
 * ABP tenant entity bound to UiUser; the constructors only pass tenancy name and display name on
 * to AbpTenant.
 */
using Abp.MultiTenancy;
using UiPath.Core.Model.Users;

namespace UiPath.Core.Model.MultiTenancy
{
    public class UiTenant : AbpTenant<UiUser>
    {
        public UiTenant() : base() { }

        public UiTenant(string tenancyName, string name)
            : base(tenancyName, name)
        {
        }
    }
}
