using System.Activities;
using System.Activities.Presentation.Model;
using UiPath.Shared.Activities.Design.Services;

namespace UiPath.Shared.Activities.Design.Attributes
{
    /// <summary>
    /// Generic conversion logic which need to be implemented by classes to be used for converting between enum properties and FloatingEnum
    /// </summary>
    /// <typeparam name="TInput">Type of input - input type of source property</typeparam>
    /// <typeparam name="TOutput">Output type of source property</typeparam>
    internal interface IEnumEditorConverter<TInput, TOutput>
        where TInput : struct
        where TOutput : struct
    {
        /// <summary>
        /// Describes the key conversion logic for an input field
        /// </summary>
        /// <param name="input">Value typed using the InArgument class</param>
        /// <returns>Returns an InArgument, but of an output type TOutput</returns>
        InArgument<TOutput> Convert(TInput input);

        /// <summary>
        /// Describes the key conversion logic for an output field
        /// </summary>
        /// <param name="inArgument">Value typed using the InArgument class</param>
        /// <param name="modelItem">ModelItem which is currently being edited. Can be used to determine or extract other properties if necessary</param>
        /// <returns>Returns an TInput type of object</returns>
        TInput? ConvertBack(InArgument<TOutput> inArgument, ModelItem modelItem);
    }

    /// <summary>
    /// Converter for enum editor
    /// </summary>
    internal interface IEnumEditorConverter
    {
        /// <summary>
        /// Initialize the converter with the enum value
        /// </summary>
        /// <param name="enumModelItemService"></param>
        void Initialize(EnumModelItemService enumModelItemService);

        /// <summary>
        /// Convert the input into inargument
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        InArgument Convert(int input);

        /// <summary>
        /// Convert back the model item to string expression for preserving the expression
        /// </summary>
        object ConvertBack(ModelItem input);
    }
}
