/*
 * Gives the UI automation layer the process id and window handle of a PowerPoint presentation for
 * a model item. GetInfo extracts file options from the item's current value. If it finds them, it
 * attaches to that file. Otherwise it attaches to whichever presentation the factory can find.
 * Failures become localized PowerPointException messages stored under the "error" key, so GetInfo
 * only throws for a null model item. The factory and its arguments are kept for the provider's
 * lifetime, and each specific-file attach overwrites them.
 */
using System;
using System.Collections.Generic;
using System.Activities.Presentation.Model;
using System.Data.Common;
using UiPath.Activities.Contracts.Services;
using UiPath.Presentations.Activities.Design.Services.Helpers;
using UiPath.Presentations.Helpers;
using UiPath.Shared.Activities.Design.Business;
using Resources = UiPath.Presentations.Activities.Design.Properties.UiPath_Presentations_Activities_Design;

namespace UiPath.Presentations.Activities.Design.Services
{
    public class PowerPointDesignTimeUiAutomationProvider : IDesignTimeUiAutomationProvider
    {
        private readonly IPresentationFactory _presentationFactory;

        public PowerPointDesignTimeUiAutomationProvider()
        {
            // The document stays open when the presentation object is disposed, and PowerPoint is
            // shown.
            var presentationArguments = new PresentationArguments
            {
                CloseDocumentOnDispose = false,
                Visible = true
            };
            _presentationFactory =
                new PresentationApplicationFactory(presentationArguments,
                    new PowerPointDefaultComInstanceManager());
        }

        /// <summary>
        /// Lets a different presentation factory be supplied instead of the default COM-based one.
        /// </summary>
        internal PowerPointDesignTimeUiAutomationProvider(IPresentationFactory presentationFactory)
        {
            _presentationFactory = presentationFactory;
        }

        public Dictionary<string, object> GetInfo(ModelItem modelItem)
        {
            if (modelItem == null)
            {
                throw new ArgumentNullException(nameof(modelItem));
            }

            var info = new Dictionary<string, object>();
            // The model item's current value is the data source, and the design-time expander
            // function expands paths while options are extracted.
            var context = new Dictionary<string, object>
            {
                {AutoCompleteService.ContextKeys.DataSource, modelItem.GetCurrentValue()},
                {"StringExpanderFunction", SmartPathsHelper.DesignTimeExpanderFunction}
            };

            try
            {
                IPresentation presentation = null;
                var hasPresentationOptions =
                    PresentationOptionsHelper.TryExtractPresentationOptions(context, out var optionsModel);
                if (hasPresentationOptions)
                {
                    // "info" is added before the attach attempt, so a failed attach returns both
                    // "info" and "error".
                    info.Add("info", string.Format(Resources.PowerPointApplicationScope_UiAutomationProvider_PowerPointDocumentInfo, optionsModel.FilePath));
                    presentation = AttachToSpecificPresentation(optionsModel);
                }
                else
                {
                    presentation = AttachToAnyPresentation();
                }

                // A null presentation leaves "pid" and "hwnd" out of the result.
                if (presentation != null)
                {
                    info.Add("pid", presentation.Pid);
                    info.Add("hwnd", presentation.Hwnd);
                }
            }
            catch (Exception e)
            {
                info.Add("error", e.Message);
            }

            return info;
        }

        /// <summary>
        /// Copies the passwords and path into the shared factory arguments before creating the
        /// presentation. These values stay set for later calls on this provider.
        /// </summary>
        private IPresentation AttachToSpecificPresentation(PresentationFile.SimplePresentationFileOptions presentationOptions)
        {
            try
            {
                _presentationFactory.Arguments.EditPassword = presentationOptions.EditPassword;
                _presentationFactory.Arguments.Password = presentationOptions.Password;
                _presentationFactory.Arguments.Path = presentationOptions.FilePath;

                return _presentationFactory.Create(true, false);
            }
            catch (Exception)
            {
                // Any failure is replaced by a localized message naming the file path, and GetInfo
                // reports that message.
                throw new PowerPointException(string.Format(Resources.PowerPointApplicationScope_UiAutomationProvider_CannotAttachToDocument,
                    presentationOptions.FilePath));
            }
        }

        /// <summary>
        /// Creates a presentation from the factory's current arguments with different flags than
        /// the specific-file attach uses. Failures become a localized PowerPointException.
        /// </summary>
        private IPresentation AttachToAnyPresentation()
        {
            try
            {
                return _presentationFactory.Create(true, true);
            }
            catch (Exception)
            {
                throw new PowerPointException(Resources.PowerPointApplicationScope_UiAutomationProvider_FailedToAttachToPowerPoint);
            }
        }
    }
}
