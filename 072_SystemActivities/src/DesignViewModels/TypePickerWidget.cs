/*
 * Type picker widget tagged TypePicker, carrying a list of recommended types and a predicate for
 * filtering types.
 */
using System.Collections.Generic;

namespace System.Activities.DesignViewModels
{
    public class TypePickerWidget : DefaultWidget
    {
        public TypePickerWidget()
        {
            Type = "TypePicker";
        }
        public List<Type> RecommendedTypes { get; set; }
        public Func<Type, bool> Filter { get; set; }
    }
}
