/*
 * Exposes an activity Type through a read-only property.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Presentation
{
    internal interface IActivityType
    {
        Type ActivityType { get; }
    }
}
