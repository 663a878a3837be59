using System;
using System.Collections.Generic;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using Moq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Toggle;
using UiPath.Studio.Plugin.Workflow.Contracts.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Testing.Services;
using UiPath.Studio.Plugin.Workflow.Testing.Utilities;
using UiPath.Studio.Plugin.Workflow.Testing.Validation;
using Xunit;

namespace Enterprise.Tests.P246
{
    public class TestingServicesTests
    {
        [Fact]
        public void The_assertion_toggles_filter_their_entries_and_raise_one_change_until_disposed()
        {
            var service = new QAToggleService();
            var toggles = service.Get().ToList();
            var senders = new List<object>();
            service.ShowChanged += (s, e) => senders.Add(s);

            var pass = toggles.Single(t => t.Tag == "AssertPass");
            var fail = toggles.Single(t => t.Tag == "AssertFail");
            Assert.Equal("Passed verifications", pass.ToolTip);
            var entries = new[] { Entry("AssertPass"), Entry("AssertFail"), Entry("AssertPass"), Entry(null) };
            pass.UpdateCount(entries);
            fail.UpdateCount(entries);
            Assert.Equal(2, pass.Count);
            Assert.Equal(1, fail.Count);
            Assert.False(pass.IsValid(entries[1]));

            pass.Show = false;
            Assert.Equal(new object[] { service }, senders);

            service.Dispose();
            fail.Show = false;
            Assert.Single(senders);
        }

        private static ILogEntryViewModel Entry(string tag) => Mock.Of<ILogEntryViewModel>(e => e.Tag == tag);

        [Fact]
        public void Ignored_test_cases_skip_validation_and_other_items_always_need_it()
        {
            var filter = new TestCaseValidationFilterService();

            Assert.False(filter.NeedsValidation(Mock.Of<ITestCaseFileProjectItem>(t => t.IsIgnored)));
            Assert.True(filter.NeedsValidation(Mock.Of<ITestCaseFileProjectItem>(t => !t.IsIgnored)));
            Assert.True(filter.NeedsValidation(Mock.Of<IProjectItem>()));
        }

        private const string CodedTestCase = @"using System;
// A coded test case.
public class CheckTotals
{
    [TestCase(Order = 1)]
    public void Execute()
    {
    }

    [Workflow, Obsolete]
    public void Other()
    {
    }
}
";

        [Fact]
        public void A_coded_test_case_becomes_a_workflow_and_back_keeping_the_rest_of_the_file()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile("/p/CheckTotals.cs", new MockFileData(CodedTestCase));

            CodedWorkflowUtilities.ConvertToWorkflow("/p/CheckTotals.cs", fileSystem);
            var converted = fileSystem.File.ReadAllText("/p/CheckTotals.cs");
            Assert.Equal(CodedTestCase.Replace("[TestCase(Order = 1)]", "[Workflow]"), converted);

            CodedWorkflowUtilities.ConvertToTestCase("/p/CheckTotals.cs", fileSystem);
            Assert.Contains("[TestCase]\n    public void Execute()", fileSystem.File.ReadAllText("/p/CheckTotals.cs").Replace("\r\n", "\n"));
        }

        [Fact]
        public void A_file_without_a_public_class_is_left_unwritten()
        {
            var fileSystem = new MockFileSystem();
            var text = CodedTestCase.Replace("public class", "internal class");
            fileSystem.AddFile("/p/A.cs", new MockFileData(text));

            CodedWorkflowUtilities.ConvertToWorkflow("/p/A.cs", fileSystem);

            Assert.Equal(text, fileSystem.File.ReadAllText("/p/A.cs"));
        }
    }
}
