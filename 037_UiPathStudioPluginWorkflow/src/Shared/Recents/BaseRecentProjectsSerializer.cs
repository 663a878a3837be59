/*
 * Reads and writes recent-project entries as XML attributes, and builds entries from loaded
 * library projects. Reading from XML first parses the common fields. It then passes the element,
 * the ProjectType attribute value (or null) and the resolved language to the abstract
 * DeserializeInternal, which each subclass implements to return the ProjectInfo and icon key.
 * Writing handles only entries whose Tag is a ProjectInfo, and it writes the attributes the reader
 * expects. The icon helpers map language and template status to one of four keys supplied by the
 * caller.
 */
using System;
using System.Xml.Linq;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.App.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Recents;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Plugin.Workflow.Shared.Recents
{
    public abstract class BaseRecentProjectsSerializer : IRecentDocumentSerializer
    {
        private readonly IProfile _profile;

        /// <summary>
        /// Icon keys stored in ImageKey; the four library keys are what
        /// TryDeserialize(IPersistableItem) passes to GetDefaultIconForProject.
        /// </summary>
        protected internal const string LibraryCSharpTemplateIcon = "LibraryCSharpIcon";
        protected internal const string LibraryVBTemplateIcon = "LibraryVBIcon";
        protected internal const string TemplateLibraryCSharpIcon = "TemplateLibraryCSharpIcon";
        protected internal const string TemplateLibraryVBIcon = "TemplateLibraryVBIcon";
        protected internal const string BusinessProjectTemplateIcon = "BusinessProjectTemplateIcon";
        protected internal const string BusinessTemplateIcon = "BusinessTemplateIcon";


        public BaseRecentProjectsSerializer(IProfile profile)
        {
            _profile = profile;
        }

        public bool TryDeserialize(XElement element, out IDocumentReferenceData data)
        {
            // IsPinnedRecentDocument is optional, so it is read before the try block and treated
            // as false when it is absent or empty.
            XAttribute pinnedAttr = element.Attribute(XName.Get("IsPinnedRecentDocument"));
            string isPinnedRecentDocument = pinnedAttr == null ? null : pinnedAttr.Value;
            try
            {
                // Name, Description, Location and LastOpenedDateTime are required. A missing
                // attribute throws a NullReferenceException on .Value, and a malformed URI, date
                // or pinned flag also throws. All of these are caught below and reported as a
                // failed read with null data.
                data = new DocumentReferenceData
                {
                    Name = element.Attribute(XName.Get("Name")).Value,
                    Description =
                        element.Attribute(XName.Get("Description")).Value,
                    Location =
                        new Uri(element.Attribute(XName.Get("Location"))
                            .Value),
                    LastOpenedDateTime =
                        DateTime.Parse(element.Attribute(XName.Get("LastOpenedDateTime"))
                            .Value),
                    IsPinnedRecentDocument = !string.IsNullOrEmpty(isPinnedRecentDocument) && bool.Parse(isPinnedRecentDocument)
                };
            }
            catch (Exception e)
            {
                e.Trace();
                data = null;
                return false;
            }
            // ProjectType is passed on as null when absent. TrySerialize never writes it, so
            // entries saved by this class reach DeserializeInternal with null.
            XAttribute projectTypeAttr = element.Attribute(XName.Get("ProjectType"));
            string projectType = projectTypeAttr == null ? null : projectTypeAttr.Value;
            // ProjectLanguage takes precedence over RobotPowerProjectLanguage. An element carrying
            // only RobotPowerProjectLanguage uses that value, and with neither present the
            // language defaults to VisualBasic.
            XAttribute projectLanguageAttr = element.Attribute(XName.Get("ProjectLanguage")) ?? element.Attribute(XName.Get("RobotPowerProjectLanguage"));
            string projectLanguage = projectLanguageAttr == null ? null : projectLanguageAttr.Value;
            if (projectLanguage == null)
            {
                projectLanguage = ExpressionLanguage.VisualBasic.ToString();
            }
            ProjectInfo project;
            string imageKey;
            (project, imageKey) = DeserializeInternal(element, projectType, projectLanguage);
            // Whatever DeserializeInternal returns is stored as is. A null project therefore
            // leaves Tag null, and TrySerialize will later skip that entry.
            data.ImageKey = imageKey;
            data.Tag = project;
            return true;
        }

        /// <summary>
        /// Only LibraryProjectModel items are handled here, and subclasses can override this to
        /// accept other models. LastOpenedDateTime and the pinned flag are not set by this method.
        /// </summary>
        public virtual bool TryDeserialize(IPersistableItem item, out IDocumentReferenceData data)
        {
            if (item is LibraryProjectModel projectModel)
            {
                data = new DocumentReferenceData
                {
                    Location = new Uri(projectModel.FilePath),
                    Description = projectModel.Description,
                    ImageKey = GetDefaultIconForProject(projectModel, TemplateLibraryVBIcon, TemplateLibraryCSharpIcon, LibraryVBTemplateIcon, LibraryCSharpTemplateIcon),
                    Name = projectModel.DisplayName,
                    Tag = new ProjectInfo { ProjectLanguage = projectModel.ExpressionLanguage.ToString(), OutputType = projectModel.OutputType.ToString(), Profile = projectModel.ProjectProfile.ToString(), IsTemplate = projectModel.IsTemplate }
                };
                return true;
            }
            data = null;
            return false;
        }

        public bool TrySerialize(IDocumentReferenceData data, XElement element)
        {
            // Entries whose Tag is not a ProjectInfo are left to other serializers: the method
            // returns false and leaves the element untouched.
            if (data.Tag is ProjectInfo workflowProjectInfo)
            {
                element.Add(
                    new XAttribute("Name", data.Name),
                    new XAttribute("Description", data.Description),
                    new XAttribute("LastOpenedDateTime",
                        data.LastOpenedDateTime.ToString("o")),
                    new XAttribute("Location", data.Location.ToString()),
                    new XAttribute("IsPinnedRecentDocument", data.IsPinnedRecentDocument.ToString()),
                    new XAttribute("OutputType", workflowProjectInfo.OutputType),
                    new XAttribute("Profile", workflowProjectInfo.Profile),
                    new XAttribute("ProjectLanguage", workflowProjectInfo.ProjectLanguage),
                    new XAttribute("IsTemplate", workflowProjectInfo.IsTemplate)
                  );
                return true;
            }
            return false;
        }

        protected abstract (ProjectInfo project, string imageKey) DeserializeInternal(XElement element, string oldProjectType, string projectLanguage);

        /// <summary>
        /// Any language other than VisualBasic is treated as C#. For example, a C# template project
        /// yields templateCsharpIcon, and a VB non-template project yields defaultVBIcon.
        /// </summary>
        protected string GetDefaultIconForProject(WorkflowProjectModel projectModel, string templateVBIcon, string templateCsharpIcon, string defaultVBIcon, string defaultCsharpIcon)
        {
            var isVB = projectModel.ExpressionLanguage == ExpressionLanguage.VisualBasic;

            var imageKey = projectModel.IsTemplate
                ? (isVB
                    ? templateVBIcon
                    : templateCsharpIcon)
                : (isVB
                    ? defaultVBIcon
                    : defaultCsharpIcon);
            return imageKey;
        }

        /// <summary>
        /// Same mapping as GetDefaultIconForProject, but taken from the language's string form as
        /// stored in ProjectInfo.ProjectLanguage. The comparison is case-sensitive, so any other
        /// spelling falls to the C# keys.
        /// </summary>
        protected static string GetDefaultIcon(string expressionLanguage, bool isTemplate, string templateVBIcon, string templateCsharpIcon, string defaultVBIcon, string defaultCsharpIcon)
        {
            var isVB = expressionLanguage == ExpressionLanguage.VisualBasic.ToString();
            if (isTemplate)
            {
                return isVB
                    ? templateVBIcon
                    : templateCsharpIcon;
            }
            return isVB
                ? defaultVBIcon
                : defaultCsharpIcon;
        }
    }
}
