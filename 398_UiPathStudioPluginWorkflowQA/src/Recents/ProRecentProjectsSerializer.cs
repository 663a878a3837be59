/*
 * Reads and writes recent-project entries so that test automation projects get their own icons and
 * project info, deferring to the development serializer for everything else. DeserializeInternal
 * handles stored entries that have no old project type and whose OutputType attribute names a test
 * project. TryDeserialize turns an open QA project model into document reference data. Both paths
 * pick their icon from the same four keys, split between VB and C# and between template and
 * non-template.
 */
using System;
using System.Xml.Linq;
using UiPath.Studio.App.Project;
using UiPath.Studio.Plugin.Workflow.Recents;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectTypes;
using UiPath.Studio.Contracts.Recents;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Plugin.Workflow.QA.Recents
{
    public class ProRecentProjectsSerializer : DevelopmentRecentProjectsSerializer
    {
        /// <summary>
        /// Icon keys for non-template test projects, passed to the base icon helpers together with
        /// the template keys below.
        /// </summary>
        internal const string TestProjectCSharpTemplateIcon = "TestAutomationCSharpIcon";
        internal const string TestProjectVBTemplateIcon = "TestAutomationVBIcon";

        internal const string TemplateTestCSharpIcon = "TemplateTestCSharpIcon";
        internal const string TemplateTestVBIcon = "TemplateTestVBIcon";

        public ProRecentProjectsSerializer(IProfile profile)
            : base(profile)
        {
        }

        protected override (ProjectInfo project, string imageKey) DeserializeInternal(
            XElement element,
            string oldProjectType,
            string projectLanguage)
        {
            // Entries that carry an old project type never take this path and go straight to the
            // base.
            if (string.IsNullOrEmpty(oldProjectType))
            {
                var outputType = element.Attribute(XName.Get("OutputType"))?.Value;
                // The attribute is compared with the enum's name string, so a missing attribute
                // gives null and falls through to the base.
                if (outputType == UiPath.Project.ProjectData.OutputType.TestProject.ToString())
                {
                    var projectProfile = element.Attribute(XName.Get("Profile"))?.Value;
                    // A missing or unparsable IsTemplate leaves isTemplate false: "True" gives
                    // true, while an absent attribute gives false.
                    bool.TryParse(element.Attribute(XName.Get("IsTemplate"))?.Value, out bool isTemplate);
                    string defaultIcon = GetDefaultIcon(projectLanguage, isTemplate, TemplateTestVBIcon, TemplateTestCSharpIcon, TestProjectVBTemplateIcon, TestProjectCSharpTemplateIcon);

                    return (new ProjectInfo { Profile = projectProfile, OutputType = outputType, ProjectLanguage = projectLanguage, IsTemplate = isTemplate }, defaultIcon);
                }
            }

            return base.DeserializeInternal(element, oldProjectType, projectLanguage);
        }

        public override bool TryDeserialize(IPersistableItem item, out IDocumentReferenceData data)
        {
            // Only QA project models are handled here; the ProjectInfo tag records language,
            // output type and profile as their enum names.
            if (item is QAProjectModel project)
            {
                var documentReferenceData = new DocumentReferenceData
                {
                    Location = new Uri(project.FilePath),
                    Description = project.Description,
                    ImageKey = GetDefaultIconForProject(project, TemplateTestVBIcon, TemplateTestCSharpIcon, TestProjectVBTemplateIcon, TestProjectCSharpTemplateIcon),
                    Name = project.DisplayName,
                    Tag = new ProjectInfo
                    {
                        ProjectLanguage = project.ExpressionLanguage.ToString(),
                        OutputType = project.OutputType.ToString(),
                        Profile = project.ProjectProfile.ToString(),
                        IsTemplate = project.IsTemplate
                    }
                };

                data = documentReferenceData;
                return true;
            }

            return base.TryDeserialize(item, out data);
        }
    }
}
