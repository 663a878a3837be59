/*
 * Converts enum editor values to workflow arguments and back. The non-generic form works with int
 * values and model items and receives an EnumModelItemService through Initialize. The generic form
 * maps a struct TInput to InArgument<TOutput> and returns a nullable TInput when converting back.
 */
using System.Activities;
using System.Activities.Presentation.Model;

using UiPath.Shared.Activities.Design.Services;

namespace UiPath.Shared.Activities.Design.Attributes
{
    internal interface IEnumEditorConverter
    {
        void Initialize(EnumModelItemService enumModelItemService);
        InArgument Convert(int input);
        object ConvertBack(ModelItem input);
    }

    internal interface IEnumEditorConverter<TInput, TOutput>
        where TInput : struct
        where TOutput : struct
    {
        InArgument<TOutput> Convert(TInput input);
        TInput? ConvertBack(InArgument<TOutput> inArgument, ModelItem modelItem);
    }
}
