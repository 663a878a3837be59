/*
 * Design-time view model for creating a directory that keeps a literal Path normalized to forward
 * slashes, both when the model loads and whenever Path is updated.
 */
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.Presentation.Model;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Platform.ResourceHandling;
using UiPath.Studio.Activities.Api;

namespace UiPath.Core.Activities
{
    [ExcludeFromCodeCoverage]
    internal class CreateDirectoryViewModel : DesignPropertiesViewModel
    {
        public DesignInArgument<string> Path { get; set; } = new DesignInArgument<string>();

        public DesignInArgument<bool> ContinueOnError { get; set; } = new DesignInArgument<bool>();

        public DesignOutArgument<ILocalResource> Output { get; set; } = new DesignOutArgument<ILocalResource>();

        public CreateDirectoryViewModel(IDesignServices services)
            : base(services)
        {
        }

        protected override void InitializeModel()
        {
            base.InitializeModel();
            // For example, a literal C:\Temp\\Logs is stored as C:/Temp/Logs, while a non-literal
            // path is kept as it is.
            Path.Value = FilePathHelpers.GetNormalizedPath(Path);
        }

        public override ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            if (string.Equals(propertyName, "Path"))
            {
                // Any value that is not an InArgument<string> reaches the base update as null.
                value = (value as InArgument<string>)?.GetNormalizedPath();
            }
            return base.UpdateAsync(propertyName, value);
        }
    }
}
