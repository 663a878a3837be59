using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.ExceptionHandling;
using System.Web.Http.Filters;
using OpenQA.Selenium.Remote;
using UiPath.MobileAutomation.Logger;
using UiPath.MobileAutomation.Runtime.Extensions;
using UiPath.MobileAutomation.Runtime.WebDriverProxy;
using UiPath.MobileAutomation.Runtime.WebDriverProxy.Logging;
using Xunit;

namespace Enterprise.Tests.P272
{
    public class WebDriverProxyTests
    {
        private class Wrapper : ICommandExecutor
        {
            private readonly ICommandExecutor RealExecutor;

            public Wrapper(ICommandExecutor realExecutor)
            {
                RealExecutor = realExecutor;
            }

            public CommandInfoRepository CommandInfoRepository => RealExecutor.CommandInfoRepository;
            public Response Execute(Command commandToExecute) => RealExecutor.Execute(commandToExecute);
            public void Dispose() { }
        }

        [Fact]
        public void The_proxy_is_set_on_the_http_executor_inside_wrappers()
        {
            var saved = WebRequest.DefaultWebProxy;
            var proxy = new WebProxy("http://127.0.0.1:3128");
            WebRequest.DefaultWebProxy = proxy;
            try
            {
                var http = new HttpCommandExecutor(new Uri("http://127.0.0.1:4723/wd/hub"), TimeSpan.FromSeconds(5));

                new Wrapper(new Wrapper(http)).AllowProxy();

                Assert.Same(proxy, http.Proxy);
            }
            finally
            {
                WebRequest.DefaultWebProxy = saved;
            }
        }

        public class Dependency
        {
        }

        public class DeviceController : ApiController
        {
            public DeviceController(Dependency dependency, ITraceLogger logger)
            {
                Dependency = dependency;
                Logger = logger;
            }

            public Dependency Dependency { get; }

            public ITraceLogger Logger { get; }

            [HttpGet]
            public string Fail() => throw new InvalidOperationException("device gone");
        }

        [Fact]
        public void Controllers_are_built_from_registered_services()
        {
            var dependency = new Dependency();
            var resolver = new ProxyDependencyResolver(new Dictionary<Type, object>());
            resolver.Register(typeof(Dependency), new Dependency());
            resolver.Register(typeof(Dependency), dependency);

            var controller = (DeviceController)resolver.BeginScope().GetService(typeof(DeviceController));

            Assert.Same(dependency, controller.Dependency);
            Assert.Null(controller.Logger);
            Assert.Equal(new object[] { null }, resolver.GetServices(typeof(ITraceLogger)).ToArray());
        }

        [Fact]
        public void Controller_discovery_leaves_out_test_assemblies()
        {
            var assemblies = new LocalAssembliesResolver().GetAssemblies();

            Assert.Contains(typeof(ProxyDependencyResolver).Assembly, assemblies);
            Assert.DoesNotContain(GetType().Assembly, assemblies);
        }

        private class Messages : ITraceLogger
        {
            public readonly List<string> Lines = new List<string>();
            public void Log(TraceLevel level, string message) => Lines.Add($"{level}: {message}");
        }

        [Fact]
        public void A_failing_action_is_logged_once_by_the_filter_and_once_by_each_logger()
        {
            var messages = new Messages();
            var config = new HttpConfiguration();
            config.Routes.MapHttpRoute("default", "{controller}/{action}");
            var resolver = new ProxyDependencyResolver(new Dictionary<Type, object>());
            resolver.Register(typeof(Dependency), new Dependency());
            config.DependencyResolver = resolver;
            config.Services.Replace(typeof(System.Web.Http.Dispatcher.IAssembliesResolver), new OnlyThisAssembly());
            config.Filters.Add(new LogExceptionFilter(messages));
            var traceLogger = new TraceExceptionLogger();
            config.Services.Add(typeof(IExceptionLogger), traceLogger);
            config.Services.Replace(typeof(IExceptionHandler), new UiPath.MobileAutomation.Runtime.WebDriverProxy.Logging.ExceptionHandler(new List<UiPath.MobileAutomation.Runtime.WebDriverProxy.Logging.ExceptionLogger> { traceLogger }));
            var listener = new Lines();
            Trace.Listeners.Add(listener);
            try
            {
                using (var server = new HttpServer(config))
                using (var client = new HttpClient(server))
                {
                    var response = client.GetAsync("http://localhost/device/fail").Result;

                    Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                }
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            var logged = Assert.Single(messages.Lines);
            Assert.StartsWith("Error: GET http://localhost/device/fail", logged);
            Assert.Contains("device gone", logged);
            Assert.Single(listener.Text, l => l.Contains("GET http://localhost/device/fail") && l.Contains("device gone"));
        }

        private class OnlyThisAssembly : System.Web.Http.Dispatcher.IAssembliesResolver
        {
            public ICollection<System.Reflection.Assembly> GetAssemblies() => new[] { typeof(OnlyThisAssembly).Assembly };
        }

        private class Lines : TraceListener
        {
            public readonly List<string> Text = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { lock (Text) Text.Add(message); }
        }

        [Fact]
        public void Each_logger_logs_an_exception_once_and_the_handler_takes_only_top_level_ones()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/x");
            var exception = new InvalidOperationException();
            var first = new UiPath.MobileAutomation.Runtime.WebDriverProxy.Logging.ExceptionLogger();
            var second = new UiPath.MobileAutomation.Runtime.WebDriverProxy.Logging.ExceptionLogger();
            var context = new ExceptionLoggerContext(new ExceptionContext(exception, ExceptionCatchBlocks.HttpServer, request));

            Assert.True(first.ShouldLog(context));
            Assert.False(first.ShouldLog(context));
            Assert.True(second.ShouldLog(context));

            var handler = new UiPath.MobileAutomation.Runtime.WebDriverProxy.Logging.ExceptionHandler(new List<UiPath.MobileAutomation.Runtime.WebDriverProxy.Logging.ExceptionLogger>());
            Assert.True(handler.ShouldHandle(new ExceptionHandlerContext(new ExceptionContext(exception, ExceptionCatchBlocks.HttpServer, request))));
            Assert.False(handler.ShouldHandle(new ExceptionHandlerContext(new ExceptionContext(exception, ExceptionCatchBlocks.HttpControllerDispatcher, request))));
        }
    }
}
