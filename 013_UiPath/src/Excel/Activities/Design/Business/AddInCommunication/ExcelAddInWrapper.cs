using System.Runtime.InteropServices;
using UiPath.Excel.Activities.Design.Business.AddInContract;
using UiPath.Excel.Activities.Design.Services;

namespace UiPath.Excel.Activities.Design.Business.AddInCommunication
{
    /// <summary>
    /// The spreadsheet add-in's automation object, as the attached instance hands it out: each call
    /// passes the request text on and reads the add-in's answer as a Response.
    /// </summary>
    internal class ExcelAddInWrapper : IExcelAddInWrapper
    {
        private readonly IJsonSerializer _serializer;
        private dynamic _addIn;

        private ExcelAddInWrapper(object addIn, IJsonSerializer serializer)
        {
            _addIn = addIn;
            _serializer = serializer;
        }

        /// <summary>
        /// Throws ExcelException when the add-in is not installed, is disabled or never hands out
        /// its object.
        /// </summary>
        public static IExcelAddInWrapper Create(IDesignTimeExcelWrapper excelWrapper, IJsonSerializer serializer)
        {
            object addIn = excelWrapper.GetAddInObject(DesignTimeExcelWrapper.AddInName)
                           ?? throw new ExcelException(Excel.Properties.UiPath_Excel.ExcelAddInNotInstalled);
            return new ExcelAddInWrapper(addIn, serializer);
        }

        public Response EnterSelectionMode(string request) => Read((string)_addIn.EnterSelectionMode(request));

        public Response GetSelection(string request) => Read((string)_addIn.GetSelection(request));

        public Response ExitSelectionMode(string request) => Read((string)_addIn.ExitSelectionMode(request));

        private Response Read(string response) => _serializer.Deserialize<Response>(response);

        public void Dispose()
        {
            if (_addIn != null && Marshal.IsComObject(_addIn))
            {
                Marshal.ReleaseComObject(_addIn);
            }
            _addIn = null;
        }
    }
}
