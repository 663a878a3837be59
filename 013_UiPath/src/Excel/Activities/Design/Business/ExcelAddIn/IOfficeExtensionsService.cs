using System.Threading.Tasks;

namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    /// <summary>
    /// This interface abstracts the Office extensions functionality.
    /// </summary>
    internal interface IOfficeExtensionsService
    {
        /// <summary>
        /// Repairs the Office extensions found in the given directory; the task's result reports
        /// whether the repair succeeded.
        /// </summary>
        Task<bool> RunOfficeRepair(string officeExtensionsDir);

        /// <summary>
        /// Registers the add-in from addInDir using the Office extensions directory, reporting
        /// success as a bool.
        /// </summary>
        Task<bool> RegisterExcelAddIn(string officeExtensionsDir, string addInDir);
    }
}
