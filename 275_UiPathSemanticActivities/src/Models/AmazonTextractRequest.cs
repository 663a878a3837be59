/*
 * A request record that adds nothing to the IndicatedData it inherits.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal record AmazonTextractRequest : IndicatedData
    {
    }
}
