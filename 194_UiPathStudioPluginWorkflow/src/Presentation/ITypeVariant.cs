/*
 * Describes a type variant by its original Type and whether it is an array or an enum.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Presentation
{
    public interface ITypeVariant
    {
        bool IsArray { get; }
        bool IsEnum { get; }
        Type OriginalType { get; }
    }
}
