/*
 * Widget support queries that have no answer on this .NET Framework build: both methods throw
 * NotSupportedException instead of returning true or false, so callers must catch it or avoid
 * calling them.
 */
using System;
using UiPath.Studio.Activities.Api.Widgets;

namespace UiPath.Studio.Plugin.Workflow.NoOpServices
{
    internal sealed class NoOpWidgetSupportInfoService : IWidgetSupportInfoService
    {
        public bool IsWidgetFeatureSupported(string widgetFeature)
        {
            throw new NotSupportedException(".Net framework version not supported");
        }

        public bool IsWidgetSupported(string widgetType)
        {
            throw new NotSupportedException(".Net framework version not supported");
        }
    }
}
