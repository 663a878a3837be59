/*
 * Maps the RobotLicenses table, one row per robot, recording which robot type license the robot
 * holds and when, for a single tenant.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using UiPath.Core.Enums;
using UiPath.Core.Model.MultiTenancy;

namespace UiPath.Core.Model.License
{
    [Table("RobotLicenses")]
    public class UiRobotLicense : IMustHaveTenant
    {
        /// <summary>
        /// RobotId is both the key and the foreign key, so each robot has at most one row.
        /// </summary>
        [Key]
        public long RobotId { get; set; }

        public RobotType RobotType { get; set; }

        public DateTime Timestamp { get; set; }
        
        [ForeignKey("RobotId")]
        public virtual UiRobot Robot { get; set; }
        
        public int TenantId { get; set; }

        [ForeignKey("TenantId")]
        public virtual UiTenant Tenant { get; set; }
    }
}
