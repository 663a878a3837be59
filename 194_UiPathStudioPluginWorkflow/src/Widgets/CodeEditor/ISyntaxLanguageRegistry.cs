using System;
using System.Threading.Tasks;
using ActiproSoftware.Text;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;

/// <summary>
/// Abstraction over syntax-language provisioning.
/// </summary>
public interface ISyntaxLanguageRegistry
{
    /// <summary>
    /// Resolves the <see cref="ISyntaxLanguage"/> for <paramref name="languageId"/>.
    /// </summary>
    Task<ISyntaxLanguage> GetLanguageAsync(string languageId);

    /// <summary>
    /// Returns the plain text language.
    /// </summary>
    ISyntaxLanguage PlainTextLanguage { get; }

    /// <summary>
    /// Maps a language id to its canonical form, which the registry uses to look up languages.
    /// </summary>
    string Canonicalize(string languageId);

    bool IsDotNet(string languageId);

    bool IsRegistered(string languageId);

    /// <summary>
    /// The factory is asynchronous and is used to resolve the language later through
    /// GetLanguageAsync.
    /// </summary>
    void Register(string languageId, Func<Task<ISyntaxLanguage>> factory);
}
