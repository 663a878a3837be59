/*
 * Picks which of two editor host kinds to use from the registry's IsDotNet check on the language
 * id: .NET languages get a DotNetEditorHost and every other language gets a GenericEditorHost.
 * Each host comes from an injected delegate. Matches applies the same check to tell whether an
 * existing host still fits a language, so a caller can rebuild only when the kind must change.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor
{
    /// <summary>
    /// Picks the right host for a given language.
    /// </summary>
    internal sealed class CodeEditorHostFactory : ICodeEditorHostFactory
    {
        private readonly ISyntaxLanguageRegistry _languageRegistry;
        private readonly Func<DotNetEditorHost> _dotNetHostFactory;
        private readonly Func<GenericEditorHost> _genericHostFactory;

        public CodeEditorHostFactory(
            ISyntaxLanguageRegistry languageRegistry,
            Func<DotNetEditorHost> dotNetHostFactory,
            Func<GenericEditorHost> genericHostFactory)
        {
            _languageRegistry = languageRegistry ?? throw new ArgumentNullException(nameof(languageRegistry));
            _dotNetHostFactory = dotNetHostFactory ?? throw new ArgumentNullException(nameof(dotNetHostFactory));
            _genericHostFactory = genericHostFactory ?? throw new ArgumentNullException(nameof(genericHostFactory));
        }

        /// <inheritdoc />
        public ICodeEditorHost Create(string languageId) => _languageRegistry.IsDotNet(languageId)
            ? (ICodeEditorHost)_dotNetHostFactory()
            : _genericHostFactory();

        /// <inheritdoc />
        public bool Matches(ICodeEditorHost host, string languageId)
        {
            var isDotNet = _languageRegistry.IsDotNet(languageId);
            return isDotNet ? host is DotNetEditorHost : host is GenericEditorHost;
        }
    }
}
