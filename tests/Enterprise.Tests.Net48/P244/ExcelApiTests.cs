extern alias P053;
extern alias P244;

using System;
using System.Data;
using System.IO;
using System.Reflection;
using P053::UiPath.Excel;
using P244::UiPath.Excel.Activities.API;
using P244::UiPath.Excel.Activities.API.Models;
using UiPath.CodedWorkflows;
using Xunit;

namespace Enterprise.Tests.P244
{
    // The operations on a handle and on Excel call the activities' own code, which needs System.Activities (not in
    // Mono), and Excel itself isn't here: they are followed through the code. The workbook-file handle that coded
    // workflows open, and the registry that exports the service, run here.
    public class ExcelApiTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p244-" + Guid.NewGuid().ToString("N"));

        public ExcelApiTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void A_workbook_file_is_opened_without_Excel_by_its_extension_and_saved_when_its_handle_closes()
        {
            var service = new ExcelService(null);
            var path = Path.Combine(_folder, "people.xlsx");
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Rows.Add("Ana");

            var handle = service.UseWorkBook(path);
            var workbook = ((WorkHandle)handle).Workbook;
            Assert.IsType<WorkbookFile>(workbook);
            workbook.SetSheet("Data", true);
            workbook.WriteRange("A1", table, true);
            handle.Dispose();
            handle.Dispose();

            using (var reopened = service.UseWorkBook(new WorkbookOptions { Path = path, CreateNew = false }))
            {
                var book = ((WorkHandle)reopened).Workbook;
                book.SetSheet("Data", false);
                Assert.Equal("Ana", book.ReadCell<string>("A2"));
            }

            using (var old = service.UseWorkBook(Path.Combine(_folder, "old.XLS")))
            {
                Assert.IsType<WorkbookFileXls>(((WorkHandle)old).Workbook);
            }
        }

        [Fact]
        public void The_package_exports_the_excel_service_to_coded_workflows()
        {
            var attribute = typeof(IExcelService).Assembly.GetCustomAttribute<CodedWorkflowsServiceRegistryAttribute>();
            var registry = (ICodedWorkflowsServiceRegistry)Activator.CreateInstance(attribute.RegistryType, nonPublic: true);

            Assert.Equal(typeof(IExcelService), registry.AutoImportedTypes["excel"]);
            Assert.Contains("UiPath.Excel.Activities.API.Models", registry.AutoImportedNamespaces);
        }
    }
}
