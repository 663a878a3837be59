using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using CefSharp;
using UiPath.ContactCenter.Shared.Utilities;
using UiPath.Form.Host.Local;
using UiPath.Form.Host.Local.ChromiumHandlers;
using UiPath.Form.Host.Local.ExternalHandlers;
using UiPath.Form.Host.Local.Utilities;
using Xunit;

namespace Enterprise.Tests.P399
{
    public class HostLocalTests
    {
        [Fact]
        public void Form_paths_become_file_addresses_relative_ones_against_the_workflow_folder()
        {
            Assert.Equal("file:///C:/forms/style.css", PathUtilities.LocalToFilePath("C:\\forms\\style.css"));

            Assert.Equal("file:///srv/forms/css/style.css", PathUtilities.GetAbsoluteFilePath("css/style.css", "/srv/forms"));
            Assert.Equal("file:///srv/style.css", PathUtilities.GetAbsoluteFilePath("file:///srv/style.css/"));
            Assert.Equal("file:///srv/style.css", PathUtilities.GetAbsoluteFilePath("local://app/file:///srv/style.css"));
            Assert.Equal("", PathUtilities.GetAbsoluteFilePath(""));
        }

        [Fact]
        public void Scheme_handler_serves_local_files_and_nothing_for_unknown_or_missing_ones()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "body { color: red; }");
                var factory = new LocalSchemeHandlerFactory();

                var handler = (ResourceHandler)factory.Create(null, null, "local", new Request("local://form/file://" + file));
                Assert.Equal("body { color: red; }", new StreamReader(handler.Stream).ReadToEnd());
                handler.Stream.Dispose();

                Assert.Null(factory.Create(null, null, "local", new Request("local://form/file:///no/such/file.css")));
                Assert.Null(factory.Create(null, null, "local", new Request("local://form/unknown.html")));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Downloads_go_to_the_suggested_name_and_the_finished_path_is_put_into_the_page()
        {
            var factory = new DownloadHandlerFactory();
            var seen = new List<DownloadItem>();
            factory._onBeforeDownloadFired += (sender, item) => seen.Add(item);
            var browser = new Browser();
            var callback = new BeforeDownloadCallback();

            factory.OnBeforeDownload(browser, null, new DownloadItem { SuggestedFileName = "report.pdf" }, callback);
            factory.OnDownloadUpdated(browser, null, new DownloadItem { IsComplete = false, FullPath = "C:\\tmp\\partial" }, null);
            factory.OnDownloadUpdated(browser, null, new DownloadItem { IsComplete = true, FullPath = "C:\\Users\\o'neil\\report.pdf" }, null);

            Assert.Equal("report.pdf", seen.Single().SuggestedFileName);
            Assert.Equal(("report.pdf", true), callback.Continued);
            Assert.True(callback.IsDisposed);
            Assert.Equal("document.getElementById('filePath').value = 'C:/Users/o\\'neil/report.pdf';", browser.Scripts.Single());
        }

        [Fact]
        public void The_browser_context_menu_is_emptied()
        {
            var menu = new Menu();

            new CustomMenuHandler().OnBeforeContextMenu(null, null, null, null, menu);

            Assert.True(menu.Cleared);
        }

        [Fact]
        public void Form_data_goes_through_the_shared_memory_maps_of_the_out_of_process_form()
        {
            var id = Guid.NewGuid().ToString("N");
            var converters = new CommonConverters();
            var handler = new FormDataHandler();
            Assert.Equal(string.Empty, handler.GetUpdatedFormDataToRenderer(id));

            using (var input = MemoryMappedFile.CreateNew("formInput_" + id, 4096))
            using (var inputCheck = MemoryMappedFile.CreateNew("formInput_check_" + id, 16))
            using (var output = MemoryMappedFile.CreateNew("formOutput_" + id, 4096))
            using (var outputCheck = MemoryMappedFile.CreateNew("formOutput_check_" + id, 16))
            {
                Assert.Null(handler.GetUpdatedFormDataToRenderer(id));

                var data = converters.ObjectToByteArray("{\"name\":\"Ada\"}");
                using (var view = input.CreateViewStream())
                    view.Write(data, 0, data.Length);
                using (var view = inputCheck.CreateViewStream())
                    view.WriteByte(1);
                Assert.Equal("{\"name\":\"Ada\"}", handler.GetUpdatedFormDataToRenderer(id));
                Assert.Null(handler.GetUpdatedFormDataToRenderer(id));

                handler.SetFormSubmissionData("{\"name\":\"Grace\"}", id);
                using (var view = output.CreateViewStream())
                {
                    var bytes = new byte[view.Length];
                    view.Read(bytes, 0, bytes.Length);
                    Assert.Equal("{\"name\":\"Grace\"}", converters.ByteArrayToObject(bytes));
                }
                using (var view = outputCheck.CreateViewAccessor())
                    Assert.Equal(1, view.ReadInt32(0));
            }

            // A write that fails once the maps are gone still frees the output for the other side.
            Assert.Throws<FileNotFoundException>(() => handler.SetFormSubmissionData("{\"name\":\"Grace\"}", id));
            var free = false;
            var otherSide = new Thread(() =>
            {
                using (var mutex = new Mutex(false, "formOutput_" + id + "_mutex"))
                {
                    free = mutex.WaitOne(0);
                    if (free)
                        mutex.ReleaseMutex();
                }
            });
            otherSide.Start();
            otherSide.Join();
            Assert.True(free);
        }

        [Fact]
        public void Host_dependencies_name_the_folders_of_the_assemblies_it_references()
        {
            Assert.Contains(Path.GetDirectoryName(typeof(Newtonsoft.Json.JsonConvert).Assembly.Location), FormHostDependencies.Paths);
            Assert.DoesNotContain(string.Empty, FormHostDependencies.Paths);
        }

        private sealed class Request : IRequest
        {
            public Request(string url) => Url = url;
            public string Url { get; }
        }

        private sealed class Browser : IWebBrowser, IBrowser, IFrame
        {
            public List<string> Scripts { get; } = new List<string>();
            public IFrame FocusedFrame => this;
            public IFrame MainFrame => this;
            public IBrowser GetBrowser() => this;
            public void ExecuteJavaScriptAsync(string code) => Scripts.Add(code);
        }

        private sealed class BeforeDownloadCallback : IBeforeDownloadCallback
        {
            public (string, bool) Continued { get; private set; }
            public bool IsDisposed { get; private set; }
            public void Continue(string downloadPath, bool showDialog) => Continued = (downloadPath, showDialog);
            public void Dispose() => IsDisposed = true;
        }

        private sealed class Menu : IMenuModel
        {
            public bool Cleared { get; private set; }
            public bool Clear() => Cleared = true;
        }
    }
}
