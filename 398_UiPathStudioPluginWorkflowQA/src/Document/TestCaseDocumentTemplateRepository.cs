/*
 * Builds the document templates offered for test automation: new Visual Basic and C# test cases,
 * hidden test-case-from-workflow templates for each language, and a mock file template. Each
 * template property creates a fresh instance on every read, using the injected factory's
 * identifiers and localized strings. Two iterators pair templates with an expression language for
 * callers. FromTemplateId maps a stored template id back to a template object.
 */
using System;
using System.Collections.Generic;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.QA.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.QA.Mocking;
using UiPath.Studio.Plugin.Workflow.Shared.Document;

namespace UiPath.Studio.Plugin.Workflow.QA.Document
{
    internal class TestCaseDocumentTemplateRepository
    {
        private readonly TestCaseDocumentFactory _documentFactory;
        private const string NewTestCaseIcon = "TestCasePublishableIcon";
        /// <summary>
        /// Each id must stay distinct from the others, since FromTemplateId switches on exact
        /// string equality.
        /// </summary>
        internal const string NewTestCaseTemplateId = "{B72109E1-CCF5-4C0F-9B5A-EA53A7B11785}";
        internal const string NewCSharpTestCaseTemplateId = "{B72109E1-CCF5-4C0F-9B5A-EA53A7B11786}";
        internal const string TestCaseFromWorkflowId = "{A65B17E7-3F06-48FE-898D-12AA28585874}";
        internal const string CSharpTestCaseFromWorkflowId = "{A65B17E7-3F06-48FE-898D-12AA28585875}";
        internal const string MockFileTemplateId = "{A65B17E7-3F06-48FE-898D-12AA28585897}";

        public TestCaseDocumentTemplateRepository(TestCaseDocumentFactory documentFactory)
        {
            this._documentFactory = documentFactory;
        }

        private PromptableWorkflowTemplate NewTestCaseTemplate
            => new PromptableTestCaseTemplate(NewTestCaseTemplateId, this._documentFactory.Id, NewTestCaseIcon,
                strings.NewTestCaseTemplate_Name, strings.NewTestCaseTemplate_Description,
                strings.NewTestCaseTemplate_NewTemplateTitle, true);

        /// <summary>
        /// Differs from NewTestCaseTemplate only by its id; the name, description, title and icon
        /// are shared, so the language comes only from how the id is paired in
        /// TestAutomationTemplateIds.
        /// </summary>
        private PromptableWorkflowTemplate NewCSharpTestCaseTemplate
            => new PromptableTestCaseTemplate(NewCSharpTestCaseTemplateId, this._documentFactory.Id, NewTestCaseIcon,
                strings.NewTestCaseTemplate_Name, strings.NewTestCaseTemplate_Description,
                strings.NewTestCaseTemplate_NewTemplateTitle, true);

        /// <summary>
        /// Hidden variant whose localized strings are reused unchanged by the C# counterpart below,
        /// which differs only by its id.
        /// </summary>
        private PromptableWorkflowTemplate TestCaseFromWorkflowTemplate
            => new HiddenPromptableTestCaseTemplate(TestCaseFromWorkflowId, this._documentFactory.FactoryId, NewTestCaseIcon,
                strings.TestCaseFromWorkflowTemplate_Title, strings.TestCaseFromWorkflowTemplate_Description,
                strings.TestCaseFromWorkflowTemplate_NewTemplateTitle, false);

        private PromptableWorkflowTemplate CSharpTestCaseFromWorkflowTemplate
            => new HiddenPromptableTestCaseTemplate(CSharpTestCaseFromWorkflowId, this._documentFactory.FactoryId, NewTestCaseIcon,
                strings.TestCaseFromWorkflowTemplate_Title, strings.TestCaseFromWorkflowTemplate_Description,
                strings.TestCaseFromWorkflowTemplate_NewTemplateTitle, false);
        
        /// <summary>
        /// The mock file template takes only an id, the factory id and a flag, with no localized
        /// strings or icon.
        /// </summary>
        private PromptableWorkflowTemplate NewMockFileTemplate
            => new MockFileTemplate(MockFileTemplateId, this._documentFactory.FactoryId, true);

        /// <summary>
        /// This is a lazy iterator: templates are created only as the sequence is enumerated, and
        /// created again on every enumeration.
        /// </summary>
        public IEnumerable<(ExpressionLanguage language, TemplateReference template)> TestAutomationTemplateIds
        {
            get
            {
                yield return (ExpressionLanguage.VisualBasic, this.NewTestCaseTemplate.ToReference()); 
                yield return (ExpressionLanguage.CSharp, this.NewCSharpTestCaseTemplate.ToReference()); 
            }
        }

        public IEnumerable<(ExpressionLanguage language, TemplateReference template)> GenerallySupportedTemplateIds
        {
            get
            {
                yield return (ExpressionLanguage.VisualBasic, this.TestCaseFromWorkflowTemplate.ToReference());
                // The same mock file template id is yielded for both languages, so it is listed
                // whichever expression language is in use.
                yield return (ExpressionLanguage.VisualBasic, this.NewMockFileTemplate.ToReference());

                yield return (ExpressionLanguage.CSharp, this.CSharpTestCaseFromWorkflowTemplate.ToReference());
                yield return (ExpressionLanguage.CSharp, this.NewMockFileTemplate.ToReference());
            }
        }

        /// <summary>
        /// Resolves a template id by exact, case-sensitive comparison with the constants. A null or
        /// unknown id falls to the default branch and throws NotSupportedException carrying the id.
        /// </summary>
        public IDocumentTemplate FromTemplateId(string id)
        {
            switch (id)
            {
                case NewTestCaseTemplateId:
                    return this.NewTestCaseTemplate;
                case NewCSharpTestCaseTemplateId:
                    return this.NewCSharpTestCaseTemplate;
                case TestCaseFromWorkflowId:
                    return TestCaseFromWorkflowTemplate;
                case CSharpTestCaseFromWorkflowId:
                    return CSharpTestCaseFromWorkflowTemplate;
                case MockFileTemplateId:
                    return NewMockFileTemplate;
                default:
                    throw new NotSupportedException(id);
            }
        }
    }
}
