using System;

namespace UiPath.Orchestrator.Core.Model
{
    /// <summary>
    /// Marks a model whose property names travel in Pascal case.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ToPascalCaseAttribute : Attribute
    {
    }
}
