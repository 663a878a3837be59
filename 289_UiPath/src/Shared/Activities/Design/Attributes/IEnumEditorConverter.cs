/*
 * Declares two contracts for converting between enum editor values and workflow InArgument
 * expressions. The generic one maps a struct input to a typed InArgument and back to a nullable
 * input. The untyped one works on int values and ModelItems, and it takes an EnumModelItemService
 * through Initialize.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows.Markup;
using UiPath.Shared.Activities.Design.Models.Interfaces;
using UiPath.Shared.Activities.Design.Services;
using UiPath.Shared.Activities.Design.Services.Interfaces;

namespace UiPath.Shared.Activities.Design.Attributes
{
    internal interface IEnumEditorConverter<TInput, TOutput>
        where TInput : struct
        where TOutput : struct
    {
        InArgument<TOutput> Convert(TInput input);

        TInput? ConvertBack(InArgument<TOutput> inArgument, ModelItem modelItem);
    }

    internal interface IEnumEditorConverter
    {
        void Initialize(EnumModelItemService enumModelItemService);

        InArgument Convert(int input);

        object ConvertBack(ModelItem input);
    }
}
