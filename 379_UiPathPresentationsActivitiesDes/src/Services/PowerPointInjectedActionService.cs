/*
 * Offers "open file" and "open file location" actions for a PowerPoint application scope on the
 * designer. Actions are produced only when the context supplies a string expander function and the
 * data source is a PowerPointApplicationScope. The Open action also needs a non-blank file path.
 * Each action wraps its work in an unstarted Task, so nothing runs until the caller starts it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UiPath.Presentations.Activities.Design.Services.Helpers;
using UiPath.Activities.Contracts.Services;
using UiPath.Presentations.Extensions;
using UiPath.Presentations.PresentationFile.Models;
using Resources = UiPath.Presentations.Activities.Design.Properties.UiPath_Presentations_Activities_Design;

namespace UiPath.Presentations.Activities.Design.Services
{
    internal class PowerPointInjectedActionService : InjectedActionsService
    {
        /// <summary>
        /// Context key under which the caller supplies a callback that opens a folder.
        /// </summary>
        private const string OpenFileLocationFuncKey = "OpenFileLocationFunc";
        private readonly PowerPointFileService _powerPointFileService;

        public PowerPointInjectedActionService()
        {
            _powerPointFileService = new PowerPointFileService();
        }

        public override IEnumerable<InjectedAction> GetActions(Dictionary<string, object> context)
        {
            // Without both required context entries of the right types, the sequence is empty.
            if (!context.ContainsKey("StringExpanderFunction") ||
                !context.ContainsKey(AutoCompleteService.ContextKeys.DataSource) ||
                !(context["StringExpanderFunction"] is Func<string, string>) ||
                !(context[AutoCompleteService.ContextKeys.DataSource] is PowerPointApplicationScope))
            {
                yield break;
            }

            var hasOptions = PresentationOptionsHelper.TryExtractPresentationOptions(context, out var powerPointOptionsModel);
            if (hasOptions && !string.IsNullOrWhiteSpace(powerPointOptionsModel.FilePath))
            {
                // Both actions capture the same options object. Running Open rewrites its FilePath
                // through GetUsablePath, which changes the path the location action later sees.
                yield return new PowerPointInjectedAction(Resources.PowerPointInjectedActionService_OpenFileLabel,
                    iconBrushUri: null,
                    execute: new Task(() =>
                    {
                        _powerPointFileService.OpenPowerPointFile(powerPointOptionsModel);
                    }));

                // The location action is offered only when the caller supplies a folder-opening
                // callback of type Action<string>.
                if (context.ContainsKey(OpenFileLocationFuncKey) && context[OpenFileLocationFuncKey] is Action<string> openFileLocation)
                {
                    yield return new PowerPointInjectedAction(Resources.PowerPointInjectedActionService_OpenFileLocationLabel,
                        iconBrushUri: null,
                        execute: new Task(() =>
                        {
                            if (powerPointOptionsModel.FilePath.IsLocalPowerPointFile())
                            {
                                // Example: a relative path such as deck.pptx is resolved against
                                // the current directory, and that full path's directory is passed
                                // to the callback.
                                openFileLocation(Path.GetDirectoryName(Path.GetFullPath(powerPointOptionsModel.FilePath)));
                            }
                            else
                            {
                                // Non-local paths have no folder to open, so running the task
                                // throws.
                                throw new PowerPointException(Resources.Exception_OpenLocationNotSupportedWithUrls);
                            }
                        }));
                }
            }
        }
    }
}
