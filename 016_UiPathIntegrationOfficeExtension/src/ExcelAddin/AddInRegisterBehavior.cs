/*
 * Result of registering the add-in; it picks the executor's install or repair success message.
 */
namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    public enum AddInRegisterBehavior
    {
        Repair,
        Install,
    }
}
