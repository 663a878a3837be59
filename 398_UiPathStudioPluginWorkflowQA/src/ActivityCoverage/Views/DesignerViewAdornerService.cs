/*
 * Supplies the designer's top-right adorner: each call returns a new coverage indicator bound to a
 * fresh view model built from the given editing context.
 */
using System.Activities.Presentation;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.ViewModels;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Views;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Views
{
    public class DesignerViewAdornerService : IDesignerViewAdornerService
    {
        public UIElement GetTopRightView(EditingContext context)
        {
            return new ActivityCoverageIndicator(new ActivityCoverageIndicatorViewModel(context));
        }
    }
}
