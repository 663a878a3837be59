/*
 * Converts recent-project entries to and from display data for development and business projects.
 * DeserializeInternal rebuilds the profile, output type and template flag from a saved XML
 * element, using either a legacy project-type string or the element's attributes, and then picks
 * an icon key. TryDeserialize builds a DocumentReferenceData from a live project model and falls
 * back to the base class for any other item. Icon choice follows one order: business profile
 * first, then library output, otherwise process.
 */
using System;
using System.Xml.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.App.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Recents;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Recents;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Recents
{
    public class DevelopmentRecentProjectsSerializer : BaseRecentProjectsSerializer
    {
        public DevelopmentRecentProjectsSerializer(IProfile profile) 
            : base(profile)
        {
        }

        internal const string ProcessCSharpTemplateIcon = "ProcessCSharpIcon";
        internal const string ProcessVBTemplateIcon = "ProcessVBIcon";
        protected internal const string TemplateProcessCSharpIcon = "TemplateProcessCSharpIcon";
        protected internal const string TemplateProcessVBIcon = "TemplateProcessVBIcon";

        protected override (ProjectInfo project, string imageKey) DeserializeInternal(XElement element, string oldProjectType, string projectLanguage)
        {
            string profile;
            string outputType;
            bool isTemplate = false;
            // A non-empty legacy type wins over the attributes. "Library" maps to
            // Development/Library, "Business" to Business/Process, and any other value to
            // Development/Process. Matching is exact and case-sensitive against the enum names,
            // and the template flag stays false on this path.
            if (!string.IsNullOrEmpty(oldProjectType))
            {
                if (oldProjectType == OutputType.Library.ToString())
                {
                    profile = ProjectProfile.Development.ToString();
                    outputType = OutputType.Library.ToString();
                }
                else if (oldProjectType == ProjectProfile.Business.ToString())
                {
                    profile = ProjectProfile.Business.ToString();
                    outputType = OutputType.Process.ToString();
                }
                else
                {
                    profile = ProjectProfile.Development.ToString();
                    outputType = OutputType.Process.ToString();
                }
            }
            else
            {
                // A missing attribute leaves profile or outputType null; the value reaches the
                // icon choice as null and is only defaulted further down.
                outputType = element.Attribute(XName.Get("OutputType"))?.Value;
                profile = element.Attribute(XName.Get("Profile"))?.Value;
                
                // TryParse leaves isTemplate false when the attribute is missing or is not a
                // case-insensitive "true" or "false".
                bool.TryParse(element.Attribute(XName.Get("IsTemplate"))?.Value, out isTemplate);
            }
            
            
            string iconKey;
            // Profile is checked before output type, so an element with a Business profile and
            // Library output still gets the business icon.
            if (profile == ProjectProfile.Business.ToString())
            {
                iconKey = GetBusinessIcon(projectLanguage, isTemplate);
            }
            else if (outputType == OutputType.Library.ToString())
            {
                iconKey = GetDefaultIcon(projectLanguage, isTemplate, "TemplateLibraryVBIcon", "TemplateLibraryCSharpIcon", "LibraryVBIcon", "LibraryCSharpIcon");
            }
            else
            {
                // Also reached when both attributes were missing, which matches the
                // Development/Process defaults applied to the ProjectInfo below.
                iconKey = GetDefaultIcon(projectLanguage, isTemplate, TemplateProcessVBIcon, TemplateProcessCSharpIcon, ProcessVBTemplateIcon, ProcessCSharpTemplateIcon);
            }

            // Nulls are replaced here, so the returned info always carries a profile and output
            // type even when the icon was chosen from nulls.
            var info = new ProjectInfo
            {
                Profile = profile ?? ProjectProfile.Development.ToString(),
                OutputType = outputType ?? OutputType.Process.ToString(),
                ProjectLanguage = projectLanguage,
                IsTemplate = isTemplate
            };

            return (info, iconKey);
        }


        /// <summary>
        /// Business models are checked first. Each match copies the live model's properties into
        /// the entry, storing enum values as their names in the ProjectInfo tag.
        /// </summary>
        public override bool TryDeserialize(IPersistableItem item, out IDocumentReferenceData data)
        {
            if (item is BusinessProjectModel businessProject)
            {
                data = new DocumentReferenceData
                {
                    Location = new Uri(businessProject.FilePath),
                    Description = businessProject.Description,
                    ImageKey = GetBusinessIcon(businessProject),
                    Name = businessProject.DisplayName,
                    Tag = new ProjectInfo
                    {
                        ProjectLanguage = businessProject.ExpressionLanguage.ToString(),
                        OutputType = businessProject.OutputType.ToString(),
                        Profile = businessProject.ProjectProfile.ToString(),
                        IsTemplate = businessProject.IsTemplate
                    }
                };
                return true;
            }

            if (item is DevelopmentProjectModel developmentProject)
            {
                // Development projects pass the model itself to GetDefaultIconForProject, together
                // with the process icon keys.
                data = new DocumentReferenceData
                {
                    Location = new Uri(developmentProject.FilePath),
                    Description = developmentProject.Description,
                    ImageKey = GetDefaultIconForProject(developmentProject, TemplateProcessVBIcon, TemplateProcessCSharpIcon, ProcessVBTemplateIcon, ProcessCSharpTemplateIcon),
                    Name = developmentProject.DisplayName,
                    Tag = new ProjectInfo
                    {
                        ProjectLanguage = developmentProject.ExpressionLanguage.ToString(),
                        OutputType = developmentProject.OutputType.ToString(),
                        Profile = developmentProject.ProjectProfile.ToString(),
                        IsTemplate = developmentProject.IsTemplate
                    }
                };
                return true;
            }

            return base.TryDeserialize(item, out data);
        }

        private static string GetBusinessIcon(IWorkflowProjectModel businessProject)
        {
            // Passes the language name and the template flag, read through IProject, to the string
            // overload, so live models and saved entries resolve the business icon the same way.
            return GetBusinessIcon(businessProject.ExpressionLanguage.ToString(), ((IProject)businessProject).IsTemplate);
        }

        private static string GetBusinessIcon(string projectLanguage, bool isTemplate)
        {
            // Each language slot gets the same key, so the business icon can vary only with the
            // template flag, not the language.
            return GetDefaultIcon(projectLanguage, isTemplate, "BusinessTemplateIcon", "BusinessTemplateIcon", "BusinessProjectTemplateIcon", "BusinessProjectTemplateIcon");
        }
    }
}
