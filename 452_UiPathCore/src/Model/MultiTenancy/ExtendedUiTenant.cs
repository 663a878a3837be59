/*
 * Tenant that is not mapped to a table, adding an optional last login time.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Core.Model.MultiTenancy
{
    [NotMapped]
    public class ExtendedUiTenant : UiTenant
    {
        public DateTime? LastLoginTime { get; set; }
    }
}
