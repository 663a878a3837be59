using System;

namespace UiPath.Orchestrator.Core.Model
{
    /// <summary>
    /// Marks a model whose property names are matched without regard to case when it is read.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IgnoreCaseAttribute : Attribute
    {
    }
}
