using System;
using System.IO;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.Plugin.Workflow.Project.ProjectItems
{
    /// <summary>
    /// A project item that the project's metadata lists but that is absent from disk: it has no location, only
    /// the path where it is expected.
    /// </summary>
    internal interface IMissingProjectItem
    {
        string MissingLocation { get; }
    }

    /// <summary>
    /// A file that the project's metadata lists and that is absent from disk.
    /// </summary>
    internal class MissingFileProjectItem : ProjectItemBase, IMissingProjectItem
    {
        public MissingFileProjectItem(IProjectItem parent, string path)
            : base(parent)
        {
            MissingLocation = path;
            Name = Path.GetFileName(path);
            ToolTip = path;
        }

        public string MissingLocation { get; }

        public override ProjectItemType ProjectItemType => ProjectItemType.File;
    }

    /// <summary>A missing workflow (any file info other than a test case or a template).</summary>
    internal class MissingWorkflowTemplateProjectItem : MissingFileProjectItem
    {
        public MissingWorkflowTemplateProjectItem(IProjectItem parent, string path) : base(parent, path)
        {
        }
    }

    /// <summary>A missing test case, with its metadata.</summary>
    internal class MissingTestCaseProjectItem : MissingFileProjectItem
    {
        public MissingTestCaseProjectItem(IProjectItem parent, string path, TestCaseFileInfo testCaseFileInfo, Func<IErrorsService> errorsServiceFactory)
            : base(parent, path)
        {
            TestCaseFileInfo = testCaseFileInfo;
        }

        public TestCaseFileInfo TestCaseFileInfo { get; }
    }

    /// <summary>A missing test case template.</summary>
    internal class MissingTestCaseTemplateProjectItem : MissingFileProjectItem
    {
        public MissingTestCaseTemplateProjectItem(IProjectItem parent, string path) : base(parent, path)
        {
        }
    }

    /// <summary>A missing execution template.</summary>
    internal class MissingExecutionTemplateProjectItem : MissingFileProjectItem
    {
        public MissingExecutionTemplateProjectItem(IProjectItem parent, string path) : base(parent, path)
        {
        }
    }

    /// <summary>
    /// A folder that the project's metadata implies (files are listed under it) and that is absent from disk.
    /// </summary>
    internal class MissingFolderProjectItem : ProjectItemBase, IMissingProjectItem
    {
        public MissingFolderProjectItem(IProjectItemFactory factory, IProjectItem parent, string path)
            : base(parent)
        {
            MissingLocation = path;
            Name = Path.GetFileName(path);
            ToolTip = path;
        }

        public string MissingLocation { get; }

        public override ProjectItemType ProjectItemType => ProjectItemType.Folder;
    }
}
