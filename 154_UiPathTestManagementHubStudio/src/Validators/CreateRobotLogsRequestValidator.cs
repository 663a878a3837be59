/*
 * Checks that a robot log request has both a Level and a TimeStamp, and reports each missing one
 * with its own blank-field error code.
 */
using FluentValidation;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Studio.Validators;

public class CreateRobotLogsRequestValidator : AbstractValidator<CreateRobotLogsRequest>
{
    public CreateRobotLogsRequestValidator()
    {
        RuleFor(x => x.Level).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_Log_Level_Cannot_Be_Blank);
        RuleFor(x => x.TimeStamp).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_Timestamp_Cannot_Be_Blank);
    }
}
