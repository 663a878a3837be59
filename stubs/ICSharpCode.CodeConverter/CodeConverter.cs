// Stand-in for the VB/C# code converter: a converter between the two languages would outgrow all
// its callers, so each document comes back unconverted, with the reason as its exception, and
// the callers keep the text they had.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;

namespace ICSharpCode.CodeConverter
{
    /// <summary>One document to convert, named so that its result can be matched to it.</summary>
    public class ExpressionToBeConverted
    {
        public ExpressionToBeConverted(string documentName, string code)
        {
            DocumentName = documentName;
            Code = code;
        }

        public string DocumentName { get; }
        public string Code { get; }
    }

    /// <summary>A batch of documents and the options they are converted with.</summary>
    public class CodeWithOptions
    {
        public CodeWithOptions(IEnumerable<ExpressionToBeConverted> expressions)
        {
            Expressions = expressions?.ToList() ?? new List<ExpressionToBeConverted>();
        }

        public IReadOnlyList<ExpressionToBeConverted> Expressions { get; }
        public string FromLanguage { get; private set; } = "C#";
        public string ToLanguage { get; private set; } = "Visual Basic";
        public bool SimplifyStatements { get; private set; }
        public IReadOnlyList<MetadataReference> References { get; private set; } = new List<MetadataReference>();

        public CodeWithOptions WithTypeReferences(IEnumerable<MetadataReference> references)
        {
            References = references?.ToList() ?? new List<MetadataReference>();
            return this;
        }

        public CodeWithOptions SetFromLanguage(string language)
        {
            FromLanguage = language;
            return this;
        }

        public CodeWithOptions SetToLanguage(string language)
        {
            ToLanguage = language;
            return this;
        }

        public CodeWithOptions SetSimplifyStatements(bool simplify)
        {
            SimplifyStatements = simplify;
            return this;
        }
    }

    public class ConversionResult
    {
        public string DocumentName { get; init; }
        public bool Success { get; init; }
        public string ConvertedCode { get; init; }
        public IReadOnlyList<string> Exceptions { get; init; } = new List<string>();
    }

    public static class CodeConverter
    {
        public static Task<IEnumerable<ConversionResult>> ConvertAsync(CodeWithOptions options)
        {
            var results = options.Expressions.Select(expression => new ConversionResult
            {
                DocumentName = expression.DocumentName,
                Success = false,
                Exceptions = new[] { $"No {options.FromLanguage} to {options.ToLanguage} converter is available in this build." }
            });
            return Task.FromResult<IEnumerable<ConversionResult>>(results.ToList());
        }
    }
}
