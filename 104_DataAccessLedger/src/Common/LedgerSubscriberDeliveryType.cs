/*
 * Delivery modes; InOrder is zero, the default, and AnyOrder is one.
 */
namespace DataAccess.Ledger.Common
{
    public enum LedgerSubscriberDeliveryType
    {
        InOrder,
        AnyOrder
    }
}
