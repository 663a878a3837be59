/*
 * Declares generating a custom type and passing the resulting Type to an async callback, applying
 * custom types to properties or activities, and looking up existing types.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

internal interface ICustomTypesService
{
    ValueTask GenerateCustomTypeAsync(CustomTypeGenerateArgs args, Func<Type, ValueTask> asyncCallback);
    ValueTask UseCustomTypeAsync(UseCustomTypePropertyArgs args);
    ValueTask UseCustomTypeAsync(UseCustomTypeActivityArgs args);
    bool TryGetExistingCustomType(TryGetCustomTypeArgs args, out Type type);
}
