using UiPath.Excel.Model;

namespace UiPath.Excel
{
    /// <summary>
    /// Options to control how Excel is started when a workbook is opened
    /// </summary>
    public class ExcelStartOptions
    {
        /// <summary>
        /// Start Excel as an application process
        /// </summary>
        public static ExcelStartOptions StartAsProcess { get; } = new ExcelStartOptions(){ StartMethod = ExcelStartMethod.Application };

        /// <summary>
        /// Only start Excel as com server using type creation
        /// </summary>
        public static ExcelStartOptions StartAsComServer { get; } = new ExcelStartOptions(){ StartMethod = ExcelStartMethod.Automation };

        /// <summary>
        /// Controls which verb is used to create the com object
        /// </summary>
        public ExcelStartMethod StartMethod { get; set; }

        /// <summary>
        /// Seconds to wait for excel to start (and to terminate after it closes)
        /// </summary>
        public int SecondsToWait { get; set; }
    }
}
