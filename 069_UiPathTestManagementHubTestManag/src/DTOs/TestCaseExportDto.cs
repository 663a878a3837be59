/*
 * Flattened test case shape for export. Labels, custom field values, requirements and user names
 * are all carried as strings, with no JSON attributes.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseExportDto : BaseDto
    {
        /// <summary>
        /// Starts the custom field and requirement lists empty so callers can add to them right
        /// away. ObjectLabels is not initialised and stays null until it is set.
        /// </summary>
        public TestCaseExportDto()
        {
            CustomeFieldValues = new List<string>();
            Requirements = new List<string>();
        }

        public Guid ProjectId { get; set; }

        public string ObjKey { get; set; }

        public virtual Guid? AutomationId { get; set; }

        public virtual ICollection<string> ObjectLabels { get; set; }

        public virtual ICollection<string> CustomeFieldValues { get; set; }

        public virtual ICollection<string> Requirements { get; set; }

        public virtual string CreatedByUsername { get; set; }

        public virtual string UpdatedByUsername { get; set; }
    }
}
