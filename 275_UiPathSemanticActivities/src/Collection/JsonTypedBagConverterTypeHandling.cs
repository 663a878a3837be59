/*
 * Offers two type-handling choices, All and OnlyDecorated, numbered 0 and 1.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Semantic.Activities.Collection
{
    internal enum JsonTypedBagConverterTypeHandling
    {
        All,
        OnlyDecorated
    }
}
