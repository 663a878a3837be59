/*
 * Variants of this framework's web UI, with None as default.
 */
namespace UiPath.Semantic.Activities.Frameworks.SAP.Models
{
    internal enum SAPVariant
    {
        None,
        Fiori,
        WebGui
    }
}
