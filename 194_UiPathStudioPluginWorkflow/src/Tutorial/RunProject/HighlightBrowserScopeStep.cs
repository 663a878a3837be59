/*
 * Highlights the OpenBrowser activity. At start it fills the step message with a file URI for
 * unicornGenerator.html in the project folder, which is read from the session property bag.
 */
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Tutorial.RunProject;
using UiPath.Studio.Tutorial.Shared.Services;
using TutorialStrings = UiPath.Studio.Tutorial.Shared.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal sealed class HighlightBrowserScopeStep : HighlightActivityStep
    {
        private readonly IFileSystem _fileSystem;
        public HighlightBrowserScopeStep(
            HighlightActivityBehavior behavior,
            IFileSystem fileSystem)
            : base(behavior,
                  "HighlightBrowserScope",
                  TutorialStrings.RunProject_OpenBrowser_Title,
                  string.Empty)
        {
            this._activityIdRefs = new[] { "OpenBrowser" };
            this._fileSystem = fileSystem;
        }

        /// <summary>
        /// Back is never offered from this step, overriding the true returned by
        /// HighlightActivityStep.
        /// </summary>
        public override bool PreviousCanExecute() => false;

        public override Task Start(ITutorialSessionState state)
        {
            // ProjectDir must be in the property bag before this step starts; a value that is not
            // a string becomes null here.
            string projectDir = state.PropertyBag["ProjectDir"] as string;
            this.Message = GetMessage(this._fileSystem, projectDir);

            return base.Start(state);
        }

        private static string GetMessage(IFileSystem fileSystem, string projectDir)
        {
            string html = new Uri(fileSystem.Path.Combine(projectDir, "unicornGenerator.html")).AbsoluteUri;
            return string.Format(TutorialStrings.RunProject_OpenBrowser_Message, html);
        }
    }
}
