/*
 * Lists the four defect properties given to the patch base class as allowed; the empty constructor
 * registers no value rules, so the values written to them are not checked here.
 */
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class PatchDefectValidator : AbstractPatchValidator<DefectDto>
    {
        public PatchDefectValidator()
        { }

        protected override IEnumerable<Expression<Func<DefectDto, object>>> GetAllowedProperties()
        {
            yield return d => d.Status;
            yield return d => d.Priority;
            yield return d => d.Link;
            yield return d => d.LinkLabel;
        }
    }
}
