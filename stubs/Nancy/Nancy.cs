// Stand-in for the Nancy web framework: only the members the parts call, written from their callers.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Nancy.Bootstrapper;
using Nancy.TinyIoc;

namespace Nancy
{
    public enum HttpStatusCode
    {
        OK = 200,
        NotFound = 404,
        InternalServerError = 500,
    }

    public class Request
    {
        public Request(string method, string path, Stream body)
        {
            Method = method;
            Path = path;
            Body = body ?? new MemoryStream();
        }

        public string Method { get; }

        public string Path { get; }

        public Stream Body { get; }
    }

    public class NancyContext
    {
        public Request Request { get; set; }
    }

    public class Response
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;

        public string ContentType { get; set; } = "text/plain";

        public Action<Stream> Contents { get; set; } = _ => { };

        public static implicit operator Response(string text) => new Response
        {
            Contents = s => { var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); s.Write(bytes, 0, bytes.Length); },
        };
    }

    public interface IResponseFormatter
    {
        NancyContext Context { get; }
    }

    public static class FormatterExtensions
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
        };

        /// <summary>The model as camel-cased JSON.</summary>
        public static Response AsJson<TModel>(this IResponseFormatter formatter, TModel model, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            var json = JsonConvert.SerializeObject(model, Settings);
            return new Response
            {
                StatusCode = statusCode,
                ContentType = "application/json; charset=utf-8",
                Contents = s => { var bytes = Encoding.UTF8.GetBytes(json); s.Write(bytes, 0, bytes.Length); },
            };
        }
    }

    /// <summary>The captured route segments, read as members (parameters.id).</summary>
    public class DynamicDictionary : DynamicObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string name]
        {
            get => _values.TryGetValue(name, out var value) ? value : null;
            set => _values[name] = value;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }
    }

    public sealed class Route
    {
        private readonly string[] _segments;

        public Route(string method, string path, Func<dynamic, object> action)
        {
            Method = method;
            Path = path;
            Action = action;
            _segments = Split(path);
        }

        public string Method { get; }

        public string Path { get; }

        public Func<dynamic, object> Action { get; }

        /// <summary>
        /// Matches segment by segment, ignoring case; "{name}" captures one segment and "{name?}"
        /// may also be absent.
        /// </summary>
        public bool TryMatch(string method, string path, out DynamicDictionary parameters)
        {
            parameters = new DynamicDictionary();
            if (!string.Equals(method, Method, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var segments = Split(path);
            if (segments.Length > _segments.Length)
            {
                return false;
            }

            for (var i = 0; i < _segments.Length; i++)
            {
                var pattern = _segments[i];
                var isCapture = pattern.StartsWith("{") && pattern.EndsWith("}");
                if (i >= segments.Length)
                {
                    if (!(isCapture && pattern.EndsWith("?}")))
                    {
                        return false;
                    }

                    continue;
                }

                if (isCapture)
                {
                    parameters[pattern.Trim('{', '}', '?')] = Uri.UnescapeDataString(segments[i]);
                }
                else if (!string.Equals(pattern, segments[i], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        private static string[] Split(string path) => (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
    }

    public abstract class NancyModule
    {
        private readonly List<Route> _routes = new List<Route>();

        protected NancyModule()
        {
            Response = new ModuleResponseFormatter(this);
        }

        public NancyContext Context { get; set; }

        public IResponseFormatter Response { get; }

        public IReadOnlyList<Route> Routes => _routes;

        public void Get(string path, Func<dynamic, object> action) => _routes.Add(new Route("GET", path, action));

        public void Post(string path, Func<dynamic, object> action) => _routes.Add(new Route("POST", path, action));

        private sealed class ModuleResponseFormatter : IResponseFormatter
        {
            private readonly NancyModule _module;

            public ModuleResponseFormatter(NancyModule module) => _module = module;

            public NancyContext Context => _module.Context;
        }
    }

    /// <summary>
    /// Builds the application container once, then for each request a new instance of each
    /// registered module, and runs the first route that matches.
    /// </summary>
    public class DefaultNancyBootstrapper : INancyBootstrapper
    {
        private readonly List<Type> _moduleTypes = new List<Type>();
        private TinyIoCContainer _container;

        public void Initialise()
        {
            if (_container != null)
            {
                return;
            }

            _container = new TinyIoCContainer();
            ConfigureApplicationContainer(_container);
        }

        protected virtual void ConfigureApplicationContainer(TinyIoCContainer container)
        {
        }

        protected void RegisterRequestContainerModules(TinyIoCContainer container, IEnumerable<ModuleRegistration> moduleRegistrationTypes)
        {
            _moduleTypes.AddRange(moduleRegistrationTypes.Select(r => r.ModuleType));
        }

        public Response Handle(NancyContext context)
        {
            Initialise();
            foreach (var moduleType in _moduleTypes)
            {
                var module = (NancyModule)_container.Resolve(moduleType);
                module.Context = context;
                foreach (var route in module.Routes)
                {
                    if (route.TryMatch(context.Request.Method, context.Request.Path, out var parameters))
                    {
                        var result = route.Action(parameters);
                        return result as Response ?? (Response)(result?.ToString());
                    }
                }
            }

            return new Response { StatusCode = HttpStatusCode.NotFound };
        }
    }
}

namespace Nancy.Bootstrapper
{
    public interface INancyBootstrapper
    {
        void Initialise();

        Response Handle(NancyContext context);
    }

    public class ModuleRegistration
    {
        public ModuleRegistration(Type moduleType) => ModuleType = moduleType;

        public Type ModuleType { get; }
    }
}

namespace Nancy.TinyIoc
{
    /// <summary>
    /// Registered instances by type; other types are built through their widest public
    /// constructor from what is registered.
    /// </summary>
    public sealed class TinyIoCContainer
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
            => _instances[typeof(RegisterType)] = instance;

        public object Resolve(Type type)
        {
            if (_instances.TryGetValue(type, out var instance))
            {
                return instance;
            }

            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}

namespace Nancy.Extensions
{
    public static class RequestStreamExtensions
    {
        /// <summary>The whole stream as text (UTF-8 unless told otherwise), read from its start.</summary>
        public static string AsString(this Stream stream, Encoding encoding = null)
        {
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }

            using (var reader = new StreamReader(stream, encoding ?? Encoding.UTF8, true, 4096, leaveOpen: true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
