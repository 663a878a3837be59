/*
 * Requires CorrelationId and ObjectId on a CreateAttachment to be present.
 */
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Common.Validators;

using FluentValidation;


namespace UiPath.TestManagementHub.Attachment.Validators
{
    public class CreateAttachmentValidator : AbstractValidator<CreateAttachment>
    {
        public CreateAttachmentValidator()
        {
            // NotEmpty rejects null and the type's empty or default value. Both rules report the
            // same error code, so the reported property name tells the two failures apart.
            RuleFor(x => x.CorrelationId).NotEmpty().WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);
            RuleFor(x => x.ObjectId).NotEmpty().WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);
        }
    }
}
