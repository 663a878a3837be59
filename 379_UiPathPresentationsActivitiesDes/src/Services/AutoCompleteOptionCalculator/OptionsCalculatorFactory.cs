/*
 * Maps a designer property to the calculator that produces its autocomplete options, choosing by
 * the type name string returned from GetRealType.
 */
using System.Activities.Presentation.Model;
using System.Collections.Concurrent;
using UiPath.Activities.Contracts.Services;
using UiPath.Presentations.PresentationFile.Models;
using UiPath.Shared.Activities.Business;

namespace UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator
{
    internal static class OptionsCalculatorFactory
    {
        public static IOptionsCalculator GetCalculator(ModelProperty property, IDesignTimePresentationFile presentation)
        {
             // Only the layout and per-slide calculators receive the property, because they read a
             // sibling property it depends on; the per-slide ones throw ArgumentException when no
             // SlideType dependency is declared.
             switch (property.GetRealType())
             {
                 case "SlideMasterType":
                    return new SlideMasterOptionsCalculator(presentation);
                 case "LayoutType":
                    return new LayoutOptionsCalculator(presentation, property);
                 case "SlideType":
                    return new SlideOptionsCalculator(presentation);
                 case "TextSupportingShape":
                     return new ShapeOptionsCalculator(presentation, property);
                 case "MediaSupportingShape":
                    return new MediaOptionsCalculator(presentation, property);
                 case "AnyShapeObject":
                    return new AllShapesOptionsCalculator(presentation, property);
                 case "AnyShapeObjectAndTables":
                    return new AllShapesAndTablesOptionsCalculator(presentation, property);
                // Any unlisted type, including a misspelled one, gets an empty option list rather
                // than an error.
                default:
                    return new GlobalOptionsCalculator();
            }
        }
    }
}
