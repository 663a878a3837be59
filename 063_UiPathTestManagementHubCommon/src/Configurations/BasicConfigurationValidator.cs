/*
 * Validates BasicConfiguration with FluentValidation, requiring FrontendUrl to be a non-empty
 * absolute URI.
 */
using System;
using FluentValidation;

namespace UiPath.TestManagementHub.Common.Configurations;

public class BasicConfigurationValidator : Validators.ConfigurationValidator<BasicConfiguration>
{
    #region Constructors

    public BasicConfigurationValidator()
    {
        // Stop ends the rule chain at the first failure, so an empty FrontendUrl reports only the
        // empty message and never reaches the Uri.TryCreate check.
        CascadeMode = CascadeMode.Stop;

        RuleFor(configuration => configuration.FrontendUrl).NotEmpty()
                  .WithMessage(@"The FrontEndUrl of the application is empty. See BasicConfiguration.FrontEndUrl for more details.")
                  .Must(uri => Uri.TryCreate(uri, UriKind.Absolute, out _))
                  .WithMessage(@"The FrontEndUrl of the application does not match an uri pattern. See BasicConfiguration.FrontEndUrl for more details.");
    }
    #endregion
}
