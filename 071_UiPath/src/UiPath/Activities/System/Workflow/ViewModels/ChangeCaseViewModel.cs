/*
 * Design-time view model that previews a change of text case. ProcessPreview hands the Source
 * argument's value and the chosen ChangeCaseOptions to ChangeCase.ConvertTextToTargetCase. It
 * returns the converted text as the single preview entry. No preview validation is overridden
 * here.
 */
using System.Collections.Generic;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Diagnostics.CodeAnalysis;
using UiPath.Core.Activities;
using UiPath.Core.Activities.DateTimeUtilities;
using UiPath.Core.Activities.Storage;
using UiPath.Activities.System.Properties;
using UiPath.Robot.Activities.Api;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;
using UiPath.Shared.Contracts;
using UiPath.Shared.Contracts.Private;
using UiPath.Activities.System.Text;

namespace UiPath.Activities.System.Workflow.ViewModels
{
	internal sealed class ChangeCaseViewModel : TextHandlingActivitiesBaseViewModel<string>
	{
		public DesignProperty<ChangeCaseOptions> ChangeCaseOptions { get; set; }
		
		public ChangeCaseViewModel(IDesignServices services) : base(services)
		{
		}

		protected override List<string> ProcessPreview()
        {
            return new List<string> { ChangeCase.ConvertTextToTargetCase(Source.Value.GetInArgumentValue(), ChangeCaseOptions.Value) };
        }
    }
}
