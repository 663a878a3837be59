/*
 * Repair dialog; ShowDialog returns a nullable bool as its outcome.
 */
namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{
    internal interface IOfficeRepairWindow
    {
        bool? ShowDialog();
    }
}
