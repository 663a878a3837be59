/*
 * Subscriber delivery modes: in order or any order, each singly or in batches.
 */
namespace UiPath.Platform.Ledger.Common
{
    public enum LedgerSubscriberDeliveryType
    {
        InOrder,
        AnyOrder,
        BatchInOrder,
        BatchAnyOrder
    }
}
