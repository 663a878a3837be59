/*
 * FluentValidation rules for an insights request: the report type must be known, and the request
 * options must carry a test-executions filter that sets at least one criterion. Nested
 * DependentRules run each inner rule only when the outer one passed.
 */
using FluentValidation;
using System;
using System.Linq;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.Reporting.Validators
{
    public class InsightsRequestValidator : AbstractValidator<InsightsRequestModel>
    {
        public InsightsRequestValidator()
        {
            // Enum.IsDefined rejects an integer cast to InsightsReportType that matches none of
            // its members.
            RuleFor(x => x)
                .NotNull()
                .Must(x => Enum.IsDefined(typeof(InsightsReportType), x.ReportType))
                .WithMessage(ErrorCodes.Validations_InvalidRequest);

            RuleFor(x => x.RequestOptions)
                .NotNull()
                .WithMessage(ErrorCodes.Validations_InvalidRequest)
                .DependentRules(() =>
                {
                    // Runs only after RequestOptions is known to be non-null, so
                    // x.TestExecutionsFilter cannot dereference null.
                    RuleFor(x => x.RequestOptions)
                        .Must(x => x.TestExecutionsFilter != null)
                        .WithMessage(ErrorCodes.Validations_InvalidRequest)
                        .DependentRules(() =>
                        {
                            // Example: a filter with an empty TestExecutionIds list and all other
                            // fields null fails, while a single id or any one non-null field
                            // passes.
                            RuleFor(x => x.RequestOptions.TestExecutionsFilter)
                                .Must(x => x.TestExecutionIds?.Any() == true || x.ExecutionStatus != null || x.ExecutionType != null || x.ExecutionFinishedInterval != null)
                                .WithMessage(ErrorCodes.Validations_InvalidRequest);
                        });
                });
        }
    }
}
