/*
 * Tenant-scoped, fully audited entity mapped to the AutoScalingProfiles table. It holds one
 * machine's scaling settings: minimum machines available, idle timeout, allocation factor, profile
 * type and an optional time window. A static comparer compares profiles by these settings rather
 * than by Id or audit fields, so it can match equivalent profiles across separate loads.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Machine
{
    [Table("AutoScalingProfiles")]
    public class UiAutoScalingProfile : FullAuditedEntity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }
        public virtual UiMachine Machine { get; set; }
        [ForeignKey(nameof(Machine))]
        public long MachineId { get; set; }
        public int? MinMachinesAvailable { get; set; }
        public int? IdleTimeoutMinutes { get; set; }
        public decimal? AllocationScaleFactor { get; set; }
        public AutoScalingProfile Type { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// One shared instance, created once. Pass it to LINQ set operations or hashed collections
        /// to compare profiles by their settings.
        /// </summary>
        public static IEqualityComparer<UiAutoScalingProfile> UiAutoScalingProfileComparer { get; } =
            new UiAutoScalingProfileEqualityComparer();

        private sealed class UiAutoScalingProfileEqualityComparer : IEqualityComparer<UiAutoScalingProfile>
        {
            /// <summary>
            /// Reference-equal inputs, including two nulls, count as equal. A single null makes the
            /// pair unequal.
            /// </summary>
            public bool Equals(UiAutoScalingProfile x, UiAutoScalingProfile y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (x is null)
                {
                    return false;
                }

                if (y is null)
                {
                    return false;
                }

                // Id and all audit fields are left out. Two rows with different Ids but identical
                // settings therefore compare equal.
                return x.MachineId == y.MachineId 
                       && x.TenantId == y.TenantId 
                       && x.Type == y.Type 
                       && x.StartTime == y.StartTime 
                       && x.EndTime == y.EndTime 
                       && x.AllocationScaleFactor == y.AllocationScaleFactor 
                       && x.MinMachinesAvailable == y.MinMachinesAvailable 
                       && x.IdleTimeoutMinutes == y.IdleTimeoutMinutes;
            }

            /// <summary>
            /// Hashes only five of the eight compared fields. Equal profiles still hash the same,
            /// but profiles that differ only in timeout, minimum or scale factor collide. For
            /// example, two profiles with IdleTimeoutMinutes 10 and 20 share a hash yet are not
            /// equal.
            /// </summary>
            public int GetHashCode(UiAutoScalingProfile obj) 
                => HashCode.Combine(obj.MachineId, obj.TenantId, obj.Type, obj.StartTime, obj.EndTime);
        }
    }
}
