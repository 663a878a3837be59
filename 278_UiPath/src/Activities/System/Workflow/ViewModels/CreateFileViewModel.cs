/*
 * Designer view model for creating a file that keeps Path normalized. The path is normalized once
 * when the model is built and again whenever the designer edits it, so the folder and the Name
 * field stay separate inputs with their own placeholders.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Diagnostics.CodeAnalysis;
using UiPath.Platform.ResourceHandling;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    [ExcludeFromCodeCoverage]
    internal class CreateFileViewModel : DesignPropertiesViewModel
    {
        public CreateFileViewModel(IDesignServices services)
            : base(services)
        {
        }

        public DesignInArgument<string> Path { get; set; } = new DesignInArgument<string>();
        public DesignInArgument<string> Name { get; set; } = new DesignInArgument<string>();
        public DesignInArgument<bool> ContinueOnError { get; set; } = new DesignInArgument<bool>();
        public DesignOutArgument<ILocalResource> Output { get; set; } = new DesignOutArgument<ILocalResource>();

        protected override void InitializeModel()
        {
            base.InitializeModel();
            // Normalizes whatever argument was loaded with the activity and stores the result back
            // as the value.
            Path.Value = Core.Activities.FilePathHelpers.GetNormalizedPath(Path);
        }

        public override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            // Placeholders are set before the base initialization runs, so they are in place when
            // it completes.
            Path.Placeholder = UiPath_System_Activities.CreateFilePathDescription;
            Name.Placeholder = UiPath_System_Activities.CreateFileNameDescription;
            return base.InitializeAsync(activityProperties);
        }

        public override ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            if (string.Equals(propertyName, nameof(Path)))
            {
                // Anything other than an InArgument<string>, including null, becomes null, so Path
                // only ever receives a normalized argument or nothing.
                value = value is InArgument<string> pathArgument ? Core.Activities.FilePathHelpers.GetNormalizedPath(pathArgument) : null;
            }

            return base.UpdateAsync(propertyName, value);
        }
    }
}
