/*
 * Frameworks a DOM page can be tagged with; None marks a page matching none.
 */
namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// DOM framework type
    /// </summary>
    internal enum DOMFrameworkType
    {
        None,

        Workday,

        SAP,

        Coupa,

        NetSuite,

        Concur,

        DynamicsFinance,

        BambooHr
    }
}
