/*
 * Maps language ids to syntax languages for the code editor. Ids are trimmed, lower-cased and
 * passed through an alias table, so every lookup uses one canonical key that has one factory.
 * GetLanguageAsync wraps the first call per key in a Lazy task cached in a second dictionary, so
 * concurrent callers share one resolution. A factory that throws or yields null has its cache
 * entry removed, so the next request retries; Register likewise drops any cached result for the
 * key it replaces. Unknown ids yield null, and PlainTextLanguage is a separate fallback for
 * callers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.JavaScript.Implementation;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor
{
    /// <summary>
    /// Default ISyntaxLanguageRegistry implementation. Canonicalizes ids from
    /// Language (csharp/vbnet) and Syntax (json/javascript/sql/powershell/python/java) metadata,
    /// resolves the DotNet family via ISyntaxService,
    /// and supplies a Plain Text language for unknown ids.
    /// </summary>
    internal sealed class SyntaxLanguageRegistry : ISyntaxLanguageRegistry
    {
        /// <summary>
        /// Canonical ids of the two .NET languages; IsDotNet checks for these, and their languages
        /// come from ISyntaxService.
        /// </summary>
        private const string CSharpLanguageId = "csharp";
        private const string VbNetLanguageId = "vbnet";

        /// <summary>
        /// One factory per canonical id. Keys compare case-insensitively, though Canonicalize
        /// already lower-cases them.
        /// </summary>
        private readonly ConcurrentDictionary<string, Func<Task<ISyntaxLanguage>>> _factories =
            new ConcurrentDictionary<string, Func<Task<ISyntaxLanguage>>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Cached resolutions. Each stored Lazy makes sure its factory runs once, even when several
        /// callers race on GetOrAdd.
        /// </summary>
        private readonly ConcurrentDictionary<string, Lazy<Task<ISyntaxLanguage>>> _resolved =
            new ConcurrentDictionary<string, Lazy<Task<ISyntaxLanguage>>>(StringComparer.OrdinalIgnoreCase);

        public SyntaxLanguageRegistry(ISyntaxService syntaxService)
        {
            // The .NET languages are fetched asynchronously from the syntax service, and only when
            // first requested.
            Register(CSharpLanguageId, () => syntaxService.GetLanguageAsync(UiPath.Project.ExpressionLanguage.CSharp));
            Register(VbNetLanguageId, () => syntaxService.GetLanguageAsync(UiPath.Project.ExpressionLanguage.VisualBasic));

            // The other languages are built synchronously and wrapped in completed tasks.
            Register("json", () => Task.FromResult<ISyntaxLanguage>(new JsonSyntaxLanguage()));
            Register("javascript", () => Task.FromResult(WithLineComment(new JavaScriptSyntaxLanguage(), "//")));
            // The langdef files are read from embedded resources only when the factory runs. A
            // missing resource therefore surfaces on first use, where ResolveAsync catches and
            // traces it.
            Register("sql", () => Task.FromResult(WithLineComment(LoadLangDef("Sql.langdef"), "--")));
            Register("powershell", () => Task.FromResult(WithLineComment(LoadLangDef("PowerShell.langdef"), "#")));
            Register("python", () => Task.FromResult(WithLineComment(LoadLangDef("Python.langdef"), "#")));
            Register("java", () => Task.FromResult(WithLineComment(LoadLangDef("Java.langdef"), "//")));

            // This language is not registered under any id, so GetLanguageAsync never returns it;
            // callers use it directly.
            PlainTextLanguage = new ActiproSoftware.Text.Implementation.SyntaxLanguage("Plain Text");
        }

        public ISyntaxLanguage PlainTextLanguage { get; }

        public string Canonicalize(string languageId)
        {
            if (string.IsNullOrWhiteSpace(languageId))
            {
                return null;
            }

            // Example: "  PWSH " becomes "pwsh", which the alias table maps to powershell. An
            // unknown id such as "Ruby" comes back as "ruby".
            var key = languageId.Trim().ToLowerInvariant();
            return Aliases.TryGetValue(key, out var canonical) ? canonical : key;
        }

        public bool IsDotNet(string languageId)
        {
            var canonical = Canonicalize(languageId);
            // Aliases resolve first, so "c#", "cs" and "vb.net" all count as .NET.
            return canonical == CSharpLanguageId || canonical == VbNetLanguageId;
        }

        public Task<ISyntaxLanguage> GetLanguageAsync(string languageId)
        {
            var key = Canonicalize(languageId);
            // Unregistered and blank ids get a completed null task without touching the cache.
            if (key == null || !_factories.ContainsKey(key))
            {
                return Task.FromResult<ISyntaxLanguage>(null);
            }

            // Every caller for the same key gets the same task until a failure or Register removes
            // the entry.
            var lazy = _resolved.GetOrAdd(
                key,
                id => new Lazy<Task<ISyntaxLanguage>>(() => ResolveAsync(id)));
            return lazy.Value;
        }

        public bool IsRegistered(string languageId)
        {
            var key = Canonicalize(languageId);
            return key != null && _factories.ContainsKey(key);
        }

        public void Register(string languageId, Func<Task<ISyntaxLanguage>> factory)
        {
            // Blank ids are rejected. Aliases resolve here too, so registering "py" replaces the
            // python factory.
            var key = Canonicalize(languageId) ?? throw new ArgumentException("Language id must not be empty.", nameof(languageId));
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            _factories[key] = factory;
            // Drops a cached result so the next GetLanguageAsync uses the new factory; a task
            // already handed out keeps its old result.
            _resolved.TryRemove(key, out _);
        }

        /// <summary>
        /// Attaches the language's native line-comment delimiter when the language
        /// provides no ILineCommenter.
        /// </summary>
        private static ISyntaxLanguage WithLineComment(ISyntaxLanguage language, string lineCommentDelimiter)
        {
            // A language that already offers an ILineCommenter keeps it.
            if (language.GetService<ILineCommenter>() == null)
            {
                language.RegisterService<ILineCommenter>(new LineBasedLineCommenter { StartDelimiter = lineCommentDelimiter });
            }

            return language;
        }

        /// <summary>
        /// Loads a language definition (.langdef) embedded as a manifest resource under
        /// CodeEditor.Languages, using ActiproSoftware's serializer with built-in classification
        /// types.
        /// </summary>
        private static ISyntaxLanguage LoadLangDef(string fileName)
        {
            var assembly = typeof(SyntaxLanguageRegistry).Assembly;
            var resourcePath = $"CodeEditor.Languages.{fileName}";
            // Resource names are CodeEditor.Languages plus the file name, for example
            // CodeEditor.Languages.Sql.langdef; a missing resource throws.
            var resourceStream = assembly.GetManifestResourceStream(resourcePath)
                ?? throw new InvalidOperationException($"Embedded language definition '{resourcePath}' was not found.");

            // The stream is disposed once the serializer has read it.
            using (resourceStream)
            {
                var serializer = new SyntaxLanguageDefinitionSerializer
                {
                    UseBuiltInClassificiationTypes = true,
                };
                return serializer.LoadFromStream(resourceStream);
            }
        }

        private async Task<ISyntaxLanguage> ResolveAsync(string canonicalId)
        {
            if (!_factories.TryGetValue(canonicalId, out var factory))
            {
                return null;
            }

            try
            {
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context.
                var language = await factory().ConfigureAwait(false);
                if (language == null)
                {
                    // A null result reaches the current waiters but is not kept cached, so a later
                    // call runs the factory again.
                    _resolved.TryRemove(canonicalId, out _);
                }

                return language;
            }
            catch (Exception e)
            {
                // Errors are traced and turned into null, and the entry is evicted so the next
                // request retries.
                _resolved.TryRemove(canonicalId, out _);
                e.Trace($"{nameof(SyntaxLanguageRegistry)}: failed to resolve syntax language '{canonicalId}'.");
                return null;
            }
        }

        /// <summary>
        /// This field is static, so it is initialized before the constructor's Register calls
        /// canonicalize their ids, even though it is declared last.
        /// </summary>
        private static readonly Dictionary<string, string> Aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["c#"] = CSharpLanguageId,
            ["cs"] = CSharpLanguageId,
            ["vb"] = VbNetLanguageId,
            ["vb.net"] = VbNetLanguageId,
            ["visualbasic"] = VbNetLanguageId,
            ["js"] = "javascript",
            ["ps"] = "powershell",
            ["pwsh"] = "powershell",
            ["py"] = "python",
        };
    }
}
