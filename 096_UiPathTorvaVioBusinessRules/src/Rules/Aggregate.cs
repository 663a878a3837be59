/*
 * Aggregation kinds for tables; addition, valued 1, is the only one.
 */
namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public enum Aggregate
    {
        Addition = 1
    }
}
