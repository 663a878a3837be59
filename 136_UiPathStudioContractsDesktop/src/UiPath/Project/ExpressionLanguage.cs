namespace UiPath.Project
{
    /// <summary>
    /// The language a project's expressions are written in.
    /// </summary>
    public enum ExpressionLanguage
    {
        VisualBasic,
        CSharp,

        /// <summary>The short name some callers use for <see cref="VisualBasic"/>.</summary>
        VB = VisualBasic,

        /// <summary>The spelling some callers use for <see cref="CSharp"/>.</summary>
        Csharp = CSharp
    }
}
