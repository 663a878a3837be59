using System;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes;

/// <summary>
/// Result object returned when generating a custom type.
/// </summary>
/// <param name="GeneratedType">The C# Type generated for the custom type.</param>
/// <param name="StaleAssembly">The assembly that has been replaced with a new one (only in OOP), otherwise <see langword="null"/>.</param>
/// <param name="NewAssembly">The new assembly that the <paramref name="GeneratedType"/> originated from.</param>
internal sealed record class GenerateTypeResult(Type GeneratedType, CustomTypesAssembly StaleAssembly, CustomTypesAssembly NewAssembly);
