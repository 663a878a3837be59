using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;
using UiPath.Studio.Plugin.Workflow.Validation;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The plug-in's workflow document: its designer's id while loaded, its read-only state, its validation as a project file.</summary>
    public class C_WorkflowDocumentTests
    {
        [Fact]
        public async Task A_workflow_document_is_validated_as_the_project_file_it_stands_for_wherever_it_was_moved()
        {
            var settings = new ValidationSettings();
            var result = new ItemValidationResult(true);
            var files = new Mock<IProjectFileValidatorService>();
            files.Setup(f => f.Validate(Path.Combine("p", "Moved.xaml"), settings, It.IsAny<CancellationToken>())).ReturnsAsync(result);
            var document = new WorkflowDocument(Path.Combine("p", "Main.xaml"), files.Object);
            var validator = document.GetValidator();

            document.FilePath = Path.Combine("p", "Moved.xaml");

            Assert.True(validator.CanValidate(settings));
            Assert.Same(result, await validator.Validate(settings, CancellationToken.None));
            Assert.Equal("Moved.xaml", document.DisplayName);
        }

        [Fact]
        public void The_document_carries_its_designers_id_from_its_load_until_it_is_let_go()
        {
            var document = new WorkflowDocument("Main.xaml", null);
            var seen = new List<string>();
            document.Loaded += (s, e) => seen.Add("loaded " + document.WorkflowId);
            document.Unloading += (s, e) => seen.Add("unloading " + document.WorkflowId);

            document.Load("designer-1");
            document.Unload();

            Assert.Equal(new[] { "loaded designer-1", "unloading designer-1" }, seen);
            Assert.Null(document.WorkflowId);
        }

        [Fact]
        public void Making_the_document_read_only_reports_a_state_change_only_when_the_state_changes()
        {
            var document = new WorkflowDocument("Main.xaml", null);
            var changes = 0;
            document.StateChanged += (s, e) => changes++;

            Assert.True(document.TrySetReadOnly(true));
            Assert.True(document.TrySetReadOnly(true));

            Assert.True(document.IsReadOnly);
            Assert.Equal(1, changes);
        }

        [Fact]
        public async Task A_file_fixed_since_its_last_validation_leaves_no_old_errors_in_the_list()
        {
            var listed = new List<ErrorSource>();
            var errors = new Mock<IErrorsService>();
            errors.Setup(e => e.AddError(It.IsAny<ErrorSource>())).Callback<ErrorSource>(listed.Add);
            errors.Setup(e => e.RemoveErrors(It.IsAny<string>())).Returns<string>(path => Task.FromResult(listed.RemoveAll(e => e.File == path)));
            var validator = new Mock<IWorkflowFileValidator>();
            validator.SetupSequence(v => v.Validate(It.IsAny<CancellationToken>()))
                .ReturnsAsync((false, new[] { new ErrorSource("Missing activity", "Main.xaml") }))
                .ReturnsAsync((true, new ErrorSource[0]));
            var service = new WorkflowFileValidatorService(() => errors.Object, (path, settings) => validator.Object, null, new Mock<IValidationCacheService>().Object);

            Assert.False((await service.ValidateFileAsync("Main.xaml", new ValidationSettings(), CancellationToken.None)).IsValid);
            Assert.Single(listed);

            Assert.True((await service.ValidateFileAsync("Main.xaml", new ValidationSettings(), CancellationToken.None)).IsValid);
            Assert.Empty(listed);
        }
    }
}
