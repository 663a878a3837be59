/*
 * Exposes an argument Type through a read-only property.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Presentation
{
    internal interface IArgumentType
    {
        Type ArgumentType { get; }
    }
}
