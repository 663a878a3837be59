/*
 * Flattened requirement for export, with labels, custom field values and the creator and updater
 * names as strings.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class RequirementExportDto : BaseDto
    {
        public RequirementExportDto()
        {
            // Only this list is preset, so callers can add values at once. ObjectLabels stays null
            // until it is assigned.
            CustomeFieldValues = new List<string>();
        }
        
        public Guid ProjectId { get; set; }

        public string ObjKey { get; set; }

        public virtual ICollection<string> ObjectLabels { get; set; }
        public virtual ICollection<string> CustomeFieldValues { get; set; }
        public virtual string CreatedByUsername { get; set; }
        public virtual string UpdatedByUsername { get; set; }
    }
}
