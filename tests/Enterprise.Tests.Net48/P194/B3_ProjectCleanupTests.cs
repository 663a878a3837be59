using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The project cleanup starts from validation errors: only a type missing from the project's assemblies calls for it.</summary>
    public class B3_ProjectCleanupTests
    {
        [Fact]
        public void Only_errors_of_a_type_missing_from_the_references_call_for_a_cleanup()
        {
            var parser = new ValidationErrorsParser();
            var missingType = new ErrorSource("Main.xaml: error CS0012: The type 'Invoice' is defined in an assembly that is not referenced. You must add a reference to assembly 'Acme.Invoices, Version=1.0.0.0'.", "Main.xaml");
            var otherError = new ErrorSource("Main.xaml: error CS1002: ; expected", "Main.xaml");

            Assert.True(parser.HasMigrationErrors(new ValidationOperationResult(ValidationOperationStatus.Failed, new[] { otherError, missingType })));
            Assert.False(parser.HasMigrationErrors(new ValidationOperationResult(ValidationOperationStatus.Failed, new[] { otherError })));
            Assert.False(parser.HasMigrationErrors(ValidationOperationResult.Valid));
        }
    }
}
