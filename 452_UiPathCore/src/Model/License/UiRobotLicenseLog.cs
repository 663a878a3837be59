/*
 * Maps RobotLicenseLogs. Each row has its own long id, so a robot can have many rows, and each row
 * records a robot type over a span from StartDate to EndDate for one tenant.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using UiPath.Core.Enums;
using UiPath.Core.Model.MultiTenancy;

namespace UiPath.Core.Model.License
{
    [Table("RobotLicenseLogs")]
    public class UiRobotLicenseLog : Entity<long> , IMustHaveTenant
    {
        public long RobotId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
        
        public RobotType RobotType { get; set; }
        
        [ForeignKey("RobotId")]
        public virtual UiRobot Robot { get; set; }
        
        public int TenantId { get; set; }

        [ForeignKey("TenantId")]
        public virtual UiTenant Tenant { get; set; }
    }
}
