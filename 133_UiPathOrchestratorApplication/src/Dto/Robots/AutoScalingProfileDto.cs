/*
 * Auto-scaling profile settings with range checks: counts must be non-negative, and the allocation
 * scale factor must lie between 0 and 1, so 0.5 passes and 1.2 fails.
 */
using Abp.Application.Services.Dto;
using System;
using System.ComponentModel.DataAnnotations;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Robots
{
    [ToPascalCase]
    public class AutoScalingProfileDto : EntityDto<long>
    {
        /// <summary>
        /// Null values pass Range validation, so each limit applies only when a value is given.
        /// </summary>
        [Range(0, int.MaxValue)]
        public int? MinMachinesAvailable { get; set; }

        [Range(0, int.MaxValue)]
        public int? IdleTimeoutMinutes { get; set; }

        [Range(0, 1)]
        public decimal? AllocationScaleFactor { get; set; }

        public AutoScalingProfile Type { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }
    }
}
