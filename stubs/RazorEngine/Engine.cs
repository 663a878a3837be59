// Plain stand-in for the Razor template engine (not served here), written from its callers.
// Templates are kept by name; rendering replaces "@Model.Path" (or "@Model.Path" in "@(...)") with
// the model's property values and "@@" with "@". Code blocks are not run.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.RegularExpressions;
using RazorEngine.Templating;

namespace RazorEngine
{
    public static class Engine
    {
        public static IRazorEngineService Razor { get; set; } = new RazorEngineService();
    }
}

namespace RazorEngine.Templating
{
    public interface IRazorEngineService
    {
        void AddTemplate(string name, string templateSource);
        bool IsTemplateCached(string name, Type modelType);
        void Compile(string templateSource, string name, Type modelType = null);
        string Run(string name, Type modelType = null, object model = null);
        string RunCompile(string templateSource, string name, Type modelType = null, object model = null);
    }

    public class TemplateCompilationException : Exception
    {
        public TemplateCompilationException(string message) : base(message) { }
    }

    public class RazorEngineService : IRazorEngineService
    {
        private static readonly Regex ModelExpression = new Regex(@"@\(?Model((?:\.[A-Za-z_][A-Za-z0-9_]*)+)\)?");
        private readonly ConcurrentDictionary<string, string> _templates = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, bool> _compiled = new ConcurrentDictionary<string, bool>();

        public void AddTemplate(string name, string templateSource) => _templates[name] = templateSource;

        public bool IsTemplateCached(string name, Type modelType) => _compiled.ContainsKey(name);

        public void Compile(string templateSource, string name, Type modelType = null)
        {
            _templates[name] = templateSource;
            _compiled[name] = true;
        }

        public string Run(string name, Type modelType = null, object model = null)
        {
            if (!_templates.TryGetValue(name, out var template))
                throw new InvalidOperationException("No template exists with name '" + name + "'");
            return Render(template, model);
        }

        public string RunCompile(string templateSource, string name, Type modelType = null, object model = null)
        {
            if (!_compiled.ContainsKey(name))
                Compile(templateSource, name, modelType);
            return Run(name, modelType, model);
        }

        private static string Render(string template, object model)
        {
            var text = ModelExpression.Replace(template.Replace("@@", "\u0001"), match =>
            {
                object value = model;
                foreach (var member in match.Groups[1].Value.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (value == null)
                        break;
                    var property = value.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance)
                                   ?? throw new TemplateCompilationException($"'{value.GetType().Name}' has no property '{member}'");
                    value = property.GetValue(value);
                }
                return System.Net.WebUtility.HtmlEncode(Convert.ToString(value));
            });
            return text.Replace("\u0001", "@");
        }
    }
}
