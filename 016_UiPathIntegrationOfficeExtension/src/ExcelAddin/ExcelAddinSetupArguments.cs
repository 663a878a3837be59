/*
 * Holds the parsed execution parameters for one add-in setup run; the executor fills it.
 */
namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    internal class ExcelAddinSetupArguments
    {
        public string StudioPath { get; set; }
        public bool RepairOnly { get; set; }
        public bool Remove { get; set; }
    }
}
